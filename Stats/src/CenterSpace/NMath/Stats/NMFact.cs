using System;
using System.Runtime.InteropServices;


using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>Base class for classes that compute non-negative matrix factorizations.</summary>
  /// <remarks>
  /// This class represents the factorization V ~ WH, where V is a given <i>n</i> x
  /// <i>m</i> matrix and W and H are non-negative <i>n</i> x <i>k</i> and <i>k</i> x
  /// <i>m</i> matrices, respectively. The rank, <i>k</i>, is a parameter of the
  /// factorization algorithm and is normally much smaller than <i>n</i> and <i>m</i>.
  /// A good value for the rank is often problem specific.
  ///  The factorization provides a low-rank approximation to V for use in data analysis,
  /// dimension reduction, and information retrieval tasks. In the life sciences, it
  /// has been used successfully for the identification of molecular patterns in gene
  /// expression profiles and the classification of human tumors.
  /// </remarks>
  [Serializable]
  public class NMFact : ICloneable
  {
    /// <summary>
    /// Shared by every instance created afterwards; changing it has no effect on objects already
    /// built.
    /// </summary>
    private static bool DefaultCostAtEachStepVar = false;
    /// <summary> Property to get and set the default value used to decide whether or
    /// not to compute the factorization cost for each iteration. </summary>
    public static bool DefaultCostAtEachStep
    {
      get
      {
        return DefaultCostAtEachStepVar;
      }
      set
      {
        DefaultCostAtEachStepVar = value;
      }
    }

    /// <summary>
    /// Used by constructors that take no iteration count; it is not validated here, so a
    /// non-positive value only fails when the main constructor checks it.
    /// </summary>
    private static int DefaultNumIterationsVar = 100;
    /// <summary> Property to get and set the default value used for the
    /// number of iterations to perform. </summary>
    public static int DefaultNumIterations
    {
      get
      {
        return DefaultNumIterationsVar;
      }
      set
      {
        DefaultNumIterationsVar = value;
      }
    }

    /// <summary>
    /// A single shared instance, so every NMFact built with the default uses the same algorithm
    /// object and shares any scratch state it keeps.
    /// </summary>
    private static INMFUpdateAlgorithm DefaultUpdateAlgorithmVar =
      new NMFMultiplicativeUpdate();
    /// <summary> Property to get and set the algorithm to use to update the factors at
    /// each step of the algorithm. </summary>
    public static INMFUpdateAlgorithm DefaultUpdateAlgorithm
    {
      get
      {
        return DefaultUpdateAlgorithmVar;
      }
      set
      {
        DefaultUpdateAlgorithmVar = value;
      }
    }

    #region Constructors

    /// <summary> Constructor for default instance. </summary>
    public NMFact()
      : this( DefaultCostAtEachStep, DefaultNumIterations, DefaultUpdateAlgorithm )
    {
    }

    /// <summary> Constructor with specified number of iterations to perform. </summary>
    /// <param name="numIterations"> number of iteration steps to take. </param>
    /// <exception cref="InvalidArgumentException"><paramref name="numIterations"/>
    /// is not positive. </exception>
    public NMFact(int numIterations)
      : this( DefaultCostAtEachStep, numIterations, DefaultUpdateAlgorithm )
    {
    }

    /// <summary> Constructor with specified value for whether or not to
    /// record the cost function value at each step of the factorization
    /// algorithm. </summary>
    /// <param name="computeCostAtEachStep"> true to record cost function value at each
    /// iteration step, false otherwise. </param>
    public NMFact(bool computeCostAtEachStep)
      : this( computeCostAtEachStep, DefaultNumIterations, DefaultUpdateAlgorithm )
    {
    }

    /// <summary> Constructor with specified values for the number of iteration steps and
    /// whether or not to record the cost function value at each step. </summary>
    /// <param name="computeCostAtEachStep">  true to record cost function value at each
    /// iteration step, false otherwise. </param>
    /// <param name="numIterations"> number of iteration steps to take. </param>
    /// <exception cref="InvalidArgumentException"><paramref name="numIterations"/>
    /// is not positive. </exception>
    public NMFact( bool computeCostAtEachStep, int numIterations )
      : this( computeCostAtEachStep, numIterations, DefaultUpdateAlgorithm )
    {
    }

    /// <summary> Constructor with specified number of iteration steps taken and
    /// update algorithm. </summary>
    /// <param name="numIterations"> number of iteration steps to take. </param>
    /// <param name="updateAlgorithm"> algorithm to be used to update N, W, and H
    /// during each iteration step. </param>
    /// <exception cref="InvalidArgumentException"><paramref name="numIterations"/>
    /// is not positive. </exception>
    public NMFact(int numIterations,
      INMFUpdateAlgorithm updateAlgorithm )
      : this( DefaultCostAtEachStep, numIterations, updateAlgorithm )
    {
    }

    /// <summary> Constructor with specified values for the update algorithm to
    /// use at each iteration step.  The algorithm performs DefaultNumIterations
    /// iteration steps and does not record the cost function value. </summary>
    /// <param name="updateAlgorithm"> algorithm to be used to update N, W, and H
    /// during each iteration step. </param>
    public NMFact( INMFUpdateAlgorithm updateAlgorithm )
      : this( DefaultCostAtEachStep, DefaultNumIterations, updateAlgorithm )
    {
    }

    /// <summary> Constructor with specified values for whether or not to record
    /// the cost function value for each iteration step, the total number of
    /// iteration steps to take, and the update algorithm. </summary>
    /// <param name="computeCostAtEachStep"> true to record cost function value at each
    /// iteration step, false otherwise. </param>
    /// <param name="numIterations"> number of iteration steps to take. </param>
    /// <param name="updateAlgorithm"> algorithm to be used to update N, W, and H
    /// during each iteration step. </param>
    /// <exception cref="InvalidArgumentException"><paramref name="numIterations"/>
    /// is not positive. </exception>
    public NMFact(bool computeCostAtEachStep, int numIterations,
                  INMFUpdateAlgorithm updateAlgorithm )
    {
      // The algorithm is stored before the iteration check, but a throw leaves no object behind,
      // so the order has no visible effect.
      updateAlgorithm_ = updateAlgorithm;
      // Zero is rejected as well, so a factorization always performs at least one update step.
      if ( numIterations <= 0 )
      {
        throw new InvalidArgumentException(
          "number of iterations must be positive" );
      }
      numIterations_ = numIterations;
      computeCostAtEachStep_ = computeCostAtEachStep;
      // Per-step costs need one slot per iteration; otherwise a single slot holds the final cost
      // when StepCost is read.
      if ( computeCostAtEachStep )
      {
        stepCost_ = new DoubleVector( numIterations );
      }
      else
      {
        stepCost_ = new DoubleVector( 1 );
      }
    }

    /// <summary> Deserialization constructor, called by the derived classes; it takes the default
    /// settings. </summary>
    protected NMFact( System.Runtime.Serialization.SerializationInfo si,
      System.Runtime.Serialization.StreamingContext ctx )
      : this()
    {
    }
    #endregion

    /// <summary> Gets the W matrix. </summary>
    public DoubleMatrix W
    {
      get
      {
        return W_;
      }
    }

    /// <summary> Gets the H matrix. </summary>
    public DoubleMatrix H
    {
      get
      {
        return H_;
      }
    }

    /// <summary> Gets the last matrix V that was evaluated by the algorithm. </summary>
    public DoubleMatrix V
    {
      get
      {
        return V_;
      }
    }

    /// <summary> Gets the value of the cost function for the current
    /// estimate of W and H. </summary>
    public double Cost
    {
      get
      {
        // costComputed_ is never set to true in this class, so each read recomputes the cost and
        // cost_ only caches the last value read.
        if ( !costComputed_ )
        {
          cost_ = updateAlgorithm_.Cost( V_, W_, H_ );
        }
        return cost_;
      }
    }

    /// <summary> Gets a vector of the values of the cost function at each
    /// iteration step.  Requires ComputeCostAtEachStep to be true. </summary>
    public DoubleVector StepCost
    {
      get
      {
        if ( !computeCostAtEachStep_ )
        {
          // With per-step recording off, the only slot is filled lazily with the current cost, so
          // StepCost then returns a one-element vector.
          stepCost_[0] = Cost;
        }
        return stepCost_;
      }
    }

    /// <summary> Gets and sets the algorithm used to update the factors W and H
    /// at each iteration. </summary>
    public INMFUpdateAlgorithm UpdateAlgorithm
    {
      get
      {
        return updateAlgorithm_;
      }
      set
      {
        updateAlgorithm_ = value;
      }
    }

    /// <summary> Gets and sets a value indicating whether to compute the cost
    /// function at each step. </summary>
    public bool ComputeCostAtEachStep
    {
      get
      {
        return computeCostAtEachStep_;
      }
      set
      {
        // Reallocating only on a real change keeps recorded step costs when the same value is
        // assigned again.
        if ( value != computeCostAtEachStep_ )
        {
          if ( computeCostAtEachStep_ )
          {
            // The branch tests the old value: switching off shrinks storage to one slot, switching
            // on allocates one slot per iteration, and previous values are discarded.
            stepCost_ = new DoubleVector( 1 );
          }
          else
          {
            stepCost_ = new DoubleVector( numIterations_ );
          }
          computeCostAtEachStep_ = value;
        }
      }
    }

    /// <summary> Gets and sets the number of iterations this algorithm runs. </summary>
    public int NumIterations
    {
      get
      {
        return numIterations_;
      }
      set
      {
        // Resizing here keeps stepCost_ in step with the iteration count; when per-step recording
        // is off, the one-slot vector is resized too.
        stepCost_.Resize( value );
        numIterations_ = value;
      }
    }

    #region ICloneable Members

    /// <summary> Returns a deep copy of this object. </summary>
    public object Clone()
    {
      // The default constructor allocates a step-cost vector that is replaced below, so the
      // clone's settings come from this object, not the defaults.
      NMFact result = new NMFact();
      // Each matrix is cloned directly, so this throws if Factor has not yet run and V_, W_ or H_
      // is still null.
      result.V_ = (DoubleMatrix) V_.Clone();
      result.W_ = (DoubleMatrix) W_.Clone();
      result.H_ = (DoubleMatrix) H_.Clone();
      result.numIterations_ = numIterations_;
      result.computeCostAtEachStep_ = computeCostAtEachStep_;
      result.stepCost_ = (DoubleVector) (stepCost_.Clone());
      result.cost_ = cost_;
      result.updateAlgorithm_ = ( (INMFUpdateAlgorithm) updateAlgorithm_.Clone() );
      return result;
    }
    #endregion

    #region Factorization methods

    /// <summary> Factors the matrix V into the product of non-negative matrices W and H,
    /// using the specified initial values for W and H. </summary>
    /// <param name="data"> <see cref="DataFrame"/> that specifies the <i>n</i> x
    /// <i>m</i> non-negative matrix to be approximated by <i>WH</i>. </param>
    /// <param name="k"> The rank of the approximating product <i>WH</i>. </param>
    /// <param name="W"> The initial value for the <i>n</i> x <i>k</i> non-negative matrix
    /// <b>W</b>. </param>
    /// <param name="H"> The initial value for the <i>k</i> x <i>m</i> non-negative matrix
    /// <b>H</b>. </param>
    public virtual void Factor( DataFrame data, int k, DoubleMatrix W, DoubleMatrix H )
    {
      Factor( data.ToDoubleMatrix(), k, W, H );
    }

    /// <summary> Factors the matrix V into the product of non-negative matrices W and H,
    /// using the specified initial values for W and H. </summary>
    /// <param name="data"> <see cref="DoubleMatrix"/> that specifies the <i>n</i> x
    /// <i>m</i> non-negative matrix to be approximated by <i>WH</i>. </param>
    /// <param name="k"> The rank of the approximating product <i>WH</i>. </param>
    /// <param name="W"> The initial value for the <i>n</i> x <i>k</i> non-negative matrix
    /// <b>W</b>. </param>
    /// <param name="H"> The initial value for the <i>k</i> x <i>m</i> non-negative matrix
    /// <b>H</b>. </param>
    public virtual void Factor( DoubleMatrix data, int k, DoubleMatrix W, DoubleMatrix H )
    {
      // The caller's starting matrices are copied, so the update loop never writes into the arrays
      // that were passed in.
      W_ = (DoubleMatrix) W.Clone();
      H_ = (DoubleMatrix) H.Clone();
      SetV( data );
      // false skips the algorithm's own initialization, so the supplied W and H must already be n
      // x k and k x m; k itself is not used on this path.
      ComputeFactors( k, false );
    }

    /// <summary> Using the default method, factors the matrix V into the product of
    /// non-negative matrices W and H. </summary>
    /// <param name="data"> <see cref="DataFrame"/> that specifies the <i>n</i> x
    /// <i>m</i> non-negative matrix to be approximated by <i>WH</i>. </param>
    /// <param name="k"> The rank of the approximating product <i>WH</i>. </param>
    public virtual void Factor( DataFrame data, int k )
    {
      SetV( data.ToDoubleMatrix() );
      ComputeFactors( k, true );
    }

    /// <summary> Using the default method, factors the matrix V into the product of
    /// non-negative matrices W and H. </summary>
    /// <param name="V"> <see cref="DoubleMatrix"/> that specifies the <i>n</i> x
    /// <i>m</i> non-negative matrix to be approximated by <i>WH</i>. </param>
    /// <param name="k"> The rank of the approximating product <i>WH</i>. </param>
    public virtual void Factor( DoubleMatrix V, int k )
    {
      SetV( V );
      ComputeFactors( k, true );
    }
    #endregion

    /// <summary> Returns percent of explained variance for the full model. </summary>
    public double PercentExplainedVarianceFullModel()
    {
      DoubleMatrix resid;

      // With no factors yet, the whole of V counts as residual, so the result is 0 percent.
      if ( W_ == null || H_ == null )
      {
        resid = V_;
      }
      else
      {
        resid = V_ - NMathFunctions.Product( W, H );
      }
      double var_resid = NMathFunctions.FrobeniusNorm( resid );
      var_resid *= var_resid;
      double var_tot = NMathFunctions.FrobeniusNorm( V_ );
      var_tot *= var_tot;
      // Ratio of squared Frobenius norms, for example residual norm 1 and total norm 2 give 100 *
      // (1 - 1/4) = 75. An all-zero V divides by zero.
      return 100.0 * ( 1.0 - var_resid / var_tot );
    }

    /// <summary> Returns percent explained variance for each factor. </summary>
    public DoubleVector PercentExplainedVarianceFactors()
    {
      // Each factor's share is the sum of its row of H, scaled so the shares add up to 100.
      DoubleVector var_explained = NMathFunctions.Sum( H.Transpose() );
      double s = 100.0 / NMathFunctions.Sum( var_explained );
      return var_explained.Scale( s );
    }

    // compute factors
    private void ComputeFactors( int k, bool initialFactors )
    {
      // Marks any cached cost as stale before the factors change.
      costComputed_ = false;

      if ( initialFactors )
      {
        ComputeInitialWH( k );
      }

      for ( int i = 0; i < numIterations_; i++ )
      {
        // W_ and H_ are passed by ref because an algorithm may replace the matrices instead of
        // updating them in place.
        updateAlgorithm_.IterationStep( V_, ref W_, ref H_ );

        if ( computeCostAtEachStep_ )
        {
          // Cost after step i goes into slot i; this relies on stepCost_ having numIterations_
          // entries whenever recording is on.
          stepCost_[i] = updateAlgorithm_.Cost( V_, W_, H_ );
        }
      }
    }

    // get initial factors
    private void ComputeInitialWH( int k )
    {
      // V_ is passed by ref, so an algorithm could replace the stored data matrix during
      // initialization.
      updateAlgorithm_.InitialFactors( ref V_,
        k,
        ref W_,
        ref H_ );
    }


    // We avoid extra copying of V here.
    private void SetV( DoubleMatrix V )
    {
      // A contiguous, column-major matrix with no offset is stored without copying. The caller
      // must then leave it unchanged until the factorization finishes, because the update kernels
      // read its raw data block.
      if ( V.RowStride == 1 && V.ColStride == V.Rows && V.DataBlock.Offset == 0 )
      {
        V_ = V;   // Store pointer to V directly, w/o saving a copy
      }
      else
      {
        V_ = (DoubleMatrix) V.Clone(); // Make a copy
      }
    }     // set_V

    // protected data
    protected DoubleMatrix V_;              // n x m : data.
    protected DoubleMatrix W_;              // n x k : metagene matrix.
    protected DoubleMatrix H_;              // k x m : coefficient matrix.
    protected int numIterations_;        // number of iteration steps to perform
    protected bool computeCostAtEachStep_;        // whether to compute cost at each iter step
    protected DoubleVector stepCost_;               // value of cost function at each step
    protected double cost_;                 // value of cost function at last iter step
    protected INMFUpdateAlgorithm updateAlgorithm_;         // algorithm used to update W and H at each step
    private bool costComputed_;            // whether the cost has bee computed w/ cur VWH
  }   // class NMFact

}
