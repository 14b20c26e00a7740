// Replacement for the UMT library (the unified Mersenne Twister MTRandom builds on): the MT19937 generator,
// written here from its published algorithm.
using System;

namespace UMT
{
    /// <summary>
    /// Generates pseudo-random 32-bit values from a 624-word state. Either constructor fills _mt
    /// and leaves _mti at N, so the first NextUInt32 regenerates the whole table. After that, each
    /// call tempers one word until _mti reaches N again. NextSingle keeps the top 24 bits and
    /// scales them into [0, 1) or [0, 1].
    /// </summary>
    public class MersenneTwister
    {
        private const int N = 624;
        private const int M = 397;
        private const uint MatrixA = 0x9908b0dfU;
        private const uint UpperMask = 0x80000000U;
        private const uint LowerMask = 0x7fffffffU;

        private readonly uint[] _mt = new uint[N];
        private int _mti = N + 1;

        public MersenneTwister(int seed)
        {
            Init((uint)seed);
        }

        public MersenneTwister(int[] init)
        {
            if (init == null) throw new ArgumentNullException("init");
            Init(19650218U);
            int i = 1, j = 0;
            for (int k = Math.Max(N, init.Length); k > 0; k--)
            {
                _mt[i] = (_mt[i] ^ ((_mt[i - 1] ^ (_mt[i - 1] >> 30)) * 1664525U)) + (uint)init[j] + (uint)j;
                i++; j++;
                if (i >= N) { _mt[0] = _mt[N - 1]; i = 1; }
                if (j >= init.Length) j = 0;
            }
            for (int k = N - 1; k > 0; k--)
            {
                _mt[i] = (_mt[i] ^ ((_mt[i - 1] ^ (_mt[i - 1] >> 30)) * 1566083941U)) - (uint)i;
                i++;
                if (i >= N) { _mt[0] = _mt[N - 1]; i = 1; }
            }
            _mt[0] = 0x80000000U;
        }

        private void Init(uint seed)
        {
            _mt[0] = seed;
            for (_mti = 1; _mti < N; _mti++)
                _mt[_mti] = 1812433253U * (_mt[_mti - 1] ^ (_mt[_mti - 1] >> 30)) + (uint)_mti;
        }

        /// <summary>The next 32 random bits.</summary>
        public uint NextUInt32()
        {
            uint y;
            if (_mti >= N)
            {
                int kk;
                for (kk = 0; kk < N - M; kk++)
                {
                    y = (_mt[kk] & UpperMask) | (_mt[kk + 1] & LowerMask);
                    _mt[kk] = _mt[kk + M] ^ (y >> 1) ^ ((y & 1U) != 0 ? MatrixA : 0U);
                }
                for (; kk < N - 1; kk++)
                {
                    y = (_mt[kk] & UpperMask) | (_mt[kk + 1] & LowerMask);
                    _mt[kk] = _mt[kk + (M - N)] ^ (y >> 1) ^ ((y & 1U) != 0 ? MatrixA : 0U);
                }
                y = (_mt[N - 1] & UpperMask) | (_mt[0] & LowerMask);
                _mt[N - 1] = _mt[M - 1] ^ (y >> 1) ^ ((y & 1U) != 0 ? MatrixA : 0U);
                _mti = 0;
            }
            y = _mt[_mti++];
            y ^= y >> 11;
            y ^= (y << 7) & 0x9d2c5680U;
            y ^= (y << 15) & 0xefc60000U;
            y ^= y >> 18;
            return y;
        }

        /// <summary>A float in [0, 1] when includeOne, otherwise in [0, 1).</summary>
        public float NextSingle(bool includeOne)
        {
            uint bits = NextUInt32() >> 8; // 24 bits, exact in a float
            return includeOne ? bits / 16777215f : bits / 16777216f;
        }
    }
}
