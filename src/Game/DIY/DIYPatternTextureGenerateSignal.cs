/*
 * Signal that carries a generated pattern texture to its listeners.
 */
using ZenmeNia;
using Game.DIY.Customized;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Game.DIY
{
    #region _PatternStep_

    public class DIYPatternTextureGenerateSignal : Signal<Texture2D>
    {

    }

    #endregion
}
