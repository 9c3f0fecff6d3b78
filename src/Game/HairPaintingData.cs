/*
 * Serializable hair paint settings: hue, colour index, a hue-replace flag and two three-component
 * adjustment vectors.
 */
using ZenmeNia;
using UnityEngine;
using System;

namespace Game
{
    [Serializable]
    public class HairPaintingData
    {
        public float hue;
        public int index;
        public bool replaceHue = true;
        public Vector3 saturationFix = new Vector3(0, 1, 0.1f);
        public Vector3 lightFix = new Vector3(2, 0.5f, 3);

    }
}
