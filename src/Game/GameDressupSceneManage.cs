/*
 * Runs the dress-up scene. It places the character and camera, and answers category and item
 * button signals by tweening the camera to a framing for that category. Drag and pinch gestures
 * become character rotation, vertical camera pans and zoom, all clamped between a far and a near
 * camera position. During first-time play (FTUE) it puts on a starter dress, hides the back button
 * and shows a DIY hint and a hand pointer. Multitouch is forced on in Start and restored in
 * PlayEnd. Once any item is picked, button clicks, back and next each call
 * MarkStylingSceneCompleted first.
 */
using System;
using System.Linq;
using TabTale;
using ZenmeNia;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.UI;
using Game.GLD;

namespace Game
{
    //打扮
    public class GameDressupSceneManage : GameGenericSceneBase
    {
        #region Fields

        /// <summary>
        /// Its position is where the guide hand points after a DIY item is worn during FTUE.
        /// </summary>
        [SerializeField]
        private TallenorUITweenScaleButton m_NextButton;
        /// <summary>
        /// Hint object shown during FTUE to draw the player to the DIY category.
        /// </summary>
        [SerializeField]
        private GameObject diyDressPos;
        [SerializeField]
        private Image m_BackButtonImage;
        [SerializeField]
        private GameObject m_BackButton;
        [SerializeField]
        private CCGuideManager m_GuideManager;

        #endregion

        #region Member Variables

        bool isDressChanged = false; // added this to detect the change of skin ,328 add statistics

        // Dragging
        bool m_RecordTouch;
        /// <summary>
        /// Cached in initCharacter and used only by DragCamera; the other methods read Camera.main
        /// each time.
        /// </summary>
        Camera m_MainCamera;
        /// <summary>
        /// Far end of the zoom range; initCharacter starts the camera here, and pinch clamps each
        /// axis between this and GetNearPos().
        /// </summary>
        Vector3 m_CameraFarPos = new Vector3(-0.93f, 1.74f, 5.0f);
        /// <summary>
        /// Default near end of the zoom range; the "shoes" category swaps in m_Camera_Pos_Shoes
        /// instead.
        /// </summary>
        Vector3 m_CameraNearPos = new Vector3(-0.82f, 1.86f, 2.5f);
        Vector3 m_Camera_Pos_Shoes = new Vector3(-0.82f, 0.84f, 3.23f);
        Vector3 m_Camera_Pos_Acessory = new Vector3(-0.82f, 1.738545f, 3.23f);
        Vector3 m_Camera_Pos_Skirt = new Vector3(-0.432f, 1.85f, 2.916f);

        /// <summary>
        /// Rotation the character tweens back to whenever a category or item is clicked.
        /// </summary>
        Vector3 m_CharOriAngle = new Vector3(0f, 0f, 0f);
        /// <summary>
        /// Vertical pan limits at full zoom-in; CheckCameraPosY narrows them as the camera moves
        /// toward the far z.
        /// </summary>
        float Drag_Max_Y = 1.86f;
        float Drag_Min_Y = 0.75f;

        /// <summary>
        /// Far minus near, the line pinch moves along; with the default near it is (-0.11, -0.12,
        /// 2.5), and ResetCameraDir recomputes it per category.
        /// </summary>
        Vector3 m_CameraMoveDir;
        /// <summary>
        /// Both origin values are captured after the camera is moved to the far position, so
        /// returning to origin means returning to the far framing.
        /// </summary>
        Vector3 m_CameraOriginPos;
        Vector3 m_CameraOriginAngles;
        /// <summary>
        /// Last clicked category ID; GetNearPos and the camera reset compare it to the exact
        /// strings "shoes" and "accessories".
        /// </summary>
        string m_CurCategory;

        /// <summary>
        /// FTUE flags that let the delayed DIY hint check whether it is still wanted when its timer
        /// fires.
        /// </summary>
        bool isDressedDiy = false;
        bool isCurCatagoryDiy = false;

        /// <summary>
        /// Holds the one live dress-up particle effect, so a new effect destroys the old one first.
        /// </summary>
        GameObject particalParent;

