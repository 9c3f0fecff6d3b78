
/*
 * Declares a MonoBehaviour component with one public parameterless method.
 */
using UnityEngine;
using ZenmeNia;

namespace Game.DIY.Request
{
    public class DIYRequestGenerator:MonoBehaviour
    {
        public void GeneratorContent()
        {
        }
        
    }

}
