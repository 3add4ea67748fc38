/*
 * Splits a sample count into K disjoint testing subsets for cross-validation. getTestingSubsets
 * first shuffles the row indices 0..n-1. It swaps from the end of the array, taking each choice
 * from the one-dimensional quasi-random generator. It then deals the shuffled indices round-robin
 * into K lists, so subset sizes differ by at most one. Both public GetTestingSubsets overloads
 * only check that the two data sets have equal row counts before delegating, and the generator is
 * state that every split draws from.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  [Serializable()]
  public class KFoldsSubsets : ICrossValidationSubsets, ICloneable
  {
    /// <summary>
    /// Initialize 
    /// </summary>
    /// <param name="k">The number of subsets</param>
    public KFoldsSubsets( int k )
      : this( k, new NiederreiterQuasiRandomGenerator( 1 ) )
    { }

    public KFoldsSubsets( int k, QuasiRandomNumberGenerator rng )
    {
      // The permutation fills a flat array of integers through this generator, so only a
      // one-dimensional sequence fits.
      if ( rng.Dimension != 1 )
      {
        string msg = String.Format( "Expected quasi-random number generator to have dimension 1. Found dimension {0}", rng.Dimension );
        throw new InvalidArgumentException( msg );
      }
      // Same lower bound the K setter enforces, so every instance holds at least two subsets.
      if ( k <= 1 ) { throw new ArgumentException( "Number of subsets must be greater than 1" ); }
      k_ = k;
      rng_ = rng;
    }

    //Serialization op
    private KFoldsSubsets()
    { }

    public int K
    {
      get { return k_; }
      // Changing K affects only splits made after the change; NumSubsets reports the same value.
      set
      {
        if ( value <= 1 ) { throw new ArgumentException( "Number of subsets must be greater than 1" ); }
        k_ = value;
      }
    }

    #region ICrossValidationSubsets Members

    public int NumSubsets
    {
      get { return k_; }
    }

    public QuasiRandomNumberGenerator RandomNumberGenerator
    {
      get { return rng_; }
    }

    #endregion

    #region ICloneable Members

    public object Clone()
    {
      // Uses the private parameterless constructor; the copy gets its own clone of the generator
      // instead of sharing this instance's.
      return new KFoldsSubsets
      {
        k_ = k_,
        rng_ = (QuasiRandomNumberGenerator) rng_.Clone()
      };
    }

    #endregion

    #region ICrossValidationSubsets Members

    /// <param name="independentData"> Independent data compiled with data to be cross validated. </param>
    /// <param name="dependentData"> Dependent data compiled with data to be cross validated. </param>
    public Subset[] GetTestingSubsets( DoubleMatrix independentData, DoubleMatrix dependentData )
    {
      if ( independentData.Rows != dependentData.Rows )
      {
        throw new InvalidArgumentException( "Independent data and matrix and dependent data matrix must have the same number of rows" );
      }
      return getTestingSubsets( independentData.Rows );
    }

    /// <param name="independentData"> Independent data compiled with data to be cross validated. </param>
    /// <param name="dependentData"> Dependent data compiled with data to be cross validated. </param>
    public Subset[] GetTestingSubsets( DataFrame independentData, DataFrame dependentData )
    {
      if ( independentData.Rows != dependentData.Rows )
      {
        throw new InvalidArgumentException( "Independent data and matrix and dependent data matrix must have the same number of rows" );
      }
      return getTestingSubsets( independentData.Rows );
    }

    /// <summary>
    /// With 7 samples and k = 3 the shuffled indices go to lists 0,1,2,0,1,2,0, giving sizes 3, 2
    /// and 2; with fewer samples than k, the last subsets stay empty.
    /// </summary>
    private Subset[] getTestingSubsets( int numOfSamples )
    {
      int[] subsetIds = permuteTheIndices( numOfSamples );
      List<int>[] lists = new List<int>[k_];
      int counter;
      Subset[] testingSubsets;
      for ( int i = 0; i < k_; i++ )
      {
        lists[i] = new List<int>();
      }
      counter = 0;
      for ( int i = 0; i < subsetIds.Length; i++ )
      {
        lists[counter].Add( subsetIds[i] );
        counter = ( counter + 1 ) % k_;
      }
      testingSubsets = new Subset[k_];
      for ( int i = 0; i < k_; i++ )
      {
        testingSubsets[i] = new Subset( lists[i].ToArray() );
      }
      return testingSubsets;
    }

    // Permute the indices using the rng_.
    private int[] permuteTheIndices( int count )
    {
      int[] orderedIds = new int[count];
      int[] randomIds;
      IntRandomUniformDistribution distribution; 
      int initialRandomId;
      for ( int i = 0; i < orderedIds.Length; i++ )
      {
        orderedIds[i] = i;
      }
      randomIds = new int[count];
      // One random value is drawn per index, though the loop below uses only count - 1 of them.
      distribution = new IntRandomUniformDistribution( 0, count );
      rng_.Fill( distribution, randomIds );
      initialRandomId = 0;
      // Each pass swaps an element chosen from positions 0..size-1 into position size-1, fixing it
      // there; a count of 0 or 1 skips the loop and returns the identity order.
      for ( int size = orderedIds.Length; size > 1; --size )
      {
        // The modulo keeps the chosen position inside the part not yet fixed, e.g. a draw of 9
        // with size 4 picks position 1.
        int which = randomIds[initialRandomId++] % size;
        int tmp = orderedIds[which];
        orderedIds[which] = orderedIds[size - 1];
        orderedIds[size - 1] = tmp;
      }
      return orderedIds;
    }
    #endregion

    private int k_;
    /// <summary>
    /// Not serialized, so a generator passed to the constructor is lost on a round trip.
    /// </summary>
    [NonSerialized] private QuasiRandomNumberGenerator rng_;

    [OnDeserialized]
    private void OnDeserialized( StreamingContext context )
    {
      // After deserialization a fresh one-dimensional generator of the default kind replaces it,
      // as in the single-argument constructor.
      rng_ = new NiederreiterQuasiRandomGenerator( 1 );
    }
  }
}
