/*
 * Registers the recording signals with the module's binding on init and removes them on cleanup:
 * init, commit and cover capture; step start and end; and one tick signal each for cut, pattern,
 * paint and decoration. It also declares three of them: init carries a scene type and a string,
 * commit carries nothing, and cover capture carries a camera control.
 */
using UnityEngine;
using ZenmeNia;

namespace Game.DIY.Video
{
	public class DIYVideoRecordModule : TallenorModuleBase
	{
		#region Override Methods
		protected override void InitSignals()
		{
			base.InitSignals();
			
			Bind<DIYVideoInitRecordSignal>();
			Bind<DIYVideoCommitRecordSignal>();
			Bind<DIYVideoCaptureRecordCoverSignal>();
			
			Bind<DIYVideoStartStepRecordSignal>();
			Bind<DIYVideoEndStepRecordSignal>();
			
			Bind<DIYVideoRecordCutTickSignal>();
			Bind<DIYVideoRecordPatternTickSignal>();
			Bind<DIYVideoRecordPaintTickSignal>();
			Bind<DIYVideoRecordDecorationTickSignal>();
		}
		
		/// <summary>
		/// Unbinds each of the nine types bound in InitSignals, then calls the base last, mirroring
		/// InitSignals where the base runs first.
		/// </summary>
		protected override void CleanSignals()
		{
			Unbind<DIYVideoRecordCutTickSignal>();
			Unbind<DIYVideoRecordPatternTickSignal>();
			Unbind<DIYVideoRecordPaintTickSignal>();
			
			Unbind<DIYVideoInitRecordSignal>();
			Unbind<DIYVideoCommitRecordSignal>();
			Unbind<DIYVideoCaptureRecordCoverSignal>();
			
			Unbind<DIYVideoStartStepRecordSignal>();
			Unbind<DIYVideoEndStepRecordSignal>();
			
			Unbind<DIYVideoRecordDecorationTickSignal>();
			
			base.CleanSignals();
		}
		#endregion
	}
	
	public class DIYVideoInitRecordSignal : strange.extensions.signal.impl.Signal<DIYSceneType, string>
	{
	}
	
	public class DIYVideoCommitRecordSignal : strange.extensions.signal.impl.Signal
	{
	}
	
	public class DIYVideoCaptureRecordCoverSignal : strange.extensions.signal.impl.Signal<DIYCameraControl>
	{
	}
}
