/*
 * Makes a Button flip an on/off state on each click and raise OnToggle with the new value. Setting
 * IsOn only flags a refresh, and the next Update swaps the sprite and both label kinds to match,
 * skipping any that are unset.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

namespace Pelrolor
{
	[RequireComponent(typeof(Button))]
	public class ToggleButton : MonoBehaviour
	{
		[Header(EditorAttentionHeaders.OptionallyEditorFilledValues)]
		public Image Image;

		public Sprite OnSprite;

		public Sprite OffSprite;

		public Text Text;

		public TextMeshProUGUI TextMeshProText;

		public string OnText;

		public string OffText;


		[HideInInspector]
		public bool NeedRefresh;

		[SerializeField]
		private bool _IsOn = true;
		public bool IsOn
		{
			get => _IsOn;
			set
			{
				// Only a real change flags a refresh, so assigning the same value redraws nothing.
				if(value != _IsOn)
				{
					NeedRefresh = true;
				}
				_IsOn = value;
			}
		}

		public UnityBoolEvent OnToggle;

		public Button Button { get; private set; }

		void Start()
		{
			Button = GetComponent<Button>();

			Button.onClick.AddListener(ButtonOnClickListener);
			
			if(Image == null)
			{
				// Falls back to the button's target graphic; the cast yields null if that is not
				// an Image.
				Image = Button.targetGraphic as Image;
			}

			// Forces the first Update to draw the initial state.
			NeedRefresh = true;
		}

		void Update()
		{
			if(NeedRefresh)
			{
				if(Image != null)
				{
					if(IsOn)
					{
						Image.sprite = OnSprite;
					}
					else
					{
						Image.sprite = OffSprite;
					}
				}

				if(Text != null)
				{
					if(IsOn)
					{
						Text.text = OnText;
					}
					else
					{
						Text.text = OffText;
					}
				}

				if(TextMeshProText != null)
				{
					if(IsOn)
					{
						TextMeshProText.text = OnText;
					}
					else
					{
						TextMeshProText.text = OffText;
					}
				}

				NeedRefresh = false;
			}
		}

	    void ButtonOnClickListener()
		{
			IsOn = !IsOn;

			OnToggle?.Invoke(IsOn);
		}
	}
}
