/*
 * Debug overlay that shows the latest vote result and the current statistics flags at the top
 * center of the screen. It stays only when the FPS HUD debug setting is on. Each
 * GLDVoteResultGeneratedSignal replaces the text and marks the box for resizing, and OnGUI draws
 * nothing until the first result arrives.
 */
using System;
using UnityEngine;
using ZenmeNia;
using TabTale;

namespace Game.GLD
{
    public class GLDVoteResultDisplayer : GameView
    {
        #region Injects

        [Inject]
        public GLDVoteResultGeneratedSignal VoteResultGeneratedSignal { get; set; }

        [Inject]
        public GLDControl GLDControl { get; set; }

        #endregion


        #region Unity & Listeners

        protected override void Awake()
        {
            base.Awake();

            // Destroying in Awake removes the view before it can draw when the setting is off.
            if (!TallenorDebugSettingsData.Instance.IsFPSHudEnabled)
            {
                Destroy(gameObject);
                return;
            }
        }

        protected override void AddListeners()
        {
            base.AddListeners();
            VoteResultGeneratedSignal.AddListener(OnVoteResultGenerated);
        }

        protected override void RemoveListeners()
        {
            VoteResultGeneratedSignal.RemoveListener(OnVoteResultGenerated);
            base.RemoveListeners();
        }

        #endregion


        #region Result

        private void OnVoteResultGenerated(GLDVoteResultData resultData)
        {
            var flagTypes = GLDControl.StatisticsUnit.FlagTypes;
            var displayText = String.Format("place [{0}], likes [{1}]\nflags: {2}", resultData.Place, resultData.Likes, flagTypes);
            _displayContent = new GUIContent(displayText);
            _shouldUpdateRect = true;
        }

        #endregion


        #region Display

        private GUIContent _displayContent;
        private bool _shouldUpdateRect;

        /// <summary>
        /// Built on the first draw, since GUI.skin is usable only inside OnGUI; a later screen size
        /// change does not resize the font.
        /// </summary>
        private void InitStyle()
        {
            if (_displayStyle != null)
            {
                return;
            }

            // The font is 2% of screen height rounded up, with a floor of 16. For example, 1080
            // pixels gives 22, while 600 gives 12 and so becomes 16.
            var fontSize = Mathf.CeilToInt(Screen.height * 0.02f);
            _displayStyle = new GUIStyle(GUI.skin.box)
            {
                fontSize = Math.Max(fontSize, 16),
                alignment = TextAnchor.MiddleCenter,
                normal = { textColor = Color.green },
            };
        }

        private GUIStyle _displayStyle;
        private Rect _displayRect;

        private void InitRect()
        {
            if (!_shouldUpdateRect)
            {
                return;
            }

            // The width gets 4 pixels of padding, and the box is centered horizontally at the top.
            // It is recomputed only after a new result, not on a screen resize.
            _displayRect.size = _displayStyle.CalcSize(_displayContent) + new Vector2(4.0f, 0.0f);
            _displayRect.position = new Vector2((Screen.width - _displayRect.width) / 2, 0);
            _shouldUpdateRect = false;
        }

        private void OnGUI()
        {
            if (_displayContent == null)
            {
                return;
            }

            InitStyle();
            InitRect();

            GUI.Box(_displayRect, _displayContent, _displayStyle);
        }

        #endregion
    }
}
