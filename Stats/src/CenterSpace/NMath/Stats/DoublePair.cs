/*
 * Stores two doubles that only the constructor assigns, and exposes them read-only as First and
 * Second, so a pair never changes after creation.
 */
using System;

namespace CenterSpace.NMath.Stats
{
  /// <summary>An ordered pair of doubles.</summary>
  [Serializable]
  internal class DoublePair
  {
    private double first_;
    private double second_;

    internal DoublePair( double first, double second )
    {
      first_ = first;
      second_ = second;
    }

    internal double First { get { return first_; } }

    internal double Second { get { return second_; } }
  }
}
