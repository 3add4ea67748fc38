using System.Linq;
using CenterSpace.NMath.Core;
using CenterSpace.NMath.Stats;
using Xunit;
using BoundaryOption = CenterSpace.NMath.Stats.MovingWindowFilter.BoundaryOption;

namespace Stats.Tests
{
  public class MovingWindowFilterTests
  {
    // Published Savitzky-Golay smoothing tables (5 and 7 points, quadratic); 5 points quartic
    // interpolates exactly; nL = 2, nR = 0 linear: least-squares line through t = -2, -1, 0
    // evaluated at 0 is ybar + (y2 - y0) / 2, by hand.
    [Theory]
    [InlineData( 2, 2, 2, new double[] { -3, 12, 17, 12, -3 }, 35 )]
    [InlineData( 3, 3, 2, new double[] { -2, 3, 6, 7, 6, 3, -2 }, 21 )]
    [InlineData( 2, 2, 4, new double[] { 0, 0, 1, 0, 0 }, 1 )]
    [InlineData( 2, 0, 1, new double[] { -1, 2, 5 }, 6 )]
    public void SavitzkyGolayCoefficientsMatchTables( int nL, int nR, int degree, double[] c, double norm )
    {
      DoubleVector v = MovingWindowFilter.SavitzkyGolayCoefficients( nL, nR, degree );
      Assert.Equal( c.Length, v.Length );
      for ( int i = 0; i < c.Length; i++ ) Assert.Equal( c[i] / norm, v[i], 12 );
    }

    static DoubleVector Ramp( int n ) => new DoubleVector( Enumerable.Range( 0, n ).Select( i => (double)i ).ToArray() );

    // Ramp 0..n-1; the window of output k is x[k-nL..k+nR] with x = 0 outside (PadWithZeros) or
    // the nL first and nR last points copied (DoNotFilterBoundaryPoints). Worked by hand.
    public static TheoryData<MovingWindowFilter, BoundaryOption, int, double[]> Filters = new()
    {
      // moving average of 5: (0+1+2)/5, (0+1+2+3)/5, ..., (6+7+8+9)/5, (7+8+9)/5
      { new MovingWindowFilter( 2, 2, MovingWindowFilter.MovingAverageCoefficients( 2, 2 ) ),
        BoundaryOption.PadWithZeros, 10, new double[] { 0.6, 1.2, 2, 3, 4, 5, 6, 7, 6, 4.8 } },
      { new MovingWindowFilter(), BoundaryOption.DoNotFilterBoundaryPoints, 10, new double[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 } },
      // one-sided linear fit reproduces a line; output 1 sees 0, 0, 1: 5/6
      { new MovingWindowFilter( 2, 0, MovingWindowFilter.SavitzkyGolayCoefficients( 2, 0, 1 ) ),
        BoundaryOption.PadWithZeros, 6, new double[] { 0, 5.0 / 6, 2, 3, 4, 5 } },
      { new MovingWindowFilter( 0, 2, MovingWindowFilter.SavitzkyGolayCoefficients( 0, 2, 1 ) ),
        BoundaryOption.DoNotFilterBoundaryPoints, 6, new double[] { 0, 1, 2, 3, 4, 5 } },
    };

    [Theory, MemberData( nameof( Filters ) )]
    public void FilterSmoothsWithEachBoundaryOption( MovingWindowFilter f, BoundaryOption option, int n, double[] expected )
    {
      DoubleVector y = f.Filter( Ramp( n ), option );
      Assert.Equal( expected.Length, y.Length );
      // FFT rounding
      for ( int i = 0; i < expected.Length; i++ ) Assert.Equal( expected[i], y[i], 10 );
    }

    [Fact]
    public void FilterRejectsBadWindows()
    {
      // degree 3 through 3 points: Z'Z is singular
      Assert.Throws<SingularMatrixException>( () => MovingWindowFilter.SavitzkyGolayCoefficients( 1, 1, 3 ) );
      // a 5-point window whose sides reach past a 1-point series
      Assert.Throws<IndexOutOfRangeException>( () => new MovingWindowFilter().Filter( Ramp( 1 ), BoundaryOption.DoNotFilterBoundaryPoints ) );
      var f = new MovingWindowFilter();
      Assert.Throws<InvalidArgumentException>( () => f.SetFilterParameters( 1, 1, new DoubleVector( 0.5, 0.5 ) ) );
      Assert.Throws<InvalidArgumentException>( () => f.SetFilterParameters( -1, 1, new DoubleVector( 1.0 ) ) );
    }
  }
}
