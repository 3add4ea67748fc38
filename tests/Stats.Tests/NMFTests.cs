using System;
using CenterSpace.NMath.Core;
using CenterSpace.NMath.Stats;
using Xunit;

namespace Stats.Tests
{
  public class NMFTests
  {
    // V = W0 H0 worked by hand, W0 = {5 1; 4 1; 5 1; 1 4; 1 5; 1 4}, H0 = {5 6 5 1 1 1; 1 1 1 5 6 5}:
    // rank 2, all entries positive; columns 0-2 load mostly on the first factor, 3-5 on the second.
    static DoubleMatrix V()
    {
      return new DoubleMatrix( new double[,] {
        { 26, 31, 26, 10, 11, 10 },
        { 21, 25, 21,  9, 10,  9 },
        { 26, 31, 26, 10, 11, 10 },
        {  9, 10,  9, 21, 25, 21 },
        { 10, 11, 10, 26, 31, 26 },
        {  9, 10,  9, 21, 25, 21 } } );
    }

    // algorithm, whether each step lowers the cost it reports. The multiplicative update is the
    // divergence (Lee-Seung 1999) update with W normalized, so its squared-error cost only falls
    // overall.
    public static TheoryData<INMFUpdateAlgorithm, bool> Algorithms = new()
    {
      { new NMFMultiplicativeUpdate(), false },
      { new NMFDivergenceUpdate(), true },
      { new NMFNonsmoothUpdate(), true },
      { new NMFAlsUpdate(), true },
      { new NMFGdClsUpdate(), true },
    };

    [Theory, MemberData( nameof( Algorithms ) )]
    public void FactorsRankTwoMatrix( INMFUpdateAlgorithm algorithm, bool monotone )
    {
      DoubleMatrix v = V();
      NMFact nmf = new NMFact( true, 500, algorithm );
      // The least-squares updates solve with W'W; a random start that clamps a whole row of H to
      // zero makes it singular, so those two start from a fixed W and H.
      if ( algorithm is NMFAlsUpdate || algorithm is NMFGdClsUpdate )
        nmf.Factor( v, 2, new DoubleMatrix( new double[,] { { 2, 1 }, { 1, 1 }, { 2, 1 }, { 1, 2 }, { 1, 2 }, { 1, 1 } } ),
          new DoubleMatrix( 2, 6, 1.0 ) );
      else
        nmf.Factor( v, 2 );

      for ( int i = 0; i < 6; i++ )
        for ( int j = 0; j < 2; j++ )
          Assert.True( nmf.W[i, j] >= 0 && nmf.H[j, i] >= 0 );
      double scale = 1e-9 * NMathFunctions.FrobNormDiffSqr( v, new DoubleMatrix( 6, 6 ) );
      DoubleVector cost = nmf.StepCost;
      Assert.True( cost[cost.Length - 1] < cost[0] + scale );
      for ( int i = 1; monotone && i < cost.Length; i++ )
        Assert.True( cost[i] <= cost[i - 1] + scale, "step " + i );
      DoubleMatrix residual = v - NMathFunctions.Product( nmf.W, nmf.H );
      Assert.True( NMathFunctions.FrobeniusNorm( residual ) < 1e-2 * NMathFunctions.FrobeniusNorm( v ) );
    }

    [Fact]
    public void DivergenceCostTakesZeroLogZeroAsZero()
    {
      // D(V||WH) = sum V ln(V / WH) - V + WH with 0 ln 0 = 0: V = {0 1} and WH = {1 1} give
      // (0 - 0 + 1) + (0 - 1 + 1) = 1, by hand.
      foreach ( INMFUpdateAlgorithm algorithm in new INMFUpdateAlgorithm[] { new NMFDivergenceUpdate(), new NMFNonsmoothUpdate() } )
      {
        DoubleMatrix v = new DoubleMatrix( new double[,] { { 0, 1 } } ), w = null, h = null;
        algorithm.InitialFactors( ref v, 1, ref w, ref h );
        Assert.Equal( 1.0, algorithm.Cost( v, new DoubleMatrix( 1, 1, 1.0 ), new DoubleMatrix( 1, 2, 1.0 ) ), 1e-12 );
      }
    }

