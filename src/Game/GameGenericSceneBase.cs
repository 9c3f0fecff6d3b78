/*
 * Builds the main-role entities listed in the global data, hides them and makes the first one the
 * current role, then plays the scene's background music when play starts. After loading, it
 * records whether the scene is locked and may show a lock popup. Closing a store or lock popup
 * re-checks that lock, and the first time it has cleared, OnUnLock runs. The Complete button moves
 * to the next scene in a fixed styling chain. Listeners are added in AddListeners and removed in
 * RemoveListeners, in mirrored order around the base calls.
 */
using System;
using ZenmeNia;
using TabTale;
using TabTale.Publishing;
using UnityEngine;
using GLDStatisticsFlagType = Game.GLD.GLDStatisticsFlagType;

namespace Game
{
	public class GameGenericSceneBase : TallenorGenericSceneBase
	{

		[Inject]
		public TallenorPopupClosedSignal popupCloseSignal { get; set; }

		[Inject]
		public TallenorRoleControl roleControl { get; set; }

		[Inject]
		public Game.GLD.GLDControl gldControl { get; set; }

		[Inject]
		public LocationClosedSignal locationClosedSignal { get; set;}

		[Inject]
		public GameGlobalData gameGlobalData { get; set; }

		[Inject]
		public GameRecordStateModel gameRecordStateModel { get; set; }


		[Inject]
		public ShapingRoleData shapingRoleData { get; set; }


		/// <summary>
		/// Set by initCharacter to the first entry of m_Roles and also handed to
		/// roleControl.CurRole.
		/// </summary>
		protected TallenorRoleEntity m_CurRole;
		public TallenorRoleEntity CurRole
		{
			get
			{
				return m_CurRole;
			}
		}

		/// <summary>
		/// One entity per MainRoleNames entry, in the same order; each is deactivated after
		/// creation and again in cleanCharacter.
		/// </summary>
		protected TallenorRoleEntity[] m_Roles;


		protected override void AddListeners()
		{
			locationClosedSignal.AddListener(OnLocationClosed);

			popupCloseSignal.AddListener(OnPopupClose);


			base.AddListeners();
		}

		protected override void RemoveListeners()
		{
			base.RemoveListeners();

			locationClosedSignal.RemoveListener(OnLocationClosed);
			popupCloseSignal.RemoveListener(OnPopupClose);
		}

