/*
 * Shows a popup with an optional sound, starting its scale parent at zero size. The scale parent
 * then tweens from 0.6 to full scale with an overshooting ease, beside a rotateAround tween, and
 * calls OnShowFinished when the scale tween ends. An optional content child starts flattened to
 * zero height and widths open after a 0.3 s delay.
 */
using UnityEngine;
using ZenmeNia;
using TabTale;
using System.Collections.Generic;

public class GameGenericPopupBase : TallenorGenericPopupBase 
{
	[SerializeField]
	GameObject content;

	protected override void ShowPopup()
	{
		if (m_NeedAudio)
		{
			this.soundManagerPop.PlaySound(new List<string>() { "showPopupAudio" }, TabTale.SoundLayer.Main, false);
		}
		
		// The scale parent is shrunk before activation so it is not drawn at full size for a
		// frame.
		m_ScaleParent.transform.localScale = Vector3.zero;
		this.gameObject.SetActive(true);

        if (content != null)
        content.transform.localScale = new Vector3(1,0,0);

		LeanTween.rotateAround(m_ScaleParent.GetComponent<RectTransform>(), new Vector3(-45,-45,0), 0, 0.6f).setEase(LeanTweenType.easeOutBack).setFrom(new Vector3(-45, 0f, 0));
        // Only this tween ignores time scale and carries the completion callback, so
        // OnShowFinished depends on it finishing.
        LeanTween.scale(m_ScaleParent.GetComponent<RectTransform>(), new Vector3(1f, 1f, 0f), 0.6f).setEase(LeanTweenType.easeOutBack).setFrom(new Vector3(0.6f, 0.6f, 0f)).setIgnoreTimeScale(true).setOnComplete(delegate ()
        {
            OnShowFinished();
        });

		// Starts 0.3 s into the 0.6 s scale-in and lasts 0.2 s, so the content opens before the
		// frame's tween ends.
		if(content != null)
		LeanTween.scale(content.GetComponent<RectTransform>(), new Vector3(1f, 1f, 0f), 0.2f).setDelay(0.3f).setEase(LeanTweenType.easeOutBack).setFrom(new Vector3(1f, 0f, 0f));

    }
}