        /// <summary>
        /// A drag or pinch that begins on this collider (as seen by the UI camera) is ignored until
        /// that gesture ends.
        /// </summary>
        [SerializeField]
        private Collider m_UICollider;
        bool isUGUITouched;
        /// <summary>
        /// Chosen once when a drag begins and kept for the whole drag, so one drag never mixes
        /// rotating and panning.
        /// </summary>
        bool m_IsDragRotating;

        #endregion
        #region Events

        [Inject]
        public TallenorDressupData dressupData { get; set; }

        [Inject]
        public TallenorDressupCategoryBtnClickSignal categoryBtnClickSignal { get; set; }
        [Inject]
        public TallenorDressupItemBtnClickSignal itemBtnClickSignal { get; set; }
        [Inject]
        public GameGlobalData m_GameData { get; set; }

        [Inject]
        public GoldUpdateSignal mGoldUpdateSignal { get; set; }

        [Inject]
        public DragGestureSignal dragGestureSignal { get; set; }

        [Inject]
        public PinchGestureSignal pinchGestureSignal { get; set; }
        #endregion

        #region MonoBehaviour

        /// <summary>
        /// Multitouch is needed for pinch; the previous setting is kept in m_RecordTouch and put
        /// back in PlayEnd.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            m_RecordTouch = Input.multiTouchEnabled;
            Input.multiTouchEnabled = true;
            SetStyingSceneType(GLDStatisticsFlagType.DressUp);
            // In contest preparation, back leads to the contest scene, so the back button gets a
            // different icon.
            if (ContestData.InReady)
            {
                TallenorSprite.SetSprite(m_BackButtonImage, "ico_prev", true);
            }

            CheckFirstGuide();
        }

        #endregion

        #region Override
        protected override void AddListeners()
        {
            base.AddListeners();
            categoryBtnClickSignal.AddListener(OnCategoryBtnClick);
            itemBtnClickSignal.AddListener(OnItemBtnClick);
            dragGestureSignal.AddListener(OnSceneDrag);
            pinchGestureSignal.AddListener(OnScenePinch);
        }

        /// <summary>
        /// Unhooks the same four handlers that AddListeners hooked, before the base class unhooks
        /// its own.
        /// </summary>
        protected override void RemoveListeners()
        {
            categoryBtnClickSignal.RemoveListener(OnCategoryBtnClick);
            itemBtnClickSignal.RemoveListener(OnItemBtnClick);
            dragGestureSignal.RemoveListener(OnSceneDrag);
            pinchGestureSignal.RemoveListener(OnScenePinch);
            base.RemoveListeners();
        }

        protected override void AddSceneLock()
        {
            base.AddSceneLock();
        }

        protected override void OnUnLock()
        {
            base.OnUnLock();
        }
        #endregion

        #region Protect Method
        /// <summary>
        /// The camera must be moved to the far position before the origin position and angles are
        /// read, or a category reset would return it somewhere else.
        /// </summary>
        protected override void initCharacter()
        {
            base.initCharacter();


            m_MainCamera = Camera.main;
            m_MainCamera.transform.localPosition = m_CameraFarPos;

            m_CameraOriginPos = m_MainCamera.transform.position;
            m_CameraOriginAngles = m_MainCamera.transform.eulerAngles;

            // Worked example: (-0.93, 1.74, 5.0) minus (-0.82, 1.86, 2.5) gives (-0.11, -0.12,
            // 2.5).
            m_CameraMoveDir = m_CameraFarPos - m_CameraNearPos;

            m_CurRole.gameObject.SetActive(true);



            // The UI control needs m_SceneID, which the base class sets in its own initCharacter
            // called above.
            GetComponent<TallenorDressupUIControl>().Init(m_SceneID);

            m_CurRole.Animation.SetAnimationData(new DressupAnimationData());
            m_CurRole.Animation.SetAnimatorController("dress_player_animator");

            m_CurRole.Animation.Play("standby");

            m_CurRole.Animation.SetCrossEnable(false);
            m_CurRole.Animation.SetAutoSwithEnable(true);

            // Adjust character position
            m_CurRole.transform.localEulerAngles = new Vector3(0f, -8.23f, 0f);
            m_CurRole.transform.localPosition = new Vector3(-0.701f, 0.184f, 1.224f);




            m_CurRole.transform.GetComponentInChildren<TallenorRoleShadow>().EnableFollowFreezeY(0.003f);




        }

