/*
 * Gives a store item a looping pulse. It starts at 0.9 scale, settles to full size, then
 * ping-pongs toward 1.1 indefinitely. Pressing grows it to 1.1, releasing restarts the pulse, and
 * StopPingpong resets the scale and cancels tweens.
 */
using TabTale;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ZenmeNia;
using Game;

public class StorePopItem : GameView, IPointerDownHandler, IPointerUpHandler
{
    private Coroutine m_CircleCoroutine;

    protected override void Start()
    {
        base.Start();
        transform.localScale = Vector3.one * 0.9f;
        Show();
    }

    void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
    {
        // Cancelling first stops the running pulse so it cannot fight the press tween.
        LeanTween.cancel(gameObject);
        LeanTween.scale(gameObject, Vector3.one * 1.1f, 0.2f).setIgnoreTimeScale(true);
    }

    void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
    {
        Show();
    }

    private void Show()
    {
        gameObject.SetActive(true);
        PlayPingpong();
    }

    private void PlayPingpong()
    {
        LeanTween.scale(gameObject, Vector3.one, 0.8f).setOnComplete(() => 
        {
            LeanTween.scale(gameObject, Vector3.one * 1.1f, 1f).setLoopPingPong();
        });
    }

    public void StopPingpong()
    {
        transform.localScale = Vector3.one;
        LeanTween.cancel(gameObject);
    }
}
