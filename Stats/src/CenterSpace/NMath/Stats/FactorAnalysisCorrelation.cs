/*
 * Runs factor analysis from raw case data with observations in rows and variables in columns. The
 * full constructor first stores the strategies without analyzing, then standardizes the columns,
 * builds a correlation matrix from the standardized data, and only then calls Analyze, which reads
 * that matrix. Factor scores are the standardized data multiplied by coefficients that an
 * IFactorScores method computes from the standardized data, the correlation matrix and the
 * loadings; RegressionFactorScores is the default.
 */
namespace CenterSpace.NMath.Stats
{
using System;

using CenterSpace.NMath.Core;
using CenterSpace.NMath.Matrix;

[Serializable]
public class FactorAnalysisCorrelation<Extraction, Rotation>:
  DoubleFactorAnalysis<Extraction, Rotation>, ICloneable
  where Extraction : IFactorExtraction, new()
  where Rotation : IFactorRotation, new()
{
  #region Constructors

  public FactorAnalysisCorrelation( DoubleMatrix caseData,
    BiasType bias, Extraction factorExtraction, Rotation factorRotation )
    : base ( bias, factorExtraction, factorRotation )
  {
    caseData_ = caseData;
    // Means and standard deviations come from the original columns under the chosen bias, and the
    // correlation matrix is built with that same bias.
    standardizedCaseData_ = StandardizeColumns( caseData, bias, out means_, out standardDeviations_ );
    matrixData_ = ComputeCorrelationMatrix( standardizedCaseData_, bias_ );
    Analyze( matrixData_ );
  }

  public FactorAnalysisCorrelation( DoubleMatrix caseData, BiasType bias, 
    Extraction factorExtraction )
    : this( caseData, bias, factorExtraction, 
    Activator.CreateInstance<Rotation>() ) { }

  public FactorAnalysisCorrelation( DoubleMatrix caseData, BiasType bias )
    : this( caseData, bias, Activator.CreateInstance<Extraction>() ) { }

  public FactorAnalysisCorrelation( DoubleMatrix caseData,
                               Extraction factorExtraction )
    : this( caseData, BiasType.Unbiased, factorExtraction ) { }

  public FactorAnalysisCorrelation( DoubleMatrix caseData )
    : this( caseData, BiasType.Unbiased, Activator.CreateInstance<Extraction>() ) { }

  private FactorAnalysisCorrelation( DoubleFactorAnalysis<Extraction, Rotation> other )
    : base( other ) { }

  #endregion Constructors

  #region Member Access

  public DoubleVector Means
  {
    get { return means_; }
  }

  public DoubleVector StandardDeviations
  {
    get { return standardDeviations_; }
  }

  public DoubleMatrix StandardizedCaseData
  {
    get { return standardizedCaseData_; }
  }

  public DoubleMatrix CaseData
  {
    get { return caseData_; }
  }

  #endregion Member Access

  #region Methods

  public DoubleMatrix FactorScoreCoefficients( IFactorScores compMethod )
  {
    // With NoRotation the rotated matrix is the unrotated object itself, so both branches pass the
    // same loadings.
    if ( noRotation_ )
    {
      return compMethod.ComputeFactorScores( standardizedCaseData_, matrixData_,
        factorMatrix_ );
    }
    return compMethod.ComputeFactorScores( standardizedCaseData_, matrixData_,
      rotatedFactorMatrix_ );
  }

  public DoubleMatrix FactorScoreCoefficients()
  {
    return FactorScoreCoefficients(
      new RegressionFactorScores() );
  }

  public DoubleMatrix FactorScores( IFactorScores compMethod )
  {
    // An n-by-p standardized data matrix times p-by-m coefficients gives one row of m factor
    // scores per observation.
    return NMathFunctions.Product( standardizedCaseData_,
      FactorScoreCoefficients( compMethod ) );
  }

  public DoubleMatrix FactorScores()
  {
    return FactorScores(
      new RegressionFactorScores() );
  }

  #region ICloneable Members

  /// <summary>
  /// Hides the base Clone instead of overriding it, so a call through a DoubleFactorAnalysis
  /// reference returns a base-class copy without case data. The private constructor copies the base
  /// state, and the initializer clones the subclass fields.
  /// </summary>
  new public object Clone()
  {
    return new FactorAnalysisCorrelation<Extraction, Rotation>( this )
    {
      caseData_ = (DoubleMatrix)caseData_.Clone(),
      standardDeviations_ = (DoubleVector)standardDeviations_.Clone(),
      standardizedCaseData_ = (DoubleMatrix)standardizedCaseData_.Clone(),
      means_ = (DoubleVector)means_.Clone()
    };
  }

  #endregion ICloneable Members

  #endregion Methods

  #region Protected

  protected DoubleMatrix caseData_;
  protected DoubleMatrix standardizedCaseData_;
  protected DoubleVector means_;
  protected DoubleVector standardDeviations_;


  #endregion Protected
}
}
