/*
 * Offers a random-character choice: a click stores a fixed id in the character slot, and the
 * highlight shows only while the slot holds that id, refreshed on each slot update while enabled.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Snow.Core;
using Gartafen;
using Foot;
using Constants = Foot.Constants;
using Foot.Virtuals;

public class CharacterRandomItem : Snow.Core.Object
{
	[SerializeField]
	private GameObject _selectedImage;

	private Button _button;
	private const string RandomId = "random";

	void Awake()
	{
		_button = gameObject.GetComponent<Button>();
		_button.onClick.AddListener(UseRandomCharacter);
	}

	void OnEnable()
	{
		UpdateView ();
		app.slots.onUpdate += UpdateView;
	}

	void OnDisable()
	{
		// Unsubscribing pairs with OnEnable, so a disabled item gets no view updates.
		app.slots.onUpdate -= UpdateView;
	}

	private void UseRandomCharacter()
	{
		app.slots.set(Constants.Slots.Character, RandomId);
	}

	void UpdateView ()
	{
		// Unlike CharacterItem, this comparison is case-sensitive; a missing slot value reads as empty.
		_selectedImage.SetActive(app.slots.get(Constants.Slots.Character, string.Empty).Equals(RandomId));
	}
}
