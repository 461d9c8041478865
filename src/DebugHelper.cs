/*
 * Sets anti-aliasing samples: ToggleAA picks 8 or 0, and SwitchAntialiasing maps 0, 1, 2 to 0, 2,
 * 4 and higher values to 8.
 */
using UnityEngine;

public class DebugHelper : MonoBehaviour
{
	public void ToggleAA(bool state)
	{	
		if (state) {
			QualitySettings.antiAliasing = 8;
		} else {
			QualitySettings.antiAliasing = 0;
		}
	}

	public void SwitchAntialiasing(int value)
	{
		if (value <= 2) {
			QualitySettings.antiAliasing = value * 2;
		} else {
			QualitySettings.antiAliasing = 8;
		}
	}
}
