namespace AudioContracts
{
	/// <summary>
	/// A sound played from a SoundPool (SoundEffect2); PlayOnLoadListener plays it once loading completes.
	/// </summary>
	interface ISoundEffect : ISound
	{
	}
}
