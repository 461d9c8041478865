using UnityEngine;
using UnityEngine.UI;
using Snow.Core;
using Snow.Game;
using Gartafen.Services;
using Object = Snow.Core.Object;

namespace Foot
{
	/// <summary>
	/// The post-session group: shows the kick's distance and cash once the ball has stopped, and
	/// its collect button ends the kick.
	/// </summary>
	public class SessionFinishUI : Object
	{
		[SerializeField] AudioClip _showSound;
		[SerializeField] Text _distanceText;
		[SerializeField] Text _cashText;
		[SerializeField] Button _collectButton;

		void Awake()
		{
			_collectButton.onClick.AddListener(Collect);
		}

		public void PlayShowSound()
		{
			var session = FootGame.instance.session;
			_distanceText.text = string.Format("{0:0.}M", session.get<float>(FootSession.Keys.Distance));
			_cashText.text = string.Format("{0}", session.get<int>(FootSession.Keys.CashCollected));

			Sound.Play(_showSound);
		}

		/// <summary>
		/// Credits the kick's cash and finishes the session; a kick already finished is not paid
		/// twice.
		/// </summary>
		void Collect()
		{
			var session = FootGame.instance.session;
			if (session.has(Session.States.Finished))
			{
				return;
			}

			// Set first, so the header already counts up this kick's cash.
			PlayerPrefs.SetInt("FirstKickEnd", 1);
			app.currencies.Increase(Currencies.Cash, session.get<int>(FootSession.Keys.CashCollected));
			session.Finish();
		}
	}
}
