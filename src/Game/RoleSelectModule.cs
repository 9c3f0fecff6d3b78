/*
 * Registers the role-select click signal for the module's lifetime. It is bound in InitSignals and
 * unbound in CleanSignals before the base cleanup runs, so items can inject it while the module is
 * active. The data hooks only forward to the base class.
 */
using strange.extensions.signal.impl;
using ZenmeNia;

namespace Game
{
    public class RoleSelectItemClickSignal : Signal
    { }

    /// <summary> 选角色界面的item </summary>
    public class RoleSelectModule : TallenorModuleBase
    {
        /// <summary> 初始化事件 </summary>
        protected override void InitSignals()
        {
            base.InitSignals();
            Bind<RoleSelectItemClickSignal>();
        }

        /// <summary> 清除事件 </summary>
        protected override void CleanSignals()
        {
            Unbind<RoleSelectItemClickSignal>();
            base.CleanSignals();
        }
        /// <summary> 初始化数据 </summary>
        protected override void InitDatas()
        {
            base.InitDatas();
        }

        /// <summary> 清除数据 </summary>
        protected override void CleanDatas()
        {
            base.CleanDatas();
        }
    }
}
