/*
 * Spawns score stars in the fans view and collects them by drag. A FansCreateAddStarSignal starts
 * a coroutine that splits a score across several stars dropped 0.4 seconds apart at five fixed
 * slots, preferring slots no live star holds. Each star gets RemoveStar as its start-move callback
 * and the caller's score callback as its end-move callback, so the live list tracks which slots
 * are taken. Dragging over stars calls MoveToEnd on them, and finger input is forced on while
 * listeners are attached.
 */
using strange.extensions.signal.impl;
using ZenmeNia;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    /// <summary>
    /// 增加粉丝数量的星星。
    /// </summary>
    public class FansAddStarControl : GameView
    {
        [Inject]
        public ZenmeNia.DragGestureSignal dragGestureSignal { get; set; }

        [Inject]
        public FansCreateAddStarSignal crateStarSignal { get; set; }

        [SerializeField]
        GameObject Title_Star;

        [SerializeField]
        GameObject StarTempRoot;

        /// <summary>
        /// 星星位置[-300 -150 0 150 300]
        /// </summary>
        private Vector3[] mStatusValueObjsPos = new Vector3[] { new Vector3(-300.0f, -5.0f),
														  new Vector3(-150.0f, -5.0f),
														  new Vector3(0.0f, -5.0f),
														  new Vector3(150.0f,  -5.0f),
														  new Vector3(300.0f,  -5.0f)};

        System.Action<int> AddScore;
        int NeedAddStatusValue;
        Camera renderCamera;

        /// <summary>
        /// The camera comes from the parent canvas and is used by OnSceneDrag to find stars under
        /// the pointer.
        /// </summary>
        protected override void Start()
        {
            mListStars = new List<GameMoveStar>();
            this.renderCamera = GetComponentInParent<Canvas>().worldCamera;
            base.Start();
        }

        /// <summary>
        /// Forces finger control on while signals are subscribed; RemoveListeners turns it back
        /// off.
        /// </summary>
        protected override void AddListeners()
        {
            ZenmeNia.TallenorMainController.FingerControl.ForceEnable = true;
            this.crateStarSignal.AddListener(this.CreateStar);
            this.dragGestureSignal.AddListener(this.OnSceneDrag);
            base.AddListeners();
        }

        protected override void RemoveListeners()
        {
            base.RemoveListeners();
            this.crateStarSignal.RemoveListener(this.CreateStar);
            this.dragGestureSignal.RemoveListener(this.OnSceneDrag);
            ZenmeNia.TallenorMainController.FingerControl.ForceEnable = false;
        }

        /// <summary>
        /// A request arriving while a sequence is still dropping stars is dropped entirely,
        /// callback included; otherwise its callback replaces the previous one for stars created
        /// from now on.
        /// </summary>
        private void CreateStar(int startCount, int targetScore, System.Action<int> onAddScore)
        {
            if (IsPlayStar)
            {
                return;
            }
            AddScore = onAddScore;
            StartCoroutine(StartPlayStar(startCount, targetScore));
        }

        bool IsPlayStar;

        List<GameMoveStar> mListStars = new List<GameMoveStar>();

        /// <summary>
        /// Returns a random slot from 0 to 4 that no live star occupies; live stars at 1 and 3
        /// leave 0, 2 or 4. If all five are taken, any slot may repeat.
        /// </summary>
        private int GetRandomIndex()
        {
            var index = 0;
            var removeIndex = new List<int>() { 0, 1, 2, 3, 4, };
            foreach (var item in mListStars)
            {
                if (removeIndex.Contains(item.KeyIndex))
                {
                    removeIndex.Remove(item.KeyIndex);
                }
            }

            var removeCount = removeIndex.Count;
            if (removeCount == 0)
            {
                return CCRandom.Range(0, 5);
            }
            index = removeIndex[Random.Range(0, removeCount)];
            return index;
        }

        /// <summary>
        /// NeedAddStatusValue keeps adding each call's score and is not reduced here, so the early
        /// exit tests the running total. Integer division gives each star an equal share and the
        /// last one the remainder: 3 stars for 10 gives 3, 3, then 4. A zero starCount throws at
        /// the division once the running total is positive.
        /// </summary>
        private IEnumerator StartPlayStar(int starCount, int targetScore)
        {
            NeedAddStatusValue += targetScore;
            if (NeedAddStatusValue <= 0)
            {
                yield break;
            }
            IsPlayStar = true;

            int starValue = targetScore / starCount;

            while (starCount > 0)
            {
                if (starCount == 1)
                {
                    starValue = targetScore;
                }
                starCount--;

                CreatDropStar(starValue);

                targetScore -= starValue;
                yield return new WaitForSeconds(0.4f);
            }

            IsPlayStar = false;
        }

        /// <summary>
        /// Shifts x by up to 20 units around the slot; the star keeps its slot index so
        /// GetRandomIndex can avoid that slot while the star is listed.
        /// </summary>
        protected void CreatDropStar(int starValue)
        {
            int randomIndex = GetRandomIndex();
            var tempPos = mStatusValueObjsPos[randomIndex];
            var randomNumber = Random.Range(-20f, 20f);
            tempPos += new Vector3(randomNumber, 0, 0);

            var go = TallenorLoad.Instantiate("UIPrefabs/FansAddStar", StarTempRoot.transform, TallenorLoad.TransStayOption.Non);
            go.SetActive(true);
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = tempPos;
            go.transform.SetAsLastSibling();

            var pStar = go.GetComponentInChildren<GameMoveStar>();
            pStar.init(tempPos, Title_Star.transform, starValue, randomIndex);
            // AddScore is read now, so each star keeps the callback that was current when it was
            // created.
            pStar.StartMoveEvent = this.RemoveStar;
            pStar.EndMoveEvent = AddScore;
            mListStars.Add(pStar);
        }

        /// <summary>
        /// 移除星星
        /// </summary>
        /// <param name="pStar">星星引用</param>
        public void RemoveStar(GameMoveStar pStar)
        {
            if (mListStars.Contains(pStar))
            {
                mListStars.Remove(pStar);
            }
        }

        /// <summary>
        /// While a drag starts or moves, every star under the pointer is sent to its end; ending a
        /// drag does nothing.
        /// </summary>
        private void OnSceneDrag(DragGesture pDragGesture)
        {
            switch (pDragGesture.Phase)
            {
                case ContinuousGesturePhase.Started:
                case ContinuousGesturePhase.Updated:
                    var clickStar = CCCollider.GetComponents<GameMoveStar>(this.renderCamera
                        , Input.mousePosition);
                    foreach (var star in clickStar)
                    {
                        star.MoveToEnd();
                    }
                    break;
                case ContinuousGesturePhase.Ended:
                    break;
            }
        }

    }
}
