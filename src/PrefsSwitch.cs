/*
 * A button that flips a boolean pref and shows one of two sprites for its value. The sprite
 * follows the pref through Refresh, which is subscribed to prefs.OnUpdate only while the object is
 * enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using Snow.Core;

public class PrefsSwitch : MonoBehaviour {
	[SerializeField] private string _settingsKey;
    [SerializeField] Image _image;
    [SerializeField] Sprite _enabledSprite;
    [SerializeField] Sprite _disabledSprite;

    bool _enabled;

	void Start () {
		GetComponent<Button> ().onClick.AddListener (Toggle);
        Refresh();
    }

    void OnEnable()
    {
        Refresh();
        App.app.prefs.OnUpdate += Refresh;
    }

    void OnDisable()
    {
        App.app.prefs.OnUpdate -= Refresh;
    }

    void Refresh()
    {
        // A missing key reads as false.
        _enabled = App.app.prefs.Get(_settingsKey, false);
        _image.sprite = _enabled ? _enabledSprite : _disabledSprite;
    }

	void Toggle()
    {
        // Only the stored value changes here; the image is redrawn by Refresh.
        App.app.prefs.Toggle(_settingsKey);
    }
}