        /// <summary>
        /// Undoes the dress-up staging: the character's pose is zeroed, modals are closed, the
        /// guide flag is cleared and the recorded multitouch setting is restored.
        /// </summary>
        protected override void PlayEnd()
        {
            base.PlayEnd();



            m_CurRole.transform.localPosition = Vector3.zero;

            m_CurRole.transform.localEulerAngles = Vector3.zero;

            m_MainController.popManager.CloseAllModals();

            // The scene uses 0.003 for the shadow in initCharacter; it is set back to 0.01 here
            // when dress-up ends.
            m_CurRole.transform.GetComponentInChildren<TallenorRoleShadow>().EnableFollowFreezeY(0.01f);

            // FindObjectOfType returns a single object, so only one leftover effect is destroyed
            // here; any others still destroy themselves on their own timers.
            if (FindObjectOfType<ParticleDestroy>() != null)
            {
                Destroy(FindObjectOfType<ParticleDestroy>().gameObject);
            }
            TallenorDressupData.isInGuide = false;
            Input.multiTouchEnabled = m_RecordTouch;
        }


        /// <summary>
        /// The completion mark comes first, so it is recorded even when the click leaves the scene
        /// at once.
        /// </summary>
        protected override void OnButtonClickWithButtonId(TallenorUINormalButton button, TallenorUIButtonID buttonID)
        {
            if (isDressChanged)
            {
                this.MarkStylingSceneCompleted();
            }

            // In contest preparation, Complete jumps straight to the contest and skips the base
            // handling.
            if (ContestData.InReady && buttonID == TallenorUIButtonID.Common_Complete)
            {
                ZenmeNia.TallenorMainController.EnterScene(TallenorSceneID.Contest);
                return;
            }
            else if (buttonID == TallenorUIButtonID.Common_Complete)
            {
                m_GuideManager.HideHandClick();
                // Advances the game flow only from step 2 to 3; any other step is left as it is.
                if (gameRecordStateModel.GameFlowStep == 2)
                {
                    gameRecordStateModel.GameFlowStep = 3;
                }
            }


            base.OnButtonClickWithButtonId(button, buttonID);

        }

        protected override void OnBackButtonClick()
        {
            if (isDressChanged)
            {
                this.MarkStylingSceneCompleted();
            }

            // During FTUE, back does nothing after the completion mark; CheckFirstGuide also hides
            // the back button then.
            if (!gameRecordStateModel.IsFTUEFinished)
            {
                return;
            }

            if (ContestData.InReady)
            {
                ZenmeNia.TallenorMainController.EnterScene(TallenorSceneID.Contest);
            }
            else
            {
                base.OnBackButtonClick();
            }
        }


        /// <summary>
        /// For a player who has not finished FTUE, puts on the starter dress, hides back and shows
        /// the DIY hint.
        /// </summary>
        private void CheckFirstGuide()
        {
            if (!gameRecordStateModel.IsFTUEFinished)
            {
                roleControl.CurRole.Dress.AddDressItem("dress_001_001");
                m_BackButton.SetActive(false);
                diyDressPos.SetActive(true);
            }
        }

        protected override void EnterNextScene()
        {
            if (isDressChanged)
            {
                this.MarkStylingSceneCompleted();
            }

            // The guide flag routes the player to the map instead of the base class's next scene.
            if (TallenorDressupData.isInGuide)
            {
                ZenmeNia.TallenorMainController.EnterScene(TallenorSceneID.Map);
            }
            else
            {

                base.EnterNextScene();
            }

        }
        #endregion

        #region Category&Item Button

        /// <summary>
        /// During FTUE, any category ID containing "diy" schedules the hint to show after 2
        /// seconds, and any other category hides it. The callback checks both flags again, so
        /// switching away or wearing a DIY item within those 2 seconds keeps the hint hidden.
        /// </summary>
        void OnCategoryBtnClick(TallenorDressupCategoryButton button)
        {


            if (!gameRecordStateModel.IsFTUEFinished)
            {
                if (!button.DressupCategoryData.CategoryID.Contains("diy"))
                {
                    diyDressPos.SetActive(false);
                    isCurCatagoryDiy = false;
                }
                else
                {
                    isCurCatagoryDiy = true;
                    if (!isDressedDiy)
                    {
                        StartCoroutine(TallenorWait.WaitForTime(2.0f, () =>
                            {
                                if (isCurCatagoryDiy && !isDressedDiy)
                                {
                                    diyDressPos.SetActive(true);
                                }
                            }));
                    }
                   

                }
                
            }

            // m_CurCategory is set before the reset because GetNearPos inside it reads the new
            // category.
            m_CurCategory = button.DressupCategoryData.CategoryID;
            ResetCameraAndCharaceter(m_CurCategory);


        }

