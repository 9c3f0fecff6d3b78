/*
 * Each frame, destroys its GameObject once the attached ParticleSystem is no longer alive; does
 * nothing when there is none.
 */
using UnityEngine;

public class ParticleAutoDestory : MonoBehaviour {

	// Update is called once per frame
	void Update () {
        if (gameObject.GetComponent<ParticleSystem>() == null)
            return;

        if (!gameObject.GetComponent<ParticleSystem>().IsAlive())
        {
            Destroy(gameObject);
        }
	}
}
