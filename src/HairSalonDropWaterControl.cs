/*
 * Repeating falling-drop effect. The image starts transparent. After hzTime idle seconds, beginRun
 * shows the drop at the origin and tweens it 300 units down over 0.3 s. runEnd then hides it and
 * resets the timer. Disabling the object cancels its tweens and destroys it.
 */
using UnityEngine;
using UnityEngine.UI;

public class HairSalonDropWaterControl : MonoBehaviour 
{
	public Image img;
	public RectTransform imgRect;

	public float hzTime;
	private float hasTime;

	private bool running;
    
    void Awake()
    {
		Color c = Color.white;
		c.a = 0;
        img.color = c;
    }

	// Update is called once per frame
	void Update () {
		// The timer advances only while no drop is falling, so hzTime measures the gap between
		// drops.
		if (running == false) {
			hasTime += Time.deltaTime;
			if (hasTime >= hzTime) {
				beginRun ();
			}
		}
	}

	private void OnDisable()
	{
		LeanTween.cancel (gameObject);
		Destroy (gameObject);
	}

	public void beginRun()
	{
		imgRect.anchoredPosition = Vector2.zero;
		img.color = Color.white;
		LeanTween.move (imgRect, new Vector3 (0, -300, 0), 0.3f).setOnComplete (runEnd);
		running = true;
	}

	void runEnd()
	{
		Color c = Color.white;
		c.a = 0;
		img.color = c;
		running = false;
		hasTime = 0;
	}
}