        void OnItemBtnClick(TallenorDressupItemButton button)
        {
            // Wearing a DIY item during FTUE ends the hint and moves the guide hand to the next
            // button.
            if (!gameRecordStateModel.IsFTUEFinished && button.DressupItemData.id.Contains("diy"))
            {
                isDressedDiy = true;
                diyDressPos.SetActive(false);
                m_GuideManager.ShowHandClick(m_NextButton.transform.position);
            } 

            // The item's parent holder ID is used as the category, so the camera frames the item
            // the same way as its category.
            string categoryID = button.DressupItemData.LinkedDressItemHolder.ParentHolder.id;

            ResetCameraAndCharaceter(categoryID);

            #region statistics 
            if (!isDressChanged)
            {
                isDressChanged = true;
            }

            #endregion

        }

        /// <summary>
        /// Picks a particle prefab by the first matching substring of the item ID, so an ID with
        /// both "top" and "bottom" gets the top effect.
        /// </summary>
        public void PlayEffect(string id)
        {
            string par = string.Empty;

            if (id.Contains("top"))
            {
                par = "Particle_top";
            }
            else if (id.Contains("bottom"))
            {
                par = "particle_bottom";
            }
            else if (id.Contains("sock"))
            {
                par = "particle_bottom";
            }
            else if (id.Contains("shoe"))
            {
                par = "Particle_shoes";
            }
            else if (id.Contains("necklace") || id.Contains("earring") || id.Contains("glasses"))
            {
                par = "Particle_accessories";
            }

            // Runs once per renderer of the item. An item with several renderers replaces the
            // effect and plays the click sound once for each renderer, and an item with none does
            // neither.
            ZenmeNia.TallenorDressItemModelSet dressItemSet = roleControl.CurRole.Dress.GetDressItem(id);
            dressItemSet.ItemRenderers.ForEach(delegate (SkinnedMeshRenderer smr)
            {
                // IDs containing "dress" or "diy" override the choice above with the suit effect,
                // loaded through TallenorLoad rather than Resources.
                if (id.Contains("dress")|| id.Contains("diy"))
                {
                    if (particalParent != null)
                    {
                        GameObject.Destroy(particalParent);
                    }
                    particalParent = TallenorLoad.Instantiate("Particle_suit");
                }
                else if (par != string.Empty)
                {
                    if (particalParent != null)
                    {
                        GameObject.Destroy(particalParent);
                    }

                    particalParent = Instantiate(Resources.Load(par)) as GameObject;
                }
                TallenorAudioID mAudioID = TallenorAudioID.Button_Click_07;


                TallenorAudio.PlaySound(mAudioID, false);


                 
            });

        }

        #endregion

