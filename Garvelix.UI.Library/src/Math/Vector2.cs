/*
 * Mutable pair of double coordinates; being a struct, copies are independent.
 */
using System;

namespace Garvelix.UI.Library.Math
{
	public struct Vector2
	{
		public Vector2(Double x, Double y)
		{
			this.X = x;
			this.Y = y;
		}
		
		public Double X;
		public Double Y;
	}
}
