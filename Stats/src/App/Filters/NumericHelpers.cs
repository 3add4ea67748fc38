using System;

using CenterSpace.NMath.Core;
using CenterSpace.NMath.Stats;

namespace App.Filters
{
  // Implementations of various functions.
  internal class NumericHelpers
  {
    internal static readonly double ZeroTolerance = 1.0e-10;
    internal static readonly double LooseTolerance = 1.0e-5;
    internal static double MachineEpsilon = 2.220446e-16;

    // Cache of log factorial values
    static DoubleList factorials = new DoubleList();

    internal static readonly double LogTwo = Math.Log( 2.0 );

    // Convert string fields into double
    internal static double ParseOrNaN( string field )
    {
      // Blank and missing-value markers become NaN, with NA matched case-insensitively; any other
      // text goes to double.Parse, which throws on bad input, and a null field throws on ToUpper.
      if (field == "" ||
          field == "?" ||
          field.ToUpper() == "NA" ||
          field.ToUpper() == "N/A" ||
          field == "." ||
          field == "?")
      {
        return Double.NaN;
      }
      else
        return double.Parse( field );
    }

    internal static bool IsNonFinite( double value )
    {
      return (
        Double.IsNaN( value ) ||
        Double.IsPositiveInfinity( value ) ||
        Double.IsNegativeInfinity( value )
        );
    }

    // Is value almost zero? Used in statistics.
    internal static bool IsZero( double value )
    {
      return Math.Abs( value ) <= ZeroTolerance;
    }

    // Is difference between value1 and value2 almost zero?
    internal static bool AreEqual( double value1, double value2 )
    {
      return Math.Abs( value1 - value2 ) <= ZeroTolerance;
    }

    internal static double CopySign( double x, double y )
    {
      // Zero and positive y both keep the sign of x, so this differs from a sign-bit copy for
      // negative zero.
      return (y >= 0) ? x : -x;
    }

    // Computes sqrt(a^2 + b^2) without destructive under/over flow
    internal static double Hypot( double a, double b )
    {
      if (Double.IsNaN( a ) || Double.IsNaN( b ))
        return Double.NaN;
      else if (Math.Abs( a ) > Math.Abs( b ))
      {
        // Dividing by the larger magnitude keeps d within [-1, 1], so squaring cannot overflow;
        // for a = 3, b = 4 this gives 4 * sqrt(1 + 0.5625) = 5.
        double d = b / a;
        return Math.Abs( a ) * Math.Sqrt( 1 + d * d );
      }
      else if (b != 0.0)
      {
        double d = a / b;
        return Math.Abs( b ) * Math.Sqrt( 1.0 + d * d );
      }
      else
        return 0;
    }

    // Find the position of the highest order 1 bit
    internal static int BitLength( int value )
    {
      int order = 0;
      // Zero and negative values give zero; 8 gives 4.
      while (value > 0)
      {
        value = value >> 1;
        order++;
      }
      return order;
    }

    // Returns 1 if the two numbers are equal, otherwise 0
    internal static int KroneckerDelta( int first, int second )
    {
      if (first != second)
        return 0;
      else
        return 1;
    }

    // Returns whether the probability is between zero and one
    internal static bool IsProbability( double prob )
    {
      return prob >= 0 && prob <= 1;
    }

    // Used by machine learning algorithms to normalize log-likelihoods
    internal static double LogSumExp( double[] array, int max )
    {
      // Terms are shifted by the maximum so Math.Exp cannot overflow; negative infinity entries
      // add nothing. max must index the largest element.
      double subsum = 0;
      for (int i = 0; i < array.Length; i++)
        if (!Double.IsNegativeInfinity( array[i] ))
          subsum += Math.Exp( array[i] - array[max] );
      // The maximum itself contributes exp(0) = 1, so a subsum of at most 1 means every other term
      // underflowed and the log would be zero.
      if (subsum <= 1)
        return array[max];
      return array[max] + Math.Log( subsum );
    }

    // Used by machine learning algorithms to normalize log-likelihoods
    internal static double LogSumExp( double g1, double g2 )
    {
      double[] sums = { g1, g2 };

      // find what the max of the log sums are
      int max = ((Math.Max( g1, g2 ) == g1) ? (0) : (1));

      return NumericHelpers.LogSumExp( sums, max );
    }

    // Divide two numbers, returns 0/0 as 0
    internal static double SafeDivide( double numerator, double denominator )
    {
      // Only 0/0 is mapped to 0; other zero denominators still give infinity or NaN.
      if (numerator == 0 && denominator == 0)
        return 0;
      else
        return numerator / denominator;
    }

    // Reassigns the two values to each other
    internal static void Swap( ref int value1, ref int value2 )
    {
      int temp = value2;

      value2 = value1;
      value1 = temp;
    }