        #region Drag ,pinch & rotate
        void OnSceneDrag(DragGesture pDragGesture)
        {
            switch (pDragGesture.Phase){
                // The dominant axis of the first movement decides the mode. Equal x and y deltas
                // count as a vertical pan, and rotating stops any character tween already running.
                case ContinuousGesturePhase.Began:
                    {
                        isUGUITouched = CCCollider.IsTouchCollider(ZenmeNia.TallenorMainController.UICamera, m_UICollider);
                        m_IsDragRotating = Mathf.Abs(pDragGesture.DeltaMove.x) > Mathf.Abs(pDragGesture.DeltaMove.y);
                        if (m_IsDragRotating)
                        {
                            CCAction.Stop(m_CurRole.gameObject);
                        }
                       
                    }
                    break;
                case ContinuousGesturePhase.Updated:
                    {
                        // Updates are also skipped while the character is still tweening, such as
                        // after a category reset.
                        if (!isUGUITouched && !LeanTween.isTweening(m_CurRole.gameObject))
                        {
                            if (m_IsDragRotating)
                            {
                                // Worked example: an x delta of 20 turns the character -10 degrees
                                // about Y.
                                m_CurRole.transform.Rotate(0f, -pDragGesture.DeltaMove.x * 0.5f, 0f);
                            }
                            else
                            {
                                DragCamera(pDragGesture.DeltaMove.y);
                            }
                        }
                    }
                    break;
                case ContinuousGesturePhase.Ended:
                    {
                        isUGUITouched = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// Pinch moves the camera along m_CameraMoveDir, clamps each axis between the current near
        /// position and the far position, then re-limits the height.
        /// </summary>
        void OnScenePinch(PinchGesture pPinchGesture)
        {
            switch (pPinchGesture.Phase)
            {
                case ContinuousGesturePhase.Began:
                    {
                        isUGUITouched = CCCollider.IsTouchCollider(ZenmeNia.TallenorMainController.UICamera, m_UICollider);
                        if (!isUGUITouched)
                        {
                            // Stops camera tweens, such as a category reset, so they do not fight
                            // the pinch.
                            CCAction.Stop(Camera.main.gameObject);
                        }
                    }
                    break;
                case ContinuousGesturePhase.Updated:
                    {
                        if (!isUGUITouched)
                        {
                            float deltaAngleAbs = Mathf.Abs(Camera.main.transform.eulerAngles.x - m_CameraOriginAngles.x);
                            // Any pitch left over from a category framing is tweened back to the
                            // origin pitch over 0.2 s.
                            if (deltaAngleAbs > 0.0f)
                            {
                                // if pinch, reset camera's angle when moving it back, so the defaut angle is not changed when dragging
                                CCAction.RotateToX(Camera.main.gameObject, m_CameraOriginAngles.x, 0.2f, LeanTweenType.linear);
                            }

                            Vector3 camera_near_pos = GetNearPos();
                            Vector3 p = Camera.main.transform.localPosition;
                            // Subtracting means a positive delta moves the camera toward the near
                            // end. Worked example: delta 10 at 0.02 s per frame gives 0.03, so
                            // with the default direction z drops by 0.075.
                            p = p - (m_CameraMoveDir * pPinchGesture.Delta * Time.deltaTime * 0.15f);
                            p.x = CheckValue(p.x, camera_near_pos.x, m_CameraFarPos.x);
                            p.y = CheckValue(p.y, camera_near_pos.y, m_CameraFarPos.y);
                            p.z = CheckValue(p.z, camera_near_pos.z, m_CameraFarPos.z);
                            Camera.main.transform.position = p;
                            CheckCameraPosY();
                        }
                    }
                    break;
                case ContinuousGesturePhase.Ended:
                    {
                        isUGUITouched = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// The camera height goes down by DeltaY × frame time × 0.08, then CheckCameraPosY clamps
        /// it.
        /// </summary>
        void DragCamera(float DeltaY)
        {
            float p = m_MainCamera.transform.position.y;
            p = p - DeltaY * Time.deltaTime * 0.08f;
            CCPosition.Set_Y(m_MainCamera.transform, p);
            CheckCameraPosY();
        }

        Vector3 GetNearPos()
        {
            Vector3 near_pos = m_CameraNearPos;
            if (m_CurCategory == "shoes")
            {
                near_pos = m_Camera_Pos_Shoes;
            }
            return near_pos;
        }

        /// <summary>
        /// The ratio is 0 at the far z (5.0) and 1 at the default near z (2.5). The upper limit
        /// runs from 1.74 to 1.86 and the lower limit from 1.74 to 0.75, so at full zoom-out the
        /// camera cannot pan at all. Worked example: z 3.75 gives a ratio of 0.5, a maximum of 1.80
        /// and a minimum of 1.245. The default near z is used even for shoes.
        /// </summary>
        void CheckCameraPosY()
        {
            float current_z_ratio = (m_CameraFarPos.z - Camera.main.transform.position.z) / (m_CameraFarPos.z - m_CameraNearPos.z);
            float camera_y = Camera.main.transform.position.y;
            float max_diff = Drag_Max_Y - Drag_Min_Y;
            float max_camera_pos_y = Drag_Max_Y - (1.0f - current_z_ratio) * (Drag_Max_Y - m_CameraFarPos.y);
            float min_camera_pos_y = max_camera_pos_y - (max_diff * current_z_ratio);
            camera_y = Mathf.Clamp(camera_y, min_camera_pos_y, max_camera_pos_y);
            CCPosition.Set_Y(Camera.main.transform, camera_y);
        }

        /// <summary>
        /// Recomputes the pinch direction for the category, tweens the character back to
        /// m_CharOriAngle, then moves the camera over 0.8 s. For "shoes" and "accessories" the
        /// camera keeps its current rotation. Any other category returns the camera to its origin
        /// position and angles.
        /// </summary>
        void ResetCameraAndCharaceter(string category)
        {
            ResetCameraDir();
            Vector3 look_at_dir = Camera.main.transform.position;
            look_at_dir.y = m_CurRole.transform.position.y;
            Quaternion cur_q = Quaternion.LookRotation(look_at_dir - m_CurRole.transform.position);
            CCAction.RotateTo(m_CurRole.gameObject, m_CharOriAngle, 0.8f, LeanTweenType.linear);

            // reset camera
            if (category == "shoes")
            {
                CCAction.Move(Camera.main.gameObject, m_Camera_Pos_Shoes, 0.8f, LeanTweenType.easeInOutQuad);

            }
            else if (category == "accessories")
            {
                CCAction.Move(Camera.main.gameObject, m_Camera_Pos_Acessory, 0.8f, LeanTweenType.easeInOutQuad);
            }
            else
            {
                CCAction.Move(Camera.main.gameObject, m_CameraOriginPos, 0.8f, LeanTweenType.easeInOutQuad);
                CCAction.RotateTo(Camera.main.gameObject, m_CameraOriginAngles, 0.8f, LeanTweenType.easeInOutQuad);

               
            }
        }

        void ResetCameraDir()
        {
            m_CameraMoveDir = m_CameraFarPos - GetNearPos();
        }

        /// <summary>
        /// The bounds may come in either order; for example, the default near y of 1.86 is above
        /// the far y of 1.74, so they are sorted before clamping.
        /// </summary>
        float CheckValue(float value, float x, float y)
        {
            float minValue, maxValue;
            if (x > y)
            {
                minValue = y;
                maxValue = x;
            }
            else
            {
                minValue = x;
                maxValue = y;
            }
            value = Mathf.Clamp(value, minValue, maxValue);
            return value;
        }

        /// <summary>
        /// Replaying the current animation is skipped so it does not restart.
        /// </summary>
        private void PlayCharacterAnimation(CCAnimationData animData)
        {
            if (animData != m_CurRole.Animation.CurrAnimData)
            {
                m_CurRole.Animation.Play(animData);
            }
        }

        public void MakeCharacterFaceToCamera()
        {
            CCAction.Stop(m_CurRole.gameObject);
            // Zeroing y keeps the turn to yaw only.
            Vector3 dir = Camera.main.transform.position - m_CurRole.transform.position;
            dir.y = 0f;
            Quaternion look_rot = Quaternion.LookRotation(dir);
            float angle_diff = Quaternion.Angle(m_CurRole.transform.rotation, look_rot);
            // The tween lasts angle/360 seconds, so a 90 degree turn takes 0.25 s; differences of
            // 0.1 degree or less are skipped.
            if (angle_diff > 0.1f)
            {
                LeanTween.rotateY(m_CurRole.gameObject, look_rot.eulerAngles.y, angle_diff / 360.0f).setEase(LeanTweenType.easeOutQuad);
            }
        }

        private void ZoomCameraToCharacter(bool zoomIn)
        {
            Transform cameraTrans = Camera.main.transform;
            CCAction.Stop(cameraTrans.gameObject);
            Vector3 targetPos = zoomIn ? m_CameraNearPos : m_CameraFarPos;
            float dis = Vector3.Distance(targetPos, cameraTrans.localPosition);
            if (dis > 0.01f)
            {
                // The camera moves at 0.25 units per second; the full far-to-near distance of
                // about 2.505 takes about 10 s.
                LeanTween.moveLocal(cameraTrans.gameObject, targetPos, dis / 0.25f).setEase(LeanTweenType.easeOutQuad);
            }
        }
        #endregion

    }

}
