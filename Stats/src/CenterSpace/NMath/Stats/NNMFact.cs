namespace CenterSpace.NMath.Stats {
  using System;
  using System.Runtime.Serialization;
  using CenterSpace.NMath.Core;
  using CenterSpace.NMath.Stats;
  
  /// <summary>
  /// <c>NNMFact</c> has been deprecated. Use <c>NMFact</c>
  /// instead.
  /// </summary>
  /// <remarks>
  /// <para>
  /// The class represents a non-negative matrix factorization, which is an
  /// approximation to a matrix <c>V</c> as the product <c>W</c><c>H</c>,
  /// where the three matrices are subject to the constraint that each element
  /// is nonnegative. The class is based on multiplicative update algorithms. 
  /// </para>
  /// <para>
  /// Typically, the <c>Fact</c> method will be used to compute the
  /// factorization.  The reference
  /// [<see href="bibliorefs.htm#Lee99">Lee and Seung (1999)</see>] stopped
  /// updates after a fixed number of iterations.  The reference
  /// [<see href="bibliorefs.htm#Lee01">Lee and Seung (2001)</see>] used a more
  /// complicated convergence criterion.  Because they demonstrated the
  /// convergence of the cost function with each update, one other possible
  /// convergence criterion to test would be small changes in the computed
  /// cost.
  /// </para>
  /// <para>
  /// Two update algorithms are supported,
  /// <see cref="NNMFGdClsUpdate"/> and
  /// <see cref="NNMFDivUpdate"/>.
  /// </para>
  /// </remarks>
  /// <threadsafety static="true" instance="true" />
  [Serializable]
  [Obsolete("Use class NMFact.")]
  public class NNMFact : NMFact {
    /// <summary>
    /// All defaults come from NMFact; Clone builds on this constructor and then overwrites each
    /// field it copies.
    /// </summary>
    public NNMFact() : base() { }

    /// <summary>
    /// Constructs a non-negative matrix factorization with a limit on the number of
    /// iterations.
    /// </summary>
    /// <param name="numIterations">
    /// The number of update iterations to use.
    /// </param>
    public NNMFact( int numIterations )
      : base( numIterations ) { }

    /// <summary>
    /// Constructs a non-negative matrix factorization with an update algorithm.
    /// </summary>
    /// <param name="computeCostAtEachStep">
    /// <c>true</c>, if the <c>Fact</c>method is to compute the cost after each
    /// update step. <c>false</c>, otherwise.
    /// </param>
    public NNMFact( bool computeCostAtEachStep )
      : base( computeCostAtEachStep ) { }

    /// <summary>
    /// Constructs a non-negative matrix factorization with an update algorithm,
    /// and a limit on the number of iterations.
    /// </summary>
    /// <param name="computeCostAtEachStep">
    /// <c>true</c>, if the <c>Fact</c>method is to compute the cost after each
    /// update step. <c>false</c>, otherwise.
    /// </param>
    /// <param name="numIterations">
    /// The number of update iterations to use.
    /// </param>
    public NNMFact( bool computeCostAtEachStep, int numIterations )
      : base( computeCostAtEachStep, numIterations ) { }

    /// <summary>
    /// Constructs a non-negative matrix factorization with an update algorithm.
    /// </summary>
    /// <param name="numIterations">
    /// The number of update iterations to use.
    /// </param>
    /// <param name="updateAlgorithm">
    /// Algorithm used for updates.
    /// </param>
    public NNMFact( int numIterations, INMFUpdateAlgorithm updateAlgorithm )
      : base( numIterations, updateAlgorithm ) { }

    /// <summary>
    /// Constructs a non-negative matrix factorization with an update algorithm.
    /// </summary>
    /// <param name="updateAlgorithm">
    /// Algorithm used for updates.
    /// </param>
    public NNMFact( INMFUpdateAlgorithm updateAlgorithm )
      : base( updateAlgorithm ) { }

    /// <summary>
    /// Constructs a non-negative matrix factorization with an update algorithm,
    /// and a limit on the number of iterations.
    /// </summary>
    /// <param name="computeCostAtEachStep">
    /// <c>true</c>, if the <c>Fact</c>method is to compute the cost after each
    /// update step. <c>false</c>, otherwise.
    /// </param>
    /// <param name="numIterations">
    /// The number of update iterations to use.
    /// </param>
    /// <param name="updateAlgorithm">
    /// Algorithm used for updates.
    /// </param>
    public NNMFact( bool computeCostAtEachStep, int numIterations,
                    INMFUpdateAlgorithm updateAlgorithm )
      : base( computeCostAtEachStep, numIterations, updateAlgorithm ) { }

    #region Serialization
    /// <summary>
    /// Deserialization constructor; forwarding to the base keeps the stored form the same as
    /// NMFact's.
    /// </summary>
    public NNMFact( SerializationInfo si, StreamingContext ctx )
      : base( si, ctx ) { }

    #endregion

    #region ICloneable Members

    /// <summary>
    /// Returns a copy of this object.
    /// </summary>
    public object Clone() {
      // The copy is built as NNMFact so callers keep the deprecated type, then its default state
      // is replaced field by field. V_, W_, H_, stepCost_ and updateAlgorithm_ are all
      // dereferenced here, so if any of them is null the call throws NullReferenceException.
      NNMFact clone = new NNMFact();
      // Each matrix goes through its own Clone rather than plain assignment, and the result is
      // cast back because Clone returns object.
      clone.V_ = (DoubleMatrix)V_.Clone();
      clone.W_ = (DoubleMatrix)W_.Clone();
      clone.H_ = (DoubleMatrix)H_.Clone();

      // The iteration limit, the cost flag and the final cost are assigned directly without
      // cloning.
      clone.numIterations_ = numIterations_;

      clone.computeCostAtEachStep_ = computeCostAtEachStep_;
      // The per-step cost vector is cloned next to the flag that controls whether it is filled.
      clone.stepCost_ = (DoubleVector)stepCost_.Clone();

      clone.cost_ = cost_;

      // Cloning goes through the interface, so whichever concrete algorithm was passed to a
      // constructor is copied by its own Clone.
      clone.updateAlgorithm_ = (INMFUpdateAlgorithm)updateAlgorithm_.Clone();
      return clone;
    }

    #endregion
  }
}