    // Reassigns the two values to each other
    internal static void Swap( ref double value1, ref double value2 )
    {
      double temp = value2;

      value2 = value1;
      value1 = temp;
    }

    // Switches two values around if the first is greater than the second
    internal static void OrderPair( ref int value1, ref int value2 )
    {
      if (value1 > value2)
        NumericHelpers.Swap( ref value1, ref value2 );
    }

    // Switches two values around if the first is greater than the second
    internal static void OrderPair( ref double value1, ref double value2 )
    {
      if (value1 > value2)
        NumericHelpers.Swap( ref value1, ref value2 );
    }

    // Returns the square of the number
    internal static double Square( double num )
    {
      return num * num;
    }

    // Returns the cube of the number
    internal static double Cube( double num )
    {
      return num * num * num;
    }

    // Returns the num rounded to the specified decimal place
    internal static double RoundToDigits( double num, int decimals )
    {
      // A negative decimal count leaves the value unrounded instead of letting Math.Round throw.
      if (decimals < 0)
        return num;
      return Math.Round( num, decimals );
    }

    #region String converters
    internal static string Format( int value, string format )
    {
      return value.ToString( format );
    }
    internal static string Format( int value )
    {
      return Format( value, StatsSettings.IntegerFormat );
    }
    internal static string Format( double value, string format )
    {
      return value.ToString( format );
    }
    internal static string Format( double value )
    {
      return Format( value, StatsSettings.NumericFormat );
    }
    #endregion

    // Rotates a Cartesian coordinate by rotationDegree degrees about the <0,0> origin.
    internal static DoublePair RotatePair( DoublePair input_CartCoordinate, double rotationDegree )
    {
      // Rotations are limited to one full turn either way.
      if (rotationDegree > 360 || rotationDegree < -360)
        throw new InvalidArgumentException( "Invalid argments for Numerics.Rotate!" );

      if (rotationDegree == 0)
        return input_CartCoordinate;

      double degreeRatio = 180.0 / Math.PI;

      //Convert to Polar Coordinate and rotate
      double foo = Math.Sqrt( input_CartCoordinate.First * input_CartCoordinate.First + input_CartCoordinate.Second * input_CartCoordinate.Second );
      // Angle in degrees within (-180, 180]; subtracting the rotation turns the point clockwise
      // for positive degrees, then the angle is wrapped back into range.
      double bar = degreeRatio * Math.Atan2( input_CartCoordinate.Second, input_CartCoordinate.First );
      bar = bar - rotationDegree;
      if (bar < -180)
        bar = bar + 360;
      else if (bar > 180)
        bar = bar - 360;

      //Convert to Cartesian Coordinate
      return new DoublePair(
        Math.Cos( bar / degreeRatio ) * foo,
        Math.Sin( bar / degreeRatio ) * foo
        );
    }

    #region Stirling's Approximation functions
    internal static double LogFactorial( int value )
    {
      // From 100 upward Stirling's series is used and nothing is cached, so the list never holds
      // more than 100 entries.
      if (value >= 100)
        return (value * Math.Log( value ) - value + 0.5 * Math.Log( 2 * value * Math.PI ) + 1.0 / (12 * value));
      if (factorials.Count > value)
        return (double)factorials[value];
      else if (factorials.Count == 0)
        factorials.Add( 0.0 ); // Log factorial of zero is zero

      // Otherwise, calculate the factorial recursively by computing all the missing values
      for (int i = factorials.Count; i <= value; i++)
        factorials.Add( (double)factorials[i - 1] + Math.Log( i ) );

      return (double)factorials[value];
    }

    // Calculates the logarithm of the number of combinations of n things taken k at a time.
    internal static double LogBinomial( int n, int k )
    {
      // Valid only for 0 <= k <= n; a negative argument skips the cache and fails on the list
      // index.
      return LogFactorial( n ) - LogFactorial( k ) - LogFactorial( n - k );
    }

    // Adaption of Press' erfcc Error function used for the distribution computations
    internal static double ComplementaryErf( double x )
    {
      if (Double.IsNaN( x ))
        return Double.NaN;

      double z = Math.Abs( x );
      // Rational Chebyshev style approximation in t; the result is computed for |x| and reflected
      // with erfc(-x) = 2 - erfc(x).
      double t = 1.0 / (1.0 + 0.5 * z);

      double ans = t * Math.Exp( -z * z - 1.26551223 + t * ( 1.00002368 +
        t * ( 0.37409196 + t * ( 0.09678418 + t * (-0.18628806 +
        t * ( 0.27886807 + t * (-1.13520398 + t * ( 1.48851587 +
        t * (-0.82215223 + t * 0.17087277 ) ) ) ) ) ) ) ) );

      return (x >= 0.0) ? ans : (2.0 - ans);
    }

