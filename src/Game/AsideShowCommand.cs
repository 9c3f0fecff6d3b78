/*
 * Handles AsideShowSignal by creating the aside view from "Aside_Prefab" on first use, storing it
 * in the global data, and passing it the injected aside type.
 */
using strange.extensions.command.impl;
using TabTale;
using UnityEngine;
using ZenmeNia;

namespace Game
{
    public class AsideShowCommand : Command
    {
        [Inject]
        public AsideType m_type
        {
            get;
            set;
        }

        [Inject]
        public GameGlobalData globalData
        {
            get;
            set;
        }

        public override void Execute()
        {
            Retain();

            // The stored view is reused until AsideControl.OnDestroy sets this back to null.
            if (globalData.asideControl == null)
            {
				globalData.asideControl = TallenorLoad.InstantiateOrCreate<AsideControl>("Aside_Prefab", null, TallenorLoad.TransStayOption.Non);
				globalData.asideControl.transform.SetLocal_X(-1000f);
            }

			globalData.asideControl.SetType(m_type);

            Release();
        }
    }
}
