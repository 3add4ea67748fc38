using System;
using System.Numerics;
using CenterSpace.NMath.Core;
using CenterSpace.NMath.Matrix;
using CenterSpace.NMath.Stats;
using Xunit;

namespace Stats.Tests
{
  public class FactorAnalysisTests
  {
    // Made from orthogonal +-1 columns u, f1, h3, f2, h4 of the order-8 Hadamard matrix:
    // x1,2 = 2u + 3f1 +- h3 and x3,4 = u + 3f2 +- 2h4 (factor A on x1, x2; factor B on x3, x4).
    // Means are 0 and every variance is 14 * 8 / 7 = 16, so the covariance matrix is 16 R.
    static DoubleMatrix Data()
    {
      return new DoubleMatrix( new double[,] { { 6, 4, 6, 2 }, { 0, 2, 0, 4 }, { -2, 0, 2, 6 },
        { -4, -6, 4, 0 }, { 6, 4, -4, 0 }, { 0, 2, -2, -6 }, { -2, 0, 0, -4 }, { -4, -6, -6, -2 } } );
    }

    static readonly DoubleMatrix R = new DoubleMatrix( new double[,] {
      { 7, 6, 1, 1 }, { 6, 7, 1, 1 }, { 1, 1, 7, 3 }, { 1, 1, 3, 7 } } ) / 7;

    // By hand: (1,-1,0,0) and (0,0,1,-1) are eigenvectors of R with eigenvalues 1/7 and 4/7; on
    // (a,a,b,b) R acts as [13/7 2/7; 2/7 10/7]: eigenvalue 2 with (2,2,1,1)/sqrt10 and 9/7 with
    // (1,1,-2,-2)/sqrt10. Loadings are sqrt(eigenvalue) * eigenvector, signed so each column sums
    // to >= 0; communalities 4/5 + 9/70 = 13/14 and 1/5 + 36/70 = 5/7.
    static readonly double A = 1 / Math.Sqrt( 5 ), B = 3 / Math.Sqrt( 70 );
    static readonly double[,] F = { { 2 * A, -B }, { 2 * A, -B }, { A, 2 * B }, { A, 2 * B } };

    static void AssertClose( double[,] expected, DoubleMatrix actual, int digits = 10 )
    {
      Assert.Equal( expected.GetLength( 0 ), actual.Rows );
      Assert.Equal( expected.GetLength( 1 ), actual.Cols );
      for ( int i = 0; i < actual.Rows; i++ )
        for ( int j = 0; j < actual.Cols; j++ )
          Assert.Equal( expected[i, j], actual[i, j], digits );
    }

    static void AssertClose( double[] expected, DoubleVector actual )
    {
      Assert.Equal( expected.Length, actual.Length );
      for ( int i = 0; i < expected.Length; i++ )
        Assert.Equal( expected[i], actual[i], 10 );
    }

    [Fact]
    public void PrincipalComponentExtraction()
    {
      var fa = new FactorAnalysisCorrelation<PCFactorExtraction, NoRotation>( Data() );
      AssertClose( new[] { 2, 9.0 / 7, 4.0 / 7, 1.0 / 7 }, fa.FactorExtraction.Eigenvalues );
      Assert.Equal( 2, fa.NumberOfFactors );   // default rule: eigenvalues >= 1
      AssertClose( F, fa.Factors );
      Assert.Same( fa.Factors, fa.RotatedFactors );
      AssertClose( new[] { 13.0 / 14, 13.0 / 14, 5.0 / 7, 5.0 / 7 }, fa.ExtractedCommunalities );
      // specific variance = initial communality 1 - extracted communality
      AssertClose( new[] { 1.0 / 14, 1.0 / 14, 2.0 / 7, 2.0 / 7 }, fa.InitialCommunalities - fa.ExtractedCommunalities );
      Assert.Equal( 23.0 / 28, fa.CumulativeVarianceProportions[1], 10 );   // (2 + 9/7) / 4
    }