    internal static double InverseSinh( double X )
    {
      return Math.Log( X + Math.Sqrt( 1 + X * X ) );
    }

    internal static double InverseCosh( double X )
    {
      if (Double.IsNaN( X ))
        return Double.NaN;
      else
        return 2 * Math.Log( Math.Sqrt( X / 2 + 0.5 ) + Math.Sqrt( X / 2 - 0.5 ) );
    }

    internal static double InverseTanh( double X )
    {
      if (Double.IsNaN( X ))
        return Double.NaN;
      else
        return Math.Log( (1 + X) ) / 2 - Math.Log( (1 - X) ) / 2;
    }
    #endregion

    #region Polynomial Solver
    // Used internally to solve for a given polynomial
    internal static Double[] SolveCubic( Double c0, Double c1, Double c2, Double c3 )
    {
      if (c2 == 0.0)
        if (c1 == 0.0 && c0 == 0.0)
          return new Double[] { };

      if (c1 == 0.0 && c0 == 0.0)
        return new Double[] { -c3 / c2 };

      Double radical;
      if (c0 == 0.0)
      {
        radical = c2 * c2 - 4.0 * c3 * c1;
        switch (Math.Sign( radical ))
        {
          case (0):
            return new Double[] { -c2 / (2.0 * c1) };
          case (1):
            return new Double[] { (-c2 + Math.Sqrt( radical )) / (2.0 * c1), (-c2 - Math.Sqrt( radical )) / (2.0 * c1) };
          case (-1):
            return new Double[] { };
          default:
            return new Double[] { };
        } //end switch
      } //end if

      // From here the cubic is made monic in the leading coefficient c0, so c0 must be nonzero,
      // which the branch above ensures.
      c1 /= c0;
      c2 /= c0;
      c3 /= c0;

      // Substituting x = t - c1/3 gives a depressed cubic t^3 + P t + Q' with no squared term;
      // roots are mapped back by factor and offset below.
      Double P = (3.0 * c2 - c1 * c1) / 3.0;
      Double Q = (9.0 * c2 * c1 - 27.0 * c3 - 2.0 * c1 * c1 * c1) / 27.0;
      // With P zero the equation is t^3 = Q, so the signed real cube root is the only real root.
      if (P == 0.0)
        return new Double[] { Math.Sign( Q ) * Math.Pow( Math.Abs( Q ), 0.3333333333333333 ) - c1 / 3.0 };

      // Scaling by 2 sqrt(|P|/3) turns the depressed cubic into the trigonometric or hyperbolic
      // identity for cos(3θ), cosh(3θ) or sinh(3θ).
      Double argCosh = Q * Math.Sqrt( Cube( 3.0 / (Math.Abs( P )) ) ) / 2.0;
      DoubleList roots = new DoubleList();
      if (P > 0.0)
        roots.Add( Math.Sinh( InverseSinh( argCosh ) / 3.0 ) );
      else if (argCosh >= 1.0)
        roots.Add( Math.Cosh( InverseCosh( argCosh ) / 3.0 ) );
      else if (argCosh <= -1.0)
        roots.Add( -1.0 * Math.Cosh( InverseCosh( (-1.0 * argCosh) ) / 3.0 ) );
      else
      {
        // Three real roots occur only when P < 0 and |argCosh| < 1; the added angles are 2π/3 and
        // 4π/3.
        roots.Add( Math.Cos( Math.Acos( argCosh ) / 3.0 ) );
        roots.Add( Math.Cos( Math.Acos( argCosh ) / 3.0 + 2.0943951023931953 ) );
        roots.Add( Math.Cos( Math.Acos( argCosh ) / 3.0 + 4.1887902047863905 ) );
      }
      double[] arrayRoots = roots.ToArray();
      double factor = 2.0 * Math.Sqrt( Math.Abs( P ) / 3.0 );
      double offset = -c1 / 3.0;
      for (int i = 0; i < arrayRoots.Length; i++)
        arrayRoots[i] = factor * arrayRoots[i] + offset;
      return arrayRoots;
    }
    #endregion

    // Alternating series used for the limiting distribution of the Kolmogorov statistic
    internal static double KolmogorovSeries( double lambda )
    {
      double termTolerance = 0.001;
      double sumTolerance = 1.0e-8;
      double exponentFactor = -2.0 * lambda * lambda;
      double sign = 2.0;
      double sum = 0.0;
      double term = 0.0;
      double previousTerm = 0.0;
      for (int i = 1; i <= 100; i++)
      {
        term = sign * Math.Exp( exponentFactor * i * i );
        sum += term;
        // Stops once a term is below 0.1% of the previous one or below 1e-8 of the running sum;
        // the first term always passes because previousTerm starts at zero and the sum is
        // positive.
        if (Math.Abs( term ) <= termTolerance * previousTerm || Math.Abs( term ) <= sumTolerance * sum)
          return sum;
        sign = -sign;
        previousTerm = Math.Abs( term );
      }
      // If 100 terms do not meet the tolerance, which happens for small lambda, the result is 1.
      return 1.0;
    }

