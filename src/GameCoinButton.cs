/*
 * A button that, on click, calls AddGold on the gold counter assigned in the inspector, without
 * running the base click handler.
 */
using UnityEngine;
using ZenmeNia;
using UnityEngine.UI;

public class GameCoinButton : TallenorUINormalButton {

    [SerializeField]
    Game.GameGoldPlayControl goldControl;
    
    // Use this for initialization
    protected override void Start () {
        base.Start();
	}

    protected override void OnClick()
    {
        goldControl.AddGold(); 
    }
}
