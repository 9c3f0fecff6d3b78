/*
 * Plays one animation clip on an avatar's Animator and tells the owner unit shortly before and
 * exactly at the end. Init must run first: it takes the owner's Animator and gives it a new
 * AnimatorOverrideController built on _baseAnimController. Play loads the named clip from the anim
 * data's resource folder into the _clipOriginalName slot and restarts the _clipStateName state
 * from time 0. A coroutine then counts down the clip length scaled by _playSpeed. OnDestroy
 * destroys the runtime controller.
 */
using UnityEngine;
using System.Linq;
using ZenmeNia;
using System.Collections;
using System;

namespace Game.DIY.Video {
    public class DIYVideoAvatarPlayer : MonoBehaviour {

        [SerializeField]
        private RuntimeAnimatorController _baseAnimController;

        [SerializeField]
        private string _clipOriginalName = "play";
        [SerializeField]
        private string _clipStateName = "play";
        [SerializeField]
        private float _playSpeed = 1f;
        [SerializeField]
        private float _endTime = 0.5f;

        private DIYVideoPlayAvatarUnit _owner;
        private Animator _avatarAnim;

        public void Init(DIYVideoPlayAvatarUnit owner) {
            _owner = owner;
            _avatarAnim = owner.RoleAnim;

            InitAnimController(_avatarAnim);
        }

        private void OnDestroy() {
            CleanAnimController(_avatarAnim);
        }

        private void InitAnimController(Animator animator) {
            if (animator == null) {
                return;
            }

            // Each avatar gets its own override controller, so replacing a clip here never changes
            // the shared base controller asset.
            animator.runtimeAnimatorController = new AnimatorOverrideController(_baseAnimController); ;
        }

        private void CleanAnimController(Animator animator) {
            if (animator == null) {
                return;
            }
            // The controller was created at runtime, so it is destroyed explicitly here.
            Destroy(animator.runtimeAnimatorController);
            animator.runtimeAnimatorController = null;
        }

        public void Play(string clipName, DIYVideoAvatarAnimData animData) {
            float length = LoadAnimClips(clipName, animData);
            PlayAnim(length);
        }

        private float LoadAnimClips(string clipName, DIYVideoAvatarAnimData animData) {
            // A missing entry or empty ClipNames gives length 0. Play still restarts the state,
            // and WaitForPlay then fires will-end and end together after one frame.
            if (animData == null || animData.ClipNames.Count <= 0) {
                return 0;
            }

            float length = this.LoadClipToAnim(clipName, animData.AssetPath, _avatarAnim);
            return length;
        }

        private float LoadClipToAnim(string clipName, string assetPath, Animator animator) {
            var overrideController = animator.runtimeAnimatorController as AnimatorOverrideController;
            if (overrideController == null) {
                return 0;
            }

            // Loads every clip under assetPath and picks the first whose name matches clipName
            // exactly.
            var clips = Resources.LoadAll<AnimationClip>(assetPath);
            var clip = clips.FirstOrDefault(c => c.name == clipName);
            if (clip == null) {
                Debug.LogError(clipName + " NOT found.");
            }
            overrideController[_clipOriginalName] = clip;

            return clip != null ? clip.length : 0;
        }

        private void PlayAnim(float animLength) {
            _avatarAnim.speed = _playSpeed;
            _avatarAnim.Play(_clipStateName, 0, 0);

            // The wait is in real seconds, so it is divided by the playback speed. For example, a
            // 2 s clip at speed 2 waits 1 s.
            this.StartCoroutine(this.WaitForPlay(animLength / _playSpeed));
        }

        private IEnumerator WaitForPlay(float waitTime) {
            // The will-end notice fires when the remaining time drops to min(_endTime, half the
            // wait). A 3 s wait warns at 0.5 s left; a 0.6 s wait warns at 0.3 s left.
            float endTime = Mathf.Min(_endTime, waitTime / 2);
            bool ending = false;
            // The do-while always waits at least one frame. The ending flag makes PlayWillEnd fire
            // once and always before PlayEnd.
            do {
                yield return new WaitForEndOfFrame();
                waitTime -= Time.deltaTime;
                if (ending || waitTime > endTime) {
                    continue;
                }
                this.PlayWillEnd();
                ending = true;
            } while (waitTime > 0);
            this.PlayEnd();
        }

        private void PlayWillEnd() {
            _owner.OnPlayerWillEnd();
        }

        private void PlayEnd() {
            _owner.OnPlayerEnd();
        }
    }
}
