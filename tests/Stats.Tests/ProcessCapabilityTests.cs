using System;
using System.Linq;
using CenterSpace.NMath.Core;
using CenterSpace.NMath.Stats;
using Xunit;

namespace Stats.Tests
{
  public class ProcessCapabilityTests
  {
    // Two subgroups of five, each with range 4; overall 1..10: mean 5.5, s = sqrt(110/12).
    static readonly DoubleVector Data = new DoubleVector( 2, 4, 1, 5, 3, 7, 9, 6, 10, 8 );
    static readonly double S = Math.Sqrt( 110.0 / 12 );

    [Fact]
    public void CapabilityUsesWithinSubgroupSigma()
    {
      var pc = new ProcessCapability( Data, 5, 0, 12 );
      // sigma = mean range / d2(5), d2(5) = 2.326 (published table); target is the midpoint 6
      double sigma = 4 / 2.326;
      Assert.Equal( sigma, pc.ProcessSigma, 12 );
      Assert.Equal( 12 / ( 6 * sigma ), pc.Cp, 12 );
      Assert.Equal( Math.Min( 6.5, 5.5 ) / ( 3 * sigma ), pc.Cpk, 12 );
      Assert.Equal( pc.Cp / Math.Sqrt( 1 + Math.Pow( 0.5 / sigma, 2 ) ), pc.Cpm, 12 );
      // quartile positions (n+1)/4 = 2.75 and 3(n+1)/4 = 8.25 of 1..10
      Assert.Equal( 8.25 - 2.75, pc.IQR, 12 );
      // mean -/+ t(0.975, 9 df) s / sqrt(n), t = 2.262157 (t table)
      double half = 2.262157 * S / Math.Sqrt( 10 );
      Assert.Equal( 5.5 - half, pc.CI95.Min, 5 );
      Assert.Equal( 5.5 + half, pc.CI95.Max, 5 );
    }

    // Data 0..49: every subgroup of size k has range k - 1; trailing points that do not fill a
    // subgroup are dropped (7 x 7 = 49). d2 from the published table, 25 its last entry.
    [Theory]
    [InlineData( 2, 1 / 1.128 )]
    [InlineData( 7, 6 / 2.704 )]
    [InlineData( 25, 24 / 3.931 )]
    public void SubgroupSigmaIsMeanRangeOverD2( int size, double sigma )
    {
      var data = new DoubleVector( Enumerable.Range( 0, 50 ).Select( i => (double)i ).ToArray() );
      Assert.Equal( sigma, new ProcessCapability( data, size, 0, 100 ).ProcessSigma, 12 );
    }

    [Fact]
    public void CapabilityRejectsBadArguments()
    {
      Assert.Throws<ArgumentException>( () => new ProcessCapability( Data, 5, 12, 0 ) );
      Assert.Throws<ArgumentException>( () => new ProcessCapability( Data, 0, 0, 12 ) );
      Assert.Throws<ArgumentException>( () => new ProcessCapability( new DoubleVector( 0 ), 5, 0, 12 ) );
    }

    [Fact]
    public void PerformanceUsesOverallSigma()
    {
      var pp = new ProcessPerformance( Data, 0, 12 );
      // Pp = (USL - LSL) / 6s, Ppk = min(USL - mean, mean - LSL) / 3s
      Assert.Equal( 12 / ( 6 * S ), pp.Pp, 12 );
      Assert.Equal( 5.5 / ( 3 * S ), pp.Ppk, 12 );
    }

    public static TheoryData<ZBenchNormal, double, double> ZBenches = new()
    {
      // data -1, 0, 1: mean 0, s = 1. Two-sided +-3: tails 2 Q(3) = 0.0026998, Z = Phi^-1(1 - 0.0026998)
      { new ZBenchNormal( new DoubleVector( new double[] { -1, 0, 1 } ), -3, 3 ), 2.7821750, 0.2699796 },
      // one-sided: Z is the distance to the limit in s, percent = 100 Q(Z) (normal table)
      { new ZBenchNormal( new DoubleVector( new double[] { -1, 0, 1 } ), ControlLimits.UpperOnly, 2 ), 2.0, 2.2750132 },
      { new ZBenchNormal( new DoubleVector( new double[] { -1, 0, 1 } ), ControlLimits.LowerOnly, -1.5 ), 1.5, 6.6807201 },
    };

    [Theory, MemberData( nameof( ZBenches ) )]
    public void ZBenchFromTailProbabilities( ZBenchNormal z, double zBench, double percent )
    {
      Assert.Equal( zBench, z.ZBench, 6 );
      Assert.Equal( percent, z.PercentDefective, 6 );
      Assert.Equal( 10000 * percent, z.PPMDefective, 2 );
    }
  }
}
