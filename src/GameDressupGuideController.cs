/*
 * Shows a periodic hand-click hint over the item list. Finger down stops the hint, and finger up
 * restarts it. The restarted coroutine does nothing until FTUE is finished. After that it loops
 * forever: it waits 5 seconds, shows the hand at the button nearest the mark's height, waits 3
 * seconds and hides it again. The hint is skipped while more than one CCGuideManager exists in the
 * scene.
 */
using ZenmeNia;
using Game;
using Game.GLD;
using TabTale;
using UnityEngine;
using System.Collections;


public class GameDressupGuideController : GameView
{
	[SerializeField] private CCGuideManager m_GuideManager;	
    [SerializeField] private Transform m_MarkTrans;

	[Inject] public DownEventSignal m_DownSingal { get; set; }	
	[Inject] public UpEventSignal m_UpEventSingal { get; set; }

    [Inject] public TallenorDressupCategoryBtnClickSignal categoryBtnClickSignal { get; set; }
	[Inject] public TallenorDressupItemBtnClickSignal itemBtnClickSignal { get; set; }
    [Inject] public GameRecordStateModel gameRecordStateModel { get; set; }
    [Inject] public GLDControl GldControl { get; set; } 
    protected override void AddListeners ()
	{
		base.AddListeners ();
		m_DownSingal.AddListener (OnSceneDownEvent);
		m_UpEventSingal.AddListener (OnSceneUpEvent);
        itemBtnClickSignal.AddListener(ButtonPlay);
        categoryBtnClickSignal.AddListener(ButtonPlay);
    }

	protected override void RemoveListeners ()
	{
		m_DownSingal.RemoveListener (OnSceneDownEvent);
		m_UpEventSingal.RemoveListener (OnSceneUpEvent);
	    itemBtnClickSignal.RemoveListener(ButtonPlay);
	    categoryBtnClickSignal.RemoveListener(ButtonPlay);
	    base.RemoveListeners ();
	}

	private void OnSceneDownEvent (FingerDownEvent downEvent)
	{
        HideGuide();
		
	}

	private void OnSceneUpEvent (FingerUpEvent upEvent)
	{
        PlayGuide();
	}

    private void ButtonPlay(TallenorScrollDragButton button)
    {
    }

	Coroutine tipCoroutine = null;

    /// <summary>
    /// tipCoroutine is not cleared here, so later calls still stop it and hide the hand again.
    /// </summary>
    public void HideGuide(){
        if (tipCoroutine != null) {
            StopCoroutine (tipCoroutine);
            m_GuideManager.HideHandClick ();
        }
    }

	private void PlayGuide ()
	{
        // If another guide manager is present, the hint is not restarted. Any running loop,
        // however, was already stopped by the preceding finger down.
        if (FindObjectsOfType<CCGuideManager>().Length > 1)
        {
            return;
        }
		// Stops any running loop first, so only one hint coroutine runs at a time.
		if (tipCoroutine != null) {
			StopCoroutine (tipCoroutine);
		}
		tipCoroutine = StartCoroutine (AutoPlayGuide ());
	}

	IEnumerator AutoPlayGuide ()
	{
		if (gameRecordStateModel.IsFTUEFinished) {
			while (true) {
				yield return new WaitForSeconds (5);
				m_GuideManager.ShowHandClick (GetClickPos ());
				yield return new WaitForSeconds (3);
				m_GuideManager.HideHandClick ();
			}
		}
	}
    /// <summary>
    /// Checks only buttons 0, 3, 6 and so on, and keeps the one whose world Y is closest to
    /// m_MarkTrans. With no buttons it returns Vector3.zero. The 100000 start value only needs to
    /// exceed any real distance.
    /// </summary>
    private Vector3 GetClickPos()
    {
        var buttons = GetComponentsInChildren<TallenorDressupItemButton>();
        var curOffset = 100000f;
        var resultPos = Vector3.zero;
        for (int i = 0; i < buttons.Length; i+=3)
        {
            var offset = Mathf.Abs(m_MarkTrans.position.y - buttons[i].transform.position.y);
            if (offset < curOffset)
            {
                curOffset = offset;
                resultPos = buttons[i].transform.position;
            }
        }

        return resultPos;
    }
}
