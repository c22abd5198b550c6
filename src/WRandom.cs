/// <summary>
/// The seeded random of a battle: RandSeed(i) is the i-th number of the sequence that the base
/// seed gives, the same on every run, so a battle can be played again with the same rolls.
/// </summary>
public class WRandom
{
	uint seed_;

	public void SetBaseSeed(int seed)
	{
		seed_ = (uint)seed;
	}

	/// <summary>
	/// A non-negative number mixed from the seed and index (the splitmix finalizer).
	/// </summary>
	public int RandSeed(int index)
	{
		unchecked
		{
			ulong z = ((ulong)seed_ << 32 | (uint)index) + 0x9E3779B97F4A7C15UL;
			z = (z ^ (z >> 30)) * 0xBF58476D1CE4E5B9UL;
			z = (z ^ (z >> 27)) * 0x94D049BB133111EBUL;
			z = z ^ (z >> 31);
			return (int)(z & 0x7FFFFFFF);
		}
	}
}
