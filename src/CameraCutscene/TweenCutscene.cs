/*
 * Plays a camera move authored as LeanTween visual components under a rig of nested transforms.
 * Init turns off their autoplay, restart and repeat, takes the latest group end time as the
 * duration, and records the rig's start pose. Prepare restores that pose before each run. Run
 * drives the tweens from a coroutine on the owning control and calls the base Run when they
 * finish, raising the will-end notice once the estimated time left reaches ExitTime.
 */
using ZenmeNia;
using DentedPixel.LTEditor;
using System;
using System.Collections;
using UnityEngine;

namespace CameraCutscene
{
    [Serializable]
    public class TweenCutscene : Cutscene
    {
        [SerializeField]
        private GameObject _tweenRootGo;

        private LeanTweenVisual[] _visuals;
        private float _duration;

        private Vector3 _startPos;
        private Vector3 _startAngles;

        public override void Init(CutsceneControl control)
        {
            base.Init(control);

            _visuals = _tweenRootGo.GetComponentsInChildren<LeanTweenVisual>();
            _duration = 0.0f;
            foreach(var visual in _visuals)
            {
                visual.playOnStart = false;
                visual.restartOnEnable = false;
                visual.repeat = false;

                foreach(var tweenGroup in visual.groupList)
                {
                    _duration = Mathf.Max(_duration, tweenGroup.endTime);
                }
            }

            var tran = _tweenRootGo.transform;
            _startPos = tran.localPosition;

            // The rig is read as root, first child and that child's first child: the root holds
            // position, the child the yaw and the grandchild the pitch; roll is not recorded.
            tran = tran.GetChild(0);
            _startAngles.y = tran.localEulerAngles.y;

            tran = tran.GetChild(0);
            _startAngles.x = tran.localEulerAngles.x;
            _startAngles.z = 0.0f;
        }

        public override void Prepare()
        {
            var tran = _tweenRootGo.transform;
            tran.localPosition = _startPos;

            tran = tran.GetChild(0);
            var angles = tran.localEulerAngles;
            angles.y = _startAngles.y;
            tran.localEulerAngles = angles;

            tran = tran.GetChild(0);
            angles = tran.localEulerAngles;
            angles.x = _startAngles.x;
            tran.localEulerAngles = angles;

            base.Prepare();
        }

        public override void Run(Action endAction)
        {
            // Only one coroutine drives the rig, so a previous run is stopped before a new one
            // starts.
            if (_tweenEnumerator != null)
            {
                Owner.StopCoroutine(_tweenEnumerator);
            }

            _tweenEnumerator = TallenorWait.WaitForYield(RunTween(),
                () =>
                {
                    base.Run(endAction);
                });
            Owner.StartCoroutine(_tweenEnumerator);
        }

        private IEnumerator _tweenEnumerator;

        private IEnumerator RunTween()
        {
            foreach(var visual in _visuals)
            {
                visual.start(null);
            }

            // An estimate based on the latest group end: with a 3 s duration and an ExitTime of 1,
            // the owner is notified after about 2 s, while the loop itself runs until LeanTween
            // reports no tween on the rig root.
            var remainingTime = _duration;
            do
            {
                yield return new WaitForEndOfFrame();
                remainingTime -= Time.deltaTime;

                if(remainingTime <= ExitTime)
                {
                    OnExitTimeReached();
                }
            }
            while (LeanTween.isTweening(_tweenRootGo));

            _tweenEnumerator = null;
        }
    }
}
