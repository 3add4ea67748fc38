using System;
using System.Collections;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Collection of subsets used to implement a k-fold cross-validation scheme.
  /// </summary>
#pragma warning disable 612
  [Serializable]
#pragma warning restore 612
  [Obsolete("Class KFoldSubsets is obsolete. Use class KFoldsSubsets instead.")]
  public class KFoldSubsets : ICrossValidationSubsets, ICloneable
  {
    #region Constructors

    /// <summary>
    /// Creates a set of subsets for use in k-fold cross
    /// validation. This method will create a uniform random number generator
    /// that is initialized from the system clock.
    /// </summary>
    /// <param name="k">The number of elements in each subset. If the total
    /// number of elements is not an integer multiple of k, then the last
    /// subset will contain the remaining elements.</param>
    public KFoldSubsets( int k )
      : this( k, new RandGenUniform() )
    { }

    /// <summary>
    /// Creates a set of subsets for use in k-fold cross
    /// validation. If the total number of test points is not an integer
    /// multiple of k, then the last subset will contain the remaining points.
    /// </summary>
    /// <param name="k">The number of elements in each subset. If the total
    /// number of test points is not an integer multiple of k, then the last
    /// subset will contain the remaining points.</param>
    /// <param name="rng">The random number generator to use in choosing the
    /// elements for each subset </param>    
    public KFoldSubsets( int k, RandGenUniform rng )
    {
      k_ = k;
      rng_ = rng;
    }

    /// <summary>
    /// Used only by Clone, which fills in every field itself.
    /// </summary>
    private KFoldSubsets()
    { }
    #endregion

    #region Properties

    /// <summary>
    /// The number of testing ellements in a subset.
    /// </summary>
    public int K
    {
      get
      {
        return k_;
      }
      set
      {
        k_ = value;
      }
    }

    /// <summary>
    /// The number of testing subsets.
    /// </summary>
    public int NumSubsets
    {
      get
      {
        return numSubsets_;
      }
    }

    /// <summary>
    /// The random number generator used to create the testing subsets.
    /// </summary>
    public RandGenUniform RandomNumberGenerator
    {
      get
      {
        return rng_;
      }
    }
    #endregion

    #region Operations

    /// <summary>
    /// Clone.
    /// </summary>
    /// <returns>A clone of this KFoldSubsets.</returns>
    public object Clone()
    {
      KFoldSubsets theClone = new KFoldSubsets();
      theClone.k_ = k_;
      // The generator is cloned so that drawing from the clone does not advance this instance's
      // generator.
      theClone.rng_ = (RandGenUniform)rng_.Clone();
      theClone.numSubsets_ = numSubsets_;
      return theClone;
    }

    /// <summary>
    /// Returns k-fold testing subsets corresponding to the number of rows in the
    /// input matrix.
    /// </summary>
    /// <param name="independentData">The set of independent ('x') variables.</param>
    /// <param name="dependentData">The set of dependent ('y') variables.</param>
    /// <returns>An array of k_-fold testing subsets corresponding to the rows in the
    /// input matrix.</returns>
    /// <remarks>If the total number of data points is not an integer multiple of k_, then
    /// the last subset will contain the remaining points.
    /// </remarks>
    public Subset[] GetTestingSubsets( DoubleMatrix independentData,
      DoubleMatrix dependentData )
    {
      if ( independentData.Rows != dependentData.Rows )
      {
        throw new InvalidArgumentException( "The number of rows in the independent and dependent data do not match." );
      }

      // Both row counts are equal here, so either may size the partition.
      return GetTestingSubsets( independentData.Rows );
    }

    /// <summary>
    /// Returns k-fold subsets corresponding to the rows of the
    /// input matrix. Each subset contains the indices of k rows.
    /// </summary>
    /// <param name="independentData">The DataFrame from which to
    /// create the subsets</param>
    /// <param name="dependentData">The set of dependent ('y') variables.</param>
    /// <returns>An array of subsets containing the row indices.</returns>
    /// <remarks>If the number of rows is not an integer
    /// multiple of k, then the last subset will
    /// contain the remaining rows.</remarks>
    public Subset[] GetTestingSubsets( DataFrame independentData,
      DataFrame dependentData )
    {
      if ( independentData.Rows != dependentData.Rows )
      {
        throw new InvalidArgumentException( "The number of rows in the independent and dependent data do not match." );
      }

      return GetTestingSubsets( independentData.Rows );
    }
    #endregion

    #region privates
    /// <summary>
    /// Each call overwrites numSubsets_ and the generator's bounds, so NumSubsets describes the
    /// most recent call. A k_ of zero throws on the modulo.
    /// </summary>
    private Subset[] GetTestingSubsets( int numRows )
    {
      rng_.LowerBound = 0.0;
      rng_.UpperBound = k_ - 1;

      // The count is rounded up. For example, 10 rows with k_ = 3 give 4 subsets, and the last one
      // holds 1 row.
      if( numRows %k_ == 0 )
        numSubsets_ = numRows/k_;
      else
        numSubsets_ = (int)(numRows/k_ )+ 1;

      // Create the array of subsets
      Subset[] partition = new Subset[numSubsets_];

      // Create an array containing all the indices
      ArrayList indexList = new ArrayList( numRows );
      for( int i = 0; i < numRows; i++ )
      {
        indexList.Add( i );
      }

      // Select k random points for each subset
      for( int i = 0; i < numSubsets_; i++ )
      {
        // If we don't have k_ elements left in the set, then use
        // however many are remaining.
        int count = Math.Min( k_, indexList.Count);
        partition[i] = new Subset( count );
        for( int j = 0; j < count; j++ )
        {
          // The argument is the last valid position, so positions 0 to Count-1 can be drawn.
          // Removing the chosen index afterwards means no row appears in two subsets.
          int index = ChooseRandomPos( indexList.Count - 1 );
          partition[i][j] = (int)indexList[index];
          indexList.RemoveAt( index );
        }        
      }
      return partition;
    }

    /// <summary>
    /// This returns a position in 0..pos from a uniform draw over [0, pos+1). With a single
    /// remaining element there is no choice to make, so no draw is taken.
    /// </summary>
    private int ChooseRandomPos( int pos )
    {
      if( pos == 0 )
        return 0;
      // This replaces the upper bound of k_ - 1 set by the caller, so that bound has no effect on
      // the draws.
      rng_.UpperBound = pos + 1;
      double rn = rng_.NextDouble();
      int range = pos;
      // The draw maps to the unit interval it falls in. Draws at or above pos fall through to the
      // default of pos, so the last position covers [pos, pos+1).
      for( int i = 0; i < pos; i++ )
      {
        if( rn >= i && rn < i + 1 )
        {
          range = i;
          break;
        }
      }
      return range;
    }
    #endregion

    #region Fields
    /// <summary>
    /// This is the number of elements per subset, not the number of subsets.
    /// </summary>
    int k_;
    RandGenUniform rng_;
    int numSubsets_;

    #endregion
  }
}
