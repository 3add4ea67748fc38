// Stand-in for the base numeric library: a Mersenne Twister generator of uniform deviates in [0, 1).
using System;
using MathNet.Numerics.Random;

namespace CenterSpace.NMath.Core
{
  /// <summary>Mersenne Twister (MT19937) random numbers uniform in [0, 1).</summary>
  [Serializable]
  public class RandGenMTwist : RandomNumberGenerator
  {
    private MersenneTwister twister_;

    /// <summary>A generator seeded from the clock.</summary>
    public RandGenMTwist() : this( Environment.TickCount ) { }

    public RandGenMTwist( int seed )
    {
      twister_ = new MersenneTwister( seed );
    }

    public override double NextDouble()
    {
      return twister_.NextDouble();
    }

    public override object Clone()
    {
      return MemberwiseClone();
    }
  }
}
