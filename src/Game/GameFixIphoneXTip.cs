using UnityEngine;
using ZenmeNia;

namespace Game
{
    public class GameFixIphoneXTip : MonoBehaviour
    {
        // Use this for initialization
        void Start()
        {
            // This branch is empty, so Start does nothing.
            if (GameGlobalData.IsSafeArea())
            {
            }
        }

        // Update is called once per frame
        void Update()
        {

        }

        public void SetIphoneXPosY(float addY)
        {
            // The offset is applied only on safe-area devices, and it adds to the current Y on
            // each call.
            if (GameGlobalData.IsSafeArea())
                transform.SetLocal_Y(transform.localPosition.y + addY);
        }
    }

}
