/*
 * Checks that two generators with the same seed give identical sequences starting from fixed first
 * values, and that exclusive, inclusive and float ranges stay within their bounds.
 */
using Xunit;

public class RandomTests
{
	[Fact]
	public void SameSeedGivesTheReferenceSequence()
	{
		var a = new MersenneTwister(5489);
		var b = new MersenneTwister(5489);
		Assert.Equal(3499211612u, a.RandomU32());
		Assert.Equal(581869302u, a.RandomU32());
		Assert.Equal(3890346734u, a.RandomU32());
		// Advances b past the three values already read from a, so both compare from the same
		// position.
		b.RandomU32(); b.RandomU32(); b.RandomU32();
		for (int i = 0; i < 1000; i++)
		{
			Assert.Equal(a.RandomU32(), b.RandomU32());
		}
	}

	[Fact]
	public void RangeExcludesTheUpperBoundAndRangeInclKeepsIt()
	{
		var rng = new MersenneTwister(200);
		bool sawTop = false;
		for (int i = 0; i < 2000; i++)
		{
			int r = rng.Range(0, 4);
			Assert.InRange(r, 0, 3);
			int incl = rng.RangeIncl(0, 4);
			Assert.InRange(incl, 0, 4);
			// Over 2000 draws, this shows the inclusive bound of 4 is actually reached.
			sawTop |= incl == 4;
			float f = rng.Float();
			Assert.True(f >= 0f && f < 1f);
			// Location's random direction relies on the exclusive bound: never Invalid.
			Assert.NotEqual(Direction.Invalid, DirectionMethods.Random(rng));
		}
		Assert.True(sawTop);
	}
}
