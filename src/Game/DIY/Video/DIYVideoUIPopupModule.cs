/*
 * Binds the four popup UI signals when the module sets up its signals, and unbinds the same four
 * before the base cleanup runs.
 */
using UnityEngine;
using ZenmeNia;

namespace Game.DIY.Video
{
    public class DIYVideoUIPopupModule : TallenorModuleBase
    { 	
		#region Override Methods
		protected override void InitSignals()
		{
			base.InitSignals();
			
			Bind<DIYVideoUISwitchCurrVideoSignal>();
			Bind<DIYVideoUIShowVideoStatusSignal>();
			Bind<DIYVideoUIAddCommentAreaSignal>();
			Bind<DIYVideoUIPostCurrVideoSignal>();
		}
		
		protected override void CleanSignals()
		{
			Unbind<DIYVideoUISwitchCurrVideoSignal>();
			Unbind<DIYVideoUIShowVideoStatusSignal>();
			Unbind<DIYVideoUIAddCommentAreaSignal>();
			Unbind<DIYVideoUIPostCurrVideoSignal>();
			
			base.CleanSignals();
		}
		#endregion
    }
}
