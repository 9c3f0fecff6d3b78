// Stand-in for LeanTween's editor component LeanTweenVisual (outside library, stubs/LeanTween): inert, holds no groups.
using System.Collections.Generic;
using UnityEngine;

namespace DentedPixel.LTEditor
{
    public class LeanTweenGroup
    {
        public float endTime;
    }

    public class LeanTweenVisual : MonoBehaviour
    {
        public bool playOnStart;
        public bool restartOnEnable;
        public bool repeat;
        public List<LeanTweenGroup> groupList = new List<LeanTweenGroup>();

        public void start(GameObject target)
        {
        }
    }
}
