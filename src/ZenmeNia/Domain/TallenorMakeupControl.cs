/*
 * Base view for the makeup screen: it turns paint and clear signals into work on per-layer
 * executors that alter the body's textures. A subclass supplies CreateExecutor, and executors are
 * cached by paint layer, so categories that share a layer also share one executor and its paint
 * kit. The expected order is Init with the body, then SetCategoryData, then SetItemData; painting
 * is ignored until both a category and an item are set. A stroke is the run of paint signals up to
 * a paint-end signal.
 */
using System.Collections.Generic;
using TabTale;
using UnityEngine;

namespace ZenmeNia
{
    public abstract class TallenorMakeupControl : GameView
    {
        private const float PaintRayDistance = 100f;

        [Inject]
        public ITallenorMakeupData MakeupData { get; set; }

        [Inject]
        public TallenorMakeupPaintSignal makeupPaintSignal { get; set; }

        [Inject]
        public TallenorMakeupPaintEndSignal makeupPaintEndSignal { get; set; }

        [Inject]
        public MakeupClearSignal makeupClearSignal { get; set; }

        private readonly Dictionary<TallenorMakeupPaintLayer, TallenorMakeupControlExecutorBase> m_ControlExecutorDic = new Dictionary<TallenorMakeupPaintLayer, TallenorMakeupControlExecutorBase>();

        protected TallenorMakeupControlExecutorBase m_CurrControlExecutor;
        protected TallenorMakeupCategoryData m_CurrCategoryData;
        protected TallenorMakeupItemData m_CurrItemData;
        protected List<string> m_MakeupHistory = new List<string>();
        protected TallenorRoleBody m_Body;

        /// <summary>
        /// True once the current stroke has painted at least one point; it gates the start effect
        /// and the paint-end handling.
        /// </summary>
        private bool m_StrokePainted;

        protected Dictionary<TallenorMakeupPaintLayer, TallenorMakeupControlExecutorBase> ControlExecutorDic
        {
            get { return m_ControlExecutorDic; }
        }

        protected abstract TallenorMakeupControlExecutorBase CreateExecutor(TallenorMakeupCategoryData categoryData, TallenorRoleBody body);

        /// <summary>
        /// Clear drops the cached executors, so a new body gets fresh ones; textures already
        /// changed on the old body are left as they are.
        /// </summary>
        public void Init(TallenorRoleBody body)
        {
            m_Body = body;
            Clear();
        }

        public void Clear()
        {
            m_ControlExecutorDic.Clear();
            m_CurrControlExecutor = null;
            m_CurrCategoryData = null;
            m_CurrItemData = null;
            m_StrokePainted = false;
        }

        /// <summary>
        /// The item is reset so the new category cannot paint with the previous category's item
        /// before SetItemData is called. With no body, the executor stays null and later paints are
        /// ignored.
        /// </summary>
        public void SetCategoryData(TallenorMakeupCategoryData data)
        {
            m_CurrCategoryData = data;
            m_CurrItemData = null;
            m_CurrControlExecutor = GetOrCreateExecutor(data);
            if (m_CurrControlExecutor != null)
            {
                m_CurrControlExecutor.SetCategoryData(data);
            }
        }

        protected void SetItemData(TallenorMakeupItemData data)
        {
            m_CurrItemData = data;
            if (m_CurrControlExecutor != null)
            {
                m_CurrControlExecutor.SetItemData(data);
            }
        }

        public virtual void PlayPaintEffect()
        {
        }

        public virtual void PlayPaintEndEffect()
        {
        }

        protected virtual void PlayFaceEffect()
        {
        }

        /// <summary>
        /// The kit's current canvas layer is state shared by every category on this executor. It is
        /// switched to the cleared category's layer and cleared, then switched back when this
        /// executor is the one in use, so the next stroke lands on the current category's layer.
        /// Without paint-texture data or a kit, the executor's own clear runs unchanged.
        /// </summary>
        protected virtual void OnClear(TallenorMakeupCategory category)
        {
            TallenorMakeupCategoryData data = MakeupData.GetCategoryData(category);
            TallenorMakeupControlExecutorBase executor;
            if (data == null || !m_ControlExecutorDic.TryGetValue(data.PaintLayer, out executor))
            {
                return;
            }
            TallenorMakeupCategoryPaintData_PaintTexture paintData = data.PaintData as TallenorMakeupCategoryPaintData_PaintTexture;
            if (paintData == null || executor.PaintKit == null)
            {
                executor.ClearPatting();
                return;
            }
            executor.PaintKit.SetCurrentCanvasLayer(paintData.paintLayerId);
            executor.ClearPatting();
            TallenorMakeupCategoryPaintData_PaintTexture currentPaintData = m_CurrCategoryData != null ? m_CurrCategoryData.PaintData as TallenorMakeupCategoryPaintData_PaintTexture : null;
            if (executor == m_CurrControlExecutor && currentPaintData != null)
            {
                executor.PaintKit.SetCurrentCanvasLayer(currentPaintData.paintLayerId);
            }
        }

        protected override void AddListeners()
        {
            base.AddListeners();
            makeupPaintSignal.AddListener(OnPaint);
            makeupPaintEndSignal.AddListener(OnPaintEnd);
            makeupClearSignal.AddListener(OnClear);
        }

        /// <summary>
        /// Listeners are removed in the reverse order of AddListeners, with the base class last.
        /// </summary>
        protected override void RemoveListeners()
        {
            makeupPaintSignal.RemoveListener(OnPaint);
            makeupPaintEndSignal.RemoveListener(OnPaintEnd);
            makeupClearSignal.RemoveListener(OnClear);
            base.RemoveListeners();
        }

        private TallenorMakeupControlExecutorBase GetOrCreateExecutor(TallenorMakeupCategoryData data)
        {
            TallenorMakeupControlExecutorBase executor;
            // With no body nothing is cached and null is returned, because TryGetValue leaves the
            // out value null.
            if (!m_ControlExecutorDic.TryGetValue(data.PaintLayer, out executor) && m_Body != null)
            {
                executor = CreateExecutor(data, m_Body);
                m_ControlExecutorDic[data.PaintLayer] = executor;
            }
            return executor;
        }

        private void OnPaint(Vector3 screenPos, TallenorMakeupCategory category)
        {
            // The category check drops paint signals meant for another category.
            if (m_CurrControlExecutor == null || m_CurrItemData == null || m_CurrCategoryData == null || m_CurrCategoryData.Category != category)
            {
                return;
            }
            Camera camera = Camera.main;
            RaycastHit hit;
            // The ray is cast from the main camera up to 100 units on all layers, and the hit must
            // be the executor's target object. textureCoord is only meaningful for MeshCollider
            // hits.
            if (camera == null || !Physics.Raycast(camera.ScreenPointToRay(screenPos), out hit, PaintRayDistance, -1)
                || hit.collider == null || hit.collider.gameObject != m_CurrControlExecutor.Target)
            {
                return;
            }
            m_CurrControlExecutor.Paint(hit.textureCoord);
            if (!m_StrokePainted)
            {
                m_StrokePainted = true;
                PlayPaintEffect();
            }
            PlayFaceEffect();
        }

        private void OnPaintEnd(TallenorMakeupCategory category)
        {
            // The category argument is ignored. A stroke that never hit the target produces no
            // paint end and no effect.
            if (!m_StrokePainted || m_CurrControlExecutor == null)
            {
                return;
            }
            m_StrokePainted = false;
            m_CurrControlExecutor.PaintEnd();
            PlayPaintEndEffect();
        }
    }
}
