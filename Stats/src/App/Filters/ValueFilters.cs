using System;
using CenterSpace.NMath.Core;
using CenterSpace.NMath.Stats;

namespace App.Filters
{
    internal class ValueFilters
    {
        /// <summary>
        /// Filter for doubles greater than a given number.
        /// </summary>
        [Serializable]
        internal class GreaterThan : DoubleFilter
        {

            internal GreaterThan( double value )
            {
                d = value;
            }

            /// <summary>
            /// Matches with a strict comparison, so a value equal to the limit is rejected. NaN
            /// never matches, because every ordered comparison with NaN is false.
            /// </summary>
            internal override bool Matches( double x )
            {
                return x > d;
            }

            public override string ToString()
            {
                // The limit is formatted with the current culture, so the decimal separator in the
                // text can differ between machines.
                return ">" + d;
            }

            private double d;
        }

        /// <summary>
        /// Filter for doubles greater than or equal to a given number.
        /// </summary>
        [Serializable]
        internal class GreaterThanOrEqual : DoubleFilter
        {

            internal GreaterThanOrEqual( double value )
            {
                d = value;
            }

            internal override bool Matches( double x )
            {
                return x >= d;
            }

            public override string ToString()
            {
                return ">=" + d;
            }

            private double d;
        }

        /// <summary>
        /// Filter for doubles less than a given number.
        /// </summary>
        [Serializable]
        internal class LessThan : DoubleFilter
        {

            internal LessThan( double value )
            {
                d = value;
            }

            internal override bool Matches( double x )
            {
                return x < d;
            }

            public override string ToString()
            {
                return "<" + d;
            }

            private double d;
        }

        /// <summary>
        /// Filter for doubles less than or equal to a given number.
        /// </summary>
        [Serializable]
        internal class LessThanOrEqual : DoubleFilter
        {

            internal LessThanOrEqual( double value )
            {
                d = value;
            }

            internal override bool Matches( double x )
            {
                return x <= d;
            }

            public override string ToString()
            {
                return "<=" + d;
            }

            private double d;
        }

        /// <summary>
        /// Filter for doubles equal to a given number.
        /// </summary>
        [Serializable]
        internal class Equal : DoubleFilter
        {

            internal Equal( double value )
            {
                d = value;
            }

            internal override bool Matches( double x )
            {
                // This is exact floating-point equality. A value that comes from arithmetic, such
                // as 0.1 + 0.2, does not equal 0.3 and will not match. NaN never equals itself, so
                // a filter built with NaN matches nothing.
                return x == d;
            }

            public override string ToString()
            {
                return "=" + d;
            }

            private double d;
        }

        /// <summary>
        /// Controls whether an interval includes its endpoints or not.
        /// </summary>
        internal enum IntervalType : int
        {
            /// <summary>
            /// Don't include either endpoint.
            /// </summary>
            Open,
            /// <summary>
            /// Include both endpoints.
            /// </summary>
            Closed,
            /// <summary>
            /// Include right endpoint but not left endpoint.
            /// </summary>
            OpenClosed,
            /// <summary>
            /// Include left endpoint but not right endpoint.
            /// </summary>
            ClosedOpen
        }

        /// <summary>
        /// Filter for doubles in a given range.
        /// </summary>
        [Serializable]
        internal class Between : DoubleFilter
        {

            /// <summary>
            /// The endpoints are stored as given and never swapped. If low is greater than high, no
            /// interval type can match anything. If low equals high, only Closed matches, and only
            /// that single value.
            /// </summary>
            internal Between( double low,
                double high,
                IntervalType intervalType )
            {
                d1 = low;
                d2 = high;
                type = intervalType;
            }

            internal override bool Matches( double x )
            {
                // Each case tests both bounds, so a NaN input fails every case.
                switch( type )
                {
                case IntervalType.Open:
                    return (x > d1 && x < d2);
                case IntervalType.Closed:
                    return (x >= d1 && x <= d2);
                case IntervalType.ClosedOpen:
                    return (x >= d1 && x < d2);
                case IntervalType.OpenClosed:
                    return (x > d1 && x <= d2);
                }

                // This is reached only by an IntervalType value outside the four named members,
                // which a cast from int can produce. Such a filter rejects every value.
                return false;
            }

