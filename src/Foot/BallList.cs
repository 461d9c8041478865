/*
 * Fills this object with one BallItem per ball definition, sorted for display.
 */
using UnityEngine;
using Snow;
using Snow.Core;
using DG.Tweening;
using Object = Snow.Core.Object;

namespace Foot
{
	public class BallList : Object
	{
		[SerializeField]
		BallItem _prefab = null;
		void Awake()
		{
			AddBalls();
		}

		void AddBalls()
		{
			var balls = Virtuals.get<Virtuals.Ball >();

			balls.Sort((ballA, ballB) => 
				{
					int orderA = ballA.Order;
					int orderB = ballB.Order;

					// Balls sort by Order first. On equal Order, the number after the first
					// underscore in the id breaks the tie, so "ball_3" comes before "ball_12" (3 -
					// 12 = -9). Ids without an underscore fall back to the Order value, and a
					// failed parse yields 0.
					if (orderA > orderB || orderB > orderA)
					{
						return orderA - orderB;
					}
					int idA = orderA;
					int idB = orderB;
					if (ballA.Id.Contains("_"))
					{
						int.TryParse(ballA.Id.Split('_')[1], out idA);
					}
					if (ballB.Id.Contains("_"))
					{
						int.TryParse(ballB.Id.Split('_')[1], out idB);
					}
				return idA - idB;
				});

			foreach (var ball in balls)
			{
				AddBall(ball);
			}
		}

		void AddBall(Virtuals.Ball ball)
		{
			var item = transform.Add<BallItem>(_prefab);
			item.SetBall(ball);
		}
	}
}
