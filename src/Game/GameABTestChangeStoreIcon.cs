/*
 * On Start, puts the serialized store sprite into the Image on the same GameObject. It also holds
 * an ad-free sprite and an injected global record model.
 */
using UnityEngine;
using TabTale;
using UnityEngine.UI;
using ZenmeNia;

namespace Game
{
    public class GameABTestChangeStoreIcon : GameView
    {
        [SerializeField]
        private Sprite m_StoreIcon;
        [SerializeField]
        private Sprite m_ADFreeIcon;

        void Start()
        {
            this.GetComponent<Image>().sprite = m_StoreIcon;
        }

        void Update()
        {

        }

        [Inject]
        public TallenorGlobalRecordModel globalRecordModel { get; set; }
    }
}
