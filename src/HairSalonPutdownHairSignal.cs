/*
 * Strange signal that carries a single int payload to its listeners.
 */
using UnityEngine;
using strange.extensions.signal.impl;
public class HairSalonPutdownHairSignal : Signal<int> 
{

}
