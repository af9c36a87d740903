/*
 * Sieves odd numbers in a bit array, where a set bit marks a ruled-out value. A 9600-bit sieve of
 * small odd primes is built once and shared; the other constructor marks odd offsets from a base
 * value at the stride of each of those primes, and x tries the unmarked offsets in increasing
 * order.
 */
using System;

namespace rfo170L
{
	internal sealed class Jwr
	{
		private long[] bits;

		private int length;

		private Jwr()
		{
			// Bit i stands for the odd number 2i+1, and bit 0 (the number 1) is set at once.
			this.length = 9600;
			this.bits = new long[Jwr.WordIndex(this.length - 1) + 1];
			this.Set(0);
			int nextIndex = 1;
			int nextPrime = 3;
			do
			{
				// For the prime p at index i, marking starts at index i+p, the number 3p: for p=5
				// at index 2 it marks 7 (15), then 12 (25), then 17 (35).
				this.SieveSingle(this.length, nextIndex + nextPrime, nextPrime);
				nextIndex = this.SieveSearch(this.length, nextIndex + 1);
				nextPrime = 2 * nextIndex + 1;
			}
			while (nextIndex > 0 && nextPrime < this.length);
		}

		internal Jwr(Jwt baseValue, int searchLength)
		{
			this.bits = new long[Jwr.WordIndex(searchLength - 1) + 1];
			this.length = searchLength;
			int start = 0;
			// Here bit j stands for the odd offset 2j+1 from baseValue, the same offsets that x
			// tries; searching from 0 returns index 1 (the prime 3), because bit 0 is set.
			int step = smallSieve.SieveSearch(smallSieve.length, start);
			int convertedStep = step * 2 + 1;
			JSk dividend = new JSk();
			JSk quotient = new JSk();
			while (true)
			{
				dividend.h(baseValue.cjs);
				dividend.J(convertedStep, quotient);
				start = dividend.clh[dividend.R];
				start = convertedStep - start;
				// Only odd offsets have a bit, so an even start is moved on by the prime: with p=3
				// and start 4, start becomes 7, which is index 3.
				if (start % 2 == 0)
				{
					start += convertedStep;
				}
				this.SieveSingle(searchLength, (start - 1) / 2, convertedStep);
				step = smallSieve.SieveSearch(smallSieve.length, step + 1);
				convertedStep = step * 2 + 1;
				if (step <= 0)
				{
					break;
				}
			}
		}

		private static int WordIndex(int bitIndex)
		{
			return JHc.h(bitIndex, 6);
		}

		private static long BitMask(int bitIndex)
		{
			return 1L << (bitIndex & 63);
		}

		private bool IsSet(int bitIndex)
		{
			return (this.bits[Jwr.WordIndex(bitIndex)] & Jwr.BitMask(bitIndex)) != 0L;
		}

		private void Set(int bitIndex)
		{
			int wordIndex = Jwr.WordIndex(bitIndex);
			this.bits[wordIndex] |= Jwr.BitMask(bitIndex);
		}

		/// <summary>
		/// Returns the first clear index from start upward, or -1 when start is at or past the
		/// limit or when nothing clear is found.
		/// </summary>
		private int SieveSearch(int limit, int start)
		{
			if (start >= limit)
			{
				return -1;
			}
			int index = start;
			do
			{
				if (!this.IsSet(index))
				{
					return index;
				}
				index++;
			}
			while (index < limit - 1);
			return -1;
		}

		private void SieveSingle(int limit, int start, int step)
		{
			while (start < limit)
			{
				this.Set(start);
				start += step;
			}
		}

		internal Jwt x(Jwt initValue, int certainty, Random random)
		{
			int offset = 1;
			int i = 0;
			while (i < this.bits.Length)
			{
				// Inverting the word turns clear bits into ones; offset grows by 2 for every bit,
				// so it stays equal to 2j+1, and null comes back if no candidate passes d.
				long nextWord = ~this.bits[i];
				int bit = 0;
				while (bit < 64)
				{
					if ((nextWord & 1L) == 1L)
					{
						Jwt candidate = initValue.P(Jwt.f((long)offset));
						if (candidate.d(certainty, random))
						{
							return candidate;
						}
					}
					nextWord = JHc.r(nextWord, 1);
					offset += 2;
					bit++;
				}
				i++;
			}
			return null;
		}

		/// <summary>
		/// Built when Jwr is first used, and read by the range constructor for its primes.
		/// </summary>
		private static Jwr smallSieve = new Jwr();
	}
}
