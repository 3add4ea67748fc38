using System;
using System.Runtime.Serialization;

namespace CenterSpace.NMath.Stats {

  /// <summary>
  /// Represents matrix based nonnegative matrix factorization using 
  /// alternating least squares update with projection.
  /// </summary>
  /// <remarks>
  /// This class has been renamed to <see cref="NMFAlsUpdate"/>.
  /// </remarks>
  [Serializable]
  [Obsolete( "Use class NMFAlsUpdate." )]
  public class NNMFAlsUpdate : NMFAlsUpdate {
    /// <summary>
    /// Constructs an NNMFAlsUpdate object.
    /// </summary>
    public NNMFAlsUpdate()
      : base() { }

    /// <summary>
    /// Constructs an NNMFAlsUpdate.
    /// </summary>
    /// <param name="si">The serialization info.</param>
    /// <param name="ctx">The streaming context.</param>
    /// <remarks>
    /// This constructor is required for the .NET Remoting Custom Serializer
    /// to work correctly.
    /// </remarks>
    public NNMFAlsUpdate( SerializationInfo si,
      StreamingContext ctx )
      : base( si, ctx ) { }

  }
}
