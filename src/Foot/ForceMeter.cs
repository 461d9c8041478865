/*
 * Swings a handle back and forth between plus and minus _zAngleOffset on z with sine easing. Force
 * reports the handle's position as a value around -1..1, which the kick reads.
 */
using Snow.Core;
using UnityEngine;
using Snow.Utils;
using Object = Snow.Core.Object;

namespace Foot
{
	public class ForceMeter : Object
	{
		[Header("Handle to be Rotated")]
		[SerializeField] Transform _handle;

		[Header("Min and Max Z Angle Offset")]
		[SerializeField] float _zAngleOffset;

		[Header("Duration to reach Max angle from Min angle ( Speed )")]
		[SerializeField] float _duration = 0.5f;

		bool _isRunning;

		float _nextAngle;
		float _currentTime = 0.0f;
		int _direction = -1;

		public float Force
		{
			get {
				// eulerAngles.z runs from 0 to 360, so angles above 90 become negative: with
				// _zAngleOffset 45, 315 becomes -45 and Force is -1.
				float z = _handle.eulerAngles.z;
				if (z > 90)
				{
					z = z - 360;
				}
				return z / _zAngleOffset;
			}
		}

		void OnEnable()
		{
			_isRunning = true;
			// The handle starts at +offset, and the first sweep heads to -offset.
			_nextAngle = _zAngleOffset * -1;
			_handle.eulerAngles = new Vector3(0, 0, _zAngleOffset);
			_currentTime = 0.0f;
		}

		void OnDisable()
		{
			_isRunning = false;
		}

		/// <summary>
		/// Reset only resumes the swing from where it stopped; the angle and timer are set back
		/// only in OnEnable.
		/// </summary>
		public void Reset()
		{
			_isRunning = true;
		}

		public void Stop()
		{
			_isRunning = false;
		}

		void FixedUpdate()
		{

			if (_isRunning)
			{
				_currentTime += Time.deltaTime;
				var lerp = _currentTime / _duration;

				float zAngle = Easings.EaseInOutSine(_nextAngle * -1f, _nextAngle, Mathf.Clamp01(lerp));
				Vector3 newEularAngles = new Vector3(0, 0, zAngle);

				_handle.localRotation = Quaternion.Euler(newEularAngles);

				if (lerp >= 1)
				{
					_currentTime = 0.0f;
					_nextAngle = _nextAngle * -1;
				}
			}
		}
	}
}
