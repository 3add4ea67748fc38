using System;
using System.Diagnostics.Contracts;
using CenterSpace.NMath.Core;
using CenterSpace.NMath.Matrix;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Class representing the results of a factor analysis performed on centered
  /// and/or scaled data, based on the covariance or correlation matrix.
  /// </summary>
  /// 
  /// <typeparam name="Extraction">Type parameter needing to implement
  /// <see cref="IFactorExtraction"/>.
  /// </typeparam>
  /// <typeparam name="Rotation">Type parameter needing to implement
  /// <see cref="IFactorRotation"/>.
  /// </typeparam>
  /// 
  [Serializable]
  public class FactorAnalysisCovariance<Extraction, Rotation>
    : DoubleFactorAnalysis<Extraction, Rotation>, ICloneable
    where Extraction : IFactorExtraction, new()
    where Rotation : IFactorRotation, new()
  {
    private DoubleMatrix caseData_;
    private DoubleVector rescaledExtractedCommunalities_;
    private DoubleMatrix rescaledFactorMatrix_;
    private DoubleMatrix rotatedRescaledFactorMatrix_;
    private DoubleVector rescaledSumOfSquaredLoadings_;
    private DoubleVector rescaledRotatedSumOfSquaredLoadings_;

    #region Constructors

    /// <summary>
    /// Performs factor analysis on a matrix of data where each case occurs
    /// in a separate row and each variate in a separate column. 
    /// </summary>
    /// 
    ///	<param name="caseData">The input data matrix of numeric values.</param>
    ///	<param name="bias">The bias for the underlying covariance matrix
    ///	computation.</param>
    ///	<param name="factorExtraction">Defines the factor extraction method.</param>
    ///	<param name="factorRotation">Defines the factor rotation method.</param>
    ///
    public FactorAnalysisCovariance( DoubleMatrix caseData, BiasType bias,
      Extraction factorExtraction, Rotation factorRotation )
      : base( bias, factorExtraction, factorRotation )
    {
      // caseData_ must be assigned before Analyze runs, because the overridden
      // SortRotatedFactorsAndLoadings reads it to rescale each row of the loadings.
      caseData_ = caseData;
      // The covariance matrix built from the raw cases is what every later factor step analyses,
      // so the bias chosen here also drives the standard deviations used for rescaling.
      matrixData_ = ComputeCovarianceMatrix( caseData_, bias );
      Analyze( matrixData_ );
    }

    /// <summary>
    /// Performs factor analysis on a matrix of data where each case corresponds 
    /// to a row in the matrix and each variate corresponds to a column. 
    /// </summary>
    ///
    /// <remarks>
    /// Uses the default <typeparamref name="Rotation"/>
    /// factor rotation method.
    /// </remarks>
    /// 
    ///	<param name="caseData">The input data matrix.</param>
    ///	<param name="bias">The bias for the underlying covariance matrix
    ///	computation.</param>
    ///	<param name="factorExtraction">Defines the factor extraction method.</param>
    ///
    public FactorAnalysisCovariance( DoubleMatrix caseData, BiasType bias,
      Extraction factorExtraction )
      : this( caseData, bias, factorExtraction, new Rotation() )
    {
    }

    /// <summary>
    /// Performs factor analysis on a matrix of data where each case corresponds 
    /// to a row in the matrix and each variate corresponds to a column.
    /// Uses the default
    /// <typeparamref name="Extraction"/>
    /// factor extraction and
    /// <typeparamref name="Rotation"/>
    /// factor rotation methods.
    /// </summary>
    /// 
    ///	<param name="caseData">The input data matrix.</param>
    ///	<param name="bias">The bias for the underlying covariance matrix
    ///	computation.</param>
    ///
    public FactorAnalysisCovariance( DoubleMatrix caseData, BiasType bias )
      : this( caseData, bias, new Extraction() )
    { }

    /// <summary>
    /// Performs factor analysis on a matrix of data where each case corresponds 
    /// to a row in the matrix and each variate corresponds to a column.
    /// Uses the default <see cref="NMath.Core.BiasType.Unbiased"/> bias
    /// in the computation of the factors.
    /// </summary>
    /// 
    ///	<param name="caseData">The input data matrix.</param>
    ///	<param name="factorExtraction">Defines the factor extraction method.</param>
    ///
    public FactorAnalysisCovariance( DoubleMatrix caseData,
      Extraction factorExtraction )
      : this( caseData, BiasType.Unbiased, factorExtraction )
    { }

    /// <summary>
    /// Performs factor analysis on a matrix of data where each case corresponds 
    /// to a row in the matrix and each variate corresponds to a column.
    /// Uses the default
    /// <typeparamref name="Extraction"/>
    /// factor extraction and
    /// <typeparamref name="Rotation"/>
    /// factor rotation methods.
    /// </summary>
    /// 
    ///	<param name="caseData">The input data matrix.</param>
    /// 
    public FactorAnalysisCovariance( DoubleMatrix caseData )
      : this( caseData, BiasType.Unbiased, new Extraction() )
    { }

    /// <summary>
    /// Constructs a copy of the given factor analysis.
    /// </summary>
    /// 
    ///	<param name="other">The factor analysis to copy.</param>
    /// 
    private FactorAnalysisCovariance( DoubleFactorAnalysis<Extraction, Rotation> other )
      : base( other )
    { }

    #endregion

    #region Properties

    ///<summary>
    /// Gets input data used to perform the factor analysis.
    ///</summary>
    ///
    public DoubleMatrix CaseData
    {
      get { return caseData_; }
    }

    /// <summary>
    /// Gets the rescaled factor matrix.
    /// </summary>
    /// 
    /// <remarks>
    /// <para>
    /// The rescaled factor matrix contains correlations between the original
    /// variates and the underlying factors.  (The common factors if common
    /// factor analysis is being performed, or the principal factors if principal
    /// components analysis is performed.)
    /// </para>
    /// <para>
    /// In order to rescale the factor matrix you need to compute the
    /// standard deviations of each of the input variates for the data set.  
    /// (This is not the standard deviations of the covariances computed as
    /// an intermediate step in the factor analysis.  Rather it is the standard
    /// deviations of the original data set.)  The variates are then rescaled by
    /// dividing by those standard deviations.
    /// </para>
    /// </remarks>
    /// 
    /// <seealso cref="Factors"/>
    /// 
    public DoubleMatrix RescaledFactors
    {
      get
      {
        // Computed once on first access and cached, so later changes to factorMatrix_ or caseData_
        // are not reflected here.
        if( rescaledFactorMatrix_ == null )
        {
          rescaledFactorMatrix_ = (DoubleMatrix)( factorMatrix_.Clone() );

          // Row i of the loadings belongs to variate i, so it is divided by the standard deviation
          // of column i of the case data. For example, a loading of 0.8 with a standard deviation
          // of 2 becomes 0.4. A constant column has a standard deviation of zero and yields
          // infinite entries.
          for( int i = 0; i < rescaledFactorMatrix_.Rows; ++i )
          {
            double sigmaI = StatsFunctions.StandardDeviation( caseData_.Col( i ),
              bias_ );
            double sSqrI = 1.0 / sigmaI;

            rescaledFactorMatrix_.Row( i ).Scale( sSqrI );
          }

          // Signs are adjusted only after scaling. Scaling by a positive number never changes a
          // sign, so the two steps give the same signs in either order.
          AdjustFactorSigns( rescaledFactorMatrix_ );
        }
        return rescaledFactorMatrix_;
      }
    }

    /// <summary>
    /// Gets the rescaled rotated factor matrix.
    /// </summary>
    /// 
    /// <remarks>
    /// <para>
    /// The rescaled factor matrix contains correlations between the original
    /// variates and the underlying factors.  (The common factors if common
    /// factor analysis is being performed, or the principal factors if principal
    /// components analysis is performed.)
    /// </para>
    /// <para>
    /// In order to rescale the factor matrix you need to compute the
    /// standard deviations of each of the input variates for the data set.  
    /// (This is not the standard deviations of the covariances computed as
    /// an intermediate step in the factor analysis.  Rather it is the standard
    /// deviations of the original data set.)  The variates are then rescaled by
    /// dividing by those standard deviations.
    /// </para>
    /// </remarks>
    /// 
    /// <seealso cref="Factors"/>
    /// 
    public DoubleMatrix RotatedRescaledFactors
    {
      get
      {
        // Cached after first use, like RescaledFactors. Its rows are scaled by the same
        // per-variate standard deviations as the unrotated matrix.
        if( rotatedRescaledFactorMatrix_ == null )
        {
          rotatedRescaledFactorMatrix_ = (DoubleMatrix)( rotatedFactorMatrix_.Clone() );

          for( int i = 0; i < rotatedRescaledFactorMatrix_.Rows; ++i )
          {
            double sigmaI = StatsFunctions.StandardDeviation( caseData_.Col( i ),
              bias_ );
            double sSqrI = 1.0 / sigmaI;

            rotatedRescaledFactorMatrix_.Row( i ).Scale( sSqrI );
          }

          AdjustFactorSigns( rotatedRescaledFactorMatrix_ );
        }
        return rotatedRescaledFactorMatrix_;
      }
    }

    /// <summary>
    /// Gets the rescaled rotated sum of squared loadings.
    /// </summary>
    /// 
    /// <value>
    /// The rescaled rotated sum of squared loadings.  Each item
    /// indicates how much of the variance of its associated factor is accounted
    /// for by the original variates.
    /// </value>
    /// 
    public DoubleVector RescaledRotatedSumOfSquaredLoadings
    {
      get
      {
        if( rescaledRotatedSumOfSquaredLoadings_ == null )
        {
          // Without rotation the rotated sums equal the unrotated ones, so the same vector
          // instance is shared rather than recomputed.
          if( noRotation_ )
          {
            rescaledRotatedSumOfSquaredLoadings_ = RescaledSumOfSquaredLoadings;
            return rescaledRotatedSumOfSquaredLoadings_;
          }

          DoubleMatrix rm = RotatedRescaledFactors;
          // The diagonal of the transpose of rm times rm holds, for each factor column, the sum of
          // its squared rescaled loadings. For example, the column (0.6, 0.8) gives 0.36 + 0.64 =
          // 1.0.
          rescaledRotatedSumOfSquaredLoadings_ = NMathFunctions.TransposeProduct( rm, rm ).Diagonal();
          var temp = rescaledRotatedSumOfSquaredLoadings_.DeepenThisCopy();

        }
        return rescaledRotatedSumOfSquaredLoadings_;
      }
    }

    /// <summary>
    /// Gets the rescaled sum of squared loadings.
    /// </summary>
    /// 
    /// <value>
    /// The rescaled sum of squared loadings.  Each item indicates how much of
    /// the variance of its associated factor is accounted for by the original
    /// variates.
    /// </value>
    /// 
    public DoubleVector RescaledSumOfSquaredLoadings
    {
      get
      {
        if( rescaledSumOfSquaredLoadings_ == null )
        {
          DoubleMatrix rm = RescaledFactors;
          // Same column-wise sum of squares as the rotated case, taken over the unrotated rescaled
          // loadings.
          rescaledSumOfSquaredLoadings_ = NMathFunctions.TransposeProduct( rm, rm ).Diagonal();
          var temp = rescaledSumOfSquaredLoadings_.DeepenThisCopy();
        }
        return rescaledSumOfSquaredLoadings_;
      }
    }

    /// <summary>
    /// Gets the rescaled extracted communalities.
    /// </summary>
    /// 
    /// <remarks>
    /// The communalities indicate what fraction of the variance of each of the
    /// variates is accounted for by the factors.
    /// </remarks>
    ///
    public DoubleVector RescaledExtractedCommunalities
    {
      get
      {
        if( rescaledExtractedCommunalities_ == null )
        {
          DoubleMatrix rm = RescaledFactors;
          rescaledExtractedCommunalities_ = new DoubleVector( rm.Rows );
          // Each communality is the sum of squares across one variate's row, that is, across
          // factors. The sums of squared loadings instead run down columns.
          for( int i = 0; i < rescaledExtractedCommunalities_.Length; ++i )
          {
            DoubleVector row = rm.Row( i );
            rescaledExtractedCommunalities_[i] = NMathFunctions.Dot( row, row );
          }
        }
        return rescaledExtractedCommunalities_;
      }
    }

    #endregion

    #region Factor Coefficients, Scores

    /// <summary>
    /// Computes factor score coefficients.
    /// </summary>
    /// 
    /// <remarks>
    /// <para>
    /// Given factor scores that span the same space as the underlying factors,
    /// we assume that the data can be approximated by a linear combination of
    /// the factor scores.  The factor coefficients are the scaling factors for
    /// the factors.
    /// </para>
    /// <para>
    /// Factor scores can be computed directly.  If we let <latex>{\bf R}</latex>
    /// denote the correlation matrix and <latex>{\bf F}</latex> denoted the
    /// rotated factor matrix (where each row of <latex>{\bf F}</latex>
    /// represents a variable and each column represents the factor loadings
    /// for that factor), then the factor coefficients <latex>{\bf B}</latex>
    /// are the solution to 
    /// <math>
    ///   \begin{multline*}
    ///     {\bf R}{\bf B} = {\bf F}
    ///   \end{multline*}
    /// </math>
    /// Hence <latex>{\bf B} = {\bf R}^{-1}{\bf F}</latex>
    /// </para>
    /// </remarks>
    /// 
    public DoubleMatrix FactorScoreCoefficients( IFactorScores compMethod )
    {
      // Coefficients come from standardized data and its correlation matrix, paired with the
      // rotated rescaled loadings. These must share the same variate order as caseData_.
      DoubleMatrix z = DoubleFactorAnalysis<Extraction, Rotation>.StandardizeData( caseData_, bias_ );

      DoubleSymmetricMatrix corrMatrix =
        DoubleFactorAnalysis<Extraction, Rotation>.ComputeCorrelationMatrix( z, bias_ );

      return compMethod.ComputeFactorScores( z, corrMatrix, RotatedRescaledFactors );
    }

    /// <summary>
    /// Computes factor score coefficients using the <see cref="RegressionFactorScores"/>
    /// method.
    /// </summary>
    /// 
    /// <seealso cref="FactorScoreCoefficients(IFactorScores)"/>
    /// 
    public DoubleMatrix FactorScoreCoefficients()
    {
      return FactorScoreCoefficients( new RegressionFactorScores() );
    }

    /// <summary>
    /// Computes factor scores.
    /// </summary>
    ///
    /// <remarks>
    /// <para>
    /// Factor scores can be computed directly.  If we let <latex>{\bf Z}</latex>
    /// denote the standardized case data and <latex>{\bf F}</latex> denoted the
    /// rotated factor matrix (where each row of <latex>{\bf F}</latex>
    /// represents a variable and each column represents the factor loadings
    /// for that factor), then the standardized case data can be approximated
    /// by a linear combination of the factor scores <latex>{\bf B}</latex>.
    /// Hence <latex>{\bf Z \approx F}{\bf B}</latex>.
    /// </para>
    /// </remarks>
    ///
    public DoubleMatrix FactorScores( IFactorScores compMethod )
    {
      // Scores are the standardized case rows multiplied by the coefficient matrix. The result has
      // one row per case and one column per retained factor.
      return NMathFunctions.Product(
        DoubleFactorAnalysis<Extraction, Rotation>.StandardizeData( caseData_, bias_ ),
        FactorScoreCoefficients( compMethod ) );
    }

    /// <summary>
    /// Computes factor scores using the <see cref="RegressionFactorScores"/>
    /// method.
    /// </summary>
    ///
    /// <seealso cref="FactorScores(IFactorScores)"/>
    /// 
    public DoubleMatrix FactorScores()
    {
      return FactorScores( new RegressionFactorScores() );
    }

    #endregion

    #region ICloneable Members

    /// <summary>
    /// Clone the results.
    /// </summary>
    /// 
    /// <returns>A clone of the results.</returns>
    /// 
    public object Clone()
    {
      var fa = new FactorAnalysisCovariance<Extraction, Rotation>( this );
      // The case data and every cached result are cloned so the copy shares no mutable matrices
      // with this instance. Caches that were never built stay null and are rebuilt lazily.
      fa.caseData_ = (DoubleMatrix)caseData_.Clone();

      if( rescaledExtractedCommunalities_ != null )
      {
        fa.rescaledExtractedCommunalities_ =
          (DoubleVector)rescaledExtractedCommunalities_.Clone();
      }
      if( rescaledFactorMatrix_ != null )
      {
        fa.rescaledFactorMatrix_ = (DoubleMatrix)rescaledFactorMatrix_.Clone();
      }
      if( rotatedRescaledFactorMatrix_ != null )
      {
        fa.rotatedRescaledFactorMatrix_ = (DoubleMatrix)rotatedRescaledFactorMatrix_.Clone();
      }
      if( rescaledSumOfSquaredLoadings_ != null )
      {
        fa.rescaledSumOfSquaredLoadings_ = (DoubleVector)rescaledSumOfSquaredLoadings_.Clone();
      }
      if( rescaledRotatedSumOfSquaredLoadings_ != null )
      {
        fa.rescaledRotatedSumOfSquaredLoadings_ =
          (DoubleVector)rescaledRotatedSumOfSquaredLoadings_.Clone();
      }
      return fa;
    }

    #endregion

    #region Helpers

    ///<summary>
    /// Sort factors and sums of squared loadings in decreasing order by sum
    /// of squared loadings then adjust sign of factors.
    ///</summary>
    ///
    protected override void SortRotatedFactorsAndLoadings(
      DoubleMatrix unsortedRotatedFactors )
    {
      // The input is cloned so that rescaling does not alter the unscaled rotated factors, which
      // are still copied into rotatedFactorMatrix_ below.
      DoubleMatrix unsortedRescaledRotatedFactors = (DoubleMatrix)unsortedRotatedFactors.Clone();

      // rescale rotate factors
      for( int i = 0; i < unsortedRescaledRotatedFactors.Rows; ++i )
      {
        double standardDeviation = StatsFunctions.StandardDeviation( caseData_.Col( i ), bias_ );
        double scalar = 1.0 / standardDeviation;
        unsortedRescaledRotatedFactors.Row( i ).Scale( scalar );
      }

      // The sort order is decided by the rescaled sums of squares. The values stored in
      // RotatedSumOfSquaredLoadings are the unscaled sums, moved in that same order.
      DoubleVector sumOfSquaredLoadings =
        NMathFunctions.TransposeProduct( unsortedRescaledRotatedFactors, unsortedRescaledRotatedFactors ).Diagonal();

      DoubleVector unsortedOriginalSumOfSquaredLoadings =
        NMathFunctions.TransposeProduct( unsortedRotatedFactors, unsortedRotatedFactors ).Diagonal();

      // Rank our sort values
      int[] ranks = StatsFunctions.Ranks( sumOfSquaredLoadings, SortingType.Descending );

      // sort explained variances and factor matrix
      rotatedRescaledFactorMatrix_ = new DoubleMatrix(
        unsortedRotatedFactors.Rows, unsortedRotatedFactors.Cols );

      // An existing buffer is reused only when its shape matches; otherwise it is reallocated
      // before the columns are scattered into it.
      if( rotatedFactorMatrix_ == null ||
        rotatedFactorMatrix_.Rows != unsortedRotatedFactors.Rows ||
        rotatedFactorMatrix_.Cols != unsortedRotatedFactors.Cols )
      {
        rotatedFactorMatrix_ = new DoubleMatrix(
          unsortedRotatedFactors.Rows, unsortedRotatedFactors.Cols );
      }
      if( RotatedSumOfSquaredLoadings == null ||
        RotatedSumOfSquaredLoadings.Length != sumOfSquaredLoadings.Length )
      {
        RotatedSumOfSquaredLoadings = new DoubleVector( sumOfSquaredLoadings.Length );
      }

      for( int i = 0; i < ranks.Length; i++ )
      {
        int index = ranks[i] - 1;
        // The same destination index is used for all three outputs, so the rescaled matrix, the
        // raw matrix and the loadings stay aligned column for column.
        rotatedRescaledFactorMatrix_[Slice.All, index] = unsortedRescaledRotatedFactors.Col( i );
        rotatedFactorMatrix_[Slice.All, index] = unsortedRotatedFactors.Col( i );
        RotatedSumOfSquaredLoadings[index] = unsortedOriginalSumOfSquaredLoadings[i];
      }
    }
    #endregion
  }
}
