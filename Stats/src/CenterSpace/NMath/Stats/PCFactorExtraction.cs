using System;
using CenterSpace.NMath.Core;
using CenterSpace.NMath.Matrix;

namespace CenterSpace.NMath.Stats
{
  ///<summary>
  /// Class representing principal components factor extraction.
  ///</summary>
  ///
  /// <remarks>
  /// <para>
  /// Once the decision has been made to produce a principal components model,
  /// the next step is to determine the number of factors to extract.  This will
  /// determine the dimension of the factor space, and the number of components
  /// in the component matrix.
  /// </para>
  /// <para>
  /// There are two objective criterion for determining the number of factors to
  /// extract:  extract all factors with eigenvalues greater than 1, or use the
  /// Scree test.  (The former test appears to extract too many factors, and
  /// it seems to work well when there are less than 30 observed variables and
  /// the average communality is greater than .7.  See Stevens pp 368-370 for
  /// details.)
  /// </para>
  /// <para>
  /// The <see cref="NumberOfFactors"/>
  /// defines the number of factors to extract.
  /// </para>
  /// <para>
  /// A principal components analysis can be performed from either the covariance
  /// matrix or the correlation matrix of the input data.  Performing a principal
  /// components analysis on the correlation matrix is equivalent to performing
  /// a principal components analysis on standardized  data.
  /// </para>
  /// </remarks>
  /// 
  [Serializable]
  public class PCFactorExtraction : IFactorExtraction, ICloneable
  {
    #region Constructors

    /// Constructs an unintialized object for principal component analysis.
    /// 
    /// <remarks>
    /// The number of factors to extract will be all eigenvalues greater than 1.
    /// </remarks>
    /// 
    public PCFactorExtraction()
    {
      // By default, factors are kept while their eigenvalue is at least 1.0.
      NumberOfFactorsToExtract = NumberOfFactors.EigenvaluesGreaterThan( 1.0 );
    }

    /// <summary>
    /// Constructs an unintialized object for principal component analysis
    /// specifying the number of factors to retain.
    /// </summary>
    /// 
    /// <param name="numFactors">Function to determine how many factors to retain.</param>
    /// 
    public PCFactorExtraction( Func<DoubleVector, DoubleMatrix, int> numFactors )
    {
      NumberOfFactorsToExtract = numFactors;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets the covariance matrix.
    /// </summary>
    /// 
    /// <value>The covariance matrix passed to the <see cref="ExtractFactors"/> method.</value>
    /// 
    public DoubleSymmetricMatrix CovarianceMatrix { get; private set; }

    /// <summary>
    /// Gets the eigenvalues.
    /// </summary>
    /// 
    /// <value>The eigenvalues.</value>
    /// 
    public DoubleVector Eigenvalues { get; private set; }

    /// <summary>
    /// Gets the eigenvectors.
    /// </summary>
    /// 
    /// <value>The eigenvectors.</value>
    /// 
    public DoubleMatrix Eigenvectors { get; private set; }

    /// <summary>
    /// Gets the component matrix.
    /// </summary>
    /// 
    /// <value>The component matrix.</value>
    /// 
    public DoubleMatrix ComponentMatrix { get; private set; }

    /// <summary>
    /// Gets the proportion of variance explained by each factor.
    /// </summary>
    /// 
    /// <value>The proportion of variance explained by each factor.</value>
    /// 
    public DoubleVector VarianceProportions { get; private set; }

    /// <summary>
    /// Gets or sets the function to determine the number of factors to extract.
    /// </summary>
    /// 
    /// <value>A function to determine how many factors to keep.</value>
    /// 
    /// <seealso cref="NumberOfFactors"/>
    /// 
    public Func<DoubleVector, DoubleMatrix, int> NumberOfFactorsToExtract { get; set; }

    #endregion

    #region Interface Implementations

    ///<summary>
    /// Extract the factors given the factor data
    ///</summary>
    ///
    ///<param name="covarianceMatrix">Matrix of data to factor</param>
    ///
    ///<returns>Matrix of extracted factor loadings.</returns>
    ///
    public DoubleMatrix ExtractFactors( DoubleSymmetricMatrix covarianceMatrix )
    {
      if( covarianceMatrix == null )
      {
        throw new InvalidArgumentException( "Input data matrix cannot be null" );
      }

      CovarianceMatrix = covarianceMatrix;

      // Compute eigenvalue decomposition
      EigenValueDecomposition();

      // Scale the eigenvalue decomposition by the eigenvalues
      DoubleVector vals = Eigenvalues.Apply( x => Math.Sqrt( x ) );
      var diag = new DoubleMatrix( vals.Length, vals.Length );
      diag.Diagonal()[Slice.All] = vals;
      DoubleMatrix factors = ComponentMatrix = NMathFunctions.Product( Eigenvectors, diag );

      // Enforce the NumberOfFactors delegate method
      var n = NumberOfFactorsToExtract( Eigenvalues, Eigenvectors );
      // The leading n columns are kept. This assumes the columns are ordered by descending
      // eigenvalue, and that n lies between 0 and the number of eigenvalues.
      if( n == Eigenvalues.Length )
      {
        ComponentMatrix = factors;
      }
      else
      {
        Slice s = new Slice( 0, n );
        ComponentMatrix = factors[Slice.All, s];
      }

      // Compute variance proportions
      VarianceProportions = Eigenvalues / NMathFunctions.Sum( Eigenvalues );

      return ComponentMatrix;
    }
    #endregion

    #region ICloneable Members

    ///<summary>
    /// Clone the PCFactorExtraction
    ///</summary>
    ///
    ///<returns>Clone of PCFactorExtraction</returns>
    ///
    public object Clone()
    {
      // This throws if ExtractFactors has not yet run, because those properties are still null.
      // Cloning a delegate is shallow, so its target object stays shared.
      return new PCFactorExtraction
      {
        CovarianceMatrix = (DoubleSymmetricMatrix)CovarianceMatrix.Clone(),
        Eigenvalues = (DoubleVector)Eigenvalues.Clone(),
        Eigenvectors = (DoubleMatrix)Eigenvectors.Clone(),
        ComponentMatrix = (DoubleMatrix)ComponentMatrix.Clone(),
        VarianceProportions = (DoubleVector)VarianceProportions.Clone(),
        NumberOfFactorsToExtract = (Func<DoubleVector, DoubleMatrix, int>)
             NumberOfFactorsToExtract.Clone()
      };
    }
    #endregion

    #region Helpers

    private void EigenValueDecomposition()
    {
      if( CovarianceMatrix == null )
      {
        return;
      }

      int n = CovarianceMatrix.Rows;
      DoubleSymEigDecomp evd = new DoubleSymEigDecomp( CovarianceMatrix );
      if( !evd.IsGood )
      {
        throw new NMathException( "Eigenvalue decomposition failed." );
      }

      // The slice starts at the last element, takes n items and steps by -1, reversing the
      // decomposition's ascending order so the largest eigenvalue comes first.
      var s = new Slice( n - 1, n, -1 );
      Eigenvalues = evd.EigenValues[s];
      // The eigenvector columns are reversed with the same slice so each stays paired with its
      // eigenvalue.
      Eigenvectors = evd.EigenVectors[Slice.All, s];
    }
    #endregion
  }
}
