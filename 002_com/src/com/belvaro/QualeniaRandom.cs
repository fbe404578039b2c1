using System;
using com.belvaro;

namespace com.belvaro
{
  /// <summary>
  /// Class implementing a Random number with a user setable seed
  /// </summary>
  public class QualeniaRandom
  {
    public QualeniaRandom()
    {
      // Ticks is truncated to its low 32 bits, so the seed may be negative.
      this.Seed = (int) System.DateTime.Now.Ticks;
    }

    public QualeniaRandom(int seed)
    {
      this.Seed = seed;
    }

    public int Seed { get; set; }
    
    /// <summary>
    /// Returns an int between 0 and 32767
    /// </summary>
    /// <returns></returns>
    public int NextInt()
    {
      // This is a linear congruential step where int overflow wraps. Masking the sign and shifting
      // by 16 leaves 15 bits, 0..32767. For example, seed 0 becomes 2531011, and 2531011 >> 16 =
      // 38.
      return ((Seed = (214013 * Seed + 2531011)) & Int32.MaxValue) >> 16;
    }
    
    /// <summary>
    /// Returns an integer between the interval 0 and max, excludint max. 
    /// i.e [0, max) 
    /// </summary>
    /// <param name="max">The upper bound of range (exclusive)</param>
    /// <returns></returns>
    public int Range(int max)
    {
      // max must be positive, since zero throws DivideByZeroException.
      return (this.NextInt() % max);
    }
    
    /// <summary>
    /// Returns a float between the interval 0.0 and 1.0
    /// </summary>
    /// <returns>Float between [0.0, 1.0]</returns>
    public float Rangef()
    {
      // The factor is about 1/32767, so 32767 maps to about 1.0 and both ends of the range can
      // occur.
      return this.NextInt() * 3.051851e-05f;
    }
    
  }
}
