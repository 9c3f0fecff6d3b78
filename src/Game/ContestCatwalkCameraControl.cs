/*
 * Drives a catwalk camera that keeps easing its aim at the role's body bone while wandering
 * between ContestData's far and near positions. Each tween's completion clears isMove, so the next
 * Update picks a new point. m_NearCount forces that many upcoming picks into the near range
 * 0.82–0.95.
 */
using UnityEngine;
using ZenmeNia;
using System;
using UnityEngine.UI;
using TabTale;

namespace Game
{
	public class ContestCatwalkCameraControl : GameView
	{
		GameObject neck;
		bool isMove = false;

		public int m_NearCount = 0;
		float lastVal = 0;

		[Inject]
		public TallenorRoleControl roleControl { get; set; }

		[Inject]
		public ContestData contestData { get; set; }

		protected override void Start ()
		{
			base.Start ();
			neck = roleControl.CurRole.Body.GetBone (TallenorRoleBoneID.Body).gameObject;
		}

		void Update ()
		{
			// Aiming is skipped while time is paused. A lerp weight of 0.98 keeps 98% of the
			// current rotation each frame, which gives slow tracking.
			if (Time.timeScale != 0) {
				var tPos = this.transform.position;
				var target = neck.transform.position - this.transform.position;
				target.y += 0.25f;
				var q = Quaternion.LookRotation (target);
				var t = Quaternion.Lerp (q, this.transform.rotation, 0.98f);
				this.transform.rotation = t;
			}

			if (!isMove) {
				isMove = true;

				float tar = UnityEngine.Random.value;
				if (m_NearCount > 0) {
					m_NearCount--;
					tar = UnityEngine.Random.Range (0.82f, 0.95f);
				} else {
					tar = UnityEngine.Random.Range (0.05f, 0.95f);
				}
				float flux = Mathf.Abs (tar - lastVal);
				lastVal = tar;
				// Duration is 3 s per unit of change with a 0.3 s floor, so going from 0.2 to 0.8
				// takes 1.8 s.
				float time = flux * 3f;
				time = (time < 0.3f) ? 0.3f : time;
				var move = Vector3.Lerp (contestData.CameraFarPos, contestData.CameraNearPos, tar);

				LeanTween.moveLocal (gameObject, move, time).setOnComplete (() => {
					isMove = false;
				}).setDelay(UnityEngine.Random.Range(0.1f,1f));
			}
		}

		protected override void OnDestroy ()
		{
			// Cancels any pending tween so its completion callback cannot run after the camera is
			// destroyed.
			LeanTween.cancel (gameObject);
			base.OnDestroy ();
		}
	}
}
