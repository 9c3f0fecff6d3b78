/*
 * Swaps the background renderer's main texture for one loaded from Resources, remembering the path
 * that is currently shown.
 */
using UnityEngine;

namespace Game.DIY
{
    public class DIYSceneBackground : MonoBehaviour
    {
        #region Properties
        [SerializeField] private Renderer _bgRenderer;

        private string _bgAssetPath = string.Empty;

        public string BgAssetPath { get { return _bgAssetPath; } }

        #endregion

        #region Methods

        public void SwitchBackground(string bgAssetPath)
        {
            // A repeated path skips the load. If a load fails, both the old texture and the old
            // path are kept.
            if (bgAssetPath == _bgAssetPath)
                return;
            var bgTexture = Resources.Load<Texture2D>(bgAssetPath);
            if (bgTexture == null)
                return;
            _bgAssetPath = bgAssetPath;
            // Reading .material gives this renderer its own material instance.
            _bgRenderer.material.mainTexture = bgTexture;
        }

        #endregion
    }
}