		protected override void initCharacter()
		{
			base.initCharacter();

			// MainRoleNames needs at least one entry, because m_Roles[0] is read after the loop.
			int count = gameGlobalData.MainRoleNames.Count;
			m_Roles = new TallenorRoleEntity[count];

			for (int i = 0; i < count; i++)
			{
				Pair<GameRoleID, string> rolePair = gameGlobalData.MainRoleNames[i];
				// The role ID in First is mapped to a config ID, and Second is passed along with
				// it as the role's name.
				m_Roles[i] = roleControl.GetOrCreateMainRole(gameGlobalData.GetRoleConfigID(rolePair.First),
														 rolePair.Second,
                                                         true);
ResetRoleTransform(m_Roles[i]);

m_Roles[i].gameObject.SetActive(false);
}

m_CurRole = m_Roles[0];
roleControl.CurRole = m_CurRole;

// LoadedRole makes SetRoleData run only when Tallenor is not yet listed, rather than on every
// scene load.
if (!gameGlobalData.LoadedRole.Contains(GameRoleID.Tallenor))
{
    gameGlobalData.LoadedRole.Add(GameRoleID.Tallenor);
    shapingRoleData.SetRoleData(m_CurRole, GameRoleID.Tallenor, false);
}
}

protected override void cleanCharacter()
{
// Expects initCharacter to have filled m_Roles; every role is hidden before the base cleanup runs.
for (int i = 0; i < m_Roles.Length; i++)
{
    m_Roles[i].gameObject.SetActive(false);
}
base.cleanCharacter();
}

void ResetRoleTransform(TallenorRoleEntity role)
{
TallenorLoad.SetParent(role, role.transform.parent, TallenorLoad.TransStayOption.Non);

}

[Inject]
public ITallenorAudioData audioData { get; set; }

void PlaySceneBgMusic()
{
// The music ID is looked up by this scene's m_SceneID through the game-specific audio data type.
GameAudioData gdata = audioData as GameAudioData;
TallenorAudio.PlayBgMusic(gdata.GetSceneBgMusicID(m_SceneID));
}

[Inject]
public TallenorGlobalRecordModel globalRecordModel { get; set; }

protected override void OnLoadingFinished()
{
	base.OnLoadingFinished();
	AddSceneLock();
}

protected virtual void AddSceneLock()
{
	// m_SceneLock keeps the IsFlurrySceneLocked state from load time so OnPopupClose can detect a
	// later change; the popup is shown only when IsSceneLock reports the scene locked for
	// DIYSceneType.None.
	m_SceneLock = gameGlobalData.IsFlurrySceneLocked(gameGlobalData.CurSceneID);
	if(gameGlobalData.IsSceneLock(gameGlobalData.CurSceneID, Game.DIY.DIYSceneType.None))
	{
		TallenorMainController.ShowSceneLockPopup(gameGlobalData.GetSceneStoreID(gameGlobalData.CurSceneID), null);
	}
}

protected bool m_SceneLock;
protected virtual void OnPopupClose(string key)
{
// Only these three popup keys trigger a re-check; for example, the scene is locked at load, a
// purchase happens in MainStore, and closing it finds the scene unlocked, so the flag clears and
// OnUnLock runs once.
if (key == "MiniStore" || key == "MainStore" || key == "SceneLock")
{
    if (m_SceneLock && !gameGlobalData.IsFlurrySceneLocked(gameGlobalData.CurSceneID))
    {
        m_SceneLock = false;
        OnUnLock();
    }
}
}

protected virtual void OnUnLock()
{

}

protected override void PlayStart()
{
base.PlayStart();

PlaySceneBgMusic();
}

protected override void OnButtonClickWithButtonId(TallenorUINormalButton button, TallenorUIButtonID buttonID)
{
base.OnButtonClickWithButtonId(button, buttonID);

// The button's own ButtonID is compared here, not the buttonID argument.
if (button.ButtonID == TallenorUIButtonID.Common_Complete)
{
    EnterNextScene();
}
}

/// <summary>
/// Set by a subclass through SetStyingSceneType before MarkStylingSceneCompleted; if it was never
/// set, the enum's default value is flagged.
/// </summary>
GLDStatisticsFlagType m_StylistSceneType;
protected void SetStyingSceneType(GLDStatisticsFlagType stylingSceneType)
{
m_StylistSceneType = stylingSceneType;
}

protected void MarkStylingSceneCompleted()
{
gldControl.StatisticsUnit.CompleteFlag(m_StylistSceneType, true);
}

protected virtual void EnterNextScene()
{
// Until the FTUE is finished every scene returns to Map; after that the chain is DressupDesigner,
// Makeup, Hairsalon, Contest, then Map, and any other scene goes to Map.
if (!gameRecordStateModel.IsFTUEFinished)
{
    TallenorMainController.EnterScene(TallenorSceneID.Map);
}
else
{
    TallenorSceneID tScene = TallenorSceneID.Map;
    switch (gameGlobalData.CurSceneID)
    {
        case TallenorSceneID.DressupDesigner:
            tScene = TallenorSceneID.Makeup;
            break;
        case TallenorSceneID.Makeup:
            tScene = TallenorSceneID.Hairsalon;
            break;
        case TallenorSceneID.Hairsalon:
            tScene = TallenorSceneID.Contest;
            break;
        case TallenorSceneID.Contest:
            tScene = TallenorSceneID.Map;
            break;
        default:
            break;
    }
    TallenorMainController.EnterScene(tScene);
}
}

private void OnLocationClosed(LocationResult result)
{
}

//After Location window closed, need play the audio
protected void ResumeBGMusic()
{
// Music is stopped first so PlaySceneBgMusic starts the track fresh; with audio off, everything is
// stopped instead of unmuted.
TallenorAudio.StopBgMusic();

//Make sure will play again
if (!TallenorAudio.IsOn)
{
    TallenorAudio.StopAll();
}
else
{
    TallenorAudio.MuteAll(false);
    //Play bg audio again
    PlaySceneBgMusic();
}
}
}
}
