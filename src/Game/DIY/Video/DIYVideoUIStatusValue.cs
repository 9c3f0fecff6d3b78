/*
 * Displays one count through a localized format string and briefly highlights it when it grows.
 * The text colour and, if an icon is set, its sprite switch to grow versions for
 * _growEffectDuration seconds after the last increase.
 */
using ZenmeNia.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Game.DIY.Video
{
	public class DIYVideoUIStatusValue : MonoBehaviour
    {
		[SerializeField]
        private Text _text;

		[SerializeField]
		private string _valueFormat = "{0}";

		[SerializeField]
		private Color _textNormalColor = Color.gray;

		[SerializeField]
		private Color _textGrowColor = new Color(0.043f, 0.745f, 0.192f);

		[SerializeField]
		private float _growEffectDuration = 0.5f;

		[SerializeField]
		private Image _iconImage;

		[SerializeField]
		private Sprite _iconNormalSprite;

		[SerializeField]
		private Sprite _iconGrowSprite;

		private bool _isGrwoEffectShowing;
		private float _growRemindingTime;
		private int _value;
		private string _valueLocalizedFormat;

		public int Value { get { return _value; } }

		private void Update()
        {
            if (!_isGrwoEffectShowing)
			{
				return;
			}


			_growRemindingTime -= Time.deltaTime;
			if (_growRemindingTime <= 0f )
			{
				HideGrowEffect();
			}
        }

        public void InitValue(float val)
        {
			int rouned = Mathf.RoundToInt(val);
            if (rouned == _value)
            {
                // Forcing _value to differ makes UpdateValue rewrite the text even when the number
                // is unchanged, for example InitValue(0) on a fresh display whose _value is
                // already 0.
                _value = rouned - 1;
            }
            // InitValue must run before UpdateValue, since the localized format is fetched only
            // here.
            _valueLocalizedFormat = TallenorLocalization.Get(_valueFormat);
            UpdateValue(val, false);
        }

		public void UpdateValue(float val, bool showEffect)
		{
			int rouned = Mathf.RoundToInt(val);
			// Values are rounded to integers, and an unchanged rounded value changes neither the
			// text nor the effect.
			if (rouned == _value)
			{
				return;
			}

			_value = rouned;
            _text.text = string.Format(_valueLocalizedFormat, _value);

			if (showEffect)
			{
				ShowGrowEffect();
			}
			else
			{
				HideGrowEffect();
			}
		}

		private void ShowGrowEffect()
        {
            _growRemindingTime = _growEffectDuration;

			if (_isGrwoEffectShowing)
			{
				return;
			}

			_text.color = _textGrowColor;
			if (_iconImage != null)
			{
				_iconImage.sprite = _iconGrowSprite;
			}
			_isGrwoEffectShowing = true;
		}

		private void HideGrowEffect()
        {
            _text.color = _textNormalColor;
			if (_iconImage != null)
			{
				_iconImage.sprite = _iconNormalSprite;
			}
            _isGrwoEffectShowing = false;
        }
	}
}
