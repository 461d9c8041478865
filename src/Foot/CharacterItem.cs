/*
 * One entry in the character picker, bound to a Character by SetCharacter. A click selects an
 * owned character, or returns to home when it is already selected, or buys and selects it with
 * diamonds when the player can afford it. UpdateView redraws the icon tint, selection mark and
 * cost button from the slot, unlock and currency state. It runs on enable and on every slot or
 * unlock update.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Snow.Core;
using Gartafen;
using Gartafen.Services;
using Foot.Virtuals;

namespace Foot
{
	public class CharacterItem : global::Snow.Core.Object
	{
		[SerializeField]
		private AudioClip _selectSound;
		[SerializeField]
		private Button _button;
		[SerializeField]
		private Image _icon;
		[SerializeField]
		private Image _selectedImage;
		[SerializeField]
		private Button _costButton;
		[SerializeField]
		private Text _costText;

		private Character _character;

		void Awake()
		{
			_button.onClick.AddListener(UseCharacter);
			_costButton.onClick.AddListener(UseCharacter);
		}

		void OnEnable()
		{
			// OnEnable can run before SetCharacter, and UpdateView reads _character fields, so the
			// redraw is skipped until a character is set.
			if (_character != null)
			{
				UpdateView();
			}

			app.slots.onUpdate += UpdateView;
			app.unlocks.onUpdate += UpdateView;
		}
		
		void OnDisable()
		{
			app.slots.onUpdate -= UpdateView;
			app.unlocks.onUpdate -= UpdateView;
		}

		public void SetCharacter(Character character)
		{
			_character = character;
			// An inactive item is redrawn later by OnEnable, so only an active one refreshes here.
			if (gameObject.activeSelf)
			{
				UpdateView();
			}
		}

		private void UseCharacter()
		{
			if (HasCharacter())
			{
				// Ids compare case-insensitively, so a slot value that differs only in case still
				// counts as selected.
				bool alreadySelected = app.slots.get(Constants.Slots.Character, string.Empty).Equals(_character.Id,System.StringComparison.OrdinalIgnoreCase);
				if (!alreadySelected)
				{
					app.slots.set(Constants.Slots.Character, _character.Id);
				}
				else
				{
					transform.getParent<HomeUI>().ShowHome();
				}
				Sound.Play(_selectSound);
			}
			else if (CanPurchase())
			{
				// Spends the diamonds, unlocks the character, then selects it, so one click leaves
				// the character owned and selected.
				app.currencies.Decrease("diamonds", _character.Cost);
				app.unlocks.Unlock(_character.Id);
				app.slots.set(Constants.Slots.Character, _character.Id);
				Log.v("Unlocked character: {0}", _character.Id);
				global::Snow.Services.Analytics.Log ("unlock_character", "unlock_character", _character.Id);
			}
			else
			{
				Log.v("Can't Purchase: Insufficient Diamonds");
			}
		}

		private void UpdateView ()
		{
			_icon.sprite = _character.Icon;

			bool alreadySelected = app.slots.get(Constants.Slots.Character, string.Empty).Equals(_character.Id,System.StringComparison.OrdinalIgnoreCase);
			bool hasCharacter = HasCharacter();
			bool canPurchase = CanPurchase();

			if (alreadySelected)
			{
				_icon.color = Color.white;
			}
			else
			{
				_icon.color = Color.gray;
			}

			// Ownership overrides the gray tint set above, so owned items stay white even when
			// they are not selected.
			if (hasCharacter)
			{
				_selectedImage.gameObject.SetActive(alreadySelected);
				_icon.color = Color.white;

				_costButton.gameObject.SetActive(false);
				_costText.gameObject.SetActive(false);
			}
			else
			{
				_selectedImage.gameObject.SetActive(false);

				_costButton.gameObject.SetActive(true);
				_costText.gameObject.SetActive(true);
				_costText.text = string.Format("{0}", _character.Cost);

				if (canPurchase)
				{
					_costButton.image.color = Color.white;
				}
				else
				{
					_costButton.image.color = Color.gray;
				}
			}
		}

		public bool HasCharacter()
		{
			return app.unlocks.Has(_character.Id);
		}

		public bool CanPurchase()
		{
			return app.currencies.MoreThan("diamonds", _character.Cost);
		}
	}
}
