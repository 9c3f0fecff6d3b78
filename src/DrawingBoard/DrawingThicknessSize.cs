/*
 * Thickness button with three looks: normal, selected and disabled. UpdateStatus shows exactly one
 * of three GameObjects for the current state, and IsSelected and IsEnabled move between the
 * states. Clicks while enabled play a sound and raise Onclick with this button, whose Size the
 * drawers multiply by their thickness factor.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace DrawingBoard
{
	public class DrawingThicknessSize : MonoBehaviour, IPointerClickHandler
	{
		private enum Status
		{
			Normal,
			Selected,
			Disable
		}

		private Status _status;
		
		[SerializeField]
		private GameObject _normalGo;
		[SerializeField]
		private GameObject _selectGo;
		[SerializeField]
		private GameObject _disableGo;

		public float Size = 1;

		
		private void Start()
		{
			// Syncs the three objects with the starting Normal state.
			UpdateStatus();
		}

		public bool IsSelected
		{
			get { return _status == Status.Selected; }
			// Only toggles between Normal and Selected; while disabled, setting it does nothing.
			set
			{
				switch (_status)
				{
					case Status.Normal:
						if (!value)
							break;
						_status = Status.Selected;
						UpdateStatus();
						break;
					case Status.Selected:
						if (value)
							break;
						_status = Status.Normal;
						UpdateStatus();
						break;
				}
			}
		}
		public bool IsEnabled
		{
			get { return _status != Status.Disable; }
			// Disabling a selected button clears the selection, since re-enabling always returns
			// to Normal.
			set
			{
				switch (_status)
				{
					case Status.Normal:
					case Status.Selected:
						if (value)
							break;
						_status = Status.Disable;
						UpdateStatus();
						break;
					case Status.Disable:
						if (!value)
							break;
						_status = Status.Normal;
						UpdateStatus();
						break;
				}
			}
		}

		private void UpdateStatus()
		{
			switch (_status)
			{
				case Status.Normal:
					_normalGo.SetActive(true);
					_selectGo.SetActive(false);
					_disableGo.SetActive(false);
					break;
				case Status.Selected:
					_normalGo.SetActive(false);
					_selectGo.SetActive(true);
					_disableGo.SetActive(false);
					break;
				case Status.Disable:
					_normalGo.SetActive(false);
					_selectGo.SetActive(false);
					_disableGo.SetActive(true);
					break;
			}
		}

		public event System.Action<DrawingThicknessSize> Onclick;

		void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
		{
			// Disabled buttons swallow the click silently.
			if (_status == Status.Disable)
				return;

			ZenmeNia.TallenorAudio.PlaySound(Game.TallenorAudioID.Button_Click_01, false);

			if (Onclick != null) Onclick(this);
		}
	}
}
