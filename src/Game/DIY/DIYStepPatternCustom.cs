/*
 * Custom-pattern step where the player makes their own patterns from a drawing popup, a photo
 * album pick or the camera, and then places them. Every new texture arrives through a shared
 * signal, is committed to the owner as a pattern, and the panel is rebuilt with the fixed creation
 * buttons plus the newest custom pattern, which is highlighted. A per-id usage counter tracks
 * placed patterns; if ten or more distinct ids are in use when a new pattern arrives, the canvas
 * is collapsed and the counter restarts.
 */
using UnityEngine;
using System.Collections.Generic;
using ZenmeNia;
using strange.extensions.signal.impl;
using TabTale;

namespace Game.DIY
{
    public class DIYStepPatternCustom : DIYStepPatternOwner
    {
        [SerializeField]
        protected TallenorUINormalButton[] _customizedButtonPrefabs;

        TallenorUISelectableButton _currCategoryButton;
        /// <summary>
        /// Guards against starting a second album pick while one is in progress.
        /// </summary>
        bool m_InSelectPhoto = false;

        //key=itemId,value=count
        private Dictionary<string, int> _itemCounters;

        public DIYStepPatternCustom()
            : base(DIYStepType.Custom, CameraCutscene.CameraPoint.Custom)
        { }

        protected override void AddListeners()
        {
            base.AddListeners();
            // Both listeners are removed in RemoveListeners in reverse order, before the base
            // removes its own.
            ButtonClickSignal.AddListener(OnButtonClicked);
            PatternTextureGenerateSignal.AddListener(OnPatternTextureGenerated);
        }

        protected override void RemoveListeners()
        {
            ButtonClickSignal.RemoveListener(OnButtonClicked);
            PatternTextureGenerateSignal.RemoveListener(OnPatternTextureGenerated);
            base.RemoveListeners();
        }

        protected override string StepAchievementId
        {
            get 
            {
                return string.Empty;
            }
        }

        protected override string PutItemAudioName
        {
            get 
            {
                return GameAudioData.DIY_Pattern_Drag;
            }
        }

        public override void InitStep ()
        {
            base.InitStep ();
            // Counters start empty each time the step is initialised.
            InitItemCounters ();
        }

        #region Implementation of StepViewUIControl
        protected override void InitUI()
        {
            base.InitUI();
            InitCustomItems(string.Empty);
        }
        #endregion

        #region Custom Items
        void InitCustomItems(string newPatternId)
        {
            // Stops any scroll momentum before the grid is refilled.
            if (UiPanelScrollRect != null)
            {
                UiPanelScrollRect.StopMovement();
            }

            foreach (TallenorUINormalButton button in _customizedButtonPrefabs)
            {
                // Creation buttons are added first, so they lead the grid ahead of the custom
                // pattern.
                TallenorLoad.Instantiate(button.gameObject, ItemGrid.transform);
            }

            var patternDatas = Owner.CustomizedPatternDatas;
            // Only the newest custom pattern is shown: with 5 stored patterns start is 4 and the
            // loop adds index 4 alone; with none, start is 0 and the loop adds nothing.
            int start = Mathf.Max(patternDatas.Count - 1, 0);
            var temp = new List<DIYPatternData>(patternDatas.Count - start);
            for (int i = patternDatas.Count - 1; i >= start; i--)
            {
                temp.Add(patternDatas[i]);
            }
            InitUIItems(temp);

            // The highlight and the guide signal fire only when an entry with the new pattern's id
            // is found.
            var theNewUiItem = GetItem(newPatternId);
            if (theNewUiItem != null)
            {
                theNewUiItem.ShowHighlightEffect();
                FTUEGuideSignal.Dispatch(3, true);
            }
            // The grid size counts buttons plus shown patterns: 3 buttons and 5 stored patterns
            // give 3 + 5 - 4 = 4 cells.
            CorrectGridSize(ItemGrid, _customizedButtonPrefabs.Length + patternDatas.Count - start);
        }
        #endregion
                
        #region CustomItemPanel
        [Inject]
        public TallenorUIButtonClickSignal ButtonClickSignal { get; set; }

        [Inject]
        public DIYPatternTextureGenerateSignal PatternTextureGenerateSignal{ get; set; }