    // Eigenvalues 2, 9/7, 4/7, 1/7 (mean 1), largest first.
    public static TheoryData<Func<DoubleVector, DoubleMatrix, int>, int> Rules = new()
    {
      { NumberOfFactors.EigenvaluesGreaterThan( 1.0 ), 2 },
      { NumberOfFactors.EigenvaluesGreaterThanMean( 0.5 ), 3 },   // 4/7 >= 1/2 > 1/7
      { NumberOfFactors.FixedNumber( 1 ), 1 },
      { NumberOfFactors.SelectAll, 4 },
    };

    [Theory, MemberData( nameof( Rules ) )]
    public void NumberOfFactorsRules( Func<DoubleVector, DoubleMatrix, int> rule, int expected )
    {
      var fa = new FactorAnalysisCorrelation<PCFactorExtraction, NoRotation>( Data(), new PCFactorExtraction( rule ) );
      Assert.Equal( expected, fa.NumberOfFactors );
      Assert.Equal( expected, fa.Factors.Cols );
    }

    [Fact]
    public void VarimaxRotationAndRegressionScores()
    {
      var fa = new FactorAnalysisCorrelation<PCFactorExtraction, VarimaxRotation>( Data(), BiasType.Unbiased,
        new PCFactorExtraction(), new VarimaxRotation { Normalize = false } );
      // By hand: the rows of F have squared lengths P = 13/14 (x1, x2) and Q = 5/7 (x3, x4) and
      // meet at angle d, cos d = R13 / sqrt(P Q). Turned to angles a and a + d, the varimax
      // criterion grows with |P cos 2a - Q cos(2a + 2d)| = |Re(e^2ia (P - Q e^2id))|, largest at
      // a = -arg(P - Q e^2id) / 2; the larger column comes first.
      double P = 13.0 / 14, Q = 5.0 / 7, d = Math.Acos( 1.0 / 7 / Math.Sqrt( P * Q ) );
      double a = -( P - Q * Complex.FromPolarCoordinates( 1, 2 * d ) ).Phase / 2;
      double[] x1 = { Math.Sqrt( P ) * Math.Cos( a ), Math.Sqrt( P ) * Math.Sin( a ) };
      double[] x3 = { Math.Sqrt( Q ) * Math.Cos( a + d ), Math.Sqrt( Q ) * Math.Sin( a + d ) };
      AssertClose( new[,] { { x1[0], x1[1] }, { x1[0], x1[1] }, { x3[0], x3[1] }, { x3[0], x3[1] } }, fa.RotatedFactors, 4 );
      // an orthogonal rotation keeps each row's sum of squares, the communality
      for ( int i = 0; i < 4; i++ )
        Assert.Equal( fa.ExtractedCommunalities[i], NMathFunctions.Dot( fa.RotatedFactors.Row( i ), fa.RotatedFactors.Row( i ) ), 10 );
      // regression scores Z R^-1 F of principal components have covariance F' R^-1 F = I
      DoubleMatrix scores = fa.FactorScores();
      AssertClose( new double[,] { { 1, 0 }, { 0, 1 } }, NMathFunctions.TransposeProduct( scores, scores ) / 7 );
    }

    [Fact]
    public void KaiserNormalizedVarimaxFindsSimpleStructure()
    {
      // Rows at 0, 90 and 45 degrees: by symmetry (Kaiser's tan 4phi = 0) the row-normalized
      // criterion peaks with them there; turned by 30 degrees, varimax turns them back.
      double[,] simple = { { 0.9, 0 }, { 0, 0.6 }, { 0.5, 0.5 } };
      double c = Math.Cos( Math.PI / 6 ), s = Math.Sin( Math.PI / 6 );
      var turned = NMathFunctions.Product( new DoubleMatrix( simple ), new DoubleMatrix( new double[,] { { c, s }, { -s, c } } ) );
      AssertClose( simple, new VarimaxRotation().Rotate( turned ), 8 );
    }

