/*
 * Controls the show and hide of a DIY step panel through a tween component found lazily among its
 * children. When no tween exists, Show and Hide run the callback at once and IsShowed reports
 * true. MinPosX gives the x position that places the panel past its edge: with a width of 300 and
 * _edgeOffset of -5, it is -305. It returns 0 when the tween's transform is not a RectTransform.
 */
using System;
using ZenmeNia;
using TabTale;
using UnityEngine;

namespace Game.DIY
{
    public class DIYStepUIControl : GameView
    {
        [SerializeField]
        private TallenorTweenShowOrHide _showOrHide;
        [SerializeField]
        private Transform m_PhotoTag;

        [SerializeField]
        private float _edgeOffset = -5;

        public Vector3 PhotoPosition => m_PhotoTag.position;
        
        public TallenorTweenShowOrHide ShowOrHide
        {
            get
            {
                if (_showOrHide == null)
                {
                    _showOrHide = GetComponentInChildren<TallenorTweenShowOrHide>();
                }

                return _showOrHide;
            }
        }

        public bool IsShowed
        {
            get
            {
                if (ShowOrHide == null)
                {
                    return true;
                }

                return ShowOrHide.IsShowed;
            }
        }

        public void Show(Action endAction = null)
        {
            if (ShowOrHide == null)
            {
                if (endAction != null)
                {
                    endAction();
                }
                return;
            }

            ShowOrHide.Show(endAction);
        }

        public void Hide(Action endAction = null)
        {
            if (ShowOrHide == null)
            {
                if (endAction != null)
                {
                    endAction();
                }
                return;
            }

            ShowOrHide.Hide(endAction);
        }

        public float MinPosX
        {
            // Reads through ShowOrHide, so it benefits from the lazy lookup.
            get
            {
                RectTransform trans = ShowOrHide.transform as RectTransform;
                if (trans == null)
                {
                    return 0;
                }
                
                return _edgeOffset - trans.sizeDelta.x;
            }
        }
    }
}
