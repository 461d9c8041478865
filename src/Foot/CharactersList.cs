/*
 * At Awake, fills its own transform with one CharacterItem per Character virtual, in sorted order.
 */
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
			AddCharacters();
		}

		private void AddCharacters ()
		{
			List<Character> characterVirtuals = Virtuals.get<Character>();
			// Sorts by Order. On a tie, an id with an underscore uses the integer after its first
			// underscore as the key, so "x_3" comes before "x_10" (3 - 10 < 0). An id without an
			// underscore keeps its Order as the key, and a failed parse sets the key to 0.
			characterVirtuals.Sort(delegate (Character characterA, Character characterB) {
				int keyA = characterA.Order;
				int keyB = characterB.Order;
				if (keyA != keyB)
				{
					return (keyA - keyB);
				}

				if (characterA.Id.Contains("_"))
				{
					string[] partsA = characterA.Id.Split('_');
					int.TryParse(partsA[1], out keyA);
				}
				if (characterB.Id.Contains("_"))
				{
					string[] partsB = characterB.Id.Split('_');
					int.TryParse(partsB[1], out keyB);
				}

				return (keyA - keyB);
			});

			foreach (Character characterVirtual in characterVirtuals)
			{
				AddCharacter(characterVirtual);
			}
		}

		private void AddCharacter (Character character)
		{
			CharacterItem characterItem = transform.Add(_prefab, false);
			characterItem.SetCharacter(character);
		}
	}
}