    [Fact]
    public void RegressionScoresOfASingularCorrelationMatrix()
    {
      // x1 twice and x3: R is singular, so R B = F is solved by the pseudo-inverse, and
      // F' R+ F = I still holds for principal-component loadings.
      var data = new DoubleMatrix( new double[,] { { 6, 6, 6 }, { 0, 0, 0 }, { -2, -2, 2 }, { -4, -4, 4 },
        { 6, 6, -4 }, { 0, 0, -2 }, { -2, -2, 0 }, { -4, -4, -6 } } );
      var fa = new FactorAnalysisCorrelation<PCFactorExtraction, NoRotation>( data,
        new PCFactorExtraction( NumberOfFactors.FixedNumber( 2 ) ) );
      DoubleMatrix scores = fa.FactorScores();
      AssertClose( new double[,] { { 1, 0 }, { 0, 1 } }, NMathFunctions.TransposeProduct( scores, scores ) / 7 );
    }

    [Fact]
    public void CovarianceScoresUseTheStandardizedCases()
    {
      // Data() shifted by 10, 20, 30, 40: the same covariance 16 R, so the rescaled loadings are F
      // and the regression scores are Z R^-1 F with Z the standardized cases: column means 0 and
      // covariance F' R^-1 F = I, as for principal components.
      DoubleMatrix data = Data();
      for ( int j = 0; j < 4; j++ ) data.Col( j ).Transform( x => x + 10 * ( j + 1 ) );
      var fa = new FactorAnalysisCovariance<PCFactorExtraction, NoRotation>( data,
        new PCFactorExtraction( NumberOfFactors.FixedNumber( 2 ) ) );
      DoubleMatrix scores = fa.FactorScores();
      for ( int j = 0; j < 2; j++ ) Assert.Equal( 0, NMathFunctions.Mean( scores.Col( j ) ), 10 );
      AssertClose( new double[,] { { 1, 0 }, { 0, 1 } }, NMathFunctions.TransposeProduct( scores, scores ) / 7 );
    }

    [Fact]
    public void FromCorrelationAndCovarianceMatrices()
    {
      // the correlation matrix gives the loadings F of the data-based analysis
      var fromR = new DoubleFactorAnalysis<PCFactorExtraction, NoRotation>( new DoubleSymmetricMatrix( R ) );
      AssertClose( F, fromR.Factors );
      // covariance 16 R: loadings 4 F from the matrix and from the data; divided by the
      // standard deviations 4 they are F again
      var fromC = new DoubleFactorAnalysis<PCFactorExtraction, NoRotation>( new DoubleSymmetricMatrix( 16 * R ),
        new PCFactorExtraction( NumberOfFactors.FixedNumber( 2 ) ) );
      var fromData = new FactorAnalysisCovariance<PCFactorExtraction, NoRotation>( Data(),
        new PCFactorExtraction( NumberOfFactors.FixedNumber( 2 ) ) );
      AssertClose( F, fromC.Factors / 4 );
      AssertClose( F, fromData.Factors / 4 );
      AssertClose( F, fromData.RescaledFactors );
      AssertClose( new[] { 16, 16, 16, 16.0 }, fromData.InitialCommunalities );
    }

    [Fact]
    public void NonSquareOrMismatchedMatrices()
    {
      Assert.Throws<MatrixNotSquareException>( () => new DoubleFactorAnalysis<PCFactorExtraction, NoRotation>(
        new DoubleSymmetricMatrix( new DoubleMatrix( 4, 3, 0.5 ) ) ) );
      Assert.Throws<MismatchedSizeException>( () => new RegressionFactorScores().ComputeFactorScores(
        Data(), new DoubleSymmetricMatrix( R ), new DoubleMatrix( 3, 2, 0.5 ) ) );
      Assert.Throws<InvalidArgumentException>( () => new PCFactorExtraction().ExtractFactors( null ) );
    }
  }
}
