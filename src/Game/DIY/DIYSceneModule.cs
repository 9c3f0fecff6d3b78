/*
 * Configures the DIY scene's module scope. It binds the pattern texture signal, registers
 * twist-over-pinch and pinch-over-drag gesture priorities, and adds the cutscene, video record and
 * request sub-modules. While the scene is active, single-finger drag recognizers get a 0.01 move
 * tolerance, and cleanup restores the saved value.
 */
using ZenmeNia;
using CameraCutscene;

using Game.DIY.Video;
using Game.DIY.Request;

namespace Game.DIY {
	public class DIYSceneModule : TallenorSceneModuleBase {
		/// <summary>
		/// Saved single-finger drag tolerance. With several such recognizers, only the last one's
		/// value is kept, and all of them get it back in CleanObjects.
		/// </summary>
		private float _originalMoveTolerance;

		protected override void InitSignals() {
			base.InitSignals();

			Bind<DIYPatternTextureGenerateSignal>();
		}

		protected override void CleanSignals() {
			Unbind<DIYPatternTextureGenerateSignal>();

			base.CleanSignals();
		}

		protected override void InitObjects() {
			base.InitObjects();

			var dragRecognizers = TallenorMainController.FingerControl.GetComponents<DragRecognizer>();
			foreach (var dr in dragRecognizers) {
				if (dr.RequiredFingerCount != 1) {
					continue;
				}

				_originalMoveTolerance = dr.MoveTolerance;
				dr.MoveTolerance = 0.01f;
			}

			// The control is reused if the game object already has one, then bound so scene
			// objects can inject it.
			var gestureControl = TallenorLoad.GetOrAddComponent<TallenorTouchPriorityControl>(gameObject);
			gestureControl.SetGesturePriorities(TallenorGestureType.Twist, TallenorGestureType.Pinch);
			gestureControl.SetGesturePriorities(TallenorGestureType.Pinch, TallenorGestureType.Drag);

			BindValue(gestureControl);
		}

		protected override void CleanObjects() {
			Unbind<TallenorTouchPriorityControl>();

			var dragRecognizers = TallenorMainController.FingerControl.GetComponents<DragRecognizer>();
			foreach (var dr in dragRecognizers) {
				if (dr.RequiredFingerCount != 1) {
					continue;
				}

				dr.MoveTolerance = _originalMoveTolerance;
			}

			base.CleanObjects();
		}

		protected override void InitSubModules() {
			base.InitSubModules();

			BindSubModule<CutsceneModule>();
			BindSubModule<DIYVideoRecordModule>();
			BindSubModule<DIYRequestModule>();
		}

		protected override void CleanSubModules() {
			UnbindSubModule<DIYVideoRecordModule>();
			UnbindSubModule<CutsceneModule>();
			UnbindSubModule<DIYRequestModule>();

			base.CleanSubModules();
		}
	}
}
