/*
 * Shows a role model and a table on a map screen, one at a time in front of a dimmed background.
 * Init reparents the given role under a parent transform, gives that parent a capsule collider for
 * touch tests, starts its map animations and hides a clear background mask. The Show methods tween
 * the main camera to a fixed local position, move the target's hierarchy to layer 9 and fade the
 * mask to 75% black. The Resume methods fade the mask out and, when the fade ends, put layer 0
 * back and hide the mask. CleanRole returns the role to the parent it had before Init.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.GLD;
using Game;
using ZenmeNia;

namespace Game
{
	public class GameMapRoleControl : TabTale.GameView
	{
		[SerializeField]
		private Transform m_RoleParent;
		private TallenorRoleEntity m_Role;
		private CapsuleCollider m_RoleCollider;
		/// <summary>
		/// Parent the role had before Init, restored by CleanRole.
		/// </summary>
		private Transform m_RoleOriginParent;
		[SerializeField]
		private Animation rulerAnim;

		[Inject]
		public GLDControl gldControl { get; set; }

		[SerializeField]
		private RawImage m_AvatarImage;

		[SerializeField]
		private GameObject m_BgMaskGo;
		private Collider m_BgMaskCollider;

		[SerializeField]
		private Collider m_TableCollier;
		[SerializeField]
		private GameObject m_TableGo;

		/// <summary>
		/// Local positions that the main camera is tweened to for the role and for the table.
		/// </summary>
		private Vector3 characterPos = new Vector3(0.03f, 0.88f, 3.47f);
		private Vector3 tablePos = new Vector3(-1.0f, 0.9f, 3.47f);

		public void Init(TallenorRoleEntity role)
		{
			InitRole(role);
			InitBgMask();
		}

		void InitRole(TallenorRoleEntity role)
		{
			if (m_RoleParent == null)
			{
				m_RoleParent = this.transform;
			}

			m_Role = role;
			m_RoleOriginParent = m_Role.transform.parent;
			TallenorLoad.SetParent(m_Role.transform, m_RoleParent, TallenorLoad.TransStayOption.Non);
			m_Role.gameObject.SetActive(true);

			// The collider sits on the parent, not the role, and IsTouchRole compares against it.
			// With centre 0.9 and height 1.8, it spans from the parent's origin up to 1.8 units.
			m_RoleCollider = TallenorLoad.GetOrAddComponent<CapsuleCollider>(m_RoleParent);
			m_RoleCollider.center = new Vector3(0, 0.9f, 0);
			m_RoleCollider.radius = 0.3f;
			m_RoleCollider.height = 1.8f;

			InitAvatar();

			m_Role.Animation.SetAnimationData(new GameMapAnimationData());
			m_Role.Animation.SetAutoSwithEnable(true);
			m_Role.Animation.SetAnimatorController("map_animtor");
			m_Role.Animation.Play("standby02");
			m_Role.Animation.m_OnPlayAnimation = OnPlayStartAnimation;
		}

		private void OnPlayStartAnimation(CCAnimationData data)
		{
			// A name containing pose02 restarts the ruler animation from the start, and one
			// containing motionless hides it.
			if (data.AnimName.Contains("pose02"))
			{
				if (rulerAnim.isPlaying) 
				{
					rulerAnim.Stop();
				}
				rulerAnim.gameObject.SetActive(true);
				rulerAnim.Play();
			}


			if (data.AnimName.Contains("motionless"))
			{
				rulerAnim.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Needs Init to have run first, since m_Role and m_RoleOriginParent are set there.
		/// </summary>
		public void CleanRole()
		{
			CleanAvatar();
			m_Role.Animation.CleanAnimatorController();
			TallenorLoad.SetParent(m_Role.transform, m_RoleOriginParent, TallenorLoad.TransStayOption.Non);
			TallenorTransformExtensions.SetSelfAndChildLayer(m_Role.transform, 0);
		}

		public bool IsTouchRole(Collider collider)
		{
			return m_RoleCollider == collider;
		}

		public void ShowRoleInFrontCamera(float time)
		{
			LeanTween.moveLocal(Camera.main.gameObject, characterPos, time);
			TallenorTransformExtensions.SetSelfAndChildLayer(m_RoleParent, 9);

			m_BgMaskGo.SetActive(true);
			FadeBgMask(0.75f, time);
		}

		public void ResumeRoleInMainCamera(float time)
		{
			FadeBgMask(0, time, () => {
				TallenorTransformExtensions.SetSelfAndChildLayer(m_RoleParent, 0);
				m_BgMaskGo.SetActive(false);
			});
		}

		private void MoveRole(Vector3 pos, float time)
		{
			LeanTween.cancel(m_RoleParent.gameObject);
			LeanTween.rotateLocal(m_RoleParent.gameObject, Vector3.zero, time);
			LeanTween.moveLocal(m_RoleParent.gameObject, pos, time);
		}

		void InitAvatar()
		{
		}

		void CleanAvatar()
		{
		}

		private void InitBgMask()
		{
			var renderer = m_BgMaskGo.GetComponent<Renderer>();

			// Starting fully clear means the first fade rises from zero alpha.
			renderer.material.color = Color.clear;

			m_BgMaskCollider = m_BgMaskGo.GetComponent<Collider>();
			m_BgMaskGo.SetActive(false);

		}

		private void FadeBgMask(float alpha, float time, System.Action endAction = null)
		{
			// Cancelling drops any unfinished fade on the mask, so two fades never run on it at
			// the same time.
			LeanTween.cancel(m_BgMaskGo);
			LeanTween.color(m_BgMaskGo, new Color(0, 0, 0, alpha), time).onComplete = endAction;
		}

		public bool IsTouchTable(Collider collider)
		{
			return m_TableCollier == collider;
		}

		public void ShowTbaleInFrontCamera(float time)
		{
			LeanTween.moveLocal(Camera.main.gameObject, tablePos, time);
			TallenorTransformExtensions.SetSelfAndChildLayer(m_TableGo.transform, 9);

			m_BgMaskGo.SetActive(true);
			FadeBgMask(0.75f, time);
		}

		public void ResumeTableInMainCamera(float time)
		{
			FadeBgMask(0, time, () => {
				TallenorTransformExtensions.SetSelfAndChildLayer(m_TableGo.transform, 0);
				m_BgMaskGo.SetActive(false);
			});
		}
	}
}
