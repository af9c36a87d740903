/*
 * Stores four integer edge values; the getters return Left, Right, Top and Bottom as First to
 * Fourth, which differs from the constructor's argument order.
 */
namespace App.DataProvider.EvdeFen
{
	internal sealed class QuadValue
	{
		private int Right;
		private int Top;
		private int Bottom;
		private int Left;

		public QuadValue(int left, int right, int top, int bottom)
		{
			Left = left;
            Right = right;
			Top = top;
			Bottom = bottom;
		}
		public int GetSecond()
		{
			return Right;
		}
		public int GetThird()
		{
			return Top;
		}
		public int GetFourth()
		{
			return Bottom;
		}
		public int GetFirst()
		{
			return Left;
		}
	}
}
