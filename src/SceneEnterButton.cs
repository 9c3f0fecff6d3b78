/*
 * Scene-entry buttons. The DIY variant writes its DIY scene type into the injected config before
 * the base click runs, so the type is set when the click is handled.
 */
using ZenmeNia;
using Game;
using Game.DIY;
using UnityEngine;

public class DIYSceneEnterButton : SceneEnterButton
{
    [SerializeField]
    public DIYSceneType _diySceneType = DIYSceneType.Top;

    [Inject]
	public DIYConfigData DIYConfigData { get; set; }

    protected override void OnClick()
    {
        DIYConfigData.CurrSceneType = _diySceneType;
        base.OnClick();
    }
}

public class SceneEnterButton : TallenorUINormalButton
{
    [SerializeField]
    public TallenorSceneID _sceneId;

    protected override void OnClick()
    {
        base.OnClick();
    }
}
