/*
 * Declares the gold-related signals and registers them with the module. InitSignals binds the four
 * gold signals and GameCollectStarSignal after the base signals. CleanSignals unbinds the same
 * five before handing off to the base, and the data hooks only defer to the base.
 */
using UnityEngine;
using ZenmeNia;
using Game;
using System;
using Game.GLD;

namespace Game
{
    public class GoldBuyItemSignal : strange.extensions.signal.impl.Signal<GameButtonStateControl> { }
    public class GoldReleaseLockSignal : strange.extensions.signal.impl.Signal { }
    public class GoldUpdateSignal : strange.extensions.signal.impl.Signal<int,bool> { }
    /// <summary>
    /// Carries a star count, a total score and a callback that receives each star's share;
    /// GoldAddStarControl listens for it.
    /// </summary>
    public class GoldCreateAddStarSignal : strange.extensions.signal.impl.Signal<int, int, System.Action<int>> { }

    public class GameGoldModule : TallenorModuleBase
    {

        protected override void InitSignals()
        {
            base.InitSignals();

            Bind<GoldBuyItemSignal>();
            Bind<GoldReleaseLockSignal>();
            Bind<GoldUpdateSignal>();
            Bind<GoldCreateAddStarSignal>();
            Bind<GameCollectStarSignal>();
        }

        protected override void CleanSignals()
        {
            Unbind<GoldBuyItemSignal>();
            Unbind<GoldReleaseLockSignal>();
            Unbind<GoldUpdateSignal>();
            Unbind<GoldCreateAddStarSignal>();
            Unbind<GameCollectStarSignal>();

            base.CleanSignals();
        }

        protected override void InitDatas()
        {
            base.InitDatas();
        }

        protected override void CleanDatas()
        {
            base.CleanDatas();
        }
    }
}
