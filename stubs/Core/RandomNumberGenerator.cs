// Stand-in for the base numeric library: the base of the random number generators.
using System;

namespace CenterSpace.NMath.Core
{
  /// <summary>A source of random doubles.</summary>
  [Serializable]
  public abstract class RandomNumberGenerator : ICloneable
  {
    /// <summary>The next random double.</summary>
    public abstract double NextDouble();

    public abstract object Clone();
  }
}
