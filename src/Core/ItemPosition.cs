namespace Game.Rooms
{
	/// <summary>Where a room stands in the house: its column and its row.</summary>
	internal struct ItemPosition
	{
		public int LightLevel { get; set; }

		public int KQcPkcGijv => LightLevel;

		public int Index { get; set; }

		public int TCUPpKZgAL => Index;
	}
}
