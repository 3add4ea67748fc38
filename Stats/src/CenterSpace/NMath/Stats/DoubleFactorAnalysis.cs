/*
 * Runs a factor analysis on a symmetric covariance or correlation matrix using pluggable
 * extraction and rotation strategies. The public constructors chain down to one that stores the
 * strategies and then calls Analyze, so every result property is filled once construction returns.
 * Analyze extracts the loadings, makes each column's sign non-negative by sum, and derives
 * communalities and sums of squared loadings. It then rotates and reorders the factors, unless the
 * rotation type is NoRotation, in which case the rotated results are the unrotated objects
 * themselves. Static helpers build packed covariance or correlation matrices and standardize data
 * columns; the correlation subclass relies on them before it calls Analyze.
 */
namespace CenterSpace.NMath.Stats
{
using System;

using CenterSpace.NMath.Core;
using CenterSpace.NMath.Matrix;

[Serializable]
public class DoubleFactorAnalysis<Extraction, Rotation> : ICloneable
  where Extraction : IFactorExtraction, new()
  where Rotation : IFactorRotation, new()
{
  #region Constructors

  /// <summary>
  /// Every other public constructor ends here, filling in a default-constructed extraction or
  /// rotation and Unbiased bias where none is given, so analysis always runs during construction.
  /// </summary>
  public DoubleFactorAnalysis( DoubleSymmetricMatrix matrixData, BiasType bias,
    Extraction factorExtraction, Rotation factorRotation )
    : this( bias, factorExtraction, factorRotation )
  {
    bias_ = bias;
    matrixData_ = matrixData;
    Analyze( matrixData_ );
  }

  public DoubleFactorAnalysis( DoubleSymmetricMatrix matrixData, BiasType bias, 
    Extraction factorExtraction )
    : this( matrixData, bias, factorExtraction, 
    Activator.CreateInstance<Rotation>() ) { }

  public DoubleFactorAnalysis( DoubleSymmetricMatrix matrixData, BiasType bias )
    : this( matrixData, bias, Activator.CreateInstance<Extraction>() ) { }

  public DoubleFactorAnalysis( DoubleSymmetricMatrix matrixData,
                               Extraction factorExtraction )
    : this( matrixData, BiasType.Unbiased, factorExtraction ) { }

  public DoubleFactorAnalysis( DoubleSymmetricMatrix matrixData )
    : this( matrixData, BiasType.Unbiased, Activator.CreateInstance<Extraction>() ) { }

  /// <summary>
  /// Stores only the strategies and bias and runs no analysis, so derived classes can build
  /// matrixData_ first and then call Analyze themselves.
  /// </summary>
  protected DoubleFactorAnalysis( BiasType bias, Extraction factorExtraction,
    Rotation factorRotation )
  {
    bias_ = bias;
    factorExtraction_ = factorExtraction;
    factorRotation_ = factorRotation;
  }

  /// <summary>
  /// Clones each member of other, so other must already have been analyzed or a Clone call on a
  /// null field throws. When other used NoRotation, its rotated and unrotated members share one
  /// object, but they become two independent copies here.
  /// </summary>
  protected DoubleFactorAnalysis( DoubleFactorAnalysis<Extraction, Rotation> other )
  {
    factorExtraction_ = (Extraction)other.factorExtraction_.Clone();
    factorRotation_ = (Rotation)other.factorRotation_.Clone();
    matrixData_ = (DoubleSymmetricMatrix)other.matrixData_.Clone();
    factorMatrix_ = (DoubleMatrix)other.factorMatrix_.Clone();
    rotatedFactorMatrix_ = (DoubleMatrix)other.rotatedFactorMatrix_.Clone();
    bias_ = other.bias_;
    noRotation_ = other.noRotation_;
    numberOfFactors_ = other.numberOfFactors_;
    CumulativeVarianceProportions = (DoubleVector)other.CumulativeVarianceProportions.Clone();
    ExtractedCommunalities = (DoubleVector)other.ExtractedCommunalities.Clone();
    InitialCommunalities = (DoubleVector)other.InitialCommunalities.Clone();
    SumOfSquaredLoadings = (DoubleVector)other.SumOfSquaredLoadings.Clone();
    RotatedSumOfSquaredLoadings = (DoubleVector)other.RotatedSumOfSquaredLoadings.Clone();
  }

  #endregion Constructors

  #region Member Access

  public DoubleMatrix Factors
  {
    get { return factorMatrix_; }
  }

  public DoubleMatrix RotatedFactors
  {
    get { return rotatedFactorMatrix_; }
  }

  public DoubleSymmetricMatrix MatrixData
  {
    get { return matrixData_; }
  }

  public Extraction FactorExtraction
  {
    get { return factorExtraction_; }
  }

  public Rotation FactorRotation
  {
    get { return factorRotation_; }
  }

  /// <summary>
  /// Read from the extraction object on each access rather than captured during Analyze.
  /// </summary>
  public DoubleVector VarianceProportions 
  {
    get { return factorExtraction_.VarianceProportions; } 
  }

  public int NumberOfFactors 
  {
    get { return numberOfFactors_; } 
  }

  public DoubleVector CumulativeVarianceProportions
  {
    get;
    internal set;
  }

  public DoubleVector ExtractedCommunalities
  {
    get;
    internal set;
  }

  public DoubleVector InitialCommunalities
  {
    get;
    internal set;
  }

  public DoubleVector SumOfSquaredLoadings
  {
    get;
    internal set;
  }

  public DoubleVector RotatedSumOfSquaredLoadings
  {
    get;
    internal set;
  }
  

  #endregion Member Access

  #region Methods

  /// <summary>
  /// Each call replaces all results. Loadings come back with one row per variable and one column
  /// per factor.
  /// </summary>
  public void Analyze( DoubleSymmetricMatrix matrixData )
  {
    factorMatrix_ = factorExtraction_.ExtractFactors( matrixData );
    // In R, communalities are formed '...from the sum of squares of the entries in 
    // each row of the output loadings matrix'
    numberOfFactors_ = factorMatrix_.Cols;
    // Flipping a column's sign leaves squared loadings unchanged, so the communalities and sums
    // below are not affected by doing this first.
    AdjustFactorSigns( factorMatrix_ );

    // Compares full type names, so only the exact NoRotation type skips rotation; a type derived
    // from it would still be rotated.
    noRotation_ = factorRotation_.GetType().FullName == typeof( NoRotation ).FullName;

    CumulativeVarianceProportions = NMathFunctions.CumulativeSum( 
      factorExtraction_.VarianceProportions );

    ExtractedCommunalities = new DoubleVector( factorMatrix_.Rows );
    InitialCommunalities = new DoubleVector( factorMatrix_.Rows );
    // Writes straight into the vectors' backing arrays, stepping by stride from the block offset.
    // A row of loadings (0.6, 0.8) gives an extracted communality of 0.36 + 0.64 = 1.0, and the
    // initial communality is the input diagonal entry, which is 1 for a correlation matrix.
    int j = ExtractedCommunalities.DataBlock.Offset;
    int k = InitialCommunalities.DataBlock.Offset;
    for ( int i = 0; i < ExtractedCommunalities.Length; i++ )
    {
      DoubleVector v = factorMatrix_.Row( i );
      ExtractedCommunalities.DataBlock.Data[j] = NMathFunctions.Dot( v, v );
      j += ExtractedCommunalities.Stride;
      InitialCommunalities.DataBlock.Data[k] = matrixData[i, i];
      k += InitialCommunalities.Stride;
    }

    // The diagonal of F-transpose times F holds one sum per factor column, so a column (0.6, 0.8)
    // gives 1.0.
    SumOfSquaredLoadings = NMathFunctions.TransposeProduct( 
      factorMatrix_, factorMatrix_ ).Diagonal();
    DoubleVector temp = SumOfSquaredLoadings.DeepenThisCopy();

    if ( noRotation_ )
    {
      // Both assignments share objects rather than copying them, so a change made through either
      // rotated property is seen through the unrotated one too.
      RotatedSumOfSquaredLoadings = SumOfSquaredLoadings;
      rotatedFactorMatrix_ = factorMatrix_;
    }
    else
    {
      Rotate();
    }
  }

  #region ICloneable Members

  public object Clone()
  {
    return new DoubleFactorAnalysis<Extraction, Rotation>( this );
  }

  #endregion ICloneable Members

  #endregion Methods

  #region Protected

  protected Extraction factorExtraction_;
  protected Rotation factorRotation_;
  protected DoubleSymmetricMatrix matrixData_;
  protected DoubleMatrix factorMatrix_;
  protected DoubleMatrix rotatedFactorMatrix_;
  protected BiasType bias_;
  protected bool noRotation_;
  protected int numberOfFactors_;

  #region Helpers

  protected void Rotate()
  {
    DoubleMatrix rotatedFactors = factorRotation_.Rotate( factorMatrix_ );
    // Must be allocated before sorting, because the sort writes columns into it by target
    // position.
    rotatedFactorMatrix_ = new DoubleMatrix( rotatedFactors.Rows,
      rotatedFactors.Cols );
    RotatedSumOfSquaredLoadings = new DoubleVector( rotatedFactors.Cols );
    SortRotatedFactorsAndLoadings( rotatedFactors );
  }
    
  protected virtual void SortRotatedFactorsAndLoadings( 
    DoubleMatrix unsortedRotatedFactors )
  {
    DoubleVector sums = NMathFunctions.TransposeProduct( unsortedRotatedFactors,
      unsortedRotatedFactors ).Diagonal();
    // Ranks are 1-based with the largest sum ranked 1, so column i moves to index ranks[i] - 1.
    // For sums (2.0, 3.5, 1.2) the ranks are (2, 1, 3), and the column with 3.5 becomes the first
    // column.
    int[] ranks = StatsFunctions.Ranks( sums, SortingType.Descending );
    for ( int i = 0; i < ranks.Length; i++ )
    {
      rotatedFactorMatrix_[Slice.All, ranks[i] - 1] = unsortedRotatedFactors.Col( i );
      RotatedSumOfSquaredLoadings[ranks[i] - 1] = sums[i];
    }
    // The sign adjustment runs after reordering; squared-loading sums stay valid because flipping
    // a sign does not change them.
    AdjustFactorSigns( rotatedFactorMatrix_ );
  }

  #endregion Helpers

  #endregion Protected

  #region Static Methods

  public static DoubleSymmetricMatrix ComputeCovarianceMatrix( DoubleMatrix X, BiasType bias )
  {
    // Computes one mean per column before the centered products are formed.
    DoubleVector means = NMathFunctions.Mean( X );
    return ComputeCovarianceWithMeans( X, means, bias );
  }

  /// <summary>
  /// In place (destructive) adjustment of factor matrix columns.  In the end of an adjustment,
  /// sum of the column elements is made non-negative.
  /// </summary>
  public static void AdjustFactorSigns( DoubleMatrix factors )
  {
    for ( int i = 0; i < factors.Cols; i++ )
    {
      DoubleVector factor = factors.Col( i );
      // A column whose sum is exactly zero is left as it is. For example, (-0.5, -0.3, 0.2) sums
      // to -0.6 and becomes (0.5, 0.3, -0.2).
      double s = NMathFunctions.Sum( factor );
      if ( s < 0.0 )
      {
        factor.Scale( -1.0 );
      }
    }
  }

  /// <summary>
  /// Centers and scales each column by its own mean and standard deviation under the given bias. A
  /// constant column has deviation 0, so its entries become NaN, since 0/0 in double arithmetic
  /// yields NaN.
  /// </summary>
  public static DoubleMatrix StandardizeData( DoubleMatrix data, BiasType bias )
  {
    DoubleMatrix standardizedData = (DoubleMatrix)data.Clone();
    DoubleVector means = new DoubleVector( standardizedData.Cols );
    DoubleVector stdevs = new DoubleVector( standardizedData.Cols );
    for ( int i = 0; i < standardizedData.Cols; i++ )
    {
      DoubleVector col = standardizedData.Col( i );
      double mean = NMathFunctions.Mean( col );
      means[i] = mean;
      double stdev = StatsFunctions.StandardDeviation( col, bias );
      stdevs[i] = stdev;
      DoubleVector Result = col.Transform( d => ( d - mean ) / stdev );
    }
    return standardizedData;
  }

  #region Helpers

  internal static DoubleSymmetricMatrix ComputeCovarianceWithMeans( DoubleMatrix X, DoubleVector mean,
    BiasType bias )
  {
    // Packed length n(n+1)/2; for 3 columns that is 6 entries, filled in the order (0,0), (0,1),
    // (1,1), (0,2), (1,2), (2,2).
    DoubleVector Result = new DoubleVector( ( X.Cols * ( X.Cols + 1 ) / 2 ) );
    int k = 0;
    for ( int j = 0; j < X.Cols; j++ )
    {
      for ( int i = 0; i <= j; i++ )
      {
        Result[k++] = CenteredCovariance( X.Col( i ), X.Col( j ), mean[i], mean[j], bias );
      }
    }
    return new DoubleSymmetricMatrix( Result );
  }

  /// <summary>
  /// Uses uncentered products, so the result is a correlation matrix only when X is already
  /// standardized. With the same bias used for standardizing, each diagonal entry sums x squared
  /// over the divisor and comes to 1.
  /// </summary>
  internal static DoubleSymmetricMatrix ComputeCorrelationMatrix( DoubleMatrix X,
    BiasType bias )
  {
    DoubleVector Result = new DoubleVector( ( X.Cols * ( X.Cols + 1 ) / 2 ) );
    int k = 0;
    for ( int j = 0; j < X.Cols; j++ )
    {
      for ( int i = 0; i <= j; i++ )
      {
        Result[k++] = UncenteredCovariance( X.Col( i ), X.Col( j ), bias );
      }
    }
    return new DoubleSymmetricMatrix( Result );
  }

  /// <summary>
  /// Computes means of case data columns, computes standardized values for each column, calculates 
  /// standard deviations of the original data set.
  /// </summary>
  internal static DoubleMatrix StandardizeColumns( DoubleMatrix data, BiasType bias,
    out DoubleVector means, out DoubleVector standardDeviations )
  {
    DoubleMatrix standardizedData = (DoubleMatrix)data.Clone();
    means = new DoubleVector( standardizedData.Cols );
    standardDeviations = new DoubleVector( standardizedData.Cols );
    // Fills means and standardDeviations in the same pass that scales each column.
    for ( int i = 0; i < standardizedData.Cols; i++ )
    {
      DoubleVector col = standardizedData.Col( i );
      double mean = NMathFunctions.Mean( col );
      means[i] = mean;
      double stdev = StatsFunctions.StandardDeviation( col, bias );
      standardDeviations[i] = stdev;
      DoubleVector Result = col.Transform( delegate( double x ) { return ( x - mean ) / stdev; } );
    }
    return standardizedData;
  }

  internal static double CenteredCovariance( DoubleVector X, DoubleVector Y, 
    double xMean, double yMean, BiasType bias )
  {
    double Tmp = 0;
    // Walks the raw storage with each vector's stride, so strided column views of a matrix work
    // here. Y must have at least X.Length elements.
    int xi = X.DataBlock.Offset;
    int yi = Y.DataBlock.Offset;
    for ( int i = 0; i < X.Length; i++ )
    {
      Tmp += ( X.DataBlock.Data[xi] - xMean ) *
        ( Y.DataBlock.Data[yi] - yMean );
      xi += X.Stride;
      yi += Y.Stride;
    }
    // Biased divides by n; any other bias value divides by n - 1. For x = (1, 3) and y = (2, 6),
    // with means 2 and 4, the sum is (-1)(-2) + (1)(2) = 4, giving 2 biased and 4 unbiased. With
    // one observation, the unbiased divisor is 0.
    switch ( bias )
    {
      case BiasType.Biased:
        return Tmp / X.Length;
      default: // BiasType.Unbiased
        return Tmp / ( X.Length - 1 );
    }
  }

  internal static double UncenteredCovariance( DoubleVector X, DoubleVector Y, 
    BiasType bias )
  {
    double Tmp = 0;
    // No mean is subtracted here, unlike the centered version; the callers pass standardized
    // columns.
    for ( int i = 0; i < X.Length; i++ )
    {
      Tmp += X[i] * Y[i];
    }
    switch ( bias )
    {
      case BiasType.Biased:
        return Tmp / X.Length;
      default: // BiasType.Unbiased
        return Tmp / ( X.Length - 1 );
    }
  }

  #endregion Helpers
  #endregion Static Methods
}
}