            public override string ToString()
            {
                switch( type )
                {
                case IntervalType.Open:
                    // The endpoints are joined with "-", so a negative bound reads ambiguously.
                    // For example, low -2 and high 3 print as "(-2-3)".
                    return "(" + d1 + "-" + d2 + ")";
                case IntervalType.Closed:
                    return "[" + d1 + "-" + d2 + "]";
                case IntervalType.ClosedOpen:
                    return "[" + d1 + "-" + d2 + ")";
                case IntervalType.OpenClosed:
                    return "(" + d1 + "-" + d2 + "]";
                default:
                    // An unnamed IntervalType value gives null rather than text, so callers that
                    // concatenate or print the result must allow for it.
                    return null;
                }
            }

            private double d1;

            private double d2;

            /// <summary>
            /// The Closed initializer is always overwritten by the constructor, so it only shows
            /// the intended default.
            /// </summary>
            private IntervalType type = IntervalType.Closed;
        }

        /// <summary>
        /// Filter for integers greater than a given number.
        /// </summary>
        [Serializable]
        internal class IntGreaterThan : IntFilter
        {

            internal IntGreaterThan( int value )
            {
                d = value;
            }

            /// <summary>
            /// Integer comparison has no NaN or rounding concerns. Every int is compared exactly
            /// against the limit.
            /// </summary>
            internal override bool Matches( int x )
            {
                return x > d;
            }

            int d;
        }

        /// <summary>
        /// Filter for integers greater than or equal to a given number.
        /// </summary>
        [Serializable]
        internal class IntGreaterThanOrEqual : IntFilter
        {
            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="value">Compared x-values should be greater than or equal to this number to get 
            /// a TRUE.</param>
            internal IntGreaterThanOrEqual( int value )
            {
                d = value;
            }

            internal override bool Matches( int x )
            {
                return x >= d;
            }

            int d;
        }

        /// <summary>
        /// Filter for integers less than a given number.
        /// </summary>
        [Serializable]
        internal class IntLessThan : IntFilter
        {
            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="value">Compared x-values should be less than this number to get 
            /// a TRUE.</param>
            internal IntLessThan( int value )
            {
                d = value;
            }

            internal override bool Matches( int x )
            {
                return x < d;
            }

            int d;
        }

        /// <summary>
        /// Filter for integers less than or equal to a given number.
        /// </summary>
        [Serializable]
        internal class IntLessThanOrEqual : IntFilter
        {
            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="value">Compared x-values should be less than or equal to this number to get 
            /// a TRUE.</param>
            internal IntLessThanOrEqual( int value )
            {
                d = value;
            }

            internal override bool Matches( int x )
            {
                return x <= d;
            }

            int d;
        }

        /// <summary>
        /// Filter for integers equal to a given number.
        /// </summary>
        [Serializable]
        internal class IntEqual : IntFilter
        {
            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="value">Compared x-values should be equal to this number to get 
            /// a TRUE.</param>
            internal IntEqual( int value )
            {
                d = value;
            }

            internal override bool Matches( int x )
            {
                return x == d;
            }

            int d;
        }

        /// <summary>
        /// Filter for integers in a given range.
        /// </summary>
        [Serializable]
        internal class IntBetween : IntFilter
        {
            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="low">Lower endpoint of the interval.</param>
            /// <param name="high">Upper endpoint of the interval.</param>
            /// <param name="intervalType">Which endpoints are included.</param>
            internal IntBetween( int low, int high,
                IntervalType intervalType )
            {
                d1 = low;
                d2 = high;
                type = intervalType;
            }

            internal override bool Matches( int x )
            {
                switch( type )
                {
                case IntervalType.Open:
                    {
                        return (x > d1 &&
                                 x < d2);
                    }
                case IntervalType.Closed:
                    {
                        // !(x > d2) means the same as x <= d2 for ints, so Closed includes both
                        // endpoints. For example, with low 1 and high 3, the values 1, 2 and 3
                        // match.
                        return (x >= d1 &&
                                 !(x > d2));
                    }
                case IntervalType.ClosedOpen:
                    {
                        return (x >= d1 &&
                                 (x < d2));
                    }
                case IntervalType.OpenClosed:
                    {
                        // With low 1 and high 3, OpenClosed accepts only 2 and 3.
                        return (x > d1 &&
                                 !(x > d2));
                    }
                }

                // Reached only for an IntervalType value outside the named members. No value
                // matches in that case.
                return false;
            }

            private int d1;

            private int d2;

