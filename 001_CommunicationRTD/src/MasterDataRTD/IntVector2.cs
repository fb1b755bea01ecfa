namespace MasterDataRTD
{
	/// <summary>
	/// A cell position on the level map (x, y). Two positions are equal when both coordinates
	/// are, so lists of opened cells can be searched with Contains.
	/// </summary>
	[System.Serializable]
	public struct IntVector2 : System.IEquatable<IntVector2>
	{
		public int x;
		public int y;

		public IntVector2(int x, int y)
		{
			this.x = x;
			this.y = y;
		}

		public bool Equals(IntVector2 other)
		{
			return x == other.x && y == other.y;
		}

		public override bool Equals(object obj)
		{
			return (obj is IntVector2) && Equals((IntVector2)obj);
		}

		public override int GetHashCode()
		{
			return (x * 397) ^ y;
		}
	}
}
