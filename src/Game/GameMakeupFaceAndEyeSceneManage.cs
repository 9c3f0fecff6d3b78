/*
 * Runs the face and eye makeup scene. Start turns off multi-touch. initCharacter resets the face
 * textures, hides glasses meshes and starts a timed init coroutine that readies MakeupNewControl
 * and GameMakeupUIControl, and that coroutine brackets its work with init-finished signals.
 * Gesture signals rotate the character and pinch-zoom the camera between two serialized positions.
 * Category clicks and item drags turn the character to the camera, zoom, play per-category face
 * animations and show a position guide. Leaving the scene by next or back marks styling complete
 * when makeup was applied, and goes to the contest scene when ContestData.InReady is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ZenmeNia;
using TabTale;
using UnityEngine.SceneManagement;
using System.Collections;
using UnityEngine.UI;
using Game.GLD;

namespace Game
{

    public class GameMakeupFaceAndEyeSceneManage : GameGenericSceneBase
    {
        /// <summary>
        /// Injected gesture and makeup signals; every handler added in AddListeners is removed
        /// again in RemoveListeners.
        /// </summary>
        [Inject]
        public DownEventSignal m_DownSingal { get; set; }
        [Inject]
        public DragGestureSignal dragGestureSignal { get; set; }
        [Inject]
        public PinchGestureSignal pinchGestureSignal { get; set; }
        [Inject]
        public MakeupCategoryClickSignal makeupCategoryBtnClickSignal { get; set; }
        [Inject]
        public MakeupItemDragStartSignal makeupItemBtnStartDragSignal { get; set; }
        [Inject]
        public TallenorMakeupPaintEndSignal tallenorMakePaintEndSignal { get; set; }
        [Inject]
        public TallenorSceneInitFinishSignal m_SceneInitFinishSignal { get; set; }

        /// <summary>
        /// Fetched from this GameObject inside init() after the first 0.39 s wait, so it is null
        /// until then.
        /// </summary>
        private MakeupNewControl m_MakeupControl;

        [SerializeField]
        private MakeupEffectControl m_EffectControl;

        [SerializeField]
        private Image m_BackButtonImage;

        /// <summary>
        /// Multi-touch stays off for the whole scene and is turned back on in PlayEnd. When a
        /// contest is being prepared, the back button shows the "ico_prev" sprite because back then
        /// leads to the contest scene.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            Input.multiTouchEnabled = false;
            SetStyingSceneType(GLDStatisticsFlagType.MakeUp);

            if (ContestData.InReady)
            {
                ZenmeNia.TallenorSprite.SetSprite(this.m_BackButtonImage, "ico_prev", true);
            }
        }


        /// <summary>
        ///初始化角色
        /// </summary>
        protected override void initCharacter()
        {
            base.initCharacter();
            m_CurRole.gameObject.SetActive(true);

            // Textures are reset before the animator is configured, so the role starts each visit
            // with the default head and eyelash look.
            Clean();

            m_CurRole.transform.parent.position = Vector3.zero;
            // A fresh MakeupAnimationData is shared with the animation component;
            // PlayCharacterAnimation toggles its switch flag while a face item is painted.
            CurAniData = new MakeupAnimationData();
            m_CurRole.Animation.SetAnimatorController("Makeup_animator");
            m_CurRole.Animation.SetAnimationData(CurAniData);
            m_CurRole.Animation.SetCrossEnable(true);

            // Every skinned mesh whose name contains "glasses" is hidden, but HideGO keeps only
            // the last match, and PlayEnd reactivates only that one.
            SkinnedMeshRenderer[] skinnedMeshRenderer = m_CurRole.transform.GetComponentsInChildren<SkinnedMeshRenderer>();
            for (int i = 0; i < skinnedMeshRenderer.Length; i++)
            {
                if (skinnedMeshRenderer[i].name.Contains("glasses"))
                {
                    HideGO = skinnedMeshRenderer[i];
                    skinnedMeshRenderer[i].gameObject.SetActive(false);
                }
            }


            StartCoroutine(init());


        }


        /// <summary>
        /// Animation data created in initCharacter and read by PlayCharacterAnimation.
        /// </summary>
        MakeupAnimationData CurAniData;

        /// <summary>
        /// Glasses renderer hidden for the scene, restored in PlayEnd; null when the role has none.
        /// </summary>
        SkinnedMeshRenderer HideGO;
        /// <summary>
        /// Dispatches false first so listeners know the scene is not ready. It holds the
        /// closed-eyes pose, turned -6 degrees, for 0.39 s, then enables animation switching and
        /// initializes the makeup control and UI. The UI init dispatches the first category click.
        /// After a further 0.5 s it dispatches true, about 0.89 s after start.
        /// </summary>
        IEnumerator init()
        {
            m_SceneInitFinishSignal.Dispatch(false);
            m_CurRole.Animation.Play("girl_face_closeeyes");
            Debug.Log("已播放闭眼动画-------->");
            m_CurRole.transform.localEulerAngles = new Vector3(0, -6, 0);
            yield return new WaitForSeconds(0.390f);


            m_CurRole.Animation.SwitchAnimation();
            m_MakeupControl = GetComponent<MakeupNewControl>();
            m_MakeupControl.Init(m_CurRole.Body);
            m_CurRole.Animation.SetAutoSwithEnable(true);

            GetComponent<GameMakeupUIControl>().Init();

            yield return new WaitForSeconds(0.5f);

            m_SceneInitFinishSignal.Dispatch(true);
        }

        [SerializeField]
        private TallenorSceneID m_NextScene;
        /// <summary>
        /// Set only when eyeline or eyeshadow dragging closed the eyes, so the end of painting
        /// reopens them only in that case.
        /// </summary>
        private bool close = false;

        /// <summary>
        ///添加监听事件
        /// </summary>
        protected override void AddListeners()
        {
            base.AddListeners();
            m_DownSingal.AddListener(OnSceneDown);
            dragGestureSignal.AddListener(OnSceneDrag);
            pinchGestureSignal.AddListener(OnScenePinch);

            //按钮拖拽添加
            makeupCategoryBtnClickSignal.AddListener(OnMakeupCategoryClick);
            makeupItemBtnStartDragSignal.AddListener(OnMakeupItemStartDrag);
            tallenorMakePaintEndSignal.AddListener(OnItemEndDrag);
        }
        /// <summary>
        /// Removal mirrors AddListeners, with the base class cleaned up last.
        /// </summary>
        protected override void RemoveListeners()
        {
            m_DownSingal.RemoveListener(OnSceneDown);

            dragGestureSignal.RemoveListener(OnSceneDrag);
            pinchGestureSignal.RemoveListener(OnScenePinch);

            //按钮拖拽添加
            makeupCategoryBtnClickSignal.RemoveListener(OnMakeupCategoryClick);
            makeupItemBtnStartDragSignal.RemoveListener(OnMakeupItemStartDrag);
            tallenorMakePaintEndSignal.RemoveListener(OnItemEndDrag);
            base.RemoveListeners();
        }
        /// <summary>
        /// Undoes the scene's global changes: closes modals, shows the hidden glasses again,
        /// restores multi-touch and clears the makeup control.
        /// </summary>
        protected override void PlayEnd()
        {
            base.PlayEnd();
            m_MainController.popManager.CloseAllModals();
            if (HideGO != null)
            {
                HideGO.gameObject.SetActive(true);
            }
            Input.multiTouchEnabled = true;
            m_MakeupControl.Clear();
        }

        #region 点击监听事件
        [SerializeField]
        private Collider m_UICollider;
        /// <summary>
        /// Set on each finger down by testing whether the touch hits the UI collider through the UI
        /// camera; while true, drag rotation and pinch zoom are ignored. It is reset when a drag
        /// ends.
        /// </summary>
        private bool isUGUITouched;

        private void OnSceneDown(FingerDownEvent downEvent)
        {
            isUGUITouched = CCCollider.IsTouchCollider(TallenorMainController.UICamera, m_UICollider);
        }

        private void OnSceneDrag(DragGesture pDragGesture)
        {
            switch (pDragGesture.Phase)
            {
                case ContinuousGesturePhase.Started:
                    break;
                case ContinuousGesturePhase.Updated:
                    // Rotation is skipped while LeanTween is turning the role toward the camera,
                    // so the drag does not fight MakeCharacterFaceToCamera.
                    if (!isUGUITouched && !LeanTween.isTweening(m_CurRole.gameObject))
                    {
                        // Yaw changes by half the horizontal drag, negated; a 20-unit drag to the
                        // right turns the role by -10 degrees.
                        m_CurRole.transform.Rotate(0, -pDragGesture.DeltaMove.x * 0.5f, 0);
                    }
                    break;
                case ContinuousGesturePhase.Ended:
                    isUGUITouched = false;
                    break;
                default:
                    break;
            }
        }

        private void OnScenePinch(PinchGesture pPinchGesture)
        {
            switch (pPinchGesture.Phase)
            {
                case ContinuousGesturePhase.Started:
                    // Stops any running camera action so a zoom tween does not override the pinch.
                    CCAction.Stop(Camera.main.gameObject);
                    break;
                case ContinuousGesturePhase.Updated:
                    if (!isUGUITouched)
                    {
                        Vector3 newPos = Camera.main.transform.localPosition;
                        // Moves along the far-minus-near vector scaled by the pinch delta. With
                        // the default positions the vector is (0, 0, 0.30), so Delta 10 at
                        // deltaTime 0.016 subtracts 0.0072 from z. A positive Delta therefore
                        // moves toward the near position.
                        newPos -= (m_CameraFarPos - m_CameraNearPos) * pPinchGesture.Delta * Time.deltaTime * 0.15f;
                        // Each axis is clamped separately between the near and far values, so an
                        // axis where both are equal stays fixed.
                        newPos.x = CheckValue(newPos.x, m_CameraNearPos.x, m_CameraFarPos.x);
                        newPos.y = CheckValue(newPos.y, m_CameraNearPos.y, m_CameraFarPos.y);
                        newPos.z = CheckValue(newPos.z, m_CameraNearPos.z, m_CameraFarPos.z);
                        Camera.main.transform.position = newPos;
                    }
                    break;
                case ContinuousGesturePhase.Ended:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Clamps value between two bounds given in either order. With x = 0.81 and y = 0.51 the
        /// range is 0.51..0.81, so 0.9 becomes 0.81.
        /// </summary>
        private float CheckValue(float value, float x, float y)
        {
            float min;
            float max;
            if (x > y)
            {
                min = y;
                max = x;
            }
            else
            {
                min = x;
                max = y;
            }
            value = Mathf.Clamp(value, min, max);
            return value;
        }

        /// <summary>
        /// A category click shows the whole face: the role faces the camera and the camera moves to
        /// the far position. The category is remembered for CameraCharacter's guide.
        /// </summary>
        void OnMakeupCategoryClick(MakeupCategoryButton pButton)
        {
            MakeCharacterFaceToCamera();
            ZoomCameraToCharacter(false);
            category = pButton.CategoryData.Category;
        }

        /// <summary>
        /// Starting to drag an item zooms to the near position, puts the face in the pose for that
        /// category and points the guide at the item's index.
        /// </summary>
        void OnMakeupItemStartDrag(MakeupItemButton pButton)
        {
            MakeCharacterFaceToCamera();
            ZoomCameraToCharacter(true);
            PlayCharacterAnimation(pButton.MakeupItemData.Category, true);
            PlayGuide(pButton);
        }

        /// <summary>
        /// Raised when painting ends; it reverses the start-of-drag animation and hides the guide.
        /// </summary>
        private void OnItemEndDrag(ZenmeNia.TallenorMakeupCategory _category)
        {
            PlayCharacterAnimation(_category, false);
            StopGuide();
        }
        #endregion

        protected override void OnButtonClickWithButtonName(TallenorUINormalButton button, string pButtonName)
        {
            base.OnButtonClickWithButtonName(button, pButtonName);
            // The "MakeupClear" button removes all applied makeup; other names are handled only by
            // the base class.
            if(pButtonName == "MakeupClear")
            {
                m_MakeupControl.ClearAll(); 
            }
        }

        protected override void OnButtonClickWithButtonId(TallenorUINormalButton button, TallenorUIButtonID buttonID)
        {
            base.OnButtonClickWithButtonId(button, buttonID);
        }

        /// <summary>
        /// Completion is recorded before either exit path. During contest preparation the scene
        /// returns to the contest and the base next-scene flow is skipped.
        /// </summary>
        protected override void EnterNextScene()
        {
            if(m_MakeupControl.IsRoleMakeuped() == true)
            {
                MarkStylingSceneCompleted();
            }

            if(ContestData.InReady == true)
            {
                TallenorMainController.EnterScene(TallenorSceneID.Contest);
                return;
            }

            base.EnterNextScene();
        }

        /// <summary>
        /// Called with OnStart true on drag start and false on paint end. Face-area categories keep
        /// the standby pose and pause data-driven switching. Eyelash freezes the animation. Eyeline
        /// and eyeshadow close the eyes. The false branch undoes each of these.
        /// </summary>
        public void PlayCharacterAnimation(TallenorMakeupCategory _category, bool OnStart)
        {
            if (OnStart)
            {
                switch (_category)
                {
                    case TallenorMakeupCategory.Eyebrow:
                    case TallenorMakeupCategory.Eyecolor:
                    case TallenorMakeupCategory.Lipgloss:
                    case TallenorMakeupCategory.Lipstick:
                    case TallenorMakeupCategory.Cheek:
                    case TallenorMakeupCategory.Painting:
                    case TallenorMakeupCategory.ForeheadPainting:
                        {
                            // Plays standby only if layer 0 is not already in it, so an ongoing
                            // standby is not restarted.
                            if (!this.m_CurRole.Animation.animator.GetCurrentAnimatorStateInfo(0).IsName("girl_face_standby"))
                            {
                                this.m_CurRole.Animation.Play("girl_face_standby");
                            }
                            CurAniData.SetEnableSwitch(false);
                        }
                        break;
                    case TallenorMakeupCategory.Eyelash:
                        this.m_CurRole.Animation.Play("face_stop");
                        UnityEngine.Debug.Log("已播放动画：girl_face_stay");
                        this.m_CurRole.Animation.SetAutoSwithEnable(false);
                        break;
                    case TallenorMakeupCategory.Eyeline:
                    case TallenorMakeupCategory.Eyeshadow:
                        close = true;
                        this.m_CurRole.Animation.Play("girl_face_closeeyes");
                        this.m_CurRole.Animation.SetAutoSwithEnable(false);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                switch (_category)
                {
                    case TallenorMakeupCategory.Eyebrow:
                    case TallenorMakeupCategory.Eyecolor:
                    case TallenorMakeupCategory.Lipgloss:
                    case TallenorMakeupCategory.Lipstick:
                    case TallenorMakeupCategory.Cheek:
                    case TallenorMakeupCategory.Painting:
                    case TallenorMakeupCategory.ForeheadPainting:
                        CurAniData.SetEnableSwitch(true);
                        break;
                    case TallenorMakeupCategory.Eyelash:
                        this.m_CurRole.Animation.SwitchAnimation();
                        this.m_CurRole.Animation.SetAutoSwithEnable(true);
                        break;
                    case TallenorMakeupCategory.Eyeline:
                    case TallenorMakeupCategory.Eyeshadow:
                        // Eyes are reopened only if this drag closed them; auto switching is
                        // restored either way.
                        if (close == true)
                        {
                            close = false;
                            this.m_CurRole.Animation.Play("girl_face_openeyes");
                        }
                        this.m_CurRole.Animation.SetAutoSwithEnable(true);
                        break;
                    default:
                        break;
                }
            }
        }

        private TallenorMakeupCategory category;

        /// <summary>
        /// Uses the category from the last category click and plays its guide with index -1,
        /// meaning no specific item.
        /// </summary>
        public void CameraCharacter(bool zoomIn)
        {
            MakeCharacterFaceToCamera();
            ZoomCameraToCharacter(zoomIn);
            PlayGuide(category);
        }

        /// <summary>
        /// The vertical offset is dropped so the role only turns about Y. The tween lasts angle/360
        /// seconds, so a 90 degree turn takes 0.25 s, and offsets under 0.1 degrees are left alone.
        /// </summary>
        public void MakeCharacterFaceToCamera()
        {
            CCAction.Stop(this.m_CurRole.gameObject);
            Vector3 distance = Camera.main.transform.position - this.m_CurRole.transform.position;
            distance.y = 0;
            Quaternion lookRotation = Quaternion.LookRotation(distance);
            float angle = Quaternion.Angle(this.m_CurRole.transform.rotation, lookRotation);
            if (angle > 0.1f)
            {
                LeanTween.rotateY(this.m_CurRole.gameObject, lookRotation.eulerAngles.y, angle / 360f).setEase(LeanTweenType.easeOutQuad);
            }
        }
        /// <summary>
        /// Same turn as MakeCharacterFaceToCamera, but only when the role is more than 90 degrees
        /// away from facing the camera.
        /// </summary>
        public void PattingFaceToCamera()
        {
            CCAction.Stop(this.m_CurRole.gameObject);
            Vector3 distance = Camera.main.transform.position - this.m_CurRole.transform.position;
            distance.y = 0;
            Quaternion lookRotation = Quaternion.LookRotation(distance);
            float angle = Quaternion.Angle(this.m_CurRole.transform.rotation, lookRotation);
            if (angle > 90.0f)
            {
                LeanTween.rotateY(this.m_CurRole.gameObject, lookRotation.eulerAngles.y, angle / 360f).setEase(LeanTweenType.easeOutQuad);
            }
        }

        /// <summary>
        /// Camera zoom endpoints in local space; by default they differ only in z (0.51 near, 0.81
        /// far).
        /// </summary>
        [SerializeField]
        private Vector3 m_CameraNearPos = new Vector3(-0.06f, 1.57f, 0.51f);
        [SerializeField]
        private Vector3 m_CameraFarPos = new Vector3(-0.06f, 1.57f, 0.81f);

        /// <summary>
        /// Tween time is distance / 0.25, a speed of 0.25 units per second; the full default
        /// near-far trip of 0.30 takes 1.2 s. The effect control's Near/Far state is set even when
        /// the camera is already within 0.01 of the target and no tween runs.
        /// </summary>
        private void ZoomCameraToCharacter(bool zoomIn)
        {
            Transform trans = Camera.main.transform;
            CCAction.Stop(trans.gameObject);
            Vector3 toPos = zoomIn ? m_CameraNearPos : m_CameraFarPos;
            float distance = Vector3.Distance(toPos, trans.localPosition);
            if (distance > 0.01f)
            {
                LeanTween.moveLocal(trans.gameObject, toPos, distance / 0.25f).setEase(LeanTweenType.easeOutQuad);
            }
            if (zoomIn)
            {
                m_EffectControl.SetCameraState(MakeupEffectState.Near);
            }
            else
            {
                m_EffectControl.SetCameraState(MakeupEffectState.Far);
            }
        }

        [SerializeField]
        private MakeupGuideControl m_Controller;

        /// <summary>
        /// Points the guide at the face position for the dragged item's category and texture index.
        /// </summary>
        public void PlayGuide(MakeupItemButton pButton)
        {
            m_Controller.PlayPosGuide(pButton.MakeupItemData.Category, pButton.MakeupItemData.m_Index);
        }
        public void PlayGuide(TallenorMakeupCategory category)
        {
            m_Controller.PlayPosGuide(category, -1);
        }
        public void StopGuide()
        {
            m_Controller.Stop();
        }
        #region 清除Texture
        [SerializeField]
        protected Texture2D m_HeadTexture;
        [SerializeField]
        protected Texture2D m_HeadDetailLayer;
        [SerializeField]
        protected Texture2D m_HeadUV2;
        [SerializeField]
        protected Texture2D LayerTex3;
        [SerializeField]
        protected Texture2D m_EyelashTexture;
        [SerializeField]
        protected Texture2D m_EyeLineTexture;
        /// <summary>
        /// Restores the head material's main and three layer textures, then the eyelash main
        /// texture, from the serialized defaults. A default left unassigned leaves that slot as it
        /// is.
        /// </summary>
        public void Clean()
        {
            GameObject objFace = m_CurRole.Body.GetRenderer(TallenorRoleRendererID.Head).gameObject;
            ResetTexture(m_HeadTexture, objFace, "_MainTex");
            ResetTexture(m_HeadDetailLayer, objFace, "_LayerTex1");
            ResetTexture(m_HeadUV2, objFace, "_LayerTex2");
            ResetTexture(LayerTex3, objFace, "_LayerTex3");
            GameObject objFaceElashTexture = m_CurRole.Body.GetRenderer(TallenorRoleRendererID.Eyelash).gameObject;
            ResetTexture(m_EyelashTexture, objFaceElashTexture, null);
        }
        /// <summary>
        /// Renderer.material gives this renderer its own material instance, so the change does not
        /// touch the shared asset. A null or empty layer name sets mainTexture instead of a named
        /// property.
        /// </summary>
        private void ResetTexture(Texture2D _DefaultTexture, GameObject _targetGO, string layer = null)
        {
            if (_DefaultTexture == null)
            {
                return;
            }
            SkinnedMeshRenderer render = _targetGO.GetComponentInChildren<SkinnedMeshRenderer>();
            if (string.IsNullOrEmpty(layer))
            {
                render.material.mainTexture = _DefaultTexture;
            }
            else
            {
                render.material.SetTexture(layer, _DefaultTexture);
            }
        }
        #endregion

        /// <summary>
        /// Follows the same rules as EnterNextScene: record completion, then go to the contest
        /// scene instead of the base back action during contest preparation.
        /// </summary>
        protected override void OnBackButtonClick()
        {
            if (m_MakeupControl.IsRoleMakeuped() == true)
            {
                MarkStylingSceneCompleted();
            }

            if (ContestData.InReady == true)
            {
                TallenorMainController.EnterScene(TallenorSceneID.Contest);
                return;
            }

            base.OnBackButtonClick();
        }
        #region 提示UI

        [SerializeField]
        private TallenorUITweenScaleButton m_Vbutton;
        private void PlayVButtonPop()
        {
            m_Vbutton.PlayTweenScale();
        }

        #endregion






    }
}
