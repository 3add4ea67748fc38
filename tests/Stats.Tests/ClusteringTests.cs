using System;
using System.Linq;
using CenterSpace.NMath.Core;
using CenterSpace.NMath.Stats;
using Xunit;

namespace Stats.Tests
{
  public class ClusterAnalysisTests
  {
    // Points on a line, 0, 1, 4 and 10: distances d01 = 1, d02 = 4, d03 = 10, d12 = 3, d13 = 9, d23 = 6.
    static readonly DoubleMatrix Line = new DoubleMatrix( new double[,] { { 0 }, { 1 }, { 4 }, { 10 } } );

    [Fact]
    public void ClustersWithTheDefaultEuclideanDistanceAndSingleLinkage()
    {
      // (0,0), (3,4), (3,0): Euclidean distances d01 = 5, d02 = 3, d12 = 4
      var ca = new ClusterAnalysis( new DoubleMatrix( new double[,] { { 0, 0 }, { 3, 4 }, { 3, 0 } } ) );
      Assert.Equal( new[] { 5.0, 3, 4 }, ca.Distances.ToArray() );
      // 0 and 2 join at 3 into node 3; node 3 is min(5, 4) = 4 from 1
      Assert.Equal( new[] { 0.0, 2, 3 }, ca.Linkages.Row( 0 ).ToArray() );
      Assert.Equal( new[] { 1.0, 3, 4 }, ca.Linkages.Row( 1 ).ToArray() );
      // the height of the merge that first joins each pair
      Assert.Equal( new[] { 4.0, 3, 4 }, ca.CopheneticDistances.ToArray() );
      ClusterSet two = ca.CutTree( 2 );
      Assert.Equal( new[] { 0, 1, 0 }, two.Clusters );
      Assert.Equal( 2, two.NumberOfClusters );
      Assert.Equal( new[] { 0, 2 }, two.Cluster( 0 ) );
      Assert.Equal( new[] { 1 }, two.Cluster( 1 ) );
    }

    // Every linkage merges 0 and 1 (at 1), then 2 with node 4, then 3 with node 5; the heights
    // h2, h3 are hand-computed from each function's Lance-Williams update as Linkage.cs defines it
    // (after the first merge, Drp/Drq are 4/3 for point 2 and 10/9 for point 3, Dpq = 1).
    [Theory]
    [InlineData( "SingleFunction", 3.0, 6.0 )]                  // min
    [InlineData( "CompleteFunction", 4.0, 10.0 )]               // max
    [InlineData( "UnweightedAverageFunction", 3.5, 25.0 / 3 )]  // UPGMA, size-weighted: (6 + 2 * 9.5) / 3
    [InlineData( "WeightedAverageFunction", 3.5, 7.75 )]        // WPGMA, (Drp + Drq) / 2: (6 + 9.5) / 2
    [InlineData( "MedianFunction", 3.25, 6.8125 )]              // 3 + 4.625 - 3.25 / 4
    [InlineData( "CentroidFunction", 3.25, 67.0 / 9 )]          // 6/3 + 2 * 9.25/3 - 2/9 * 3.25
    [InlineData( "WardFunction", 13.0 / 3, 67.0 / 6 )]          // (2*4 + 2*3 - 1)/3; 6/2 + 3/4 * 37/3 - 1/4 * 13/3
    public void EachLinkageGivesItsMergeHeightsAndCopheneticDistances( string name, double h2, double h3 )
    {
      var linkage = (Linkage.Function)typeof( Linkage ).GetField( name ).GetValue( null );
      var ca = new ClusterAnalysis( Line, DistanceFunction.EuclideanFunction, linkage );
      Assert.Equal( new[] { 0.0, 1, 1 }, ca.Linkages.Row( 0 ).ToArray() );
      Assert.Equal( new[] { 2.0, 4 }, ca.Linkages.Row( 1 ).ToArray().Take( 2 ) );
      Assert.Equal( new[] { 3.0, 5 }, ca.Linkages.Row( 2 ).ToArray().Take( 2 ) );
      Assert.Equal( h2, ca.Linkages[1, 2], 12 );
      Assert.Equal( h3, ca.Linkages[2, 2], 12 );
      // pairs 01, 02, 03, 12, 13, 23 first meet at heights 1, h2, h3, h2, h3, h3
      double[] expected = { 1, h2, h3, h2, h3, h3 };
      double[] cophenetic = ca.CopheneticDistances.ToArray();
      for ( int i = 0; i < expected.Length; i++ ) Assert.Equal( expected[i], cophenetic[i], 12 );
    }

