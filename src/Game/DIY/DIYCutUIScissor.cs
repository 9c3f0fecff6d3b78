/*
 * Drives a UI scissor sprite that follows the player's cut on screen and returns home when cutting
 * ends. PrepareCutting, CutByCutter and EndCutting only set a target pose and raise the moving
 * flag. Update then eases the transform toward that target each frame. ShowCutAnim keeps the
 * animator flag, the particle effect and the scissor sound switched on or off together. Start
 * records the resting pose, so the object must be placed before Start runs.
 */
using UnityEngine;
using ZenmeNia;

namespace Game.DIY
{
	public class DIYCutUIScissor : MonoBehaviour
	{
		bool _isCutMoving;

		[SerializeField]
		Animator _anim;

		[SerializeField]
		ParticleSystem _effect;

		bool _isAnimShowing;

		Vector3 _targetPos;
		Quaternion _targetRotation;

		Vector3 _currPos;
		Quaternion _currRotation;

		Vector3 _initPos;
		Quaternion _initRotation;

		[SerializeField]
		float _moveDumpping = 8f;

		[SerializeField]
		float _rotateDumpping = 8f;

		public Camera UICamera { get; set; }

		void Start()
		{
			InitMotion();
		}

		void OnDestroy()
		{
			ShowCutAnim(false);
		}

		void Update()
		{
			MotionUpdate();
		}

		/// <summary>
		/// This only changes the target position and keeps the current rotation. The z value is
		/// copied from the resting pose so the sprite stays on its original depth plane in front of
		/// the UI camera.
		/// </summary>
		public void PrepareCutting(Vector2 screenPos)
		{
			_targetPos = UICamera.ScreenToWorldPoint(screenPos);
			_targetPos.z = _initPos.z;

			ShowCutAnim(true);
			_isCutMoving = true;
		}

		public void CutByCutter(DIYMeshCutter cutter, Vector2 screenPos)
		{
			if (cutter == null) { return; }

			DIYMeshCutPoint point = cutter.CurrCutPoint;
			if (point == null) { return; }

			Vector3 targetPos = UICamera.ScreenToWorldPoint(screenPos);
			targetPos.z = _initPos.z;

			// The cut direction is turned from cutter-local space into world space, then into the
			// camera's local space. Its x and y then match the screen axes the UI angle is
			// measured in.
			Vector3 dir = cutter.transform.TransformDirection(point.Direction);
			dir = cutter.TargetCamera.transform.InverseTransformDirection(dir);
			CutPoint(targetPos, dir);
		}

		void CutPoint(Vector3 targetPos, Vector3 direction)
		{
			// The sprite's rest direction is up, so 90 degrees is subtracted. A direction of (0,1)
			// gives 90-90=0, which means no turn, and (1,0) gives 0-90=-90.
			float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90;
			_targetRotation = Quaternion.AngleAxis(angle, Vector3.forward);
			_targetPos = targetPos;
			ShowCutAnim(true);
			_isCutMoving = true;
		}

		public void EndCutting()
		{
			ShowCutAnim(false);
			_targetPos = _initPos;
			_targetRotation = _initRotation;
			_isCutMoving = true;
		}

		void ShowCutAnim(bool show)
		{
			// Repeated calls with the same state return here, so the effect and the sound are not
			// restarted on every cut update.
			if (show == _isAnimShowing) { return; }

			_anim.SetBool("cut", show);

			ShowCutEffect(show);

			if (show)
			{
				TallenorAudio.PlaySound(GameAudioData.DIY_Cut_Scissors, true);
			}
			else
			{
				TallenorAudio.StopSound(GameAudioData.DIY_Cut_Scissors);
			}

			_isAnimShowing = show;
		}

		void ShowCutEffect(bool show)
		{
			if (show)
			{
				_effect.Play();
			}
			else
			{
				_effect.Stop();
			}
		}

		void InitMotion()
		{
			_initPos = transform.position;
			_initRotation = transform.rotation;

			_currPos = _initPos;
			_currRotation = _initRotation;

			_targetPos = _initPos;
			_targetRotation = _initRotation;
		}

		void MotionUpdate()
		{
			if (!_isCutMoving) { return; }

			// Each frame covers a fraction deltaTime*damping of the remaining gap. At 60 fps with
			// damping 8 that is about 0.13 of the gap. Lerp clamps t to 1, so at 8 fps or slower
			// the sprite snaps straight to the target.
			_currPos = Vector3.Lerp(transform.position, _targetPos, Time.deltaTime * _moveDumpping);
			_currRotation = Quaternion.Lerp(transform.rotation, _targetRotation, Time.deltaTime * _rotateDumpping);
			transform.SetPositionAndRotation(_currPos, _currRotation);

			// Only the position is compared, using a 0.0001 tolerance. Once it is reached, updates
			// stop until a new target raises the flag again.
			if (TallenorMath.Approximately(_currPos, _targetPos, 0.0001f))
			{
				_isCutMoving = false;
			}
		}
	}
}
