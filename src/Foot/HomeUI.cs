using UnityEngine;
using UnityEngine.UI;
using Snow.Core;
using Object = Snow.Core.Object;

namespace Foot
{
	/// <summary>
	/// The home screen's controller: switches between the home screen and the customize screen,
	/// moving the camera to match.
	/// </summary>
	public class HomeUI : Object
	{
		/// <summary>
		/// Raised when the customize screen opens, once its items are enabled.
		/// </summary>
		public static event Act OnFocuseBall;

		[SerializeField] GameObject _home;
		[SerializeField] GameObject _customize;
		[SerializeField] Button _customizeButton;
		[SerializeField] Button _backButton;

		FootCamera footCamera
		{
			get { return FootGame.instance.GetComponentInChildren<FootCamera>(); }
		}

		void Awake()
		{
			_customizeButton.onClick.AddListener(ShowCustomize);
			_backButton.onClick.AddListener(ShowHome);
		}

		void ShowCustomize()
		{
			_home.SetActive(false);
			_customize.SetActive(true);
			footCamera.GotoShoppingView();

			if (OnFocuseBall != null)
			{
				OnFocuseBall();
			}
		}

		public void ShowHome()
		{
			_customize.SetActive(false);
			_home.SetActive(true);
			footCamera.GotoGameView();
		}
	}
}
