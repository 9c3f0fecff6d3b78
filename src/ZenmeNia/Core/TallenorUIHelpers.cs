/*
 * Small UI helpers: a grid layout settings holder, a CanvasGroup fade that calls back when it
 * finishes, a scroll list that sizes its content from the number of active grid children, and an
 * Image extension that loads sprites from Resources. The fade keeps one LeanTween id, so a new
 * Show or Hide cancels the running tween and starts from the current alpha.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Layout settings applied to a grid.
/// </summary>
public class GridInfo
{
    public Vector2 cellSize;
    public RectOffset padding;
    public Vector2 spacing;
}

namespace ZenmeNia
{
    /// <summary>
    /// Fades its object in (Show) or out (Hide) through a CanvasGroup over showTime, then calls back.
    /// </summary>
    public class TallenorTweenShowOrHide : MonoBehaviour
    {
        /// <summary>
        /// Showing and Hiding are the in-between states; IsShowed and IsHided become true only once
        /// the tween completes.
        /// </summary>
        private enum ShowState
        {
            Hided,
            Showing,
            Showed,
            Hiding,
        }

        [SerializeField]
        private float m_ShowTime = 0.3f;

        private ShowState m_State = ShowState.Hided;
        private CanvasGroup m_CanvasGroup;
        private int m_TweenId = -1;

        public float showTime
        {
            get { return m_ShowTime; }
        }

        public bool IsShowed
        {
            get { return m_State == ShowState.Showed; }
        }

        public bool IsHided
        {
            get { return m_State == ShowState.Hided; }
        }

        private void Awake()
        {
            m_CanvasGroup = GetComponent<CanvasGroup>();
            if (m_CanvasGroup == null)
            {
                m_CanvasGroup = gameObject.AddComponent<CanvasGroup>();
            }
            // The object starts fully transparent and click-through, matching the initial Hided
            // state.
            SetVisible(0f);
        }

        public void Show(Action onFinished)
        {
            Tween(ShowState.Showing, ShowState.Showed, 1f, onFinished);
        }

        public void Hide(Action onFinished)
        {
            Tween(ShowState.Hiding, ShowState.Hided, 0f, onFinished);
        }

        private void Tween(ShowState during, ShowState end, float alpha, Action onFinished)
        {
            // Cancelling first stops an older tween's completion callback from overwriting the
            // state set here. The new tween starts from the current alpha, so reversing midway
            // continues from where the fade was.
            LeanTween.cancel(gameObject, m_TweenId, false);
            m_State = during;
            m_CanvasGroup.blocksRaycasts = alpha > 0f;
            m_TweenId = LeanTween.value(gameObject, SetVisible, m_CanvasGroup.alpha, alpha, m_ShowTime).setOnComplete(() =>
            {
                m_State = end;
                if (onFinished != null)
                {
                    onFinished();
                }
            }).uniqueId;
        }

        /// <summary>
        /// This runs on every tween frame. Raycasts stay blocked while any alpha remains, so a
        /// panel that is fading out still catches clicks until it reaches zero.
        /// </summary>
        private void SetVisible(float alpha)
        {
            m_CanvasGroup.alpha = alpha;
            m_CanvasGroup.blocksRaycasts = alpha > 0f;
        }
    }

    /// <summary>
    /// A scroll list whose items sit under a grid; InitSize fits the grid's content to its items.
    /// </summary>
    public class TallenorScrollControl : MonoBehaviour
    {
        [SerializeField]
        private ScrollRect m_ScrollRect;

        [SerializeField]
        private GridLayoutGroup m_GridGroup;

        public ScrollRect ScrollRect
        {
            get { return m_ScrollRect; }
        }

        public GridLayoutGroup GridGroup
        {
            get { return m_GridGroup; }
        }

        /// <summary>
        /// Only active children are counted. The constraint count is taken as items per line, and a
        /// Flexible grid counts as one item per line. Example: 7 active items with constraint 3
        /// give lines = (7+2)/3 = 3, so a vertical list gets top and bottom padding plus 3 cell
        /// heights plus 2 spacings.
        /// </summary>
        public void InitSize()
        {
            int count = 0;
            foreach (Transform child in m_GridGroup.transform)
            {
                if (child.gameObject.activeSelf)
                {
                    count++;
                }
            }
            RectTransform content = m_GridGroup.GetComponent<RectTransform>();
            RectOffset padding = m_GridGroup.padding ?? new RectOffset();
            bool fixedCount = m_GridGroup.constraint != GridLayoutGroup.Constraint.Flexible;
            int perLine = fixedCount ? Mathf.Max(1, m_GridGroup.constraintCount) : 1;
            int lines = (count + perLine - 1) / perLine;
            // Only a purely horizontal ScrollRect sizes the width; every other case, including a
            // missing ScrollRect, sizes the height.
            if (m_ScrollRect != null && m_ScrollRect.horizontal && !m_ScrollRect.vertical)
            {
                float width = padding.left + padding.right + lines * m_GridGroup.cellSize.x + Mathf.Max(0, lines - 1) * m_GridGroup.spacing.x;
                content.sizeDelta = new Vector2(width, content.sizeDelta.y);
            }
            else
            {
                float height = padding.top + padding.bottom + lines * m_GridGroup.cellSize.y + Mathf.Max(0, lines - 1) * m_GridGroup.spacing.y;
                content.sizeDelta = new Vector2(content.sizeDelta.x, height);
            }
        }

        public void SetGridEnable(bool enable)
        {
            m_GridGroup.enabled = enable;
        }

        public void Clear()
        {
            Transform grid = m_GridGroup.transform;
            // The loop walks backwards because SetParent removes the child from the grid and
            // shifts later indices. Detaching before the deferred Destroy makes the child count
            // drop at once, so an InitSize in the same frame no longer counts these children.
            for (int i = grid.childCount - 1; i >= 0; i--)
            {
                Transform child = grid.GetChild(i);
                child.SetParent(null, false);
                Destroy(child.gameObject);
            }
        }
    }

    /// <summary>
    /// Sets an image's sprite from a Resources path.
    /// </summary>
    public static class TallenorSprite
    {
        /// <summary>
        /// The sprite is loaded on every call; a path Resources cannot find leaves the image with
        /// no sprite.
        /// </summary>
        public static void SetSprite(this Image image, string spritePath, bool setNativeSize = false)
        {
            image.sprite = Resources.Load<Sprite>(spritePath);
            if (setNativeSize)
            {
                image.SetNativeSize();
            }
        }
    }
}
