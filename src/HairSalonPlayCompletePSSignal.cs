/*
 * Strange signal carrying a HairsalonCategory; the shampoo and shower views dispatch it on
 * completion.
 */
using UnityEngine;
using strange.extensions.signal.impl;

public class HairSalonPlayCompletePSSignal :Signal<HairsalonCategory>
{
	

}
