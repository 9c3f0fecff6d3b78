/*
 * UI base classes for showing one DIY video entry. DIYVideoUIBaseArea holds the VideoData and
 * declares Init and Clean. DIYVideoUIBaseVideoArea implements them by loading the video's cover
 * texture and title sprite, undoing both on Clean and on destroy, and showing an empty-state
 * object when there is no data. Init cleans first, so calling it again with new VideoData replaces
 * the previous cover and title.
 */
using TabTale;
using UnityEngine;
using UnityEngine.UI;

namespace Game.DIY.Video
{
    /// <summary>
    /// 基础 UIView
    /// </summary>
    public abstract class DIYVideoUIBaseArea : GameView
    {
	    protected DIYVideoUIBaseArea() { }

        public DIYVideoData VideoData { get; set; }

        public abstract void Init();

        public abstract void Clean();
    }

    public abstract class DIYVideoUIBaseVideoArea : DIYVideoUIBaseArea
    {
        [SerializeField]
        private RawImage _coverImage;
        [SerializeField]
        private Image _titleImage;
        private Texture2D _coverTexture;
        private Color _coverOriginColor;
        [SerializeField]
        private bool _useSmallCover = true;
        [SerializeField]
        private GameObject m_EmptyObj;



        protected DIYVideoUIBaseVideoArea() { }

        #region Unity
        protected override void OnDestroy()
        {
            Clean();
            base.OnDestroy();
        }
        #endregion

        public override void Init()
        {
            // Null data clears any earlier cover and title and shows the empty object instead.
            if (VideoData == null)
            {
                Clean();
                SetEmptyState();
                return;
            }
                
            Clean();
            if (m_EmptyObj != null)
                m_EmptyObj.SetActive(false);
            // The serialized _useSmallCover flag chooses between the small and the full cover
            // path.
            LoadCoverTexture(_useSmallCover ? VideoData.SmallCoverAssetPath : VideoData.CoverAssetPath);
            LoadTitleSprite(VideoData.TitleId);
        }

        public override void Clean()
        {
            UnloadCoverTexture();
            UnloadTitleSprite();
        }

        #region 视频封面

        private void LoadCoverTexture(string path)
        {
            // If loading fails, the image keeps its current texture and color, and nothing is
            // recorded for unloading.
            var texture = DIYVideoRecordData.LoadCoverTexture(path);
            if (texture == null)
                return;
            _coverTexture = texture;
            // The image's color is saved before it is forced to white, so UnloadCoverTexture can
            // restore it.
            _coverOriginColor = _coverImage.color;
            _coverImage.texture = _coverTexture;
            _coverImage.color = Color.white;
        }

        private void UnloadCoverTexture()
        {
            if (_coverTexture == null)
                return;
            _coverImage.texture = null;
            _coverImage.color = _coverOriginColor;
            // The loaded texture is destroyed on unload, not just detached from the image.
            Destroy(_coverTexture);
            _coverTexture = null;
        }

        #endregion

        #region 视频标题

        private void LoadTitleSprite(string titleId)
        {
            // 标题始终是透明的
            _titleImage.color = new Color(1f, 1f, 1f, 0f);
            // The title stays invisible when there is no title data or no sprite.
            var titleData = DIYVideoConfigData.Instance.GetTitleData(titleId);
            if (titleData == null)
                return;
            var sprite = Resources.Load<Sprite>(titleData.SpriteAssetPath);
            if (sprite == null)
                return;
            // 标题始终可见
            _titleImage.sprite = sprite;
            _titleImage.color = Color.white;
            NormalizeTitleSize();
        }

        private void UnloadTitleSprite()
        {
            // 标题始终是透明的
            _titleImage.sprite = null;
            _titleImage.color = new Color(1f, 1f, 1f, 0f);
        }

        private void NormalizeTitleSize()
        {
            // Sizes the title by the ratio of its sprite's pixel size to the root canvas rect. The
            // title is centered horizontally and kept around its current vertical anchor center.
            var parentRect = _titleImage.canvas.transform as RectTransform;
            // Does nothing when the canvas transform is not a RectTransform.
            if (parentRect == null)
                return;
            var titleSize = _titleImage.sprite.rect.size;
            var parentSise = parentRect.sizeDelta;
            // For example, a 400 by 100 sprite on an 800 by 1600 canvas gives ratios 0.5 and
            // 0.0625. The x anchors become 0.25 to 0.75, and the y anchors span 0.0625 around the
            // old center.
            var scaleScale = new Vector2(titleSize.x / parentSise.x, titleSize.y / parentSise.y);
            var rect = _titleImage.rectTransform;
            var anchorMax = rect.anchorMax;
            var anchorMin = rect.anchorMin;
            var yCenter = (anchorMax.y + anchorMin.y) / 2f;
            anchorMax.x = (1f + scaleScale.x) / 2f;
            anchorMax.y = yCenter + scaleScale.y / 2f;
            anchorMin.x = (1f - scaleScale.x) / 2f;
            anchorMin.y = yCenter - scaleScale.y / 2f;
            rect.anchorMax = anchorMax;
            rect.anchorMin = anchorMin;
        }

        #endregion

        #region Special

        protected void EnableCoverPreview(bool enable)
        {
            // Has no effect when VideoData is null.
            if (VideoData == null)
                return;
            var coverColor = _coverImage.color;
            coverColor.a = enable ? 1f : 0.003921569f; // 因为 Graphic 更新会自己控制 alpha 为 0 或 1，所以这里使用最小的 alpha 数值，
            _coverImage.color = coverColor;
            var titleColor = _titleImage.color;
            // The title is hidden fully, while the cover keeps its minimal alpha.
            titleColor.a = enable ? 1 : 0;
            _titleImage.color = titleColor;
        }

        #endregion
        private void SetEmptyState()
        {
            if (m_EmptyObj != null)
            {
                m_EmptyObj.SetActive(true);
            }
        }
    }
}
