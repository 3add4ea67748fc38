using System;
using System.Collections;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
    /// <summary>
    /// A collection of static functions for computing statistics of array-like data.
    /// </summary>
    public partial class StatsFunctions : NMathFunctions
    {

        #region Kurtosis

        #region NaNKurtosis

        /// <overloads>
        /// <summary>
        /// Calculates the kurtosis (a measure of relative "peakiness") of the
        /// non-NaN values in an array-like data set.
        /// </summary>
        /// </overloads>
        /// <summary>
        /// Calculates the kurtosis (a measure of relative "peakiness") of the
        /// non-<c>NaN</c> values in a <c>double</c> array.
        /// </summary>
        /// <param name="data">The input data.</param>
        /// <param name="type">The bias type.</param>
        /// <returns>The kurtosis of the non-<c>NaN</c> values in the input data.</returns>
        public static double NaNKurtosis( double[] data, BiasType type )
        {
            // Positions of the non-NaN entries are collected first so that both later passes read
            // exactly the same subset and the count used as n excludes the NaNs.
            ArrayList indices = new ArrayList();
            for ( int i = 0; i < data.Length; i++ )
            {
                if ( !Double.IsNaN( data[i] ) )
                    indices.Add( i );
            }

            // Fewer than four usable values would make the unbiased correction divide by (n - 3),
            // which is zero at n = 3, so the check runs before any arithmetic.
            if ( indices.Count < 4 )
                throw new InvalidArgumentException( "NaNKurtosis requires at least four non-NaN elements." );

            // Sum and mean come from the same non-NaN subset, so a NaN never poisons the mean.
            double sum = 0;
            for ( int i = 0; i < indices.Count; i++ )
                sum += data[(int)indices[i]];

            // Find the mean
            double mean = sum / indices.Count;
            // kurt keeps its starting value only until it is overwritten after the loop.
            double variance = 0, skew = 0, kurt = 0;

            for ( int i = 0; i < indices.Count; i++ )
            {
                double s = data[(int)indices[i]] - mean;

                // Get variance
                variance += s * s;

                // Despite its name, this accumulates the fourth central moment sum, not a
                // third-power skew term; kurtosis divides it by the squared variance below.
                skew += Math.Pow( s, 4 );
            }

            // Calculate biased or unbiased variance based on type.
            if ( type == BiasType.Biased )
                variance = variance / indices.Count;
            else
                variance = variance / ( indices.Count - 1 );

            // At this point kurt is the sum of fourth powers over the squared variance, still not
            // divided by n; each branch below does its own scaling.
            kurt = skew / ( variance * variance );

            double nd = indices.Count;
            // Unbiased form: n(n+1)/((n-1)(n-2)(n-3)) times the ratio, minus
            // 3(n-1)^2/((n-2)(n-3)), with the variance already divided by n - 1. For n = 4 the
            // coefficients are 20/6 and 27/2.
            if ( type == BiasType.Unbiased )
                kurt = ( nd * ( nd + 1 ) ) / ( ( nd - 1 ) * ( nd - 2 ) * ( nd - 3 ) ) * kurt -
                   3 * ( nd - 1 ) * ( nd - 1 ) / ( ( nd - 2 ) * ( nd - 3 ) );
            else
                kurt = kurt / nd - 3; // Biased estimator.

            return kurt;
        }

        /// <summary>
        /// Calculates the kurtosis (a measure of relative "peakiness") of the
        /// non-<c>NaN</c> values in a <see cref="IDFColumn">dataframe column</see>.
        /// </summary>
        /// <param name="data">The input data frame column.</param>
        /// <param name="type">The bias type.</param>
        /// <returns>The kurtosis of the non-<c>NaN</c> values in the input data.</returns>
        public static double NaNKurtosis( IDFColumn data, BiasType type )
        {
            double variance = 0;
            double skew = 0;
            // Missing entries are decided by the column's own IsMissing, not by a NaN test, so
            // each column type sets what counts as absent.
            ArrayList indices = new ArrayList();
            for ( int i = 0; i < data.Count; i++ )
            {
                if ( !data.IsMissing( i ) )
                    indices.Add( i );
            }

            // Same four-value minimum as the array overload, checked before any column cast or
            // text conversion happens.
            if ( indices.Count < 4 )
                throw new InvalidArgumentException( "NaNKurtosis requires at least four non-NaN elements." );

            // Typed numeric and int columns are indexed directly to avoid a conversion per
            // element; every other column type falls through to ConvertToDouble.
            if ( data is DFNumericColumn )
            {
                DFNumericColumn column = (DFNumericColumn)data;

                double sum = 0;
                for ( int i = 0; i < indices.Count; i++ )
                    sum += column[(int)indices[i]];

                // Find the mean
                double mean = sum / indices.Count;

                for ( int i = 0; i < indices.Count; i++ )
                {
                    double s = column[(int)indices[i]] - mean;

                    // Get variance
                    variance += s * s;

                    skew += Math.Pow( s, 4 );
                }
            }

            else if ( data is DFIntColumn )
            {
                DFIntColumn column = (DFIntColumn)data;

                double sum = 0;
                for ( int i = 0; i < indices.Count; i++ )
                    sum += column[(int)indices[i]];

                // Find the mean
                double mean = sum / indices.Count;

                for ( int i = 0; i < indices.Count; i++ )
                {
                    double s = column[(int)indices[i]] - mean;

                    // Get variance
                    variance += s * s;

                    skew += Math.Pow( s, 4 );
                }
            }

            // Everything else
            else
            {
                // Both passes convert inside a single try block, so a value that cannot be parsed
                // as a number aborts the whole calculation instead of being skipped.
                try
                {
                    double sum = 0;
                    for ( int i = 0; i < indices.Count; i++ )
                        sum += ConvertToDouble( data[(int)indices[i]] );

                    // Find the mean
                    double mean = sum / indices.Count;

                    for ( int i = 0; i < indices.Count; i++ )
                    {
                        double s = ConvertToDouble( data[(int)indices[i]] ) - mean;

                        // Get variance
                        variance += s * s;

                        skew += Math.Pow( s, 4 );
                    }
                }
                catch ( FormatException e )
                {
                    // The FormatException is wrapped so callers see which statistic failed on a
                    // column that could not be converted.
                    throw new ColumnConversionException( "NaNKurtosis", statsFunctionsType, e );
                }
            }

            // Calculate biased or unbiased variance based on type.
            double nd = indices.Count;
            if ( type == BiasType.Biased )
                variance = variance / nd;
            else
                variance = variance / ( nd - 1 );

            // Same unscaled ratio as in the array overload; the two branches below must stay in
            // step with that method.
            double kurt = skew / ( variance * variance );

            if ( type == BiasType.Unbiased )
                kurt = ( nd * ( nd + 1 ) ) / ( ( nd - 1 ) * ( nd - 2 ) * ( nd - 3 ) ) * kurt -
                   3 * ( nd - 1 ) * ( nd - 1 ) / ( ( nd - 2 ) * ( nd - 3 ) );
            else
                kurt = kurt / nd - 3; // Biased estimator.

            return kurt;
        }
        #endregion

        #endregion

        #region MaxAbsIndex

        #region Non-NaN

        /// <overloads>
        /// <summary>
        /// Gets the index of the maximum absolute value.
        /// </summary>
        /// <remarks>
        /// If there are ties (i.e., several occurences of the value), then the
        /// index of the first (or lowest index) of these values is returned. If
        /// an empty data set is given, <c>-1</c> is returned.
        /// </remarks>
        /// </overloads>
        /// <summary>
        /// Gets the index of the maximum absolute value in a <c>double</c> array.
        /// </summary>
        /// <param name="data">The input data.</param>
        /// <returns>The index of the maximum absolute value in the input data.</returns>
        /// <remarks>
        /// If there are ties (i.e., several occurences of the value), then the
        /// index of the first (or lowest index) of these values is returned. If
        /// an empty data set is given, <c>-1</c> is returned.
        /// </remarks>
        public static int MaxAbsIndex( double[] data )
        {
            // Starting from double.MinValue means the first non-NaN element always wins, since
            // every absolute value is at least zero. A NaN never compares greater, so it is never
            // chosen.
            double currentMax = double.MinValue;
            // -1 survives only when the loop never runs, which is the documented result for empty
            // input.
            int index = -1;
            double absValue;

            for ( int i = 0 ; i < data.Length ; i++ )
            {
                absValue = Math.Abs( data[i] );
                // The strict > keeps the earliest index when values tie, as the remarks promise.
                if ( absValue > currentMax )
                {
                    index = i;
                    currentMax = absValue;
                }
            }

            return index;
        }


        /// <summary>
        /// Gets the index of the maximum absolute value in an <c>int</c> array.
        /// </summary>
        /// <param name="data">The input data.</param>
        /// <returns>The index of the maximum absolute value in the input data.</returns>
        /// <remarks>
        /// If there are ties (i.e., several occurences of the value), then the
        /// index of the first (or lowest index) of these values is returned. If
        /// an empty data set is given, <c>-1</c> is returned.
        /// </remarks>
        public static int MaxAbsIndex( int[] data )
        {
            // Math.Abs(int.MinValue) throws OverflowException, so an array holding int.MinValue
            // does not return an index.
            int currentMax = int.MinValue;
            int index = -1;
            int absValue;

            for ( int i = 0 ; i < data.Length ; i++ )
            {
                // For every other int the absolute value is at least zero and therefore greater
                // than the int.MinValue seed, so the first element is always taken.
                absValue = Math.Abs( data[i] );
                if ( absValue > currentMax )
                {
                    index = i;
                    currentMax = absValue;
                }
            }

            return index;
        }


        /// <summary>
        /// Gets the index of the maximum absolute value in a <see cref="IDFColumn">data frame column</see>.
        /// </summary>
        /// <param name="data">The data frame column.</param>
        /// <returns>The index of the maximum absolute value in the input data.</returns>
        /// <remarks>
        /// If there are ties (i.e., several occurences of the value), then the
        /// index of the first (or lowest index) of these values is returned. If
        /// an empty data set is given, <c>-1</c> is returned.
        /// </remarks>
        public static int MaxAbsIndex( IDFColumn data )
        {
            // Stays -1 for an empty column in all three branches.
            int index = -1;

            if ( data is DFNumericColumn )
            {
                DFNumericColumn column = (DFNumericColumn)data;
                double currentMax = double.MinValue;
                double absValue;

                for ( int i = 0 ; i < column.Count ; i++ )
                {
                    absValue = Math.Abs( column[i] );
                    if ( absValue > currentMax )
                    {
                        index = i;
                        currentMax = absValue;
                    }
                }
            }

            else if ( data is DFIntColumn )
            {
                DFIntColumn column = (DFIntColumn)data;
                // Kept as int in this branch so the comparison matches the int array overload,
                // including its overflow on int.MinValue.
                int currentMax = int.MinValue;
                int absValue;

                for ( int i = 0 ; i < column.Count ; i++ )
                {
                    absValue = Math.Abs( column[i] );
                    if ( absValue > currentMax )
                    {
                        index = i;
                        currentMax = absValue;
                    }
                }
            }

            else
            {
                double currentMax = double.MinValue;

                // Any element that cannot be converted ends the search with a
                // ColumnConversionException; it is not skipped.
                try
                {
                    double absValue;

                    for ( int i = 0 ; i < data.Count ; i++ )
                    {
                        absValue = Math.Abs( ConvertToDouble( data[i] ) );
                        if ( absValue > currentMax )
                        {
                            index = i;
                            currentMax = absValue;
                        }
                    }
                }
                catch ( FormatException e )
                {
                    throw new ColumnConversionException( "MaxAbsIndex", statsFunctionsType, e );
                }
            }

            return index;
        }

        #endregion

        #region NaN

        /// <overloads>
        /// <summary>
        /// Gets the index of the maximum absolute value of the non-<c>NaN</c> values in
        /// an array-like collection.
        /// </summary>
        /// <remarks>
        /// If there are ties (i.e., several occurences of the value), then the
        /// index of the first (or lowest index) of these values is returned. If
        /// an empty data set is given , or all elements are <c>NaN</c>, 
        /// <c>-1</c> is returned.
        /// </remarks>
        /// </overloads>
        /// <summary>
        /// Gets the index of the maximum absolute value of the non-<c>NaN</c> values in
        /// a <see cref="DoubleVector">vector</see>.
        /// </summary>
        /// <param name="data">The input data.</param>
        /// <returns>The index of the maximum absolute value in the input data.</returns>
        /// <remarks>
        /// If there are ties (i.e., several occurences of the value), then the
        /// index of the first (or lowest index) of these values is returned. If
        /// an empty data set is given , or all elements are <c>NaN</c>, 
        /// <c>-1</c> is returned.
        /// </remarks>
        public static int NaNMaxAbsIndex( DoubleVector data )
        {
            // The explicit NaN test is needed because NaN is skipped here, so an all-NaN vector
            // leaves index at -1.
            double currentMax = double.MinValue;
            int index = -1;
            double absValue;

            for ( int i = 0 ; i < data.Length ; i++ )
            {
                if ( !Double.IsNaN( data[i] ) )
                {
                    absValue = Math.Abs( data[i] );
                    if ( absValue > currentMax )
                    {
                        index = i;
                        currentMax = absValue;
                    }
                }
            }

            return index;
        }


        /// <summary>
        /// Gets the index of the maximum absolute value of the non-<c>NaN</c> values in
        /// a <c>double</c> array.
        /// </summary>
        /// <param name="data">The input data.</param>
        /// <returns>The index of the maximum absolute value in the input data.</returns>
        /// <remarks>
        /// If there are ties (i.e., several occurences of the value), then the
        /// index of the first (or lowest index) of these values is returned. If
        /// an empty data set is given , or all elements are <c>NaN</c>, 
        /// <c>-1</c> is returned.
        /// </remarks>
        public static int NaNMaxAbsIndex( double[] data )
        {
            double currentMax = double.MinValue;
            int index = -1;
            double absValue;

            for ( int i = 0 ; i < data.Length ; i++ )
            {
                if ( !double.IsNaN( data[i] ) )
                {
                    absValue = Math.Abs( data[i] );
                    if ( absValue > currentMax )
                    {
                        index = i;
                        currentMax = absValue;
                    }
                }
            }

            return index;
        }


        /// <summary>
        /// Gets the index of the maximum absolute value of the non-<c>NaN</c> values in
        /// a <see cref="IDFColumn">data frame column</see>.
        /// </summary>
        /// <param name="data">The data frame column.</param>
        /// <returns>The index of the maximum absolute value in the input data.</returns>
        /// <remarks>
        /// If there are ties (i.e., several occurences of the value), then the
        /// index of the first (or lowest index) of these values is returned. If
        /// an empty data set is given , or all elements are <c>NaN</c>, 
        /// <c>-1</c> is returned.
        /// </remarks>
        public static int NaNMaxAbsIndex( IDFColumn data )
        {
            int index = -1;

            if ( data is DFNumericColumn )
            {
                DFNumericColumn column = (DFNumericColumn)data;
                double currentMax = double.MinValue;
                double absValue;

                for ( int i = 0 ; i < column.Count ; i++ )
                {
                    // Missing entries are skipped through IsMissing, so an all-missing column
                    // returns -1 just like an empty one.
                    if ( !column.IsMissing( i ) )
                    {
                        absValue = Math.Abs( column[i] );
                        if ( absValue > currentMax )
                        {
                            index = i;
                            currentMax = absValue;
                        }
                    }
                }
            }

            else if ( data is DFIntColumn )
            {
                DFIntColumn column = (DFIntColumn)data;
                int currentMax = int.MinValue;
                int absValue;

                for ( int i = 0 ; i < column.Count ; i++ )
                {
                    if ( !column.IsMissing( i ) )
                    {
                        absValue = Math.Abs( column[i] );
                        if ( absValue > currentMax )
                        {
                            index = i;
                            currentMax = absValue;
                        }
                    }
                }
            }

            else
            {
                double currentMax = double.MinValue;

                try
                {
                    double absValue;

                    for ( int i = 0 ; i < data.Count ; i++ )
                    {
                        // The missing check runs before conversion, so missing cells are never
                        // passed to ConvertToDouble and cannot raise a FormatException.
                        if ( !data.IsMissing( i ) )
                        {
                            absValue = Math.Abs( ConvertToDouble( data[i] ) );
                            if ( absValue > currentMax )
                            {
                                index = i;
                                currentMax = absValue;
                            }
                        }
                    }
                }
                catch ( FormatException e )
                {
                    throw new ColumnConversionException( "NaNMaxAbsIndex", statsFunctionsType, e );
                }
            }

            return index;
        }

        #endregion

        #endregion

        #region MaxAbsValue

        #region Non-NaN
        /// <overloads>
        /// <summary>
        /// Gets the maximum absolute value.
        /// </summary>
        /// </overloads>
        /// <summary>
        /// Gets the maximum absolute value in a <c>double</c> array.
        /// </summary>
        /// <param name="data">The input data.</param>
        /// <returns>The maximum absolute value.</returns>
        public static double MaxAbsValue( double[] data )
        {
            // Unlike MaxAbsIndex, an empty array throws here because no maximum value exists to
            // return.
            if ( data.Length < 1 )
                throw new InvalidArgumentException( "Data must have at least one element." );

            // The loop is seeded with element 0 and starts at 1. If data[0] is NaN the seed stays
            // NaN, because NaN never compares less than a later value.
            double currentMax = Math.Abs( data[0] );
            double absValue;

            for ( int i = 1 ; i < data.Length ; i++ )
            {
                absValue = Math.Abs( data[i] );
                if ( absValue > currentMax )
                {
                    currentMax = absValue;
                }
            }

            return currentMax;
        }


        /// <summary>
        /// Gets the maximum absolute value in an <c>int</c> array.
        /// </summary>
        /// <param name="data">The input data.</param>
        /// <returns>The maximum absolute value.</returns>
        public static double MaxAbsValue( int[] data )
        {
            if ( data.Length < 1 )
                throw new InvalidArgumentException( "Data must have at least one element." );

            // The result is held as int and widened to double only on return. Math.Abs throws on
            // int.MinValue.
            int currentMax = Math.Abs( data[0] );
            int absValue;

            for ( int i = 1 ; i < data.Length ; i++ )
            {
                absValue = Math.Abs( data[i] );
                if ( absValue > currentMax )
                {
                    currentMax = absValue;
                }
            }

            return currentMax;
        }


        /// <summary>
        /// Gets the maximum absolute value in a <see cref="IDFColumn">data frame column</see>.
        /// </summary>
        /// <param name="data">The data frame column.</param>
        /// <returns>The maximum absolute value.</returns>
        public static double MaxAbsValue( IDFColumn data )
        {
            // The emptiness check covers all three column branches, so each can read element 0
            // without a guard.
            if ( data.Count < 1 )
                throw new InvalidArgumentException( "Data must have at least one element." );

            double currentMax;

            if ( data is DFNumericColumn )
            {
                DFNumericColumn column = (DFNumericColumn)data;

                currentMax = Math.Abs( column[0] );
                double absValue;

                for ( int i = 1; i < column.Count; i++ )
                {
                    absValue = Math.Abs( column[i] );
                    if ( absValue > currentMax )
                    {
                        currentMax = absValue;
                    }
                }
            }

            else if ( data is DFIntColumn )
            {
                DFIntColumn column = (DFIntColumn)data;

                int intMax = Math.Abs( column[0] );
                int absValue;

                for ( int i = 1; i < column.Count; i++ )
                {
                    absValue = Math.Abs( column[i] );
                    if ( absValue > intMax )
                    {
                        intMax = absValue;
                    }
                }

                // The int maximum is widened once here, after the loop has finished.
                currentMax = intMax;
            }

            else
            {
                try
                {
                    // The seed conversion sits inside the try so a bad first cell reports through
                    // ColumnConversionException as well.
                    currentMax = Math.Abs( ConvertToDouble( data[0] ) );
                    double absValue;

                    for ( int i = 1; i < data.Count; i++ )
                    {
                        absValue = Math.Abs( ConvertToDouble( data[i] ) );
                        if ( absValue > currentMax )
                        {
                            currentMax = absValue;
                        }
                    }
                }
                catch ( FormatException e )
                {
                    throw new ColumnConversionException( "MaxAbsValue", statsFunctionsType, e );
                }
            }

            return currentMax;
        }
        #endregion

        #region NaN

        /// <overloads>
        /// <summary>
        /// Gets the maximum absolute value of the non-<c>NaN</c> values in an
        /// array-like collection.
        /// </summary>
        /// <remarks>
        /// If all elements are <c>NaN</c>, <c>NaN</c> is returned. An empty
        /// data set causes an exception.
        /// </remarks>
        /// </overloads>
        /// <summary>
        /// Gets the maximum absolute value of the non-<c>NaN</c> values in a
        /// <see cref="DoubleVector">vector</see>.
        /// </summary>
        /// <param name="data">The input data.</param>
        /// <returns>The maximum absolute value.</returns>
        /// <remarks>
        /// If all elements are <c>NaN</c>, <c>NaN</c> is returned. An empty
        /// data set causes an exception.
        /// </remarks>
        public static double NaNMaxAbsValue( DoubleVector data )
        {
            if ( data.Length < 1 )
                throw new InvalidArgumentException( "Data must have at least one element." );

            // Seeding with data[0] may give NaN; the IsNaN(currentMax) test below lets the first
            // non-NaN element replace it, so NaN is returned only when every element is NaN.
            double currentMax = Math.Abs( data[0] );
            double absValue;

            for ( int i = 1 ; i < data.Length ; i++ )
            {
                absValue = Math.Abs( data[i] );
                if ( !Double.IsNaN( absValue ) )
                {
                    // NaN on the left of > is always false, so without the IsNaN check a NaN seed
                    // could never be replaced.
                    if ( Double.IsNaN( currentMax ) || absValue > currentMax )
                    {
                        currentMax = absValue;
                    }
                }
            }

            return currentMax;
        }


        /// <summary>
        /// Gets the maximum absolute value of the non-<c>NaN</c> values in a
        /// <c>double</c> array.
        /// </summary>
        /// <param name="data">The input data.</param>
        /// <returns>The maximum absolute value.</returns>
        /// <remarks>
        /// If all elements are <c>NaN</c>, <c>NaN</c> is returned. An empty
        /// data set causes an exception.
        /// </remarks>
        public static double NaNMaxAbsValue( double[] data )
        {
            if ( data.Length < 1 )
                throw new InvalidArgumentException( "Data must have at least one element." );

            double currentMax = Math.Abs( data[0] );
            double absValue;

            for ( int i = 1 ; i < data.Length ; i++ )
            {
                absValue = Math.Abs( data[i] );
                if ( !double.IsNaN( absValue ) )
                {
                    if ( double.IsNaN( currentMax ) || absValue > currentMax )
                    {
                        currentMax = absValue;
                    }
                }
            }

            return currentMax;
        }


        /// <summary>
        /// Gets the maximum absolute value of the non-<c>NaN</c> values in a
        /// <see cref="IDFColumn">data frame column</see>.
        /// </summary>
        /// <param name="data">The data frame column.</param>
        /// <returns>The maximum absolute value.</returns>
        /// <remarks>
        /// If all elements are missing, <c>NaN</c> is returned. An empty
        /// data set causes an exception.
        /// </remarks>
        public static double NaNMaxAbsValue( IDFColumn data )
        {
            if ( data.Count < 1 )
                throw new InvalidArgumentException( "Data must have at least one element." );

            // This overload seeds with NaN instead of element 0, so the first present value is
            // always accepted and an all-missing column returns NaN.
            double currentMax = double.NaN;
            double absValue;

            if ( data is DFNumericColumn )
            {
                DFNumericColumn column = (DFNumericColumn)data;

                for ( int i = 0; i < column.Count; i++ )
                {
                    if ( !column.IsMissing( i ) )
                    {
                        absValue = Math.Abs( column[i] );
                        if ( double.IsNaN( currentMax ) || absValue > currentMax )
                        {
                            currentMax = absValue;
                        }
                    }
                }
            }

            else if ( data is DFIntColumn )
            {
                DFIntColumn column = (DFIntColumn)data;

                for ( int i = 0; i < column.Count; i++ )
                {
                    if ( !column.IsMissing( i ) )
                    {
                        absValue = Math.Abs( column[i] );
                        if ( double.IsNaN( currentMax ) || absValue > currentMax )
                        {
                            currentMax = absValue;
                        }
                    }
                }
            }

            else
            {
                try
                {
                    for ( int i = 0; i < data.Count; i++ )
                    {
                        if ( !data.IsMissing( i ) )
                        {
                            absValue = Math.Abs( ConvertToDouble( data[i] ) );
                            if ( double.IsNaN( currentMax ) || absValue > currentMax )
                            {
                                currentMax = absValue;
                            }
                        }
                    }
                }
                catch ( FormatException e )
                {
                    throw new ColumnConversionException( "NaNMaxAbsValue", statsFunctionsType, e );
                }
            }

            return currentMax;
        }
        #endregion

        #endregion

        #region MaxIndex

        #region Non-NaN
        /// <overloads>
        /// <summary>
        /// Gets the index of the maximum value.
        /// </summary>
        /// <remarks>
        /// If there are ties (i.e., several occurences of the value), then the
        /// index of the first (or lowest index) of these values is returned. If
        /// an empty data set is given, <c>-1</c> is returned.
        /// </remarks>
        /// </overloads>
        /// <summary>
        /// Gets the index of the maximum value in a <c>double</c> array.
        /// </summary>
        /// <param name="data">The input data.</param>
        /// <returns>The index of the maximum value in the input data.</returns>
        /// <remarks>
        /// If there are ties (i.e., several occurences of the value), then the
        /// index of the first (or lowest index) of these values is returned. If
        /// an empty data set is given, <c>-1</c> is returned.
        /// </remarks>
        public static int MaxIndex( double[] data )
        {
            // A NaN is never greater than the seed, so in this non-NaN variant a NaN element is
            // silently passed over and never selected.
            double currentMax = double.MinValue;
            int index = -1;
            double value;

            for ( int i = 0 ; i < data.Length ; i++ )
            {
                value = data[i];
                if ( value > currentMax )
                {
                    index = i;
                    currentMax = value;
                }
            }

            return index;
        }


        /// <summary>
        /// Gets the index of the maximum value in an <c>int</c> array.
        /// </summary>
        /// <param name="data">The input data.</param>
        /// <returns>The index of the maximum value in the input data.</returns>
        /// <remarks>
        /// If there are ties (i.e., several occurences of the value), then the
        /// index of the first (or lowest index) of these values is returned. If
        /// an empty data set is given, <c>-1</c> is returned.
        /// </remarks>
        public static int MaxIndex( int[] data )
        {
            // The int.MinValue seed with strict > means an array of all int.MinValue returns -1
            // even though it is not empty.
            int currentMax = int.MinValue;
            int index = -1;
            int value;

            for ( int i = 0 ; i < data.Length ; i++ )
            {
                value = data[i];
                if ( value > currentMax )
                {
                    index = i;
                    currentMax = value;
                }
            }

            return index;
        }


        /// <summary>
        /// Gets the index of the maximum value in a <see cref="IDFColumn">data frame column</see>.
        /// </summary>
        /// <param name="data">The data frame column.</param>
        /// <returns>The index of the maximum value in the input data.</returns>
        /// <remarks>
        /// If there are ties (i.e., several occurences of the value), then the
        /// index of the first (or lowest index) of these values is returned. If
        /// an empty data set is given, <c>-1</c> is returned.
        /// </remarks>
        public static int MaxIndex( IDFColumn data )
        {
            int index = -1;

            if ( data is DFNumericColumn )
            {
                DFNumericColumn column = (DFNumericColumn)data;
                double currentMax = double.MinValue;
                double value;

                for ( int i = 0 ; i < column.Count ; i++ )
                {
                    value = column[i];
                    if ( value > currentMax )
                    {
                        index = i;
                        currentMax = value;
                    }
                }
            }

            else if ( data is DFIntColumn )
            {
                DFIntColumn column = (DFIntColumn)data;
                // Same quirk as the int array overload: a column holding only int.MinValue values
                // returns -1.
                int currentMax = int.MinValue;
                int value;

                for ( int i = 0 ; i < column.Count ; i++ )
                {
                    value = column[i];
                    if ( value > currentMax )
                    {
                        index = i;
                        currentMax = value;
                    }
                }
            }

            else
            {
                double currentMax = double.MinValue;
                double value;

                for ( int i = 0 ; i < data.Count ; i++ )
                {
                    // Only the conversion is inside the try, so the comparison stays outside the
                    // FormatException handler.
                    try
                    {
                        value = ConvertToDouble( data[i] );
                    }
                    catch ( FormatException e )
                    {
                        throw new ColumnConversionException( "MaxIndex", statsFunctionsType, e );
                    }

                    if ( value > currentMax )
                    {
                        index = i;
                        currentMax = value;
                    }
                }
            }

            return index;
        }

        #endregion

        #region NaN

        /// <overloads>
        /// <summary>
        /// Gets the index of the maximum value of the non-<c>NaN</c> values in an
        /// array-like collection.
        /// </summary>
        /// <remarks>
        /// If there are ties (i.e., several occurences of the value), then the
        /// index of the first (or lowest index) of these values is returned. If
        /// an empty data set is given, or all elements are <c>NaN</c>, <c>-1</c>
        /// is returned.
        /// </remarks>
        /// </overloads>
        /// <summary>
        /// Gets the index of the maximum value of the non-<c>NaN</c> values in a
        /// <c>double</c> array.
        /// </summary>
        /// <param name="data">The input data.</param>
        /// <returns>The index of the maximum value in the input data.</returns>
        /// <remarks>
        /// If there are ties (i.e., several occurences of the value), then the
        /// index of the first (or lowest index) of these values is returned. If
        /// an empty data set is given, or all elements are <c>NaN</c>, <c>-1</c>
        /// is returned.
        /// </remarks>
        public static int NaNMaxIndex( double[] data )
        {
            double currentMax = double.MinValue;
            int index = -1;
            double value;

            for ( int i = 0 ; i < data.Length ; i++ )
            {
                if ( !Double.IsNaN( data[i] ) )
                {
                    value = data[i];
                    if ( value > currentMax )
                    {
                        index = i;
                        currentMax = value;
                    }
                }
            }

            return index;
        }


        /// <summary>
        /// Gets the index of the maximum value of the non-<c>NaN</c> values in a
        /// <see cref="IDFColumn">data frame column</see>.
        /// </summary>
        /// <param name="data">The data frame column.</param>
        /// <returns>The index of the maximum value in the input data.</returns>
        /// <remarks>
        /// If there are ties (i.e., several occurences of the value), then the
        /// index of the first (or lowest index) of these values is returned. If
        /// an empty data set is given, or all elements are <c>NaN</c>, <c>-1</c>
        /// is returned.
        /// </remarks>
        public static int NaNMaxIndex( IDFColumn data )
        {
            int index = -1;
            // A single double seed is shared by all branches, so int column values are compared
            // after widening to double.
            double value = double.MinValue;

            if ( data is DFNumericColumn )
            {
                DFNumericColumn column = (DFNumericColumn)data;

                for ( int i = 0 ; i < column.Count ; i++ )
                {
                    if ( !column.IsMissing( i ) )
                    {
                        // In numeric columns a non-missing NaN fails > and is never chosen.
                        if ( column[i] > value )
                        {
                            index = i;
                            value = column[i];
                        }
                    }
                }
            }

            else if ( data is DFIntColumn )
            {
                DFIntColumn column = (DFIntColumn)data;

                for ( int i = 0 ; i < column.Count ; i++ )
                {
                    if ( !column.IsMissing( i ) )
                    {
                        if ( column[i] > value )
                        {
                            index = i;
                            value = column[i];
                        }
                    }
                }
            }

            else
            {
                for ( int i = 0; i < data.Count; i++ )
                {
                    if ( !data.IsMissing( i ) )
                    {
                        try
                        {
                            double v = ConvertToDouble( data[i] );
                            if ( v > value )
                            {
                                index = i;
                                value = v;
                            }
                        }
                        catch ( FormatException e )
                        {
                            throw new ColumnConversionException( "NaNMaxIndex", statsFunctionsType, e );
                        }
                    }
                }
            }

            return index;
        }

        #endregion

        #endregion

        #region MaxValue

        #region Non-NaN
        /// <overloads>
        /// <summary>
        /// Gets the maximum value.
        /// </summary>
        /// </overloads>
        /// <summary>
        /// Gets the maximum value in a <c>double</c> array.
        /// </summary>
        /// <param name="data">The input data.</param>
        /// <returns>The maximum value.</returns>
        public static double MaxValue( double[] data )
        {
            if ( data.Length < 1 )
                throw new InvalidArgumentException( "Data must have at least one element." );

            // Seeded with the first element; a NaN in element 0 makes every later > false, so the
            // result stays NaN. That is why this non-NaN variant behaves that way.
            double currentMax = data[0];
            double value;
            for ( int i = 1 ; i < data.Length ; i++ )
            {
                value = data[i];
                if ( value > currentMax )
                {
                    currentMax = value;
                }
            }

            return currentMax;
        }


        /// <summary>
        /// Gets the maximum value in an <c>int</c> array.
        /// </summary>
        /// <param name="data">The input data.</param>
        /// <returns>The maximum value.</returns>
        public static double MaxValue( int[] data )
        {
            if ( data.Length < 1 )
                throw new InvalidArgumentException( "Data must have at least one element." );

            // Returned as double even though the data are int; the widening is exact for every
            // int.
            int currentMax = data[0];
            int value;
            for ( int i = 1 ; i < data.Length ; i++ )
            {
                value = data[i];
                if ( value > currentMax )
                {
                    currentMax = value;
                }
            }

            return currentMax;
        }


        /// <summary>
        /// Gets the maximum value in a <see cref="IDFColumn">data frame column</see>.
        /// </summary>
        /// <param name="data">The data frame column.</param>
        /// <returns>The maximum value.</returns>
        public static double MaxValue( IDFColumn data )
        {
            if ( data.Count < 1 )
                throw new InvalidArgumentException( "Data must have at least one element." );

            double currentMax;

            if ( data is DFNumericColumn )
            {
                DFNumericColumn column = (DFNumericColumn)data;
                currentMax = column[0];

                for ( int i = 1 ; i < column.Count ; i++ )
                {
                    if ( column[i] > currentMax )
                    {
                        currentMax = column[i];
                    }
                }
            }

            else if ( data is DFIntColumn )
            {
                DFIntColumn column = (DFIntColumn)data;
                // An int column value is widened to double on assignment, so currentMax stays
                // double in every branch.
                currentMax = column[0];

                for ( int i = 1 ; i < column.Count ; i++ )
                {
                    if ( column[i] > currentMax )
                    {
                        currentMax = column[i];
                    }
                }
            }

            else
            {
                try
                {
                    // The first conversion is also inside the try, so it wraps a FormatException
                    // the same way later ones do.
                    currentMax = ConvertToDouble( data[0] );

                    double value;
                    for ( int i = 1 ; i < data.Count ; i++ )
                    {
                        value = ConvertToDouble( data[i] );
                        if ( value > currentMax )
                        {
                            currentMax = value;
                        }
                    }
                }
                catch ( FormatException e )
                {
                    throw new ColumnConversionException( "MaxValue", statsFunctionsType, e );
                }
            }

            return currentMax;
        }
        #endregion

        #region NaN

        /// <overloads>
        /// <summary>
        /// Gets the maximum value of the non-<c>NaN</c> values in an
        /// array-like collection.
        /// </summary>
        /// <remarks>
        /// If all elements are <c>NaN</c>, <c>NaN</c> is returned. An empty
        /// data set causes an exception.
        /// </remarks>
        /// </overloads>
        /// <summary>
        /// Gets the maximum value of the non-<c>NaN</c> values in a
        /// <c>double</c> array.
        /// </summary>
        /// <param name="data">The input data.</param>
        /// <returns>The maximum value.</returns>
        /// <remarks>
        /// If all elements are <c>NaN</c>, <c>NaN</c> is returned. An empty
        /// data set causes an exception.
        /// </remarks>
        public static double NaNMaxValue( double[] data )
        {
            if ( data.Length < 1 )
                throw new InvalidArgumentException( "Data must have at least one element." );

            // Seeded with data[0], which may be NaN; the IsNaN(currentMax) test lets the first
            // real value take over.
            double currentMax = data[0];
            double value;

            for ( int i = 1 ; i < data.Length ; i++ )
            {
                value = data[i];
                if ( !double.IsNaN( value ) )
                {
                    if ( double.IsNaN( currentMax ) || value > currentMax )
                    {
                        currentMax = value;
                    }
                }
            }

            return currentMax;
        }


        /// <summary>
        /// Gets the maximum value of the non-<c>NaN</c> values in a
        /// <see cref="IDFColumn">data frame column</see>.
        /// </summary>
        /// <param name="data">The data frame column.</param>
        /// <returns>The maximum value.</returns>
        public static double NaNMaxValue( IDFColumn data )
        {
            if ( data.Count < 1 )
                throw new InvalidArgumentException( "Data must have at least one element." );

            double currentMax;

            if ( data is DFNumericColumn )
            {
                DFNumericColumn column = (DFNumericColumn)data;
                // Seeding with NaN makes an all-missing column return NaN without any special
                // case.
                currentMax = double.NaN;

                for ( int i = 0; i < column.Count; i++ )
                {
                    if ( !column.IsMissing( i ) )
                    {
                        if ( double.IsNaN( currentMax ) || column[i] > currentMax )
                        {
                            currentMax = column[i];
                        }
                    }
                }
            }

            else if ( data is DFIntColumn )
            {
                DFIntColumn column = (DFIntColumn)data;
                currentMax = double.NaN;

                for ( int i = 0; i < column.Count; i++ )
                {
                    if ( !column.IsMissing( i ) )
                    {
                        if ( double.IsNaN( currentMax ) || column[i] > currentMax )
                        {
                            currentMax = column[i];
                        }
                    }
                }
            }

            else
            {
                currentMax = double.NaN;

                try
                {
                    double value;
                    for ( int i = 0; i < data.Count; i++ )
                    {
                        if ( !data.IsMissing( i ) )
                        {
                            value = ConvertToDouble( data[i] );
                            if ( double.IsNaN( currentMax ) || value > currentMax )
                            {
                                currentMax = value;
                            }
                        }
                    }
                }
                catch ( FormatException e )
                {
                    throw new ColumnConversionException( "NaNMaxValue", statsFunctionsType, e );
                }
            }

            return currentMax;
        }
        #endregion

        #endregion

        #region Mean

        #region Non-NaN

        /// <overloads>
        /// <summary>
        /// Calculates the arithmetic mean of a data set.
        /// </summary>
        /// <remarks>
        /// Calculates the arithmetic mean of all elements. If you expect <c>NaN</c>
        /// or missing elements, you should use the appropriate function that takes
        /// that into account, <c>NaNMean</c>.
        /// </remarks>
        /// </overloads>
        /// <summary>
        /// Calculates the arithmetic mean of a <c>double</c> array.
        /// </summary>
        /// <param name="data">The input data.</param>
        /// <returns>The arithmetic mean of the input data.</returns>
        /// <remarks>
        /// Calculates the arithmetic mean of all elements. If you expect <c>NaN</c>
        /// or missing elements, you should use the appropriate function that takes
        /// that into account, <c>NaNMean</c>.
        /// </remarks>
        public static double Mean( double[] data )
        {
            // An empty array gives 0 / 0, which is NaN; there is no exception here, unlike in
            // NaNMean.
            double m = 0;

            for ( int i = 0 ; i < data.Length ; i++ )
                m += data[i];

            return m / data.Length;
        }


        /// <summary>
        /// Calculates the arithmetic mean of an <c>int</c> array.
        /// </summary>
        /// <param name="data">The input data.</param>
        /// <returns>The arithmetic mean of the input data.</returns>
        /// <remarks>
        /// Calculates the arithmetic mean of all elements. If you expect <c>NaN</c>
        /// or missing elements, you should use the appropriate function that takes
        /// that into account, <c>NaNMean</c>.
        /// </remarks>
        public static double Mean( int[] data )
        {
            // Summing into a double means large int arrays do not overflow the way an int
            // accumulator would.
            double m = 0;

            for ( int i = 0 ; i < data.Length ; i++ )
                m += data[i];

            return m / data.Length;
        }


        /// <summary>
        /// Calculates the arithmetic mean of a <see cref="IDFColumn">data frame column</see>.
        /// </summary>
        /// <param name="data">The input data.</param>
        /// <returns>The arithmetic mean of the input data.</returns>
        /// <remarks>
        /// Calculates the arithmetic mean of all elements. If you expect <c>NaN</c>
        /// or missing elements, you should use the appropriate function that takes
        /// that into account, <c>NaNMean</c>.
        /// </remarks>
        public static double Mean( IDFColumn data )
        {
            double m = 0;

            if ( data is DFNumericColumn )
            {
                DFNumericColumn column = (DFNumericColumn)data;

                for ( int i = 0; i < column.Count; i++ )
                    m += column[i];
            }

            else if ( data is DFIntColumn )
            {
                DFIntColumn column = (DFIntColumn)data;

                // This branch adds into a double, like the other overloads, so a column whose sum
                // goes past int.MaxValue does not wrap around.
                double intMean = 0;

                for ( int i = 0; i < column.Count; i++ )
                    intMean += column[i];

                m = intMean;
            }

            else
            {
                try
                {
                    for ( int i = 0; i < data.Count; i++ )
                        m += Convert.ToDouble( data[i] );
                }
                catch ( FormatException e )
                {
                    throw new ColumnConversionException( "Mean", statsFunctionsType, e );
                }
            }

            // An empty column again gives 0 / 0, which is NaN.
            return m / data.Count;
        }

        #endregion

        #region NaN

        /// <overloads>
        /// <summary>
        /// Calculates the arithmetic mean of a data set ignoring <c>NaN</c> values.
        /// </summary>
        /// </overloads>
        /// <summary>
        /// Calculates the arithmetic mean of a <c>double</c> array ignoring
        /// <c>NaN</c> values.
        /// </summary>
        /// <param name="data">The input data.</param>
        /// <returns>The arithmetic mean of the input data.</returns>
        public static double NaNMean( double[] data )
        {
            double m = 0;

            // Despite its name, this counts the values that are not NaN; it is the divisor for the
            // mean.
            int numNaNs = 0;
            for ( int i = 0 ; i < data.Length ; i++ )
            {
                if ( !double.IsNaN( data[i] ) )
                {
                    ++numNaNs;
                    m += data[i];
                }
            }

            // An all-NaN or empty array would otherwise return 0 / 0; it is rejected with an
            // explicit error instead.
            if ( numNaNs == 0 )
                throw new InvalidArgumentException( "Must have at least one " +
                   "non-NaN in the data." );

            return m / numNaNs;
        }


        /// <summary>
        /// Calculates the arithmetic mean of a <see cref="IDFColumn">data frame column</see>
        /// ignoring missing values.
        /// </summary>
        /// <param name="data">The input data.</param>
        /// <returns>The arithmetic mean of the input data.</returns>
        public static double NaNMean( IDFColumn data )
        {
            double m = 0;
            int numNaNs = 0;

            if ( data is DFNumericColumn )
            {
                DFNumericColumn column = (DFNumericColumn)data;

                for ( int i = 0; i < column.Count; i++ )
                {
                    if ( !column.IsMissing( i ) )
                    {
                        ++numNaNs;
                        m += column[i];
                    }
                }
            }

            else if ( data is DFIntColumn )
            {
                DFIntColumn column = (DFIntColumn)data;

                for ( int i = 0; i < column.Count; i++ )
                {
                    if ( !column.IsMissing( i ) )
                    {
                        ++numNaNs;
                        m += column[i];
                    }
                }
            }
            else
            {
                try
                {
                    for ( int i = 0; i < data.Count; i++ )
                    {
                        if ( !data.IsMissing( i ) )
                        {
                            ++numNaNs;
                            m += ConvertToDouble( data[i] );
                        }
                    }
                }
                catch ( FormatException e )
                {
                    throw new ColumnConversionException( "NaNMean", statsFunctionsType, e );
                }
            }

            // The same guard covers all three branches, including an empty column and a column
            // where every value is missing.
            if ( numNaNs == 0 )
                throw new InvalidArgumentException( "Must have at least one " +
                   "value in the data." );

            return m / numNaNs;
        }

        #endregion

        #endregion

        #region GeometericMean
        /// <overloads>
        /// <summary>
        /// Computes the geometric mean of a set of values.
        /// </summary>
        /// </overloads>
        /// <summary>
        /// Computes the geometric mean of a set of values in a 
        /// <see cref="DoubleVector">vector</see>.
        /// </summary>
        /// <param name="data">The input values.</param>
        /// <returns>The geometric mean of the input values.</returns>
        /// <remarks>
        /// All values must be positive.
        /// </remarks>
        public static double GeometricMean( DoubleVector data )
        {
            if ( data.Length == 0 )
                throw new InvalidArgumentException( "GeometricMean requires at least one value in the data." );

            // The product is raised to the power 1/n, for example 2 and 8 give 16^(1/2) = 4. A
            // large data set can overflow or underflow the product before the root is taken.
            return NMathFunctions.Pow( NMathFunctions.Product( data ), 1.0 / data.Length );
        }


        /// <summary>
        /// Computes the geometric mean of a set of values in a <c>double</c> array.
        /// </summary>
        /// <param name="data">The input values.</param>
        /// <returns>The geometric mean of the input values.</returns>
        /// <remarks>
        /// All values must be positive.
        /// </remarks>
        public static double GeometricMean( double[] data )
        {
            if ( data.Length == 0 )
                throw new InvalidArgumentException( "GeometricMean requires at least one value in the data." );

            // The direct product has no logarithms, so a zero gives 0 and a negative product with
            // an even n gives NaN from Math.Pow.
            double product = 1;
            for ( int i = 0; i < data.Length; i++ )
                product *= data[i];

            return Math.Pow( product, 1.0 / data.Length );
        }


        /// <summary>
        /// Computes the geometric mean of a set of values in an <c>int</c> array.
        /// </summary>
        /// <param name="data">The input values.</param>
        /// <returns>The geometric mean of the input values.</returns>
        /// <remarks>
        /// All values must be positive.
        /// </remarks>
        public static double GeometricMean( int[] data )
        {
            if ( data.Length == 0 )
                throw new InvalidArgumentException( "GeometricMean requires at least one value in the data." );

            // The int values are multiplied in double, so an int product cannot overflow, though
            // with enough factors it can reach infinity.
            double product = 1;
            for ( int i = 0; i < data.Length; i++ )
                product *= data[i];

            return Math.Pow( product, 1.0 / data.Length );
        }


        /// <summary>
        /// Computes the geometric mean of a set of values in a 
        /// <see cref="IDFColumn">dataframe column</see>.
        /// </summary>
        /// <param name="data">The input values.</param>
        /// <returns>The geometric mean of the input values.</returns>
        /// <remarks>
        /// All values must be positive.
        /// </remarks>
        public static double GeometricMean( IDFColumn data )
        {
            if ( data.Count == 0 )
                throw new InvalidArgumentException( "GeometricMean requires at least one value in the data." );

            double product = 1;

            if ( data is DFNumericColumn )
            {
                DFNumericColumn column = (DFNumericColumn)data;

                for ( int i = 0; i < column.Count; i++ )
                    product *= column[i];
            }

            else if ( data is DFIntColumn )
            {
                DFIntColumn column = (DFIntColumn)data;

                for ( int i = 0; i < column.Count; i++ )
                    product *= column[i];
            }

            else
            {
                try
                {
                    for ( int i = 0; i < data.Count; i++ )
                        product *= ConvertToDouble( data[i] );
                }
                catch ( FormatException e )
                {
                    throw new ColumnConversionException( "GeometricMean", statsFunctionsType, e );
                }
            }

            // The root is taken over the full Count, so every branch must multiply in exactly
            // Count factors.
            return Math.Pow( product, 1.0 / data.Count );
        }
        #endregion

        #region NaNGeometricMean
        /// <overloads>
        /// <summary>
        /// Computes the geometric mean of the non-<c>NaN</c> values.
        /// </summary>
        /// </overloads>
        /// <summary>
        /// Computes the geometric mean of the non-<c>NaN</c> values in a
        /// <see cref="DoubleVector">vector</see>.
        /// </summary>
        /// <param name="data">The input values.</param>
        /// <returns>The geometric mean of the input values.</returns>
        /// <remarks>
        /// All values must be positive.
        /// </remarks>
        public static double NaNGeometricMean( DoubleVector data )
        {
            // n counts only the non-NaN factors, so the root degree matches the number of values
            // that were multiplied.
            int n = 0;
            double product = 1;

            for ( int i = 0; i < data.Length; i++ )
            {
                if ( !double.IsNaN( data[i] ) )
                {
                    product *= data[i];
                    ++n;
                }
            }

            // With no values the product would stay at 1 and the root of degree 1/0 would be
            // undefined, so the method throws instead.
            if ( n == 0 )
                throw new InvalidArgumentException( "NaNGeometricMean requires at least one non-NaN in the data." );

            return Math.Pow( product, 1.0 / n );
        }


        /// <summary>
        /// Computes the geometric mean of the non-<c>NaN</c> values in a
        /// <c>double</c> array.
        /// </summary>
        /// <param name="data">The input values.</param>
        /// <returns>The geometric mean of the input values.</returns>
        /// <remarks>
        /// All values must be positive.
        /// </remarks>
        public static double NaNGeometricMean( double[] data )
        {
            int n = 0;
            double product = 1;

            for ( int i = 0; i < data.Length; i++ )
            {
                if ( !double.IsNaN( data[i] ) )
                {
                    product *= data[i];
                    ++n;
                }
            }

            if ( n == 0 )
                throw new InvalidArgumentException( "NaNGeometricMean requires at least one non-NaN in the data." );

            return Math.Pow( product, 1.0 / n );
        }


        /// <summary>
        /// Computes the geometric mean of the non-missing values in a
        /// <see cref="IDFColumn">dataframe column</see>.
        /// </summary>
        /// <param name="data">The input values.</param>
        /// <returns>The geometric mean of the input values.</returns>
        /// <remarks>
        /// All values must be positive.
        /// </remarks>
        public static double NaNGeometricMean( IDFColumn data )
        {
            int n = 0;
            double product = 1;

            if ( data is DFNumericColumn )
            {
                DFNumericColumn column = (DFNumericColumn)data;

                for ( int i = 0; i < column.Count; i++ )
                {
                    if ( !column.IsMissing( i ) )
                    {
                        product *= column[i];
                        ++n;
                    }
                }
            }

            else if ( data is DFIntColumn )
            {
                DFIntColumn column = (DFIntColumn)data;

                for ( int i = 0; i < column.Count; i++ )
                {
                    if ( !column.IsMissing( i ) )
                    {
                        product *= column[i];
                        ++n;
                    }
                }
            }

            else
            {
                try
                {
                    for ( int i = 0; i < data.Count; i++ )
                    {
                        if ( !data.IsMissing( i ) )
                        {
                            product *= ConvertToDouble( data[i] );
                            ++n;
                        }
                    }
                }
                catch ( FormatException e )
                {
                    throw new ColumnConversionException( "NaNGeometricMean", statsFunctionsType, e );
                }
            }

            if ( n == 0 )
                throw new InvalidArgumentException( "NaNGeometricMean requires at least one value in the data." );

            return Math.Pow( product, 1.0 / n );
        }
        #endregion

        #region HarmonicMean

        /// <overloads>
        /// <summary>
        /// Computes the harmonic mean of a set of values.
        /// </summary>
        /// </overloads>
        /// <summary>
        /// Computes the harmonic mean of a set of values in a 
        /// <see cref="DoubleVector">vector</see>.
        /// </summary>
        /// <param name="data">The input values.</param>
        /// <returns>The harmonic mean of the input values.</returns>
        /// <remarks>
        /// All values must be positive.
        /// </remarks>
        public static double HarmonicMean( DoubleVector data )
        {
            // 1.0 / data is NMath's elementwise reciprocal. For example 1, 2 and 4 give 3 / (1 +
            // 0.5 + 0.25) = 3 / 1.75, about 1.714. An empty vector returns 0 / 0, which is NaN.
            return data.Length / NMathFunctions.Sum( 1.0 / data );
        }


        /// <summary>
        /// Computes the harmonic mean of a set of values in a <c>double</c> array.
        /// </summary>
        /// <param name="data">The input values.</param>
        /// <returns>The harmonic mean of the input values.</returns>
        /// <remarks>
        /// All values must be positive.
        /// </remarks>
        public static double HarmonicMean( double[] data )
        {
            double sum = 0;

            for ( int i = 0; i < data.Length; i++ )
            {
                // A zero element adds infinity to the sum, so the mean comes out as 0.
                sum += 1 / data[i];
            }

            return data.Length / sum;
        }


        /// <summary>
        /// Computes the harmonic mean of a set of values in an <c>int</c> array.
        /// </summary>
        /// <param name="data">The input values.</param>
        /// <returns>The harmonic mean of the input values.</returns>
        /// <remarks>
        /// All values must be positive.
        /// </remarks>
        public static double HarmonicMean( int[] data )
        {
            double sum = 0;

            for ( int i = 0; i < data.Length; i++ )
            {
                // 1.0 forces floating-point division; with 1 the int division would truncate to 0
                // for every value above 1.
                sum += 1.0 / data[i];
            }

            return data.Length / sum;
        }


        /// <summary>
        /// Computes the harmonic mean of a set of values in a 
        /// <see cref="IDFColumn">dataframe column</see>.
        /// </summary>
        /// <param name="data">The input values.</param>
        /// <returns>The harmonic mean of the input values.</returns>
        /// <remarks>
        /// All values must be positive.
        /// </remarks>
        public static double HarmonicMean( IDFColumn data )
        {
            double sum = 0;

            if ( data is DFNumericColumn )
            {
                DFNumericColumn column = (DFNumericColumn)data;

                for ( int i = 0; i < column.Count; i++ )
                {
                    // The column values are double here, so the integer literal 1 is promoted and
                    // the division is not truncated.
                    sum += 1 / column[i];
                }
            }

            else if ( data is DFIntColumn )
            {
                DFIntColumn column = (DFIntColumn)data;

                for ( int i = 0; i < column.Count; i++ )
                {
                    // Unlike the numeric branch, this one needs 1.0, because column[i] is int and
                    // 1 / column[i] would be integer division.
                    sum += 1.0 / column[i];
                }
            }

            else
            {
                try
                {
                    for ( int i = 0; i < data.Count; i++ )
                    {
                        sum += 1 / ConvertToDouble( data[i] );
                    }
                }
                catch ( FormatException e )
                {
                    throw new ColumnConversionException( "HarmonicMean", statsFunctionsType, e );
                }
            }

            // Divides by the full Count, so every branch must add exactly one reciprocal per
            // element.
            return data.Count / sum;
        }
        #endregion

        #region NaNHarmonicMean

        /// <overloads>
        /// <summary>
        /// Computes the harmonic mean of the non-<c>NaN</c> values.
        /// </summary>
        /// </overloads>
        /// <summary>
        /// Computes the harmonic mean of the non-<c>NaN</c> values in a 
        /// <see cref="DoubleVector">vector</see>.
        /// </summary>
        /// <param name="data">The input values.</param>
        /// <returns>The harmonic mean of the input values.</returns>
        /// <remarks>
        /// All values must be positive.
        /// </remarks>
        public static double NaNHarmonicMean( DoubleVector data )
        {
            double sum = 0;
            int n = 0;

            for ( int i = 0; i < data.Length; i++ )
            {
                if ( !double.IsNaN( data[i] ) )
                {
                    sum += 1 / data[i];
                    ++n;
                }
            }

            // There is no n == 0 guard here, so an all-NaN or empty vector returns 0 / 0, which is
            // NaN, rather than throwing as NaNGeometricMean does.
            return n / sum;
        }


        /// <summary>
        /// Computes the harmonic mean of the non-<c>NaN</c> values in a 
        /// <c>double</c> array.
        /// </summary>
        /// <param name="data">The input values.</param>
        /// <returns>The harmonic mean of the input values.</returns>
        /// <remarks>
        /// All values must be positive.
        /// </remarks>
        public static double NaNHarmonicMean( double[] data )
        {
            double sum = 0;
            int n = 0;

            for ( int i = 0; i < data.Length; i++ )
            {
                if ( !double.IsNaN( data[i] ) )
                {
                    sum += 1 / data[i];
                    ++n;
                }
            }

            return n / sum;
        }


        /// <summary>
        /// Computes the harmonic mean of the non-<c>NaN</c> values in a 
        /// <see cref="IDFColumn">data frame column</see>.
        /// </summary>
        /// <param name="data">The input values.</param>
        /// <returns>The harmonic mean of the input values.</returns>
        /// <remarks>
        /// All values must be positive.
        /// </remarks>
        public static double NaNHarmonicMean( IDFColumn data )
        {
            double sum = 0;
            int n = 0;

            if ( data is DFNumericColumn )
            {
                DFNumericColumn column = (DFNumericColumn)data;

                for ( int i = 0; i < column.Count; i++ )
                {
                    if ( !column.IsMissing( i ) )
                    {
                        sum += 1 / column[i];
                        ++n;
                    }
                }
            }

            else if ( data is DFIntColumn )
            {
                DFIntColumn column = (DFIntColumn)data;

                for ( int i = 0; i < column.Count; i++ )
                {
                    if ( !column.IsMissing( i ) )
                    {
                        // 1.0 is required here for the same reason as in HarmonicMean: it avoids
                        // int division.
                        sum += 1.0 / column[i];
                        ++n;
                    }
                }
            }

            else
            {
                try
                {
                    for ( int i = 0; i < data.Count; i++ )
                    {
                        if ( !data.IsMissing( i ) )
                        {
                            sum += 1 / ConvertToDouble( data[i] );
                            ++n;
                        }
                    }
                }
                catch ( FormatException e )
                {
                    throw new ColumnConversionException( "NaNHarmonicMean", statsFunctionsType, e );
                }
            }

            // With no present values this gives 0 / 0, which is NaN.
            return n / sum;
        }
        #endregion

        #region WeightedMean

        /// <summary>
        /// Computes the weighted mean of a data set.
        /// </summary>
        /// <param name="data">The input values.</param>
        /// <param name="weights">
        /// The weight of the corresponding element in the input data.
        /// </param>
        /// <returns>The weighted mean of the input values.</returns>
        public static double WeightedMean( DoubleVector data, DoubleVector weights )
        {
            // Every data element needs exactly one weight, so lengths are compared before any
            // product is formed.
            if ( data.Length != weights.Length )
            {
                throw new MismatchedSizeException( "Weighted mean", data.Length, weights.Length );
            }

            double sum = 0.0;
            int n = 0;

            // Computes sum(data[i] * weights[i]) / sum(weights). For example data 1 and 3 with
            // weights 1 and 3 give 10 / 4 = 2.5.
            while ( n < data.Length )
            {
                sum = sum + data[n] * weights[n];
                ++n;
            }

            // The weights are not normalized or checked. Weights that add up to zero give an
            // infinite or NaN result, and NaN values are not skipped.
            return sum / NMathFunctions.Sum( weights );
        }
        #endregion
    }

}
