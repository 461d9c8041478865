/*
 * Shows the banner when a session becomes ready or finishes, and hides it while a session runs.
 */
using Snow.Game;
using Snow.Core;
using Snow.Services.Ads;

namespace Snow.GameHooks
{
	public class SessionBanner : Snow.Game.GameHook
	{
		public SessionBanner() {}
		protected override void OnSessionReady() { Banner.Show(); }
		protected override void OnSessionStart() { Banner.Hide(); }
		protected override void OnSessionFinish(Map instance) { Banner.Show(); }
	}
}
