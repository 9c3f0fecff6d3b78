/*
 * Represents one wash spot on the head, which moves through three stages driven by pointer
 * positions passed in each frame: foam appears, foam is rinsed into water, then the water is
 * shaken and cleared. Each stage adds Time.deltaTime while the position stays inside a box around
 * this spot. Each stage fires once, guarded by hasShowPao, hasShowWater or hasClearWater. The
 * timers are not reset when the pointer leaves.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using ZenmeNia;

public class HairsalonWaterItem : GameView
{
	RectTransform rect;
	public Image m_pao;
	public Image m_water;
	RectTransform m_paoRect;
	RectTransform m_waterRect;

	public int index;

	[HideInInspector]
	public bool hasShowPao = false;
	bool hasShowWater = false;
	bool hasClearWater = false;
	const float showPaoNeedTime = 0.3f;
	const float clearPaoNeedTime = 0.3f;
	float clearWaterNeedTime = 0.8f;
	float showPaotime = 0;
	float clearPaotime = 0;
	float clearWatertime = 0;

	bool waterInShake = false;
	LTDescr m_Action;
	int m_ShampooID;

	protected override void Start()
	{
		base.Start();
		rect = GetComponent<RectTransform>();
		m_paoRect = m_pao.GetComponent<RectTransform>();
		m_waterRect = m_water.GetComponent<RectTransform>();
	}

	/// <summary>
	/// 点击触发泡沫显示
	/// </summary>
	public bool ShowPaoHit(Vector3 position, int shampooID, System.Action onComplete)
	{
		// Needs 0.3 s of hits within ±2 on x and ±1 on y, about 18 calls at 60 fps. Returns true
		// only on the call that shows the foam.
		if (!hasShowPao && IsInRect(position, 2, 1))
		{
			SetShampooID(shampooID);
			showPaotime += Time.deltaTime;
			if (showPaotime >= showPaoNeedTime)
			{
				hasShowPao = true;
				rect.localScale = Vector3.zero;
				CCAction.ScaleTo(gameObject, Vector3.one, 1, LeanTweenType.easeOutBack);
				LeanTween.alpha(m_paoRect, 1, 1).setOnComplete(onComplete);
                TallenorAudio.PlaySound(Game.TallenorAudioID.Hair_Salon_Shampoo);

				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 点击触发清除泡沫
	/// </summary>
	public void ClearPaoHit(Vector3 position, System.Action onComplete)
	{
		if (!hasShowWater && IsInRect(position, 2, 1))
		{
			clearPaotime += Time.deltaTime;
			if (clearPaotime >= clearPaoNeedTime)
			{
				hasShowWater = true;
				LeanTween.alpha(m_paoRect, 0, 1);
				LeanTween.alpha(m_waterRect, 1, 1).setOnComplete(() => 
                {
					m_pao.gameObject.SetActive(false);
					if(onComplete != null)
                        onComplete();
                });
			}
		}
	}

	/// <summary>
	/// 拖拽时如果内部，水抖动，持续拖拽，清除水
	/// </summary>
	public void ClearWaterHit(Vector3 position, out int remove_index, System.Action onClear)
	{
		remove_index = -1;
		if (!hasClearWater)
		{
			// Water uses a wider box, ±3 on x and ±2 on y, and needs 0.8 s.
			if (IsInRect(position, 3, 2))
			{
				clearWatertime += Time.deltaTime;

				// The ping-pong shake tween is created once, then paused and resumed as the
				// pointer leaves and re-enters.
				if (!waterInShake)
				{
					waterInShake = true;
					if (m_Action == null)
					{
						m_Action = LeanTween.moveLocalX(m_water.gameObject, 24, 0.5f).setLoopPingPong();
					}
					else
					{
						LeanTween.resume(m_Action.uniqueId);
					}
				}
				if (clearWatertime >= clearWaterNeedTime)
				{
					hasClearWater = true;

					LeanTween.alpha(m_waterRect, 0, 1).onComplete = () => 
                    {
						clearWaterComplete();
						if(onClear != null)
							onClear.Invoke();
                    };

                    // remove_index holds this item's index only on the call that starts clearing
                    // and is -1 otherwise, so a caller sees each spot once.
                    remove_index = index;
                }

			}else if (waterInShake)
			{
				waterInShake = false;
				LeanTween.pause(m_Action.uniqueId);
			}
		}
	}

	public void StopWaterShake()
	{
		if (waterInShake)
		{
			waterInShake = false;
			if (m_Action != null)
			{
				LeanTween.pause(m_Action.uniqueId);
			}
		}
	}

	void clearWaterComplete()
	{
		RemoveDropWater();
		LeanTween.cancel(m_water.gameObject);
		m_Action = null;
		waterInShake = false;
	}

	bool IsInRect(Vector3 trigger, float x, float y)
	{
		// Compares world positions, so the box half-sizes are in world units.
		if (Mathf.Abs(rect.position.x - trigger.x) < x)
			if (Mathf.Abs(rect.position.y - trigger.y) < y)
				return true;

		return false;
	}

	void SetShampooID(int shampooID)
	{
		// Only ids 1 and 2 change the foam sprite; any other id is stored but leaves the sprite as
		// it is.
		if (m_ShampooID == shampooID)
			return;

		m_ShampooID = shampooID;
		if (shampooID == 1)
		{
            TallenorSprite.SetSprite(m_pao, "water/foam_001");
		}
		else if (shampooID == 2)
		{
            TallenorSprite.SetSprite(m_pao, "water/foam_002");
		}
	}

	public void AddDropWater()
	{
        var water = TallenorLoad.Instantiate<HairSalonDropWaterControl>("hair/drop_water", m_waterRect, TallenorLoad.TransStayOption.Non);
		water.hzTime = UnityEngine.Random.Range(1.5f, 3);
	}

    public void RemoveDropWater()
    {
        m_water.gameObject.SetActive(false);
    }
}
