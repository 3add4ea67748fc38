// Stand-in for the base numeric library: an interval of the real line.
using System;

namespace CenterSpace.NMath.Core
{
  /// <summary>The interval from Min to Max; its Type tells whether the end points belong to it.</summary>
  [Serializable]
  public class Interval
  {
    /// <summary>Which end points belong to the interval.</summary>
    public enum Type
    {
      /// <summary>Both end points belong to the interval.</summary>
      Closed,
      /// <summary>Both end points belong to the interval.</summary>
      Inclusive
    }

    private double min_;
    private double max_;
    private Type type_;

    public Interval() : this( 0.0, 0.0, Type.Closed ) { }

    public Interval( double min, double max ) : this( min, max, Type.Closed ) { }

    public Interval( double min, double max, Type type )
    {
      SetEndPoints( min, max );
      type_ = type;
    }

    public double Min { get { return min_; } }

    public double Max { get { return max_; } }

    public void SetEndPoints( double min, double max )
    {
      min_ = min;
      max_ = max;
    }

    public override string ToString()
    {
      return String.Format( "[{0}, {1}]", min_, max_ );
    }
  }
}
