namespace CenterSpace.NMath.Stats {
  using System;
  using System.Runtime.Serialization;
  using CenterSpace.NMath.Core;
  using CenterSpace.NMath.Stats;
  
  /// <summary>
  /// <c>NNMFGdClsUpdate</c>has been deprecated.  Use
  /// <see cref="NMFGdClsUpdate"/> instead.
  /// </summary>
  /// <threadsafety static="true" instance="true" />
  [Serializable]
  [Obsolete("Use class NMFGdClsUpdate.")]
  public class NNMFGdClsUpdate : NMFGdClsUpdate {
    /// <summary>
    /// The parameterless form takes the replacement class's default regularization constant, so
    /// both classes start from the same lambda.
    /// </summary>
    public NNMFGdClsUpdate() : this( NMFGdClsUpdate.DEFAULT_LAMBDA ) { }

    /// <summary>
    /// Constructs a non-negative matrix factorization update algorithem 
    /// with update regularization constant <paramref name="lambda"/>.
    /// </summary>
    /// <param name="lambda">
    /// Regularization constant. Restricted to [0, 1]. 
    /// </param>
    public NNMFGdClsUpdate( double lambda ) : base( lambda )  { }

    #region Serialization
    /// <summary>
    /// Deserialization constructor; it only forwards, so stored state is read as the base reads it.
    /// </summary>
    public NNMFGdClsUpdate( SerializationInfo si, StreamingContext ctx ) 
      : base( si, ctx ) { }

    #endregion

    #region ICloneable Members

    /// <summary>
    /// Returns a copy of this nnmf update algorithm.
    /// </summary>
    public object Clone() {
      // The copy keeps the deprecated type and carries over only lambda_.
      return new NNMFGdClsUpdate( lambda_ );
    }

    #endregion

  }
}
