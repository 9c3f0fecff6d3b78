using strange.extensions.signal.impl;
using ZenmeNia;

namespace Game
{
    /// <summary> 角色名字设置消息 </summary>
    public class RoleNameSetSignal : Signal<string>
    { }

    /// <summary> 冠军对战，排名界面 </summary>
    public class RankPopupModule : TallenorModuleBase
    {
        /// <summary> 初始化事件 </summary>
        protected override void InitSignals()
        {
            base.InitSignals();
            // Binds the rename signal for injection into the rank and rename popups.
            Bind<RoleNameSetSignal>();
        }

        /// <summary> 清除事件 </summary>
        protected override void CleanSignals()
        {
            // Unbinds before the base cleanup, reversing the bind order.
            Unbind<RoleNameSetSignal>();
            base.CleanSignals();
        }
    }
}
