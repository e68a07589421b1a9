using UnityEngine;

/// <summary>
/// MT19937 generator: the same seed always gives the same sequence, so a seeded building or job
/// board can be made again.
/// </summary>
public class MersenneTwister
{
	private const int N = 624;
	private const int M = 397;
	private const uint MATRIX_A = 0x9908b0dfU;
	private const uint UPPER_MASK = 0x80000000U;
	private const uint LOWER_MASK = 0x7fffffffU;

	private uint[] m_state = new uint[N];
	private int m_index;

	/// <summary>
	/// Unseeded generators take their seed from the engine's random state.
	/// </summary>
	public MersenneTwister() : this((uint)Random.Range(int.MinValue, int.MaxValue))
	{
	}

	public MersenneTwister(uint seed)
	{
		m_state[0] = seed;
		for (int i = 1; i < N; i++)
		{
			m_state[i] = 1812433253U * (m_state[i - 1] ^ (m_state[i - 1] >> 30)) + (uint)i;
		}
		m_index = N;
	}

	public uint RandomU32()
	{
		if (m_index >= N)
		{
			Twist();
		}

		uint y = m_state[m_index++];
		y ^= y >> 11;
		y ^= (y << 7) & 0x9d2c5680U;
		y ^= (y << 15) & 0xefc60000U;
		y ^= y >> 18;
		return y;
	}

	/// <summary>
	/// In [0, 1): the top 24 bits, so the result never rounds up to 1.
	/// </summary>
	public float Float()
	{
		return (RandomU32() >> 8) * (1.0f / 16777216.0f);
	}

	/// <summary>
	/// min inclusive, max exclusive; an empty range answers min.
	/// </summary>
	public int Range(int min, int max)
	{
		if (max <= min)
		{
			return min;
		}
		return (int)(min + (long)(RandomU32() % (ulong)((long)max - min)));
	}

	/// <summary>
	/// min and max both inclusive.
	/// </summary>
	public int RangeIncl(int min, int max)
	{
		if (max <= min)
		{
			return min;
		}
		return (int)(min + (long)(RandomU32() % (ulong)((long)max - min + 1)));
	}

	private void Twist()
	{
		for (int i = 0; i < N; i++)
		{
			uint y = (m_state[i] & UPPER_MASK) | (m_state[(i + 1) % N] & LOWER_MASK);
			m_state[i] = m_state[(i + M) % N] ^ (y >> 1) ^ ((y & 1U) != 0 ? MATRIX_A : 0U);
		}
		m_index = 0;
	}
}
