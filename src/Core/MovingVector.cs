namespace Movement
{
	/// <summary>A velocity: how far a thrown object moves each frame.</summary>
	internal struct MovingVector
	{
		public double X { get; set; }

		public double Y { get; set; }
	}
}
