/*
 * A paint brush icon that appears on Prepare, follows the screen position given to Move at a fixed
 * tilt, and hides on End. UICamera must be set before Move is used.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.DIY
{
	public class DIYPaintUIBrush : MonoBehaviour
	{
		[SerializeField]
		Image _iconImage;

		[SerializeField]
		float _rotateAngle = 45;

		public Camera UICamera { get; set; }

		public void SetIcon(Sprite iconSprite)
		{
			_iconImage.sprite = iconSprite;
			_iconImage.SetNativeSize();
		}

		public void Prepare(Vector2 screenPos)
		{
			gameObject.SetActive(true);
			transform.localEulerAngles = new Vector3(0, 0, _rotateAngle);
			Move(screenPos);
		}

		public void Move(Vector2 screenPos)
		{
			Vector3 targetPos = UICamera.ScreenToWorldPoint(screenPos);
			// Only x and y follow the pointer. The brush keeps its own depth.
			targetPos.z = transform.position.z;
			transform.position = targetPos;
		}

		public void End()
		{
			gameObject.SetActive(false);
		}
	}
}
