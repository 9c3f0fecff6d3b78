using Game.DIY.Control;

using UnityEngine;
using Game.DIY.Configs;
using ZenmeNia;

namespace Game.DIY.Request
{
    /// <summary>
    /// Placeholder with no generation logic.
    /// </summary>
    public class DIYRequestGenerator:MonoBehaviour
    {
        public void GeneratorContent()
        {
        }
        
    }

}
