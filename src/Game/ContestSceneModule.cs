/*
 * Binds FansCreateAddStarSignal and the shared ContestData instance for the contest scene, and
 * unbinds the same two when its signals and data are cleaned.
 */
using UnityEngine;
using ZenmeNia;

namespace Game{
   public class ContestSceneModule:TallenorSceneModuleBase{
		protected override void InitSignals(){
			base.InitSignals ();
			Bind<FansCreateAddStarSignal> ();
		}
		protected override void CleanSignals(){
			base.CleanSignals ();
			Unbind<FansCreateAddStarSignal> ();


		}

		protected override void InitDatas () 
		{
			base.InitDatas ();

			BindValue<ContestData>(ContestData.Instance);
		}
		protected override void CleanDatas()
		{
			base.CleanDatas ();
			Unbind<ContestData> ();
		}

	}
}