            private IntervalType type = IntervalType.Closed;
        }

        /// <summary>
        /// Filter for strings greater than a given string.
        /// </summary>
        [Serializable]
        internal class StringGT : StringFilter
        {
            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="value">Compared x-values should be greater than this string to get 
            /// a TRUE.</param>
            internal StringGT( string value )
            {
                d = value;
            }

            internal override bool Matches( string x )
            {
                // CompareTo uses culture-sensitive ordering, not ordinal ordering, so the result
                // can change with the current culture. A null x throws NullReferenceException. A
                // non-null x always compares greater than a null limit.
                return x.CompareTo( d ) > 0;
            }

            /// <summary>
            /// The "" initializer is always replaced by the constructor argument, which may itself
            /// be null.
            /// </summary>
            string d = "";
        }

        /// <summary>
        /// Filter for strings greater than or equal to a given string.
        /// </summary>
        [Serializable]
        internal class StringGTOrEq : StringFilter
        {
            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="value">Compared x-values should be greater than or equal to this string to get 
            /// a TRUE.</param>
            internal StringGTOrEq( string value )
            {
                d = value;
            }

            internal override bool Matches( string x )
            {
                return x.CompareTo( d ) >= 0;
            }

            string d;
        }

        /// <summary>
        /// Filter for strings less than a given string.
        /// </summary>
        [Serializable]
        internal class StringLT : StringFilter
        {
            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="value">Compared x-values should be less than this 
            /// string to get a TRUE.</param>
            internal StringLT( string value )
            {
                d = value;
            }

            internal override bool Matches( string x )
            {
                return x.CompareTo( d ) < 0;
            }
            string d;
        }

        /// <summary>
        /// Filter for strings less than or equal to a given string.
        /// </summary>
        [Serializable]
        internal class StringLessThanOrEqual : StringFilter
        {
            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="value">Compared x-values should be less than or 
            /// equal to this string to get a TRUE.</param>
            internal StringLessThanOrEqual( string value )
            {
                this.value = value;
            }

            internal override bool Matches( string x )
            {
                // Uses the same culture-sensitive ordering as the other string filters.
                return x.CompareTo( value ) <= 0;
            }

            string value;
        }

        /// <summary>
        /// Filter for strings equal to a given string.
        /// </summary>
        [Serializable]
        internal class StringEq : StringFilter
        {
            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="value">Compared x-values should be equal to this 
            /// string to get a TRUE.</param>
            internal StringEq( string value )
            {
                d = value;
            }

            internal override bool Matches( string x )
            {
                // The == operator compares ordinally and handles null on both sides. The ordering
                // filters use culture-sensitive CompareTo, so this filter can disagree with
                // StringGTOrEq and StringLessThanOrEqual about the same pair of strings.
                return x == d;
            }

            string d;
        }

        /// <summary>
        /// Filter for strings in a given range.
        /// </summary>
        [Serializable]
        internal class StringBetween : StringFilter
        {
            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="low">Lower endpoint of the interval.</param>
            /// <param name="high">Upper endpoint of the interval.</param>
            /// <param name="intervalType">Which endpoints are included.</param>
            internal StringBetween( string low, string high,
                IntervalType intervalType )
            {
                d1 = low;
                d2 = high;
                type = intervalType;
            }

            internal override bool Matches( string x )
            {
                switch( type )
                {
                case IntervalType.Open:
                    {
                        // Both bounds use culture-sensitive CompareTo, so which strings fall
                        // inside the interval can depend on the current culture. A null x throws.
                        return (x.CompareTo( d1 ) > 0 &&
                        x.CompareTo( d2 ) < 0);
                    }
                case IntervalType.Closed:
                    {
                        return ((x.CompareTo( d1 ) >= 0) &&
                        (x.CompareTo( d2 ) <= 0));
                    }
                case IntervalType.ClosedOpen:
                    {
                        return ((x.CompareTo( d1 ) >= 0) &&
                        x.CompareTo( d2 ) < 0);
                    }
                case IntervalType.OpenClosed:
                    {
                        // !(CompareTo > 0) is equivalent to CompareTo <= 0, so the right endpoint
                        // is included.
                        return ((x.CompareTo( d1 ) > 0) &&
                        !(x.CompareTo( d2 ) > 0));
                    }
                }

                return false;
            }

            private string d1;

            private string d2;

            private IntervalType type = IntervalType.Closed;
        }
    }
}
