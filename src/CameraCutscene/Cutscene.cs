/*
 * Holds one serialized camera move between two CameraPoints, with a target transform and an exit
 * time, plus the base lifecycle that subclasses extend. Init stores the owning control, Prepare
 * clears the will-end flag, and Run ends at once and then calls the end action. OnExitTimeReached
 * tells the owner at most once per Prepare, whether a subclass raises it early or End raises it.
 * CutsceneFromToPoint is the serializable from/to pair used as the request key.
 */
using ZenmeNia;
using System;
using UnityEngine;

namespace CameraCutscene
{
    [Serializable]
    public class Cutscene
    {
        [SerializeField]
        private string _id;

        [SerializeField]
        private CutsceneFromToPoint _fromToPoint;

        [SerializeField]
        private Transform _targetTrans;

        public string ID { get { return _id; } }
        public CameraPoint FromPoint { get { return _fromToPoint.From; } }
        public CameraPoint ToPoint { get { return _fromToPoint.To; } }
        public Transform TargetTrans { get { return _targetTrans; } }

        /// <summary>
        /// Time left in a subclass's playback at which the owner is told the cutscene will end; the
        /// base Run never reads it.
        /// </summary>
        [SerializeField]
        private float _exitTime = 1.0f;
        public float ExitTime { get { return _exitTime; } }

        protected CutsceneControl Owner;
        /// <summary>
        /// Reset by Prepare; keeps CutsceneWillEnd to one call per run.
        /// </summary>
        private bool _isExitTimeReached;

        public virtual void Init(CutsceneControl control)
        {
            Owner = control;
        }

        public virtual void Prepare()
        {
            _isExitTimeReached = false;
        }

        public virtual void End()
        {
            OnExitTimeReached();
        }

        protected void OnExitTimeReached()
        {
            if (_isExitTimeReached)
            {
                return;
            }
            _isExitTimeReached = true;

            Owner.CutsceneWillEnd(this);
        }

        public virtual void Run(Action endAction)
        {
            End();

            if (endAction != null)
            {
                endAction();
            }
        }
    }

    [Serializable]
    public class CutsceneFromToPoint : TallenorRange<CameraPoint>
    {
        public CutsceneFromToPoint(CameraPoint from, CameraPoint to) : base(from, to) { }
    }
}