    [Theory]
    // k = 1 and k = N are their own branches; k = 2, 3 undo the last merges of 0+1, 2+(01), 3+(012)
    [InlineData( 1, new[] { 0, 0, 0, 0 } )]
    [InlineData( 2, new[] { 0, 0, 0, 1 } )]
    [InlineData( 3, new[] { 0, 0, 1, 2 } )]
    [InlineData( 4, new[] { 0, 1, 2, 3 } )]
    public void CutTreeIntoKClusters( int k, int[] expected )
    {
      var ca = new ClusterAnalysis( Line );
      Assert.Equal( expected, ca.CutTree( k ).Clusters );
    }

    [Fact]
    public void CutTreeByHeightAndItsErrors()
    {
      // single-linkage heights 1, 3, 6: a cut at 2 keeps only the first merge; above 6 is one cluster
      var ca = new ClusterAnalysis( Line );
      Assert.Equal( new[] { 0, 0, 1, 2 }, ca.CutTree( 2.0 ).Clusters );
      Assert.Equal( new[] { 0, 0, 0, 0 }, ca.CutTree( 7.0 ).Clusters );
      Assert.Throws<InvalidArgumentException>( () => ca.CutTree( 0 ) );
      Assert.Throws<InvalidArgumentException>( () => ca.CutTree( 5 ) );
    }
  }

  public class KMeansClusteringTests
  {
    // 0, 2, 4, 10 started from centers 0 and 4: nearest centers give {0, 2} and {4, 10}; moving 4
    // lowers the within-cluster sum from 2 + 18 to 8 + 0, the best split.
    static readonly DoubleMatrix Points = new DoubleMatrix( new double[,] { { 0 }, { 2 }, { 4 }, { 10 } } );
    static readonly DoubleMatrix Starts = new DoubleMatrix( new double[,] { { 0 }, { 4 } } );

    [Fact]
    public void ClustersFromGivenCenters()
    {
      var km = new KMeansClustering( Points );
      ClusterSet cs = km.Cluster( Starts );
      Assert.Equal( new[] { 0, 0, 0, 1 }, cs.Clusters );
      Assert.Equal( new[] { 2.0, 10 }, km.FinalCenters.Col( 0 ).ToArray() );
      // (0-2)^2 + (2-2)^2 + (4-2)^2 = 8
      Assert.Equal( new[] { 8.0, 0 }, km.WithinSumOfSquares.ToArray() );
      Assert.Equal( new[] { 3, 1 }, km.Sizes );
      // the count starts at 1 and adds one per object checked: a transfer pass and a swap pass of 4 each
      Assert.Equal( 9, km.Iterations );
      Assert.False( km.MaxIterationsMet );
      Assert.Equal( new[] { 0.0, 4 }, km.InitialCenters.Col( 0 ).ToArray() );
      // Quick-cluster starts: 10 is farther from both 0 and 2 than they are from each other, so it
      // replaces the one of the pair nearer to it, 2, widening the spacing to 10.
      km.Cluster( 2, KMeansClustering.Start.QuickCluster );
      Assert.Equal( new[] { 0.0, 10 }, km.InitialCenters.Col( 0 ).ToArray() );
    }

    [Fact]
    public void StopsAtTheIterationLimit()
    {
      // the limit of 3 is reached after two objects are checked, before 4 can move: the nearest-
      // center split {0, 2}, {4, 10} stands, with means 1 and 7
      var km = new KMeansClustering( Points, 3 );
      Assert.Equal( new[] { 0, 0, 1, 1 }, km.Cluster( Starts ).Clusters );
      Assert.Equal( new[] { 1.0, 7 }, km.FinalCenters.Col( 0 ).ToArray() );
      Assert.Equal( new[] { 2.0, 18 }, km.WithinSumOfSquares.ToArray() );
      Assert.Equal( 3, km.Iterations );
      Assert.True( km.MaxIterationsMet );
    }

