/*
 * Wraps the panel in a tweened body that can show or hide. Show builds the panel's contents before
 * tweening in, and Close stops the panel's new-video flow and status effect before tweening out.
 * The popup can show itself on Start, and it exposes the panel's canvas, comment position,
 * full-screen state and its close button to callers.
 */
using UnityEngine;
using ZenmeNia;
using TabTale;

namespace Game.DIY.Video
{
    public class DIYVideoUIPopup : GameView, IDIYBackButtonOwner
    {
		#region Serializable Fields
		[SerializeField]
		private	TallenorTweenShowOrHide	_body;
		
		[SerializeField]
		private DIYVideoUIPanel _panel;
		
		[SerializeField]
		private TallenorUINormalButton _closeButton;
		
		[SerializeField]
		private bool _showOnStart = true;
		#endregion
		
		#region IOC
		[Inject]
		public GameRecordStateModel GameRecordStateModel { get; set; }
		#endregion
		
		#region Life Cycle
		protected override void Start()
		{
			base.Start();
			
			if (_showOnStart)
			{
				Show();
			}
		}
		#endregion
		
		#region Show/Close
		public bool ShowOnStart
		{
			get { return _showOnStart; }
			set { _showOnStart = value; }
		}

		public void Show(System.Action endAction = null)
		{
			_panel.InitContents();
			
			_body.Show(endAction);
		}
		
		public void Close(System.Action endAction = null)
		{
			_panel.WillClose();
			
			_body.Hide(endAction);
		}
		#endregion
		
		#region IDIYBackButtonOwner, IGameFullScreenOwner
		public Canvas PanelCanvas
		{
			get { return _panel.Canvas; }
		}
		
		public Vector3 CommentAreaWorldPos
		{
			get { return _panel.CommentAreaWorldPos; }
		}
		
		public bool IsInFullScreenMode
		{
			get { return _panel.IsInFullScreenMode; }
		}
		
		public TallenorUINormalButton CloseButton
		{
			get { return _closeButton; }
		}
		
		public bool IsShowed
		{
			get { return _body.IsShowed; }
		}

		public bool IsBackButtonHolded 
		{
			get {
				// Always reports the back button as held.
				return true;
			}
		}
		
		public void EnableCloseButton(bool enable)
		{
			_closeButton.gameObject.SetActive(enable);
		}
		#endregion
    }
}
