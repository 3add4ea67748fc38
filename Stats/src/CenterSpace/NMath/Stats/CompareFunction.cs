/*
 * Defines predicates over doubles, ints and strings, each built around an abstract Matches method
 * that concrete filters implement. All and Any combine filters into conjunctions and disjunctions.
 * The combinators keep the array they are given and test it in order, stopping at the first
 * deciding result, so nested All and Any calls form a tree evaluated depth-first. Only the double
 * filter has a parser: Parse picks a ValueFilters instance from the text's leading operator or
 * dash, and reports any failure as one generic exception naming the text.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using App.Filters;


namespace CenterSpace.NMath.Stats
{
    [Serializable]
    abstract class DoubleFilter
    {
        /// <summary>
        /// Each concrete filter answers for one value; All and Any are built on this.
        /// </summary>
        abstract internal bool Matches( double d );

        protected DoubleFilter()
        {
        }

        static internal DoubleFilter Parse( string filter )
        {
            try
            {
                // Two-character operators must be tested before their one-character prefixes, or
                // ">=5" would take the ">" branch and fail parsing "=5".
                if( filter.StartsWith( ">=" ) )
                {
                    // The operator is stripped and the rest goes to Double.Parse, which uses the
                    // current culture and allows surrounding whitespace, e.g. ">= 2.5" reads 2.5.
                    return new ValueFilters.GreaterThanOrEqual( Double.Parse( filter.Substring( 2 ) ) );
                }

                if( filter.StartsWith( "<=" ) )
                {
                    return new ValueFilters.LessThanOrEqual( Double.Parse( filter.Substring( 2 ) ) );
                }

                if( filter.StartsWith( ">" ) )
                {
                    return new ValueFilters.GreaterThan( Double.Parse( filter.Substring( 1 ) ) );
                }

                if( filter.StartsWith( "<" ) )
                {
                    return new ValueFilters.LessThan( Double.Parse( filter.Substring( 1 ) ) );
                }

                if( filter.StartsWith( "=" ) )
                {
                    return new ValueFilters.Equal( Double.Parse( filter.Substring( 1 ) ) );
                }

                // find between sign
                int index = filter.IndexOf( "-" );

                // No operator and no dash: a bare number means equality, e.g. "4" behaves like
                // "=4".
                if( index < 0 )
                {
                    return new ValueFilters.Equal( Double.Parse( filter ) );
                }

                // Splits at the first dash only: "3-7" gives a closed range from 3 to 7, while
                // "-5" leaves an empty left side that fails to parse and surfaces through the
                // catch.
                string lsVal = filter.Substring( 0, index );
                string rsVal = filter.Substring( index + 1 );

                return new ValueFilters.Between( Double.Parse( lsVal ), Double.Parse( rsVal ), ValueFilters.IntervalType.Closed );
            }
            catch( Exception )
            {
                // Replaces every error raised in the try, including a null filter or a
                // Double.Parse format or overflow error, with a plain Exception carrying no inner
                // exception.
                throw new Exception( "\"" + filter + "\" is not a valid numeric filter." );
            }
        }

        /// <summary>
        /// params lets callers list filters inline; called with none, the empty array makes the
        /// result match every value.
        /// </summary>
        static internal DoubleFilter All( params DoubleFilter[] filter )
        {
            return new DoubleAllOf( filter );
        }

        /// <summary>
        /// Called with no filters, the result matches nothing.
        /// </summary>
        static internal DoubleFilter Any( params DoubleFilter[] filter )
        {
            return new DoubleAnyOf( filter );
        }

        private class DoubleAllOf : DoubleFilter
        {
            /// <summary>
            /// Holds the caller's array reference, not a copy, so later element changes by the
            /// caller take effect.
            /// </summary>
            private DoubleFilter[] _filters;

            internal DoubleAllOf( params DoubleFilter[] filters )
            {
                _filters = filters;
            }

            internal override bool Matches( double d )
            {
                foreach( DoubleFilter f in _filters )
                {
                    // Stops at the first filter that rejects the value; later filters are not
                    // evaluated.
                    if( !f.Matches( d ) )
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        private class DoubleAnyOf : DoubleFilter
        {
            private DoubleFilter[] _filters;

            internal DoubleAnyOf( params DoubleFilter[] filters )
            {
                _filters = filters;
            }

            internal override bool Matches( double d )
            {
                foreach( DoubleFilter f in _filters )
                {
                    // Stops at the first filter that accepts the value.
                    if( f.Matches( d ) )
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }


    /// <summary>
    /// Same structure as DoubleFilter for ints, but with no Parse, so int filters must be
    /// constructed directly.
    /// </summary>
    [Serializable]
    abstract class IntFilter
    {
        abstract internal bool Matches( int d );

        protected IntFilter()
        {
        }

        static internal IntFilter All( params IntFilter[] filter )
        {
            return new IntAllOf( filter );
        }

        static internal IntFilter Any( params IntFilter[] filter )
        {
            return new IntAnyOf( filter );
        }

        private class IntAllOf : IntFilter
        {
            private IntFilter[] _filters;

            internal IntAllOf( params IntFilter[] filters )
            {
                _filters = filters;
            }

            internal override bool Matches( int d )
            {
                foreach( IntFilter f in _filters )
                {
                    // Short-circuits on the first rejection; an empty array returns true.
                    if( !f.Matches( d ) )
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        private class IntAnyOf : IntFilter
        {
            private IntFilter[] _filters;

            internal IntAnyOf( params IntFilter[] filters )
            {
                _filters = filters;
            }

            internal override bool Matches( int d )
            {
                foreach( IntFilter f in _filters )
                {
                    // Short-circuits on the first acceptance; an empty array returns false.
                    if( f.Matches( d ) )
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }


    /// <summary>
    /// Same structure again for strings, also with no Parse.
    /// </summary>
    [Serializable]
    abstract class StringFilter
    {
        abstract internal bool Matches( string d );

        protected StringFilter()
        {
        }

        static internal StringFilter All( params StringFilter[] filter )
        {
            return new StringAllOf( filter );
        }

        static internal StringFilter Any( params StringFilter[] filter )
        {
            return new StringAnyOf( filter );
        }

        private class StringAllOf : StringFilter
        {
            private StringFilter[] _filters;

            internal StringAllOf( params StringFilter[] filters )
            {
                _filters = filters;
            }

            internal override bool Matches( string d )
            {
                foreach( StringFilter f in _filters )
                {
                    // Short-circuits on the first rejection; an empty array returns true.
                    if( !f.Matches( d ) )
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        private class StringAnyOf : StringFilter
        {
            private StringFilter[] _filters;

            internal StringAnyOf( params StringFilter[] filters )
            {
                _filters = filters;
            }

            internal override bool Matches( string d )
            {
                foreach( StringFilter f in _filters )
                {
                    // Short-circuits on the first acceptance; an empty array returns false.
                    if( f.Matches( d ) )
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }

}