    [Fact]
    public void SeededRandomStartIsRepeatableAndFindsTheGroups()
    {
      var data = new DoubleMatrix( new double[,] { { 0 }, { 1 }, { 2 }, { 100 }, { 101 }, { 102 } } );
      var first = new KMeansClustering( data );
      var second = new KMeansClustering( data );
      int[] a = first.Cluster( 2, new RandGenMTwist( 7 ) );
      int[] b = second.Cluster( 2, new RandGenMTwist( 7 ) );
      Assert.Equal( first.InitialCenters.Col( 0 ).ToArray(), second.InitialCenters.Col( 0 ).ToArray() );
      Assert.Equal( a, b );
      // the starts are two distinct objects
      double[] starts = first.InitialCenters.Col( 0 ).ToArray();
      Assert.NotEqual( starts[0], starts[1] );
      Assert.All( starts, s => Assert.Contains( s, data.Col( 0 ).ToArray() ) );
      // whatever the start, the groups {0, 1, 2} and {100, 101, 102} come out, means 1 and 101, sums 2
      Assert.Equal( new[] { a[0], a[0], a[0], 1 - a[0], 1 - a[0], 1 - a[0] }, a );
      Assert.Equal( new[] { 1.0, 101 }, first.FinalCenters.Col( 0 ).ToArray().OrderBy( x => x ) );
      Assert.Equal( new[] { 2.0, 2 }, first.WithinSumOfSquares.ToArray() );
    }

    // Three groups of points in the plane, 18 in all.
    static readonly DoubleMatrix Groups = new DoubleMatrix( new double[,] {
      { 0.6, 1.2 }, { 1.4, 0.7 }, { 1.1, 1.6 }, { 0.8, 0.5 }, { 1.7, 1.3 }, { 5.6, 2.4 }, { 6.3, 1.5 },
      { 6.8, 2.6 }, { 5.9, 1.1 }, { 6.1, 2.9 }, { 2.5, 7.4 }, { 3.4, 6.6 }, { 3.1, 7.9 }, { 2.7, 6.8 },
      { 3.8, 7.2 }, { 3.6, 3.9 }, { 4.4, 2.2 }, { 2.2, 4.6 } } );

    // The transfer stages stop only at a local optimum: with the centers and sizes recomputed from
    // the memberships, each object x is nearest its own center cA, and moving it from A (size a) to
    // any B (size b) would not lower the total within sum of squares:
    // b/(b+1)|x-cB|^2 >= a/(a-1)|x-cA|^2.
    [Theory]
    [InlineData( 1, 3 )]
    [InlineData( 8, 3 )]
    [InlineData( 31, 4 )]
    public void RandomStartsEndWhereNoSingleTransferLowersTheSum( int seed, int k )
    {
      int[] c = new KMeansClustering( Groups ).Cluster( k, new RandGenMTwist( seed ) ).Clusters;
      int[] n = new int[k];
      var centers = new double[k, 2];
      for ( int i = 0; i < c.Length; i++ )
      {
        n[c[i]]++;
        centers[c[i], 0] += Groups[i, 0];
        centers[c[i], 1] += Groups[i, 1];
      }
      Func<int, int, double> dist = ( i, j ) =>
        Math.Pow( Groups[i, 0] - centers[j, 0] / n[j], 2 ) + Math.Pow( Groups[i, 1] - centers[j, 1] / n[j], 2 );
      for ( int i = 0; i < c.Length; i++ )
      {
        int a = c[i];
        for ( int b = 0; b < k; b++ )
        {
          if ( b == a ) continue;
          Assert.True( dist( i, b ) >= dist( i, a ), $"object {i} is nearer center {b}" );
          if ( n[a] > 1 )
            Assert.True( n[b] / ( n[b] + 1.0 ) * dist( i, b ) >= n[a] / ( n[a] - 1.0 ) * dist( i, a ),
              $"moving {i} to {b} lowers the sum" );
        }
      }
    }

    [Fact]
    public void OneClusterIsTheMeanOfAll()
    {
      // mean 4; 16 + 4 + 0 + 36 = 56; no iteration is done
      var km = new KMeansClustering( Points );
      Assert.Equal( new[] { 0, 0, 0, 0 }, km.Cluster( 1 ).Clusters );
      Assert.Equal( 4.0, km.FinalCenters[0, 0] );
      Assert.Equal( 56.0, km.WithinSumOfSquares[0] );
      Assert.Equal( 1, km.Iterations );
    }

    [Fact]
    public void RejectsTooManyClustersOrCentersOfTheWrongWidth()
    {
      var km = new KMeansClustering( Points );
      Assert.Throws<InvalidArgumentException>( () => km.Cluster( 5 ) );
      Assert.Throws<InvalidArgumentException>( () => km.Cluster( new DoubleMatrix( 5, 1 ) ) );
      Assert.Throws<InvalidArgumentException>( () => km.Cluster( new DoubleMatrix( 2, 2 ) ) );
    }
  }
}