    // Linear interpolation of y at the given x values
    internal static double[] InterpolateLinear( double[] x, double[] y, double[] xvalues )
    {
      if (x.Length != y.Length)
        throw new InvalidArgumentException( "Length does not match." );

      // At least two points are needed so the search bracket a < b exists.
      if (x.Length < 2)
        throw new InvalidArgumentException( "Need at least two points to approximate." );

      if (!Sample2.IsSorted( x ))
        throw new InvalidArgumentException( "Input x must be sorted." );

      double[] results = new double[xvalues.Length];
      for (int i = 0; i < results.Length; i++)
        results[i] = InterpolateLinear( x, y, xvalues[i] );

      return results;
    }

    // interpolate
    private static double InterpolateLinear( double[] x, double[] y, double xval )
    {
      int n = x.Length;
      int a = 0;
      int b = n - 1;
      int k = 0;

      // bounds checking
      if (xval < x[a])
      return double.NaN;
      if (xval > x[b])
      return double.NaN;

      // find the point
      while (a < b - 1)
      {
        k = (a + b) / 2;
        if (xval < x[k])
          b = k;
        else
          a = k;
      }

      // Exact hits return the stored y directly and avoid a zero denominator from repeated x
      // values.
      if (xval == x[b])
      return y[b];
      if (xval == x[a])
      return y[a];

      // compute the linearly interpolated y value
      return y[a] + (y[b] - y[a]) * ((xval - x[a]) / (x[b] - x[a]));
    }

    #region Building Orthogonal Matrices with Given Last Column
    // Construct an orthogonal matrix with given last column.
    // An orthogonal matrix is a square matrix whose columns
    // and rows are orthogonal vectors.
    // Used in Multivariate Normal distribution functions.
    // G. W. Stewart, The Efficient Generation of Random
    // Orthogonal Matrices with an Application to Condition
    // Estimators, SIAM Journal of Numerical Analysis, 17,
    // pg. 403 - 409.
    internal static double GivensRotation( double x1, double x2, out double v1, out double w1 )
    {
      if (x1 == 0)
      {
        v1 = 0;
        w1 = 1;
        return x2;
      }
      else if (x2 == 0)
      {
        v1 = 1;
        w1 = 0;
        return x1;
      }

      // With c = v1 and s = w1, c x1 + s x2 equals sqrt(x1^2 + x2^2) * sign(x1), e.g. x1 = 3, x2 =
      // 4 gives c = 0.6, s = 0.8, result 5.
      double dD = x2 / x1;
      double dSquared = dD * dD;
      v1 = Math.Sqrt( 1 / (dSquared + 1) );
      w1 = dD * v1;
      return v1 * x1 + w1 * x2;
    }

    // Applies the rotations successively from the last element of the array
    internal static double GivensRotation( double[] A, out double[] v1, out double[] w1 )
    {
      double[] B = Sample2.Copy( A );

      int n = A.Length;

      v1 = new double[n - 1];
      w1 = new double[n - 1];

      // The last element absorbs each earlier element in turn, from index n-2 down to 0, so the
      // result is the signed norm of A and the rotation pairs are stored by index. A works on a
      // copy and is not changed; A needs at least one element.
      for (int i = n - 2; i >= 0; i--)
        B[n - 1] = NumericHelpers.GivensRotation( B[i], B[n - 1], out v1[i], out w1[i] );

      return B[n - 1];
    }

    internal static double GivensRotationTransposed( double x1, double x2, out double v1, out double w1 )
    {
      if (x1 == 0)
      {
        v1 = 1;
        w1 = 0;
        return x2;
      }
      else if (x2 == 0)
      {
        v1 = 0;
        w1 = 1;
        return x1;
      }

      double dD = x2 / x1;
      double dSquared = dD * dD;
      // Same as GivensRotation with the roles of v1 and w1 swapped.
      w1 = Math.Sqrt( 1 / (dSquared + 1) );
      v1 = dD * w1;
      return w1 * x1 + v1 * x2;
    }

    internal static double GivensRotationTransposed( double[] A, out double[] v1, out double[] w1 )
    {
      double[] B = Sample2.Copy( A );

      int n = A.Length;

      v1 = new double[n - 1];
      w1 = new double[n - 1];

      for (int i = n - 2; i >= 0; i--)
        B[n - 1] = GivensRotationTransposed( B[i], B[n - 1], out v1[i], out w1[i] );

      return B[n - 1];
    }
    #endregion
  }
}