    [Fact]
    public void ClustersColumnsAndAveragesRuns()
    {
      DoubleMatrix v = V();
      NMFClustering<NMFMultiplicativeUpdate> clustering = new NMFClustering<NMFMultiplicativeUpdate>();
      Assert.True( clustering.Factor( v, 2 ) );
      // The columns of V group as the columns of H0 do: 0-2 and 3-5.
      Assert.Equal( new[] { 0, 0, 0, 1, 1, 1 }, clustering.ClusterSet.Clusters );
      AssertBlocks( clustering.Connectivity );
      // ++ and -- give new matrices, each entry one up or down, and leave their operand as it
      // was; a copy with the same data and labels is Equal, so it hashes the same.
      ConnectivityMatrix c = clustering.Connectivity, up = c, down = c;
      up++;
      down--;
      Assert.Equal( 2.0, up[0, 0] );
      Assert.Equal( -1.0, down[0, 3] );
      AssertBlocks( c );
      Assert.Contains( (ConnectivityMatrix)c.Clone(), new System.Collections.Generic.HashSet<ConnectivityMatrix> { c } );

      // Every run finds the same groups, so the average of the connectivity matrices is the same
      // 0/1 pattern; the data frame's headers label its rows and columns, in column order.
      DataFrame df = new DataFrame();
      string[] headers = { "a", "b", "c", "d", "e", "f" };
      for ( int j = 0; j < 6; j++ )
        df.AddColumn( new DFNumericColumn( headers[j], v.Col( j ).ToArray() ) );
      NMFConsensusMatrix<NMFMultiplicativeUpdate> consensus =
        new NMFConsensusMatrix<NMFMultiplicativeUpdate>( df, 2, 4, clustering );
      Assert.Equal( 4, consensus.NumberOfConvergedRuns );
      Assert.Equal( 6, consensus.Order );
      Assert.Equal( headers, consensus.Labels );
      AssertBlocks( consensus );
    }

    // Check period 5 and stopping adjacency 3: the clusters are first built after 5 iterations
    // (and differ from the empty start), then checked every 5; staying the same at iterations 10,
    // 15 and 20 reaches the adjacency, so the run has converged whether the limit is 20 or 30.
    [Theory]
    [InlineData( 20 )]
    [InlineData( 30 )]
    public void ConvergedWhenTheClustersStayTheSame( int maxIterations )
    {
      var clustering = new NMFClustering<NMFMultiplicativeUpdate>( maxIterations, 3, 5 );
      bool converged = clustering.Factor( V(), 2,
        new DoubleMatrix( new double[,] { { 2, 1 }, { 1, 1 }, { 2, 1 }, { 1, 2 }, { 1, 2 }, { 1, 1 } } ), new DoubleMatrix( 2, 6, 1.0 ) );
      Assert.Equal( 20, clustering.Iterations );
      Assert.True( converged );
      Assert.True( clustering.Converged );
      Assert.Equal( new[] { 0, 0, 0, 1, 1, 1 }, clustering.ClusterSet.Clusters );
    }

    static void AssertBlocks( ConnectivityMatrix c )
    {
      for ( int i = 0; i < 6; i++ )
        for ( int j = 0; j < 6; j++ )
          Assert.Equal( i / 3 == j / 3 ? 1.0 : 0.0, c[i, j] );
    }

    [Fact]
    public void RejectsBadRankSizesAndSettings()
    {
      DoubleMatrix v = V();
      NMFClustering<NMFMultiplicativeUpdate> clustering = new NMFClustering<NMFMultiplicativeUpdate>();
      // k must be less than the number of columns of V.
      Assert.Throws<InvalidArgumentException>( () => clustering.Factor( v, 6 ) );
      // W must be 6 x k.
      Assert.Throws<InvalidArgumentException>( () =>
        clustering.Factor( v, 2, new DoubleMatrix( 5, 2, 1.0 ), new DoubleMatrix( 2, 6, 1.0 ) ) );
      Assert.Throws<InvalidArgumentException>( () => new NMFact( 0 ) );
      Assert.Throws<InvalidArgumentException>( () => new NMFNonsmoothUpdate( 1.5 ) );
    }
  }
}
