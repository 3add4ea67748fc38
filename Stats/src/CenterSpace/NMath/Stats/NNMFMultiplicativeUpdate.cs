using System;
using System.Runtime.Serialization;

namespace CenterSpace.NMath.Stats {

  /// <summary>
  /// Matrix based nonnegative matrix factorization using multiplicative update.
  /// </summary>
  /// <remarks>
  /// This class has been renamed to <see cref="NMFMultiplicativeUpdate"/>.
  /// </remarks>
  [Serializable]
  [Obsolete("Use class NMFMultiplicativeUpdate.")]
  public class NNMFMultiplicativeUpdate : NMFMultiplicativeUpdate {
    /// <summary>
    /// Constructs an NNMFMultiplicativeUpdate object.
    /// </summary>
    public NNMFMultiplicativeUpdate() : base() { }

    /// <summary>
    /// Constructs an NNMFMultiplicativeUpdate.
    /// </summary>
    /// <param name="si">The serialization info.</param>
    /// <param name="ctx">The streaming context.</param>
    /// <remarks>
    /// This constructor is required for the .NET Remoting Custom Serializer
    /// to work correctly.
    /// </remarks>
    public NNMFMultiplicativeUpdate( SerializationInfo si,
      StreamingContext ctx ) : base(si, ctx) { }            

    /// <summary>
    /// Returns a new NNMFMultiplicativeUpdate object.
    /// </summary>
    /// <returns>An NNMFMultiplicativeUpdate</returns>
    public new object Clone() {
      // Builds a fresh default instance and takes nothing from this one. Because this method hides
      // rather than overrides the base Clone, a call made through an NMFMultiplicativeUpdate
      // reference runs the base version instead.
      return new NNMFMultiplicativeUpdate();
    }

  }
}
