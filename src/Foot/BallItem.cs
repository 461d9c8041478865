/*
 * Shows one ball in the ball list and lets the player select it once their level reaches the
 * ball's minimum level. SetBall supplies the ball data. UpdateView redraws the icon, label and
 * selection mark from the ball slot and the level stat, and runs again whenever the slot changes.
 * A click selects the ball, or returns to the home screen if the ball is already selected. A
 * HomeUI focus event punches, fires a firework on and centers the item whose minimum level equals
 * the current level.
 */
using UnityEngine;
using Snow.Core;
using UnityEngine.UI;
using DG.Tweening;
using Snow.Services;
using Gartafen.Services;
using Object = Snow.Core.Object;

namespace Foot
{
	public class BallItem : Object
	{
		[Header("Sounds")]
		[SerializeField] AudioClip _selectSound;

		[SerializeField] Button _button;
		[SerializeField] Text _text;
		[SerializeField] Image _icon;
		[SerializeField] Image _selectedImage;
		public bool isLast;
		[SerializeField] ScrollRect scrollRect;
		[SerializeField] GameObject firework;

		FootGame _game;
		Virtuals.Ball _ball;

		void Awake()
		{
			_button.onClick.AddListener (UseBall);
		}

		void OnEnable()
		{
			HomeUI.OnFocuseBall+=ScrollDelay;
			// The ball may not be assigned yet when the object first enables; in that case SetBall
			// does the first refresh.
			if (_ball) {
				UpdateView ();
			}
			app.slots.onUpdate +=UpdateView;
			scrollRect = GameObject.Find ("Balls_List").GetComponent<ScrollRect> ();
		}

		void OnDisable()
		{
			HomeUI.OnFocuseBall -= ScrollDelay;
			app.slots.onUpdate -=UpdateView;
		}

		#region Public API

		public void SetBall(Virtuals.Ball ball)
		{
			_ball = ball;
			if (gameObject.activeSelf)
			{
				UpdateView();
			}
		}

		#endregion

		#region Internal API

		void UseBall()
		{

			if ( CanUse() )
			{
				// Ids are compared ignoring case, so a stored "Ball_1" matches the id "ball_1".
				bool isSelected = app.slots.get (Constants.Slots.Ball , string.Empty).Equals (_ball.Id, System.StringComparison.OrdinalIgnoreCase);


				if ( !isSelected )
				{
					// finally, we're ready to use

					app.slots.set(Constants.Slots.Ball, _ball.Id);
				}
				else {
					transform.getParent<HomeUI>().ShowHome ();
				}
				Sound.Play (_selectSound , vol : 1);

			}
			else
			{
				Log.w("Can't use ball: {0}", _ball.Display);
			}
		}

		void UpdateView()
		{


			// set icon
			_icon.sprite = _ball.Icon;
			bool isSelected = app.slots.get (Constants.Slots.Ball , string.Empty).Equals (_ball.Id, System.StringComparison.OrdinalIgnoreCase);
			bool canUse = CanUse();

			if (isSelected) {
				_icon.color = Color.white;
				_selectedImage.gameObject.SetActive (true);
				_text.text = _ball.Display.ToLower();
			} else {
				_selectedImage.gameObject.SetActive (false);
				if (canUse) {
					_icon.color = Color.white;
					_text.text = _ball.Display.ToLower();
				} else {
					_icon.color = Color.gray;
					// A locked ball shows its unlock level in place of its name. For example,
					// MinimumLevel 5 gives "?" and "level 5" on two lines.
					_text.text = string.Format("?" + "\r\n" +"level {0}" , _ball.MinimumLevel);
				}
			}
		}

		public bool CanUse()
		{	
			int currentLevel = (int)app.stats.get (Constants.Stats.Level, 1f);
			// isLast marks the ball that unlocks exactly at the current level. It is refreshed
			// only when CanUse runs, so ScrollDelay sees the value from the last view update or
			// click.
			if (currentLevel == _ball.MinimumLevel) {
				isLast = true;

			} else {
				isLast =  false;
			}
			return currentLevel >= _ball.MinimumLevel;
		}		

		#endregion
		void ScrollDelay(){
			if (isLast) {

				gameObject.GetComponent<RectTransform>().DOPunchAnchorPos (new Vector2(1.1f,1.1f),0.2f);
				firework.SetActive (true);
				scrollRect.GetComponent<ScrollRectEnsureVisible> ().CenterOnItem (gameObject.GetComponent<RectTransform>());
			}
		}
	}
}
