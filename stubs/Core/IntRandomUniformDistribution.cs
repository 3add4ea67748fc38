// Stand-in for the base numeric library: integers uniformly distributed over a range.
using System;

namespace CenterSpace.NMath.Core
{
  /// <summary>The integers lower, lower + 1, ..., upper - 1, each equally likely.</summary>
  [Serializable]
  public class IntRandomUniformDistribution
  {
    private int lower_;
    private int upper_;

    public IntRandomUniformDistribution( int lower, int upper )
    {
      lower_ = lower;
      upper_ = upper;
    }

    /// <summary>The integer that a deviate u uniform in [0, 1) maps to.</summary>
    internal int FromUniform( double u )
    {
      return Math.Min( lower_ + (int)Math.Floor( u * ( upper_ - lower_ ) ), upper_ - 1 );
    }
  }
}
