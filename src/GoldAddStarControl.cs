/*
 * Turns a score into stars for the player to collect. GoldCreateAddStarSignal starts a coroutine
 * that splits the score across several stars, dropped 0.4 s apart onto five fixed slots. Tapping
 * or dragging over a star calls MoveToEnd on it. Each star reports back through RemoveStar when it
 * starts moving, which frees its slot. When it arrives, it passes its value to the caller's
 * callback. Finger input is force-enabled for as long as the listeners are attached.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TabTale;
using ZenmeNia;
using Game;

public class GoldAddStarControl : GameView
{
    private List<GameMoveStar> mListStars = new List<GameMoveStar>();
    /// <summary>
    /// Local positions of the five drop slots, 100 units apart along x; a slot's index is what
    /// GetRandomIndex hands out.
    /// </summary>
    private Vector3[] mStatusValueObjsPos = new Vector3[5] {
        new Vector3(-200, -5),
        new Vector3(-100, -5),
        new Vector3(0, -5),
        new Vector3(100, -5),
        new Vector3(200, -5)
    };
    [SerializeField]
    private GameObject Title_Star = null;
    [SerializeField]
    private GameObject StarTempRoot = null;

    private System.Action<int> AddScore = null;
    private int NeedAddStatusValue = 0;
    [Inject]
    public DragGestureSignal dragGestureSignal { get; set; }

    [Inject]
    public TapGestureSignal tapGestureSignal { get; set; }

    [Inject]
    public GoldCreateAddStarSignal crateStarSignal { get; set; }

    Camera renderCamera;

    // Use this for initialization
    override protected void Start()
    {
        mListStars = new List<GameMoveStar>();
        // The parent canvas's world camera is used to hit-test stars under the pointer.
        renderCamera = GetComponentInParent<Canvas>().worldCamera;

        base.Start();
    }

    protected override void AddListeners()
    {
        TallenorMainController.FingerControl.ForceEnable = true;
        crateStarSignal.AddListener(CreateStar);
        dragGestureSignal.AddListener(OnSceneDrag);
        tapGestureSignal.AddListener(OnSceneTap);
        base.AddListeners();
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        crateStarSignal.RemoveListener(CreateStar);
        dragGestureSignal.RemoveListener(OnSceneDrag);
        tapGestureSignal.RemoveListener(OnSceneTap);

        TallenorMainController.FingerControl.ForceEnable = false;
    }

    private void CreateStar(int startCount, int targetScore, System.Action<int> onAddScore)
    {
        // Requests that arrive while stars are still dropping are ignored entirely, including
        // their callback.
        if (IsPlayStar)
            return;

        // Stored in a field, so stars created later hand their values to the most recent callback.
        AddScore = onAddScore;

        StartCoroutine(StartPlayStar(startCount, targetScore));
    }

    private int GetRandomIndex()
    {
        int randomIndex = 0;
        List<int> AllIndex = new List<int>() { 0, 1, 2, 3, 4 };

        // Removes the slots already held by listed stars, so new stars prefer free slots.
        foreach (var item in mListStars)
        {
            if (AllIndex.Contains(item.KeyIndex))
            {
                AllIndex.Remove(item.KeyIndex);
            }
        }
        
        int randomMaxCount = AllIndex.Count;
        // With all five slots occupied, any slot is reused.
        if (randomMaxCount == 0)
        {
            return CCRandom.Range(0, 5);
        }

        randomIndex = AllIndex[Random.Range(0, randomMaxCount)];

        return randomIndex;
    }

    bool IsPlayStar = false;
    IEnumerator StartPlayStar(int starCount, int targetScore)
    {
        // Accumulates across calls, and the drop is skipped while the running total is zero or
        // negative.
        NeedAddStatusValue += targetScore;

        if (NeedAddStatusValue <= 0)
            yield break;

        IsPlayStar = true;

        // Integer division gives each star the same share and the last star takes what remains,
        // e.g. 10 over 3 stars gives 3, 3 and 4.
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
    protected void CreatDropStar(int starValue)
    {
        int StarIndex = GetRandomIndex();

        Vector3 targetObjPos = mStatusValueObjsPos[StarIndex];

        // Adds up to 20 units of x jitter so stars in the same slot do not overlap exactly, e.g.
        // slot 2 lands between (-20, -5) and (20, -5).
        float randomX = Random.Range(-20f, 20f);
        targetObjPos += new Vector3(randomX, 0, 0);

        GameObject star = TallenorLoad.Instantiate("GoldAddStar", StarTempRoot.transform, TallenorLoad.TransStayOption.Non);
        star.SetActive(true);
        star.transform.localScale = Vector3.one;
        star.transform.localPosition = targetObjPos; 
        star.transform.SetAsLastSibling();

        GameMoveStar starControl = star.GetComponentInChildren<GameMoveStar>();
        starControl.init(targetObjPos, Title_Star.transform, starValue, StarIndex);
        // When a star starts moving it is removed from the list, which frees its slot for
        // GetRandomIndex.
        starControl.StartMoveEvent = RemoveStar;
        starControl.EndMoveEvent = AddScore;

        mListStars.Add(starControl);
    }

    public void RemoveStar(GameMoveStar pStar)
    {
        if (mListStars.Contains(pStar))
        {
            mListStars.Remove(pStar);
        }
    }

    private void OnSceneDrag(DragGesture pDragGesture)
    {
        switch (pDragGesture.Phase)
        {
            // Only the start and the updates of a drag collect stars; every star under the current
            // pointer position is sent to the end.
            case ContinuousGesturePhase.Started:
            case ContinuousGesturePhase.Updated:
                List<GameMoveStar> sceneColList = CCCollider.GetComponents<GameMoveStar>(renderCamera, Input.mousePosition);

                foreach (GameMoveStar col in sceneColList)
                {
                    col.MoveToEnd();
                }
                break;
            case ContinuousGesturePhase.Ended:
                break;
        }
    }

    private void OnSceneTap(TapGesture pDragGesture)
    {
        List<GameMoveStar> sceneColList = CCCollider.GetComponents<GameMoveStar>(renderCamera, Input.mousePosition);

        foreach (GameMoveStar col in sceneColList)
        {
            col.MoveToEnd();
        }
    }
}
