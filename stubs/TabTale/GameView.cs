// Stand-in for TabTale's GameView, the injected view base (outside library, stubs/TabTale).
using strange.extensions.context.impl;
using UnityEngine;

namespace TabTale
{
    public class GameView : MonoBehaviour
    {
        protected virtual void Awake()
        {
            Context.firstContext?.injectionBinder.injector.Inject(this);
            OnRegister();
            AddListeners();
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
            RemoveListeners();
            OnUnRegister();
        }

        protected virtual void OnRegister()
        {
        }

        protected virtual void OnUnRegister()
        {
        }

        protected virtual void AddListeners()
        {
        }

        protected virtual void RemoveListeners()
        {
        }
    }
}
