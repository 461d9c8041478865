/*
 * Lets the player pick the random ball. Clicking stores the id "random" in the ball slot, and the
 * selection image shows whenever that slot holds exactly that id.
 */
using Snow;
using Snow.Core;
using UnityEngine;
using Foot;
using Constants = Foot.Constants;
using Object = Snow.Core.Object;

public class BallRandomItem : Object
{
	const string RandomId = "random";

	[SerializeField] GameObject _selectedImage;

	UnityEngine.UI.Button _button;

	void Awake()
	{
		_button = gameObject.GetComponent<UnityEngine.UI.Button>();
		_button.onClick.AddListener(UseRandomBall);
	}

	void OnEnable()
	{
		UpdateView();
		// Subscribing after the first refresh keeps the image in step with later slot changes,
		// including picks made by other ball items.
		app.slots.onUpdate += UpdateView;
	}

	void OnDisable()
	{
		app.slots.onUpdate -= UpdateView;
	}

	void UseRandomBall()
	{
		app.slots.set(Constants.Slots.Ball, RandomId);
	}

	void UpdateView()
	{
		// A missing slot value is read as an empty string, as in BallItem.
		_selectedImage.SetActive(app.slots.get(Constants.Slots.Ball , string.Empty).Equals(RandomId));
	}
}
