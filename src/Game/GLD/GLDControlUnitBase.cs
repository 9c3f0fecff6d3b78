/*
 * Base class for GLDControl sub-units. The constructor stores the owner, loads config, and runs
 * InitState only if this unit's type name is not yet recorded in GLDStateModel. In that case it
 * records the name and saves at once. ValidateInit runs last on every construction.
 */
using ZenmeNia;
using UnityEngine;

namespace Game.GLD
{
    /// <summary>
    /// GLDControl子模块基类(一个子模块作为GLDControl的一个组合对象，每个子模块只会运行一次初始化状态代码InitState方法)
    /// </summary>
    public abstract class GLDControlUnitBase
    {
        public GLDControlUnitBase(GLDControl owner)
        {
            Owner = owner;
            
            // These abstract calls run from the base constructor, before any derived constructor
            // body, so they cannot rely on values set there.
            InitConfig();
            
            // The runtime type name is the key, so renaming a subclass makes its InitState run
            // again.
            var typeName = GetType().Name;
            if (!GLDStateModel.IsUnitInited(typeName))
            {
                InitState();
                
                GLDStateModel.SetUnitInited(typeName);
                GLDStateModel.SaveState();
            }

            ValidateInit();
        }

        protected abstract void InitConfig();
        protected abstract void InitState();

        protected GLDControl Owner { get; private set; }
        
        protected GLDStateModel GLDStateModel { get { return Owner.GLDStateModel; } }
        
        protected virtual void ValidateInit()
        {
        }

        protected T LoadData<T>(string assetPath)
        {
            var textAsset = Resources.Load<TextAsset>(assetPath);
            
            // A missing asset yields default(T), which is null for class types.
            return textAsset == null
                ? default(T)
                : LitJson.JsonMapper.ToObject<T>(textAsset.text);
        }
    }
}
