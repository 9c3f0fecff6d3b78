/*
 * Plays a falling animation for one lock of cut hair when the put-down-hair signal carries this
 * object's index. The lock's first four child transforms drop, one after another, to a set local Y
 * height. Each one turns as it falls and is destroyed after a short wait.
 */
using UnityEngine;
using System.Collections;
using TabTale;
using ZenmeNia;

public class HairSalonCroppedHairAnim : GameView {
    [SerializeField]
    private bool m_CanPlay;
    [SerializeField]
    private float m_TargetY;
    [SerializeField]
    private float m_Duration;
    [SerializeField]
    private float m_Rotation;
    [SerializeField]
    private int m_SelfIndex;
    /// <summary>
    /// GetComponentsInChildren puts this object's own Transform at index 0, so the pieces start at
    /// index 1. Only active transforms are gathered, at Start.
    /// </summary>
    private Transform[] hairs;
    private float waitTime = 0.3f;
    [Inject]
    public HairSalonPutdownHairSignal putDownHairSignal { get; set; }


    protected override void Start() {
        base.Start();
        hairs = GetComponentsInChildren<Transform>();
    }

    protected override void OnRegister() {
        base.OnRegister();
        putDownHairSignal.AddListener(Play);
    }

    protected override void OnUnRegister() {
        putDownHairSignal.RemoveListener(Play);
        base.OnUnRegister();
    }

    /// <summary>
    /// Objects share one signal, so each acts only on its own index; m_SelfIndex is set in the
    /// Inspector.
    /// </summary>
    private void Play(int index) {
        if (index == m_SelfIndex) {
            StartCoroutine(PlayHairAnim());
        }
    }

    /// <summary>
    /// The four pieces start 0.3 s apart. Each one is destroyed 0.3 s after it starts, whatever
    /// m_Duration is, so a longer duration is cut short. The object needs at least four transforms
    /// below it, or indexing runs past the array.
    /// </summary>
    private IEnumerator PlayHairAnim() {
        int i = 1;
        CCAction.MoveLocalY(hairs[i].gameObject, m_TargetY, m_Duration, LeanTweenType.linear);
        LeanTween.rotateLocal(hairs[i].gameObject, new Vector3(-90, m_Rotation, 0), m_Duration);
        yield return new WaitForSeconds(waitTime);
        Destroy(hairs[i].gameObject);

        i++;
        CCAction.MoveLocalY(hairs[i].gameObject, m_TargetY, m_Duration, LeanTweenType.linear);
        LeanTween.rotateLocal(hairs[i].gameObject, new Vector3(-90, m_Rotation, 0), m_Duration);
        yield return new WaitForSeconds(waitTime);
        Destroy(hairs[i].gameObject);

        i++;
        CCAction.MoveLocalY(hairs[i].gameObject, m_TargetY, m_Duration, LeanTweenType.linear);
        LeanTween.rotateLocal(hairs[i].gameObject, new Vector3(-90, m_Rotation, 0), m_Duration);
        yield return new WaitForSeconds(waitTime);
        Destroy(hairs[i].gameObject);

        i++;
        CCAction.MoveLocalY(hairs[i].gameObject, m_TargetY, m_Duration, LeanTweenType.linear);
        LeanTween.rotateLocal(hairs[i].gameObject, new Vector3(-90, m_Rotation, 0), m_Duration);
        yield return new WaitForSeconds(waitTime);
        Destroy(hairs[i].gameObject);
    }
}
