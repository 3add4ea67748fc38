// Stand-in for the base numeric library: random numbers uniform between two bounds.
using System;

namespace CenterSpace.NMath.Core
{
  /// <summary>Random numbers uniform between LowerBound and UpperBound.</summary>
  [Serializable]
  public class RandGenUniform : RandomNumberGenerator
  {
    private RandGenMTwist source_;
    private double lowerBound_;
    private double upperBound_;

    /// <summary>A generator of numbers uniform in [0, 1), seeded from the clock.</summary>
    public RandGenUniform() : this( new Interval( 0.0, 1.0 ) ) { }

    public RandGenUniform( Interval interval )
    {
      source_ = new RandGenMTwist();
      lowerBound_ = interval.Min;
      upperBound_ = interval.Max;
    }

    public double LowerBound
    {
      get { return lowerBound_; }
      set { lowerBound_ = value; }
    }

    public double UpperBound
    {
      get { return upperBound_; }
      set { upperBound_ = value; }
    }

    public override double NextDouble()
    {
      return lowerBound_ + ( upperBound_ - lowerBound_ ) * source_.NextDouble();
    }

    public override object Clone()
    {
      RandGenUniform clone = (RandGenUniform)MemberwiseClone();
      clone.source_ = (RandGenMTwist)source_.Clone();
      return clone;
    }
  }
}