        [Inject]
        public FTUEGuideSignal FTUEGuideSignal{ get; set; }

        void OnButtonClicked(TallenorUINormalButton button)
        {
            switch (button.ButtonID)
            {
                case TallenorUIButtonID.DIY_PatternDrawing:
                {
                    TallenorMainController.ShowPopup (
                            "diy/drawing_board_popup",
                            TabTale.IModalMaskType.NonMasked,
                            TallenorAudioID.None);
                }
                    break;
                case TallenorUIButtonID.DIY_PatternAlbum:
                    StartCoroutine (SelectImageFromAlbum (button));
                    // Starts the album pick coroutine and dispatches the guide signal with step 0.
                    FTUEGuideSignal.Dispatch(0, false);
                    break;
                case TallenorUIButtonID.DIY_PatternShoot:
                {
                    Camera cam = Owner.UiCanvas.worldCamera;
                    // The camera popup is placed at the screen point of the panel's photo
                    // position, projected through the UI camera.
                    StartCoroutine(DIYCameraPopup.Create(cam.WorldToScreenPoint(UIControl.PhotoPosition)));
                    break;
                }
            }
        }

        void OnPatternTextureGenerated(Texture2D texture)
        {
            if(texture == null)
            {
                return;
            }

            // The texture is destroyed only after the commit has returned the new id.
            string newPatternId = Owner.CommitCustomizedPattern(texture);
            GameObject.Destroy(texture);
            // The grid is cleared and rebuilt, so the new pattern replaces the previous newest one
            // and can be highlighted.
            CleanUIItems();
            InitCustomItems(newPatternId);
            this.CollapseContent();

            Resources.UnloadUnusedAssets();
        }

        System.Collections.IEnumerator SelectImageFromAlbum(TallenorUINormalButton button)
        {
            if (m_InSelectPhoto)
                yield break;
            
            m_InSelectPhoto = true;
            Camera uiCamera = Owner.UiCanvas.worldCamera;
            Vector3 screenPosition = uiCamera.WorldToScreenPoint(button.transform.position);
            PhotoAlbumControl controm = new PhotoAlbumControl ();
            // The callback either clears the busy flag after an empty pick or dispatches a
            // texture: the 512-sized result when TextureCompress returns one, destroying the
            // loaded original, and otherwise the original itself.
            yield return controm.PhotoAlbumPickImage (screenPosition, (Texture2D loadTexture) => {
                if ((loadTexture == null))
                {
                    m_InSelectPhoto = false;
                    return;
                }

                var texture = TextureCompress.Size(loadTexture, 512);
                if (texture != null)
				{
					GameObject.Destroy (loadTexture);
                    PatternTextureGenerateSignal.Dispatch(texture);
                }
                else
                {
					PatternTextureGenerateSignal.Dispatch(loadTexture);
				}
                m_InSelectPhoto = false;
            });            
            // The busy flag is also cleared once the picker call has returned.
            m_InSelectPhoto = false;
        }
        #endregion

        #region Implementation of Item Counters
		void InitItemCounters()
		{
			_itemCounters = new Dictionary<string, int>(10);
		}

        protected override void UseStepItem(string itemId, string fuzzyId = null)
        {
            base.UseStepItem(itemId, fuzzyId);

            // Counts placed instances per id; an id is dropped when its count falls to zero, so
            // Count is the number of distinct ids in use.
            if (_itemCounters.ContainsKey(itemId))
            {
                _itemCounters[itemId]++;
            }
            else
            {
                _itemCounters.Add(itemId, 1);
            }
        }

        protected override void UnUseStepItem(string itemId, string fuzzyId = null)
        {
            base.UnUseStepItem(itemId, fuzzyId);
            if (!_itemCounters.ContainsKey(itemId))
            {
                return;
            }
            _itemCounters[itemId]--;
            if (_itemCounters[itemId] <= 0)
            {
                _itemCounters.Remove(itemId);
            }
        }

        void CollapseContent()
        {
            // Below ten distinct ids in use, a new pattern leaves the canvas as it is.
            if (_itemCounters.Count < 10)
            {
                return;
            }

            // After collapsing, the counters restart from empty and the base is told to hold the
            // current step-item usage.
            CollapseCanvas();
            _itemCounters.Clear();
            HoldStepItemUsage();
        }
        #endregion
    }
}
