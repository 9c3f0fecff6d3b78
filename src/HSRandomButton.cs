/*
 * Defines a MonoBehaviour whose Start and Update are both empty, so it adds no behaviour.
 */
using Game;
using Game.GLD;
using UnityEngine;
using ZenmeNia;
using UnityEngine.UI;
using TabTale;

public class HSRandomButton : MonoBehaviour {

	void Start () {
		
	}
	
	void Update () {
		
	}
}
