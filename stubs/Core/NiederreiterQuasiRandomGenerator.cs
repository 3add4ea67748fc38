// Stand-in for the base numeric library: Niederreiter's low-discrepancy sequence in base 2.
using System;

namespace CenterSpace.NMath.Core
{
  /// <summary>
  /// Niederreiter's (t, s)-sequence in base 2. Coordinate i of point n is C_i n read as a binary
  /// fraction, where n is a vector of bits and C_i a matrix over GF(2) built from the i-th
  /// irreducible polynomial p (x, x + 1, x^2 + x + 1, ...) of degree e: row j = Qe + u (0 &lt;= u &lt; e)
  /// holds the coefficients of x^(e-u-1) / p(x)^(Q+1) as a series in 1/x. The sequence starts
  /// at n = 1, so no coordinate is 0.
  /// </summary>
  [Serializable]
  public class NiederreiterQuasiRandomGenerator : QuasiRandomNumberGenerator
  {
    // The number of bits of each coordinate.
    private const int BITS = 30;

    // rows_[i][j]: the bits of n whose sum (mod 2) is bit j + 1 of coordinate i.
    private int[][] rows_;
    private int index_;

    public NiederreiterQuasiRandomGenerator( int dimension )
      : base( dimension )
    {
      rows_ = new int[dimension][];
      int polynomial = 1;
      for ( int i = 0; i < dimension; i++ )
      {
        do
        {
          polynomial++;
        } while ( !IsIrreducible( polynomial ) );
        rows_[i] = GeneratorRows( polynomial );
      }
      index_ = 1;
    }

    protected override void NextPoint( double[] point )
    {
      for ( int i = 0; i < point.Length; i++ )
      {
        int[] rows = rows_[i];
        double x = 0.0;
        double weight = 0.5;
        for ( int j = 0; j < BITS; j++ )
        {
          if ( Parity( rows[j] & index_ ) )
          {
            x += weight;
          }
          weight *= 0.5;
        }
        point[i] = x;
      }
      index_++;
    }

    public override object Clone()
    {
      return MemberwiseClone();
    }

    #region Polynomials over GF(2), bit k holding the coefficient of x^k

    private static int Degree( long a )
    {
      int d = -1;
      for ( ; a != 0; a >>= 1 )
      {
        d++;
      }
      return d;
    }

    private static bool Parity( int a )
    {
      bool odd = false;
      for ( ; a != 0; a &= a - 1 )
      {
        odd = !odd;
      }
      return odd;
    }

    private static bool IsIrreducible( int p )
    {
      int d = Degree( p );
      for ( int g = 2; Degree( g ) <= d / 2; g++ )
      {
        int r = p;
        while ( Degree( r ) >= Degree( g ) )
        {
          r ^= g << ( Degree( r ) - Degree( g ) );
        }
        if ( r == 0 )
        {
          return false;
        }
      }
      return d >= 1;
    }

    // The product of two power series in y, truncated after the term y^(BITS-1).
    private static long Multiply( long a, long b )
    {
      long product = 0;
      for ( int k = 0; k < BITS; k++ )
      {
        if ( ( a >> k & 1 ) != 0 )
        {
          product ^= b << k;
        }
      }
      return product & ( ( 1L << BITS ) - 1 );
    }

    private static int[] GeneratorRows( int p )
    {
      int e = Degree( p );
      // With y = 1/x, x^(e-u-1) / p(x)^(Q+1) = y^(eQ+u+1) / q(y)^(Q+1), q(y) = y^e p(1/y), whose
      // constant term is 1. Row j = eQ + u therefore holds the series b of q^-(Q+1) shifted
      // right by j: bit r is b[r - j].
      long q = 0;
      for ( int k = 0; k <= e; k++ )
      {
        if ( ( p >> k & 1 ) != 0 )
        {
          q |= 1L << ( e - k );
        }
      }
      int[] rows = new int[BITS];
      long power = 1;
      for ( int Q = 0; e * Q < BITS; Q++ )
      {
        power = Multiply( power, q );
        // b = 1 / power: b[0] = 1, b[k] = sum over l = 1..k of power[l] b[k - l].
        long b = 1;
        for ( int k = 1; k < BITS; k++ )
        {
          long bit = 0;
          for ( int l = 1; l <= k; l++ )
          {
            bit ^= ( power >> l ) & ( b >> ( k - l ) ) & 1;
          }
          b |= bit << k;
        }
        for ( int u = 0; u < e && e * Q + u < BITS; u++ )
        {
          int j = e * Q + u;
          rows[j] = (int)( ( b << j ) & ( ( 1L << BITS ) - 1 ) );
        }
      }
      return rows;
    }

    #endregion
  }
}
