using System;
using CenterSpace.NMath.Core;
using CenterSpace.NMath.Matrix;

namespace CenterSpace.NMath.Stats
{
  ///<summary>
  /// Class representing no factor rotation.
  ///</summary>
  /// 
  public class NoRotation : IFactorRotation, ICloneable
  {
    ///<summary>
    /// Constructs a NoRotation object.
    ///</summary>
    ///
    public NoRotation()
    { }

    /// <summary>
    /// Rotate factors.
    /// </summary>
    ///
    /// <param name="factors">Matrix of factors.</param>
    /// 
    /// <returns>The rotated factors.</returns>
    /// 
    public DoubleMatrix Rotate( DoubleMatrix factors )
    {
      // The same instance is returned, not a copy, so callers share the input matrix.
      return factors;
    }

    #region ICloneable Members

    /// <summary>
    /// Clone the NoRotation object.
    /// </summary>
    /// 
    /// <returns>Clone of the NoRotation object.</returns>
    /// 
    public Object Clone()
    {
      // The object holds no state, so a fresh instance is an exact clone.
      return new NoRotation();
    }
    #endregion
  }
}
