using System;
using System.Linq;
using CenterSpace.NMath.Core;
using CenterSpace.NMath.Stats;
using Xunit;

namespace Stats.Tests
{
  public class InputCorrelatorTests
  {
    const int N = 500;
    // positive definite: leading minors 1, 0.36, 0.2
    static readonly DoubleMatrix Target = new DoubleMatrix( new double[,] { { 1, 0.8, -0.4 }, { 0.8, 1, 0 }, { -0.4, 0, 1 } } );

    // Three independent made columns: a ramp, a scrambled ramp, a decreasing exponential.
    static DoubleMatrix Inputs()
    {
      var x = new DoubleMatrix( N, 3 );
      for ( int i = 0; i < N; i++ )
      {
        x[i, 0] = i;
        x[i, 1] = ( i * 37 ) % N;
        x[i, 2] = Math.Exp( -i / 100.0 );
      }
      return x;
    }

    // The reduced-variance correlator matches the Pearson correlation of its scores exactly, so
    // its rank correlation is held to a tighter tolerance than the plain one's (sampling error
    // about 1/sqrt(N) = 0.045).
    public static TheoryData<InputVariableCorrelator, double> Correlators = new()
    {
      { new InputVariableCorrelator( N, Target ), 0.15 },
      { new ReducedVarianceInputCorrelator( N, Target ), 0.05 },
    };

    [Theory, MemberData( nameof( Correlators ) )]
    public void CorrelatedInputsKeepMarginalsAndFollowRankCorrelation( InputVariableCorrelator c, double tolerance )
    {
      DoubleMatrix x = Inputs();
      DoubleMatrix y = c.GetCorrelatedInputs( x );
      DoubleMatrix r = StatsFunctions.Spearmans( y );
      for ( int j = 0; j < 3; j++ )
      {
        Assert.Equal( x.Col( j ).ToArray().OrderBy( v => v ), y.Col( j ).ToArray().OrderBy( v => v ) );
        for ( int k = 0; k < 3; k++ ) Assert.InRange( r[j, k] - Target[j, k], -tolerance, tolerance );
      }
    }

    [Fact]
    public void ScoresAreShuffledByAnyPermutationNotOnlyCycles()
    {
      // With an identity target the output column is the score permutation itself, so input
      // 0..4 lands as that permutation. A random permutation of 5 has no fixed point with
      // probability 44/120, so all 40 columns lack one with probability (44/120)^40 < 1e-17;
      // a shuffle that draws only cycles never leaves a fixed point.
      var x = new DoubleMatrix( 5, 40 );
      for ( int i = 0; i < 5; i++ )
        for ( int j = 0; j < 40; j++ ) x[i, j] = i;
      DoubleMatrix y = new InputVariableCorrelator( 5, DoubleMatrix.Identity( 40 ) ).GetCorrelatedInputs( x );
      Assert.Contains( Enumerable.Range( 0, 5 ), i => Enumerable.Range( 0, 40 ).Any( j => y[i, j] == i ) );
    }

    [Fact]
    public void CorrelatorRejectsBadMatrices()
    {
      Assert.Throws<MatrixNotSquareException>( () => new InputVariableCorrelator( N, new DoubleMatrix( 3, 2 ) ) );
      // correlation 2 between two variables: not positive definite
      Assert.Throws<InvalidArgumentException>( () => new InputVariableCorrelator( N, new DoubleMatrix( new double[,] { { 1, 2 }, { 2, 1 } } ) ) );
      Assert.Throws<InvalidArgumentException>( () => new InputVariableCorrelator( N, Target ).GetCorrelatedInputs( new DoubleMatrix( N, 2 ) ) );
    }
  }
}
