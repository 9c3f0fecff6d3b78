/*
 * Destroys its own GameObject `time` seconds after Start, one second unless the field is set
 * otherwise, using a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ParticleDestroy : MonoBehaviour {

    public int time = 1;
    void Start () {
        StartCoroutine(delayDestroy());
    }

    IEnumerator delayDestroy()
    {
        yield return new WaitForSeconds(time);

        Destroy(this.gameObject);
    }
	
	void Update () {
		
	}
}
