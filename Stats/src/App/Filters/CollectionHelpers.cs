using System;
using System.Collections;
using System.Text;

using CenterSpace.NMath.Core;
using CenterSpace.NMath.Stats;

namespace App.Filters
{
    internal class CollectionHelpers
    {
        /// <summary>
        /// Copies contents of fromArr to toArr except for one value
        /// </summary>
        internal static void CopyRemovingAt( Array fromArr, int indexToRemove, Array toArr )
        {
            // Only the length of the first dimension is used, so fromArr must be one-dimensional.
            // For a valid index, toArr needs room for at least n - 1 elements.
            int n = fromArr.GetLength( 0 );  // assumes 1-d array

            if( indexToRemove < 0 || indexToRemove >= n )
            {
                // When the index is out of range, the whole array is copied starting at
                // indexToRemove in toArr. A negative index makes CopyTo throw, and an index of n
                // or more needs toArr to hold at least indexToRemove + n elements.
                fromArr.CopyTo( toArr, indexToRemove );
            }
            else
            {
                // copy the parts before and after the removed element
                Array.Copy( fromArr, 0, toArr, 0, indexToRemove );
                // Shifts the tail left by one position. For example, with n = 5 and index 2,
                // source elements 3 and 4 go to target positions 2 and 3.
                Array.Copy( fromArr, indexToRemove + 1, toArr,
                    indexToRemove, n - 1 - indexToRemove );
            }
        }

        /// <summary>
        /// Returns the elements specified by the subset.
        /// </summary>
        internal static System.Collections.ArrayList GetSubset( System.Collections.ArrayList list,
            CenterSpace.NMath.Stats.Subset subset )
        {
            int[] aCount = subset.Indices;
            // The array is sized from subset.Length, but the loop runs over Indices.Length, so the
            // two lengths must agree. Any index outside the list makes the indexer throw.
            object[] v = new object[subset.Length];

            for( int i = 0; i < aCount.Length; ++i )
                v[i] = list[aCount[i]];

            return new System.Collections.ArrayList( v );
        }

        /// <summary>
        /// Returns a string representation of a ICollection object
        /// </summary>
        internal static String Join( ICollection collection,
            String separator )
        {
            // showValues is false here, so dictionary entries show only their keys and the null
            // key-value separator is never used.
            return Join( collection, separator, null, false );
        }

        /// <summary>
        /// Returns a string representation of a ICollection object,
        /// including the values of dictionary entries if showValues is true,
        /// each separated from its key by keyValueSeparator.
        /// </summary>
        internal static String Join( ICollection collection,
            String separator, String keyValueSeparator,
            bool showValues )
        {
            IEnumerator iEnumerator = collection.GetEnumerator();
            StringBuilder sb = new StringBuilder();
            while( iEnumerator.MoveNext() )
            {
                if( iEnumerator.Current is DictionaryEntry )
                {
                    DictionaryEntry de = (DictionaryEntry)iEnumerator.Current;
                    sb.Append( de.Key );
                    // A null value is skipped together with its separator, so the key appears
                    // alone even when showValues is true.
                    if( de.Value != null && showValues )
                    {
                        sb.Append( keyValueSeparator );
                        if( de.Value is ICollection )
                        {
                            // Nested collections are joined recursively with "," and wrapped in
                            // brackets. A collection that contains itself recurses until the stack
                            // overflows.
                            sb.Append( "[" + CollectionHelpers.Join( (ICollection)de.Value, ",", keyValueSeparator, true ) + "]" );
                        }
                        else sb.Append( de.Value );
                    }
                }
                else sb.Append( iEnumerator.Current );

                sb.Append( separator );
            }

            // Removes the one trailing separator. An empty collection gives "". separator must not
            // be null, because its Length is read here.
            if( collection.Count > 0 )
                sb.Remove( sb.Length - separator.Length, separator.Length );

            return sb.ToString();
        }

        /// <summary>
        /// Searches the collection and returns the index of the first
        /// instance of the given object using the object's Equals method for comparison.
        /// If the object is not found, -1 is returned.
        /// </summary>
        internal static int IndexOf( ICollection collection, Object value )
        {
            if( collection == null )
                return -1;

            int i = 0;
            IEnumerator iEnumerator = collection.GetEnumerator();
            while( iEnumerator.MoveNext() )
            {
                // The comparison is called on value, so a null value throws unless the collection
                // is empty. Only the first match counts, so duplicates return the lower position.
                if( value.Equals( iEnumerator.Current ) )
                    return i;
                i++;
            }

            return -1;
        }

        /// <summary>
        /// Returns the indexes of the values from the "where" ICollection contained in from.
        /// </summary>
        internal static int[] IndicesOf( ICollection from, ICollection where )
        {
            if( from == null || where == null )
                return new int[0];

            IntList il = new IntList();

            IEnumerator iEnumerator = where.GetEnumerator();
            while( iEnumerator.MoveNext() )
            {
                // Each element of where is searched separately. Elements that are not found are
                // dropped, and duplicate elements in where add the same index again. The result
                // follows the order of where.
                int i =
                    IndexOf( from, iEnumerator.Current );
                if( i >= 0 )
                    il.Add( i );
            }

            return il.ToArray();
        }

        /// <summary>
        /// Determines whether the object specified is in collection
        /// using the object's Equals method for comparison.
        /// </summary>
        internal static bool Contains( ICollection collection, Object value )
        {
            // Unlike IndexOf, this has no null check, so a null collection throws here.
            IEnumerator iEnumerator = collection.GetEnumerator();
            while( iEnumerator.MoveNext() )
            {
                if( value.Equals( iEnumerator.Current ) )
                    return true;
            }

            return false;
        }

        /// <summary>
        /// returns true if the list has no duplicates; false otherwise
        /// </summary>
        internal static bool IsSet( ICollection list )
        {
            CenterSpace.NMath.Stats.Set s = new CenterSpace.NMath.Stats.Set( SetType.HashSet );
            IEnumerator ienum = list.GetEnumerator();
            while( ienum.MoveNext() )
            {
                // Any return other than 1 from Add is treated as a duplicate, and the check stops
                // at the first one.
                if( s.Add( ienum.Current ) != 1 )
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Returns a matrix where the columns of X have been
        /// centered about their means.
        /// </summary>
        public static DoubleMatrix CenterColumns( DoubleMatrix x )
        {
            // The input is cloned and left unchanged. Means are read from the original x, so
            // earlier subtractions never affect later columns.
            DoubleMatrix xCentered = (DoubleMatrix)x.Clone();
            for( int col = 0; col < x.Cols; ++col )
            {
                double mean = NMathFunctions.Mean( x.Col( col ) );
                for( int row = 0; row < x.Rows; ++row )
                    xCentered[row, col] -= mean;
            }
            return xCentered;
        }

        /// <summary>
        /// Divides each element of the vector by the vector's dot product
        /// with itself.
        /// </summary>
        public static void Normalize( DoubleVector x )
        {
            if( x == null || x.Length == 0 ) return;
            // Divides by the dot product, which is the squared length, not the length. For
            // example, [3, 4] gives mag 25 and becomes [0.12, 0.16]. An all-zero vector gives mag
            // 0, so every element becomes NaN. The vector is modified in place.
            double mag = NMathFunctions.Dot( x, x );
            for( int i = 0; i < x.Length; ++i )
                x[i] /= mag;
        }
    }
}
