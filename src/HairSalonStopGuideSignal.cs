/*
 * Strange signal with no payload; listeners only receive the dispatch.
 */
using UnityEngine;
using strange.extensions.signal.impl;
public class HairSalonStopGuideSignal : Signal {

}
