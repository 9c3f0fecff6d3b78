/*
 * Fades a UI mask to opaque, attaches the camera to the target at full cover, then fades back out
 * before ending. Prepare keeps the mask's current alpha, so a fade cut short midway resumes from
 * its present opacity. End cancels the tweens and hides the mask, and CutsceneControl may swap the
 * mask through FadeMask.
 */
using ZenmeNia;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace CameraCutscene
{
    [Serializable]
    public class FadeTransition : Transition
    {
        [Header("Mask")]
        [SerializeField]
        private Color _fadeColor = Color.white;

        [SerializeField]
        private Graphic _fadeMask;
        public Graphic FadeMask { get { return _fadeMask; } set { _fadeMask = value; } }

        public override void Prepare(Camera targetCamera, Transform toTrans)
        {
            base.Prepare(targetCamera, toTrans);

            var fadeColor = _fadeColor;
            fadeColor.a = _fadeMask.color.a;
            _fadeMask.color = fadeColor;
            _fadeMask.enabled = true;
        }

        public override void End()
        {
            LeanTween.cancel(_fadeMask.rectTransform);

            _fadeMask.enabled = false;

            base.End();
        }

        public override void Run(Action<Transition> endAction)
        {
            LeanTween.cancel(_fadeMask.rectTransform);

            // Fade-in time scales with the opacity still missing: with Duration 1 and the mask at
            // alpha 0.5 it takes 0.25 s, and the fade-out then takes 0.5 s.
            var remainDuration = (1.0f - _fadeMask.color.a) * Duration / 2;
            LeanTween.alpha(_fadeMask.rectTransform, 1.0f, remainDuration).setOnComplete(
                () =>
                {
                    OnTransitionIn();

                    LeanTween.alpha(_fadeMask.rectTransform, 0.0f, Duration / 2.0f).setOnComplete(
                        () =>
                        {
                            base.Run(endAction);
                        });
                });
        }
    }
}
