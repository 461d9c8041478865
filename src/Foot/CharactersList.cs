using System.Collections.Generic;
using UnityEngine;
using Snow.Core;
using Foot.Virtuals;

namespace Foot
{
	public class CharactersList : global::Snow.Core.Object
	{
		[SerializeField]
		private CharacterItem _prefab;

		void Awake()
		{
			AddBalls();
		}

		/// <summary>
		/// Builds one CharacterItem per Character, sorted by Order and then by the number after the
		/// first underscore in the id.
		/// </summary>
		private void AddBalls ()
		{
			List<Character> ballVirtuals = Virtuals.get<Character>();
			ballVirtuals.Sort(delegate (Character ballA, Character ballB) {
				int difference1 = ballA.Order;
				int difference2 = ballB.Order;
				if (difference1 != difference2)
				{
					return (difference1 - difference2);
				}

				// Ids without an underscore, or with a non-number after it, compare as 0; e.g.
				// "char_3" sorts before "char_12" since 3 < 12.
				if (ballA.Id.Contains("_"))
				{
					string[] array1 = ballA.Id.Split('_');
					int.TryParse(array1[1], out difference1);
				}
				if (ballB.Id.Contains("_"))
				{
					string[] array2 = ballB.Id.Split('_');
					int.TryParse(array2[1], out difference2);
				}

				return (difference1 - difference2);
			});

			foreach (Character ballVirtual in ballVirtuals)
			{
				AddCharacter(ballVirtual);
			}
		}

		private void AddCharacter (Character character)
		{
			CharacterItem characterItem = transform.Add(_prefab, false);
			characterItem.SetCharacter(character);
		}
	}
}
