using UnityEngine;
using ZenmeNia;

namespace Game
{
    public class GameUINormalButton : TallenorUINormalButton
    {
    }

    /// <summary>
    /// The lock of an item button: shows the video or purchase label and runs the unlock flow.
    /// A locked item stays locked until the video or purchase is answered.
    /// </summary>
    public class GameButtonStateControl : TallenorLockableStateControl
    {
        [SerializeField]
        private GameObject m_VideoLabel;

        [SerializeField]
        private GameObject m_LockLabel;

        [SerializeField]
        private Transform m_GoldTrans;

        public Transform GetGoldTrans()
        {
            return m_GoldTrans != null ? m_GoldTrans : transform;
        }

        public int GetPrice()
        {
            return m_ItemData != null ? m_ItemData.price : 0;
        }

        /// <summary>
        /// The pulse as a flying coin lands on the button.
        /// </summary>
        public void PlayGoldRelease()
        {
            Transform target = GetGoldTrans();
            LeanTween.cancel(target.gameObject);
            target.localScale = Vector3.one;
            LeanTween.scale(target.gameObject, Vector3.one * 1.2f, 0.1f).setLoopPingPong(1);
        }

        protected override void UpdateState()
        {
            base.UpdateState();
            if (m_VideoLabel != null)
            {
                m_VideoLabel.SetActive(m_LabelState == LabelState.Video);
            }
            if (m_LockLabel != null)
            {
                m_LockLabel.SetActive(m_LabelState == LabelState.IAP);
            }
        }
    }
}
