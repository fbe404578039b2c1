using System;

// Good enough for preference selections, not good enough for security code.
// Linear congruential generator
public class RandGen
{
    private uint mSeed;

    public RandGen()
    {
        // The default seed is the low 32 bits of the current ticks, so two generators made in the
        // same tick give the same sequence.
        mSeed = (uint)DateTime.Now.Ticks;
    }

    public RandGen(uint seed)
    {
        mSeed = seed;
    }

    public uint Next()
    {
        ulong aseed = mSeed;
        // The product is done in 64 bits and then cut to 32, which is the same as mod 2^32.
        aseed = (1664525 * aseed + 1013904223);
        mSeed = (uint)aseed;

        return mSeed >> 16; // high order bits have more randomness
    }

    /// <summary>
    /// The result is in 0..mod-1, and Next gives at most 65535. A mod of zero throws; a negative
    /// mod comes from the int conversion of the uint.
    /// </summary>
    public int Next(int mod)
    {
        return (int)(Math.Abs(Next() % mod));
    }

    public uint Seed { get { return mSeed; } }
}
