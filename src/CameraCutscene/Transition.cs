/*
 * Base transition. Init stores the owning control, Prepare records the camera and target, and Run
 * ends at once and hands itself to the end action. OnTransitionIn attaches the camera to the
 * target through SetParent and tells the owner, at most once per Prepare. End forces that step if
 * it has not happened and then releases the camera, so a transition cut short still leaves the
 * camera at its target.
 */
using ZenmeNia;
using System;
using UnityEngine;

namespace CameraCutscene
{
    [Serializable]
    public class Transition
    {
        [SerializeField]
        private string _id;
        public string Id { get { return _id; } }

        [SerializeField]
        private float _duration = 1.0f;
        public float Duration { get { return _duration; } }

        private Transform _toTrans;
        public Transform ToTrans { get { return _toTrans; } }

        protected CutsceneControl Owner;
        protected Camera TargetCamera;
        private bool _inActionTriggered;

        public int RunId { get; set; }

        public virtual void Init(CutsceneControl control)
        {
            Owner = control;
        }

        public virtual void Prepare(Camera targetCamera, Transform toTrans)
        {
            TargetCamera = targetCamera;
            _toTrans = toTrans;
            _inActionTriggered = false;
        }

        public virtual void End()
        {
            // A transition that was never prepared or has already ended does nothing here, so a
            // second End has no effect.
            if (TargetCamera == null)
            {
                return;
            }

            OnTransitionIn();

            _inActionTriggered = false;
            TargetCamera = null;
        }

        protected void OnTransitionIn()
        {
            if (_inActionTriggered)
            {
                return;
            }

            TargetCamera.SetParent(ToTrans, TallenorLoad.TransStayOption.Non);
            _inActionTriggered = true;

            Owner.TransitionIn(this);
        }

        public virtual void Run(Action<Transition> endAction)
        {
            End();

            if (endAction != null)
            {
                endAction(this);
            }
        }
    }
}
