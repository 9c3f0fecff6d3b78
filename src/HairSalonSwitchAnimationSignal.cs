/*
 * Strange signal carrying an animation descriptor and a bool.
 */
using UnityEngine;
using strange.extensions.signal.impl;

public class HairSalonSwitchAnimationSignal : Signal<CCAnimationData,bool>
{
}
