/*
 * Serializable settings naming a stat key, a target value and a comparison. GameMissions compares
 * inclusively in either direction, so reaching the target exactly completes it.
 */
using System;
using Snow.Core;
using UnityEngine;

namespace Snow.Services
{
	[Serializable]
	public class MissionCondition
	{
		public ConditionType condition { get { return _condition; } }
		public string statKey { get { return _statKey; } }
		public float targetValue { get { return _targetValue; } }

		public enum ConditionType
		{
			MoreThanOrEqual,
			LessThanOrEqual
		}

		[SerializeField]
		private ConditionType _condition;
		
		[SerializeField]
		private string _statKey;
		
		[SerializeField]
		private float _targetValue;
	}
}
