/*
 * Base for DIY steps that work directly on the dress model: it resets the dress rotation on init
 * and, while the step is active, turns horizontal drags that start on empty space into spins of
 * the dress about its own vertical axis. The rotate target and camera are fetched lazily from the
 * owner and cached. Subclasses use RotateTargetTrans and TargetCamera to aim their tools, and they
 * can override OnDressRotateStarted to react when a spin begins.
 */
using UnityEngine;
using ZenmeNia;

namespace Game.DIY
{
    public abstract class DIYStepPaintOwner : DIYStepBase
    {
        Transform _rotateTargetTrans;
        Camera _targetCamera;
        /// <summary>
        /// Set at drag start and cleared at drag end, so every update of one drag either rotates or
        /// does not.
        /// </summary>
        bool _isDressRotating;

        protected DIYStepPaintOwner(DIYStepType stepType, CameraCutscene.CameraPoint cameraPoint)
            : base(stepType, cameraPoint, DIYTargetItemType.Final, false)
        {
        }

        public override void InitStep()
        {
            InitDressRotation();
        }

        #region Implementation of DIYStepBase
        protected override void OnStepEntered()
        {
            base.OnStepEntered();
            // Drag handling is enabled on entry and disabled on exit, so drags rotate the dress
            // only while this step is active.
            InitTouchs();
            Owner.ShowCleanButton(true);
            Owner.ShowRotateHint(RotateTargetTrans.position);
        }

        protected override void OnStepWillExit()
        {
            Owner.HideRotateHint();
            Owner.ShowCleanButton(false);
            CleanTouchs();
            base.OnStepWillExit();
        }
        #endregion

        #region Implementation of DressRotate
        [Inject]
        public TallenorTouchPriorityControl TouchPriorityControl { get; set; }

        protected Transform RotateTargetTrans
        {
            get
            {
                // Unity's overloaded null check also fetches the transform again if the cached one
                // has been destroyed.
                if (_rotateTargetTrans == null)
                {
                    _rotateTargetTrans = Owner.GetTargetItemParent(TargetItemType);
                }
                return _rotateTargetTrans;
            }
        }

        protected Camera TargetCamera
        {
            get
            {
                if (_targetCamera == null)
                {
                    _targetCamera = Owner.MainCamera;
                }
                return _targetCamera;
            }
        }

        void InitTouchs()
        {
            TouchPriorityControl.EnableGesture<DragGesture>(TallenorGestureType.Drag, OnSceneDrag);
        }

        void CleanTouchs()
        {
            TouchPriorityControl.DisableGesture<DragGesture>(TallenorGestureType.Drag, OnSceneDrag);
        }

        private void OnSceneDrag(DragGesture gesture)
        {
            switch (gesture.Phase)
            {
                case ContinuousGesturePhase.Started:
                    // A drag counts as rotation only when the raycast from its start point, out to
                    // the camera's far clip plane, returns false; a drag that starts where it
                    // returns true never rotates.
                    _isDressRotating = !(TallenorRay.RaycastByScreenPos(gesture.Position,
                        TargetCamera.farClipPlane));
                    if (_isDressRotating)
                    {
                        OnDressRotateStarted();
                    }
                    break;
                case ContinuousGesturePhase.Updated:
                    if(_isDressRotating)
                    {
                        // Horizontal movement maps to reversed yaw at 0.2 degrees per unit: a
                        // DeltaMove.x of 50 gives a rotation of -10 degrees.
                        RotateDress (-gesture.DeltaMove.x * 0.2f);
                    }
                    break;
                case ContinuousGesturePhase.Finished:
                    _isDressRotating = false;
                    break;
                default:
                    break;
            }
        }

        void InitDressRotation()
        {
            RotateTargetTrans.localRotation = Quaternion.identity;
        }

        void RotateDress(float deltaAngle)
        {            
            // Rotate defaults to Space.Self, so the turn is about the target's own Y axis.
            RotateTargetTrans.Rotate(0f, deltaAngle, 0f);
        }

        protected virtual void OnDressRotateStarted()
        {
        }
        #endregion
    }
}
