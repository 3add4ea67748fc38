/*
 * Collects small numeric transforms as nested serializable classes, each overriding its base's
 * members. One-input classes map a single double through Transform and describe themselves with
 * GetEquation. Two-input classes combine a pair of doubles, and array classes reduce a double[] to
 * one value and report a fixed Name. Classes that take a constant keep it in a private field set
 * once by the constructor, and use that same field in both the arithmetic and the equation text.
 * GetEquation only wraps or extends the variable text it is given, so a formula can be shown
 * without evaluating anything.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using CenterSpace.NMath.Stats;

namespace App.Filters
{
    /// <summary>
    /// Has no members of its own and acts only as a holder; every transform is a nested class.
    /// </summary>
    internal class FunctionLibrary
    {

        // 1. X:double
        // <para>
        // Unchanged. (y = x)
        // </para>
        [Serializable]
        internal class Unchanged
            : FO1To1
        {

            internal override double Transform( double d )
            {
                // Identity, so NaN and infinities pass through as they are.
                return d;
            }

            internal override string GetEquation( string var )
            {
                // The variable text is returned as given, e.g. "x" stays "x".
                return var;
            }
        }


        // 2. X:double
        // <para>
        // Negative. (y = -1 * x) 
        // </para>
        [Serializable]
        internal class Negative
            : FO1To1
        {
            internal override double Transform( double d )
            {
                // Multiplying by -1 flips the sign, e.g. 3 gives -3; 0 becomes negative zero,
                // which still compares equal to 0.
                return -1d * d;
            }

            internal override string GetEquation( string var )
            {
                // Plain prefixing: "x" gives "-x".
                return "-" + var;
            }
        }


        // 3. X:double
        // <para>
        // Absolute value. (y = abs( x ) ) 
        // </para>
        [Serializable]
        internal class Abs
            : FO1To1
        {

            internal override double Transform( double d )
            {
                // NaN stays NaN; negative infinity becomes positive infinity.
                return Math.Abs( d );
            }

            internal override string GetEquation( string var )
            {
                return "Abs(" + var + ")";
            }
        }


        // 4. X:double
        // <para>
        // Square. (y = x^2) 
        // </para>
        [Serializable]
        internal class Square
            : FO1To1
        {
            internal override double Transform( double d )
            {
                // Never negative for real input, but large values overflow, e.g. 1e200 squared
                // gives positive infinity.
                return d * d;
            }

            internal override string GetEquation( string var )
            {
                return var + "^2";
            }
        }


        // 5. X:double
        // <para>
        // Cube. (y = x^3) 
        // </para>
        [Serializable]
        internal class Cubic
            : FO1To1
        {
            internal override double Transform( double d )
            {
                // Odd power keeps the sign, e.g. -2 gives -8.
                return d * d * d;
            }

            internal override string GetEquation( string var )
            {
                return var + "^3";
            }
        }


        // 6. X:double
        // <para>
        // Square Root. (y = sqrt( x ) ) 
        // </para>
        [Serializable]
        internal class Sqrt
            : FO1To1
        {
            internal override double Transform( double d )
            {
                // Math.Sqrt returns NaN for negative input, e.g. -4 gives NaN.
                return Math.Sqrt( d );
            }

            public override string ToString()
            {
                // Same fixed label that GetEquation wraps around the variable.
                return "Sqrt";
            }

            internal override string GetEquation( string var )
            {
                return "Sqrt(" + var + ")";
            }
        }


        // 7. X:double
        // <para>
        // Natural (or arbitrary base) Logarithm of X. (y = log( base X, x ) ) 
        // </para>
        [Serializable]
        internal class Log
            : FO1To1
        {
            /// <summary>
            /// Any negative value selects the natural logarithm; the parameterless constructor
            /// leaves it at -1.
            /// </summary>
            private double _base = -1.0;

            internal Log()
            {
                // natural log
            }

            /// <summary>
            /// A negative base given here also falls back to the natural log, since Transform and
            /// ToString both test _base &lt; 0.
            /// </summary>
            internal Log( double b )
            {
                _base = b;
            }

            internal override double Transform( double d )
            {
                // Natural log when _base is negative, otherwise Math.Log with that base, e.g. base
                // 10 on 1000 gives about 3.
                return _base < 0 ? Math.Log( d ) : Math.Log( d, _base );
            }

            public override string ToString()
            {
                // The label carries the base for non-natural logs, e.g. base 2 gives "Log2", using
                // the default double-to-string conversion.
                return _base < 0 ? "Log" : "Log" + _base;
            }

            internal override string GetEquation( string var )
            {
                // Reuses ToString so the equation matches the label, e.g. "Log2(x)" or "Log(x)".
                return ToString() + "(" + var + ")";
            }
        }


        // 8. X:double
        // <para>
        // Power.
        // </para>
        [Serializable]
        internal class Pow
            : FO1To1
        {
            /// <summary>
            /// Exponent fixed at construction and used by both Transform and GetEquation.
            /// </summary>
            private double _pow;

            internal Pow( double d )
            {
                _pow = d;
            }

            internal override double Transform( double d )
            {
                // Pow(2) on 3 gives 9; Math.Pow gives NaN for a negative base with a fractional
                // exponent.
                return Math.Pow( d, _pow );
            }

            internal override string GetEquation( string var )
            {
                // The exponent is appended through string conversion, e.g. Pow(0.5) yields
                // "x^0.5".
                return var + "^" + _pow;
            }
        }


        // 9. X:double
        // <para>
        // Exponential. (y = exp( x ) )
        // </para>
        [Serializable]
        internal class Exp
            : FO1To1
        {
            internal override double Transform( double d )
            {
                return Math.Exp( d );
            }

            internal override string GetEquation( string var )
            {
                return "Exp(" + var + ")";
            }
        }


        // 10. X:double
        // <para>
        // Subtraction of consts.
        // </para>
        [Serializable]
        internal class Subtract
            : FO1To1
        {
            /// <summary>
            /// Constant subtracted from each input.
            /// </summary>
            private double _minus;

            internal Subtract( double d )
            {
                _minus = d;
            }

            internal override double Transform( double d )
            {
                // Input minus constant, e.g. Subtract(3) on 10 gives 7.
                return d - _minus;
            }

            internal override string GetEquation( string var )
            {
                // Subtract(3) describes itself as "x-3".
                return var + "-" + _minus;
            }
        }


        // 11. X:double
        // <para>
        // Substraction by consts
        // </para>
        [Serializable]
        internal class SubtractBy       
            : FO1To1
        {
            /// <summary>
            /// Constant from which the input is subtracted.
            /// </summary>
            private double _minusBy;

            internal SubtractBy( double d )
            {
                _minusBy = d;
            }

            internal override double Transform( double d )
            {
                // Order is reversed relative to Subtract: SubtractBy(3) on 10 gives -7.
                return _minusBy - d;
            }

            internal override string GetEquation( string var )
            {
                // SubtractBy(3) describes itself as "3-x".
                return _minusBy + "-" + var;
            }
        }


        // 12. X:double
        // <para>
        // Addition of consts.
        // </para>
        [Serializable]
        internal class Add
            : FO1To1
        {
            private double _add;

            internal Add( double d )
            {
                _add = d;
            }

            internal override double Transform( double d )
            {
                // Add(2) on 5 gives 7.
                return _add + d;
            }

            internal override string GetEquation( string var )
            {
                // Add(2) describes itself as "x+2".
                return var + "+" + _add;
            }
        }


        // 13. X:double
        // <para>
        // devide by consts
        // </para>
        [Serializable]
        internal class DevidedBy 
            : FO1To1
        {
            /// <summary>
            /// The constant is the numerator and the input is the divisor.
            /// </summary>
            private double _devidedBy;

            internal DevidedBy( double d )
            {
                _devidedBy = d;
            }

            internal override double Transform( double d )
            {
                // DevidedBy(10) on 4 gives 2.5; an input of 0 gives infinity, or NaN when the
                // constant is also 0, with no exception for doubles.
                return _devidedBy / d;
            }

            internal override string GetEquation( string var )
            {
                // DevidedBy(10) describes itself as "10/x".
                return _devidedBy + "/" + var;
            }
        }


        // 14. Double
        // <para>
        // Sum of two doubles
        // </para>
        [Serializable]
        internal class Sum2
            : FO2To1
        {

            internal override double Transform( double x, double y )
            {
                return x + y;
            }
        }


        // 15. Double
        // <para>
        // minmum of two doubles.
        // </para>
        [Serializable]
        internal class Min2
            : FO2To1
        {

            internal override double Transform( double x, double y )
            {
                // Math.Min returns NaN if either argument is NaN.
                return Math.Min( x, y );
            }
        }


        // 16. Double
        // <para>
        // Maximum of two doubles
        // </para>
        [Serializable]
        internal class Max2
            : FO2To1
        {

            internal override double Transform( double x, double y )
            {
                // Math.Max returns NaN if either argument is NaN.
                return Math.Max( x, y );
            }
        }


        // 16a. Double
        // <para>
        // Different of two doubles
        // </para>
        [Serializable]
        internal class Difference2
            : FO2To1
        {

            internal override double Transform( double x, double y )
            {
                // Order matters: first argument minus second, e.g. (5, 3) gives 2.
                return x - y;
            }
        }


        // 16b. Double
        // <para>
        // Product of two doubles
        // </para>
        [Serializable]
        internal class Product2
            : FO2To1
        {

            internal override double Transform( double x, double y )
            {
                return x * y;
            }
        }


        // 16c. Double
        // <para>
        // Division of two doubles
        // </para>
        [Serializable]
        internal class Division2  
            : FO2To1
        {

            internal override double Transform( double x, double y )
            {
                // Double division, so y = 0 yields infinity or NaN instead of throwing.
                return x/y;
            }
        }


        // 17. Double
        // <para>
        // Square of difference between two doubles
        // </para>
        [Serializable]
        internal class DifferenceSquare
            : FO2To1
        {

            internal override double Transform( double x, double y )
            {
                // Symmetric in x and y, e.g. (3, 5) and (5, 3) both give 4.
                return( x - y )*( x - y );
            }
        }


        // 18. Double
        // <para>
        // Absoulte value of difference between two doubles
        // </para>
        [Serializable]
        internal class DifferenceAbs
            : FO2To1
        {

            internal override double Transform( double x, double y )
            {
                // Symmetric, e.g. (3, 5) gives 2.
                return Math.Abs( x - y );
            }
        }


        // 19. Double
        // <para>
        // Square root of the product of two doubles
        // </para>
        [Serializable]
        internal class ProductSqrt
            : FO2To1
        {

            internal override double Transform( double x, double y )
            {
                // (2, 8) gives 4; a negative product gives NaN from Math.Sqrt.
                return Math.Sqrt( x * y );
            }
        }


        // 20. Double
        // <para>
        // Square of difference divided by sum of two doubles
        // </para>
        [Serializable]
        internal class XSquare
            : FO2To1
        {

            internal override double Transform( double x, double y )
            {
                // Guards an exact-zero sum, which would divide by zero, e.g. (2, -2) returns 0
                // instead of infinity.
                if( ( x + y ) == 0 )
                {
                    return 0;
                }
                // (3, 1) gives 4 / 4 = 1; a negative sum gives a negative result, e.g. (1, -3)
                // gives 16 / -2 = -8.
                return( x - y )*( x - y )/( x + y );
            }
        }


        // 21 Double
        // <para>
        // 1 if both > 0, else 0
        // </para>
        [Serializable]
        internal class BothGTZero
            : FO2To1
        {

            internal override double Transform( double x, double y )
            {
                // Strict comparison, so a zero or NaN in either argument yields 0; the result is
                // always 1 or 0 as a double.
                return ( ( x > 0 && y > 0 ) ? 1 : 0 );
            }
        }


        // 22. Double[]
        // <para>
        // Sum
        // </para>
        [Serializable]
        internal class Sum
            : FOnTo1
        {

            internal override double Transform( double[] arr )
            {
                // Plain running total; an empty array gives 0.
                double sum = 0;
                for( int i = 0; i < arr.Length; i++ )
                {
                    sum += arr[ i ];
                }
                return sum;

            }

            internal override string Name
            {
                get
                {
                    // Fixed label; the array classes here override Name rather than GetEquation.
                    return "Sum";
                }
            }
        }


        // 23 Double[]
        // <para>
        // Mean
        // </para>
        [Serializable]
        internal class Mean
            : FOnTo1
        {
            internal override double Transform( double[] arr )
            {
                // Delegates entirely to Sample2.Mean.
                return Sample2.Mean( arr );
            }

            internal override string Name
            {
                get
                {
                    return "Mean";
                }
            }
        }


        // 24 Double[]
        // <para>
        // Variance
        // </para>
        [Serializable]
        internal class Variance
            : FOnTo1
        {
            internal override double Transform( double[] arr )
            {

                // The mean comes from Sample2.Mean; the loop then sums squared deviations from it.
                double mean = Sample2.Mean( arr );
                double sum = 0;
                // Counts loop passes, so it ends equal to arr.Length.
                int nn = 0;

                for( int i = 0; i < arr.Length; i++ )
                {
                    sum += ( mean - arr[ i ] ) * ( mean - arr[ i ] );
                    nn++;
                }

                // Divides by n - 1, the sample form, e.g. [1, 2, 3]: mean 2, squared deviations 1
                // + 0 + 1 = 2, divided by 2 gives 1.
                return sum / ( nn - 1 );
            }

            internal override string Name
            {
                get
                {
                    return "Variance";
                }
            }
        }


        // 25 Double[]
        // <para>
        // Standard Deviation
        // </para>
        [Serializable]
        internal class SD
            : FOnTo1
        {
            internal override double Transform( double[] arr )
            {
                // Delegates entirely to Sample2.StandardDeviation.
                return Sample2.StandardDeviation( arr );
            }

            internal override string Name
            {
                get
                {
                    return "SD";
                }
            }
        }
    }

}
