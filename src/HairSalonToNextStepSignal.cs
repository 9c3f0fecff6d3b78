/*
 * Strange signal carrying a HairsalonCategory; the shampoo and shower views dispatch it when their
 * step completes.
 */
using UnityEngine;
using strange.extensions.signal.impl;

public class HairSalonToNextStepSignal : Signal<HairsalonCategory>
{
	
}
