using System;
using CenterSpace.NMath.Core;
using CenterSpace.NMath.Matrix;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Represents algorithm for correlating input variables.
  /// </summary>
  [Serializable()]
  public class ReducedVarianceInputCorrelator : InputVariableCorrelator
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ReducedVarianceInputCorrelator"/> class.
    /// </summary>
    protected ReducedVarianceInputCorrelator()
    {}

    /// <summary>
    /// Initializes a new instance of the <see cref="ReducedVarianceInputCorrelator"/> class.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The design matrix <c>B</c> has the property that its columns are orthogonal, have mean 0 
    /// and variance 1. The principal component transform <c>Q</c> of B is therefore 
    /// <c>B/Sqrt(numSamples-1)</c>. 
    /// </para>
    /// </remarks>
    /// <param name="numSamples">Number of rows in the returned design matrix. Must be large 
    /// enough to ensure that the design matrix has rank <c>B.Cols</c>.</param>
    /// <param name="desiredCorrelationMatrix">The desired correlation matrix.</param>
    public ReducedVarianceInputCorrelator( int numSamples, DoubleSymmetricMatrix desiredCorrelationMatrix  )
      : base( numSamples, desiredCorrelationMatrix )
    {}

    /// <summary>
    /// Initializes a new instance of the <see cref="ReducedVarianceInputCorrelator"/> class.
    /// </summary>
    public ReducedVarianceInputCorrelator( int numSamples, DoubleMatrix desiredCorrelationMatrix )
      : this( numSamples, new DoubleSymmetricMatrix( desiredCorrelationMatrix ) )
    {}

    #region ICloneable Members

    /// <summary>
    /// Clones <see cref="ReducedVarianceInputCorrelator"/>.
    /// </summary>
    /// <returns>The clone.</returns>
    public override object Clone()
    {
      return new ReducedVarianceInputCorrelator( this );
    }

    #endregion
    //  ReducedVarianceInputCorrelator copy constructor so we can Clone
    protected ReducedVarianceInputCorrelator( ReducedVarianceInputCorrelator other )
      : base( other )
    {}

    /// <summary>
    /// Computes a sample design matrix <c>Rstar</c> with specified 
    /// dimensions <paramref name="numSamples"/> and <paramref name="numVaraibles"/>.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The design matrix <c>X</c> has the property that it's columns are orthogonal, have mean 0 
    /// and variance 1. The principal component transform <c>Q</c> of X is therefore 
    /// <c>X./Sqrt(numSamples-1)</c>.
    /// Let <c>Rtilde</c> be a  <paramref name="numSamples"/>-by-<paramref name="numVaraibles"/> matrix 
    /// containing generated normal random values with zero means and variances of one,
    /// and <c>R = Q.Transpose()*Rtilde</c>. 
    /// </para>
    /// </remarks>
    /// <param name="numSamples">Number of rows in the returned design matrix. Must be large 
    /// enough to ensure that the <paramref name="numVaraibles"/>-by-<paramref name="numVaraibles"/> 
    /// correlation matrix of <c>R</c> is full rank.</param>
    /// <param name="numVaraibles">Number of columns  in the returned matrix.</param>
    /// <param name="desiredCorrelationMatrix">The desired correlation for the columns of the output matrix.</param>
    protected override DoubleMatrix ComputeRstar( int numSamples, int numVaraibles, DoubleSymmetricMatrix desiredCorrelationMatrix )
    {
      // R is built by the base class; its actual sample correlation is not exactly the identity,
      // so it is measured and corrected below.
      DoubleMatrix R = ComputeR( numSamples, numVaraibles );
      DoubleSymPDFact Rfact = new DoubleSymPDFact( StatsFunctions.CorrelationMatrix( R ) );
      // Fails when R's correlation matrix is not positive definite, for example when numSamples is
      // too small for the number of variables.
      if ( !Rfact.IsGood ) { throw new NMathException( "Cholesky factorization of correlation matrix for R failed" ); }
      DoubleLowerTriMatrix Rchol = Rfact.CholeskyFactor.Transpose();
      // The desired matrix is factored without a success check, so it must be symmetric positive
      // definite.
      DoubleLowerTriMatrix Dchol = new DoubleSymPDFact( desiredCorrelationMatrix ).CholeskyFactor.Transpose();
      DoubleLowerTriMatrix RcholInverse = MatrixFunctions.Inverse( Rchol );
      // A = Ld * Lr^-1 takes data whose correlation has the factor Lr to data whose correlation
      // has the factor Ld.
      DoubleMatrix A = NMathFunctions.Product( MatrixFunctions.ToGeneralMatrix( Dchol ), MatrixFunctions.ToGeneralMatrix( RcholInverse ) );
      // Every row of R is multiplied by A transposed, so the columns of the result take on the
      // desired correlation matrix.
      return NMathFunctions.Product( R, A.Transpose() );
    }
  }
}
