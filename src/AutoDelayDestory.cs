/*
 * Destroys its game object after delayTime seconds by running a scale tween from the current scale
 * to itself, whose completion callback destroys the object.
 */
using UnityEngine;

public class AutoDelayDestory : MonoBehaviour
{
    [SerializeField]
    private float delayTime =1;



    // Use this for initialization
    void Start()
    {
        LeanTween.scale(this.gameObject, this.transform.localScale, delayTime).setOnComplete(ForDestory);
    }

    private void ForDestory()
    {
        GameObject.Destroy(this.gameObject);
    }

    private void Destory()
    {
        LeanTween.cancel(this.gameObject);
    }
}
