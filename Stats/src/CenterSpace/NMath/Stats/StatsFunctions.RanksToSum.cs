using System;
using System.Collections;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
    public partial class StatsFunctions : NMathFunctions
    {
        #region Ranks

        /// <summary>
        /// Returns one rank per input position, 1-based, so ranks[p] is the rank of data[p]. Ranks
        /// follow the chosen order. Equal values share the lowest rank of their run, and the next
        /// distinct value keeps its positional rank. Example: {5, 3, 5} ascending gives {2, 1, 2}.
        /// An empty array yields an empty result.
        /// </summary>
        public static int[] Ranks(int[] data, SortingType order)
        {
            int tmp;
            int i;
            int k;
            int mask = 0;
            // The sort below swaps values in place, so it works on a copy and the caller's array
            // is left unchanged.
            int[] dataC = new int[data.Length];
            Array.Copy( data, dataC, data.Length );

            // result starts as the identity permutation. It is swapped in step with dataC, so when
            // the sort ends result[pos] holds the original index of the value now at sorted
            // position pos.
            int[] result = new int[dataC.Length];
            for ( int cnt = 0; cnt < result.Length; ++cnt )
            {
                result[cnt] = cnt;
            }

            // No need to do anything for just one element
            if ( data.Length == 1 )
            {
                return new int[1] { 1 };
            }

            // Set mask to round par ceiling of log(nx)wrt base nRounds
            // nRounds = log2(some power of 2) (for clarity of exposition)
            mask = (int)Math.Pow( 2, Math.Ceiling( Math.Log( dataC.Length ) /
                              LogOfTwo ) );

            // Loop through Rounds
            do
            {
                // k restarts at the top power of two every round and is halved toward mask. Each
                // inner pass compares a different stride within the same round.
                k = (int)(Math.Pow( 2, Math.Ceiling( Math.Log( dataC.Length ) / LogOfTwo ) ));
                int iFirstInNextPartition = 0;
                // The first pass of a round compares elements exactly mask apart. Later passes use
                // the stride k - mask.
                int iThisPartitionSize = mask;

                // Loop through Partitions within Rounds
                while ( true )
                {
                    // Pass through elements within partitions (actually through all
                    // elements until element in next partition is reached)
                    for ( i = 0; i < dataC.Length - iThisPartitionSize; ++i )
                    {
                        // Only deal with elements that are in the partition
                        if ( ((i + 1) & mask) == iFirstInNextPartition )
                        {
                            // Exchange if they are out of order
                            if ( dataC[i] > dataC[i + iThisPartitionSize] )
                            {
                                // Swap elements in data
                                tmp = dataC[i];
                                // This swap must be matched exactly by the swap of result below.
                                // If the two drift apart, result stops pointing at the original
                                // positions.
                                dataC[i] = dataC[i + iThisPartitionSize];
                                dataC[i + iThisPartitionSize] = tmp;

                                // Swap elements in result
                                tmp = result[i];
                                result[i] = result[i + iThisPartitionSize];
                                result[i + iThisPartitionSize] = tmp;
                            }
                        }
                    }

                    // The round ends when k has been halved down to mask. This check comes before
                    // the stride is recomputed, so the pass at stride mask always runs first.
                    if ( k == mask ) break;
                    // With 5 elements and mask 4, the first pass uses stride 4 and compares 0 with
                    // 4. Then k = 8 gives stride 8 - 4 = 4 with the opposite bit selection, and k
                    // drops to 4, which ends the round.
                    iThisPartitionSize = k - mask;
                    k = k / 2;
                    iFirstInNextPartition = mask;
                }

                // Halving mask gives the next round. The last round uses mask 1, which compares
                // neighbouring positions.
                mask = mask / 2;                          // get next mask
            }
            while ( mask > 0 );                       // last round mask = 1

            // Reversing the permutation before ranks are assigned makes the largest value get rank
            // 1 in descending order. The tie pass below still sees equal values as adjacent,
            // because reversal keeps runs together.
            if ( order == SortingType.Descending )
                Array.Reverse( result );

            // Once we have sorted the data we have to
            // change the indexes stored in result to the
            // actual ranks.
            int[] ranks = new int[result.Length];

            // This inverts the permutation. The element at sorted position i came from index
            // result[i], so that index gets rank i + 1.
            for ( i = 0; i < result.Length; i++ )
            {
                // Example: data {5, 3, 5} sorted ascending gives result {1, 0, 2}. That sets
                // ranks[1] = 1, ranks[0] = 2 and ranks[2] = 3 before ties are handled.
                ranks[result[i]] = i + 1;
            }

            // Check for ties in the ranks and give tied elements the same rank
            for ( i = 0; i < result.Length - 1; i++ )
            {
                // Values are read from the original data through result. This works because equal
                // values sit in a contiguous run of sorted positions.
                double num = data[result[i]];
                for ( int j = i + 1; j < result.Length; j++ )
                {
                    // The scan stops at the first different value. Every later member of a run
                    // copies the rank of the run's first member. With {5, 3, 5}, ranks[2] becomes
                    // ranks[0] = 2.
                    if ( num != data[result[j]] )
                        break;
                    else
                        ranks[result[j]] = ranks[result[i]];
                }
            }
            return ranks;
        }

        /// <summary>
        /// Same ranking as the int[] overload, chosen by the column's runtime type. Numeric, int
        /// and string columns are sorted on a clone. Any other column is copied into an IComparable
        /// array. The rank rule is the same: 1-based, and ties share the lowest rank of their run.
        /// </summary>
        public static int[] Ranks(IDFColumn data, SortingType order)
        {
            int[] ranks = null;

            if ( data is DFNumericColumn )
            {
                int i;
                int k;
                int mask = 0;
                int iFirstInNextPartition;
                int iThisPartitionSize;

                // Make a clone as we will be modifying the data
                DFNumericColumn dataC = (DFNumericColumn)data.Clone();

                int[] result = new int[dataC.Count];
                for ( int cnt = 0; cnt < result.Length; ++cnt )
                {
                    result[cnt] = cnt;
                }

                // No need to do anything for just one element
                if ( dataC.Count == 1 )
                {
                    // A single element always has rank 1.
                    return new int[1] { 1 };
                }

                // Same power-of-two start as the int[] overload. For 5 rows, mask is 8.
                mask = (int)Math.Pow( 2, Math.Ceiling( Math.Log( dataC.Count ) /
                                 LogOfTwo ) );
                // Loop through Rounds
                do
                {
                    k = (int)(Math.Pow( 2, Math.Ceiling( Math.Log( dataC.Count ) / LogOfTwo ) ));
                    iFirstInNextPartition = 0;
                    iThisPartitionSize = mask;

                    // Loop through Partitions within Rounds
                    while ( true )
                    {
                        // Pass through elements within partitions (actually through all
                        // elements until element in next partition is reached)
                        for ( i = 0; i < dataC.Count - iThisPartitionSize; i++ )
                        {
                            // Only deal with elements that are in the partition
                            if ( ((i + 1) & mask) == iFirstInNextPartition )
                            {
                                // Exchange if they are out of order
                                if ( dataC[i] > dataC[i + iThisPartitionSize] )
                                {
                                    // Swap elements in data
                                    double tmp = dataC[i];
                                    dataC[i] = dataC[i + iThisPartitionSize];
                                    dataC[i + iThisPartitionSize] = tmp;

                                    // Swap elements in result
                                    int tmp1 = result[i];
                                    result[i] = result[i + iThisPartitionSize];
                                    result[i + iThisPartitionSize] = tmp1;
                                }
                            }
                        }

                        // The round ends when the stride counter k has come down to mask. This
                        // check must stay ahead of the stride update.
                        if ( k == mask ) break;

                        iThisPartitionSize = k - mask;
                        k = k / 2;
                        iFirstInNextPartition = mask;
                    }

                    mask = mask / 2;                          // get next mask
                }
                while ( mask > 0 );                       // last round mask = 1

                // Reversing before rank assignment gives the largest value rank 1 when the order
                // is descending.
                if ( order == SortingType.Descending )
                    Array.Reverse( result );

                // Once we have sorted the data we have to
                // change the indexes stored in result to the
                // actual ranks.
                ranks = new int[result.Length];

                // Converts the sorted-position permutation into per-row ranks: row result[i] gets
                // rank i + 1.
                for ( i = 0; i < result.Length; i++ )
                {
                    ranks[result[i]] = i + 1;
                }

                // Check for ties in the ranks and give tied elements the same rank
                for ( i = 0; i < result.Length - 1; i++ )
                {
                    // The comparison is made on the original column values, read through result,
                    // as doubles. Only adjacent sorted rows can be equal, so the scan can stop at
                    // the first difference.
                    double num = (double)data[result[i]];
                    for ( int j = i + 1; j < result.Length; j++ )
                    {
                        if ( num != (double)data[result[j]] )
                            break;
                        else
                            ranks[result[j]] = ranks[result[i]];
                    }
                }
            }
            else if ( data is DFIntColumn )
            {
                int i;
                int k;
                int mask = 0;
                int iFirstInNextPartition;
                int iThisPartitionSize;

                // Make a clone as we will be modifying the data
                DFIntColumn dataC = (DFIntColumn)data.Clone();

                int[] result = new int[dataC.Count];
                for ( int cnt = 0; cnt < result.Length; ++cnt )
                {
                    result[cnt] = cnt;
                }

                // No need to do anything for just one element
                if ( dataC.Count == 1 )
                {
                    return new int[1] { 1 };
                }
                // The smallest power of two not below the row count. For example, 5 rows give 8.
                mask = (int)Math.Pow( 2, Math.Ceiling( Math.Log( dataC.Count ) / LogOfTwo ) );

                // Loop through Rounds
                do
                {
                    k = (int)(Math.Pow( 2, Math.Ceiling( Math.Log( dataC.Count ) / LogOfTwo ) ));
                    iFirstInNextPartition = 0;
                    iThisPartitionSize = mask;

                    // Loop through Partitions within Rounds
                    while ( true )
                    {
                        // Pass through elements within partitions (actually through all
                        // elements until element in next partition is reached)
                        for ( i = 0; i < dataC.Count - iThisPartitionSize; i++ )
                        {
                            // Only deal with elements that are in the partition
                            if ( ((i + 1) & mask) == iFirstInNextPartition )
                            {
                                // Exchange if they are out of order
                                if ( dataC[i] > dataC[i + iThisPartitionSize] )
                                {
                                    // Swap elements in data
                                    int tmp2 = dataC[i];
                                    dataC[i] = dataC[i + iThisPartitionSize];
                                    dataC[i + iThisPartitionSize] = tmp2;

                                    // Swap elements in result
                                    int tmp1 = result[i];
                                    result[i] = result[i + iThisPartitionSize];
                                    result[i + iThisPartitionSize] = tmp1;
                                }
                            }
                        }

                        // The round ends once the stride counter k has come down to mask.
                        if ( k == mask ) break;

                        iThisPartitionSize = k - mask;
                        k = k / 2;
                        iFirstInNextPartition = mask;
                    }

                    mask = mask / 2;                          // get next mask
                }
                while ( mask > 0 );                       // last round mask = 1

                // Descending order is produced by reversing the ascending permutation before ranks
                // are assigned.
                if ( order == SortingType.Descending )
                    Array.Reverse( result );

                // Once we have sorted the data we have to
                // change the indexes stored in result to the
                // actual ranks.
                ranks = new int[result.Length];

                for ( i = 0; i < result.Length; i++ )
                {
                    ranks[result[i]] = i + 1;
                }

                // Check for ties in the ranks and give tied elements the same rank
                for ( i = 0; i < result.Length - 1; i++ )
                {
                    // Tied int values share the rank of the first row in their run.
                    int num = (int)data[result[i]];
                    for ( int j = i + 1; j < result.Length; j++ )
                    {
                        if ( num != (int)data[result[j]] )
                            break;
                        else
                            ranks[result[j]] = ranks[result[i]];
                    }
                }
            }
            else if ( data is DFStringColumn )
            {
                int i;
                int k;
                int mask = 0;
                int iFirstInNextPartition;
                int iThisPartitionSize;

                // Make a clone as we will be modifying the data
                DFStringColumn dataC = (DFStringColumn)data.Clone();

                int[] result = new int[dataC.Count];
                for ( int cnt = 0; cnt < result.Length; ++cnt )
                {
                    result[cnt] = cnt;
                }

                // No need to do anything for just one element
                if ( dataC.Count == 1 )
                {
                    return new int[1] { 1 };
                }

                mask = (int)Math.Pow( 2, Math.Ceiling( Math.Log( dataC.Count ) /
                                    LogOfTwo ) );
                // Loop through Rounds
                do
                {
                    k = (int)(Math.Pow( 2, Math.Ceiling( Math.Log( dataC.Count ) / LogOfTwo ) ));
                    iFirstInNextPartition = 0;
                    iThisPartitionSize = mask;

                    // Loop through Partitions within Rounds
                    while ( true )
                    {
                        // Pass through elements within partitions (actually through all
                        // elements until element in next partition is reached)
                        for ( i = 0; i < dataC.Count - iThisPartitionSize; i++ )
                        {
                            // Only deal with elements that are in the partition
                            if ( ((i + 1) & mask) == iFirstInNextPartition )
                            {
                                // Exchange if they are out of order
                                if ( dataC[i].CompareTo( dataC[i + iThisPartitionSize] ) > 0 )
                                {
                                    // Swap elements in data
                                    string tmp2 = dataC[i];
                                    dataC[i] = dataC[i + iThisPartitionSize];
                                    dataC[i + iThisPartitionSize] = tmp2;

                                    // Swap elements in result
                                    int tmp1 = result[i];
                                    result[i] = result[i + iThisPartitionSize];
                                    result[i + iThisPartitionSize] = tmp1;
                                }
                            }
                        }

                        if ( k == mask ) break;

                        iThisPartitionSize = k - mask;
                        k = k / 2;
                        iFirstInNextPartition = mask;
                    }

                    mask = mask / 2;                          // get next mask
                }
                while ( mask > 0 );                       // last round mask = 1

                if ( order == SortingType.Descending )
                    Array.Reverse( result );

                // Once we have sorted the data we have to
                // change the indexes stored in result to the
                // actual ranks.
                ranks = new int[result.Length];

                for ( i = 0; i < result.Length; i++ )
                {
                    ranks[result[i]] = i + 1;
                }

                // Check for ties in the ranks and give tied elements the same rank
                for ( i = 0; i < result.Length - 1; i++ )
                {
                    // String != compares contents, so equal texts at adjacent sorted positions
                    // share a rank.
                    string num = (string)data[result[i]];
                    for ( int j = i + 1; j < result.Length; j++ )
                    {
                        if ( num != (string)data[result[j]] )
                            break;
                        else
                            ranks[result[j]] = ranks[result[i]];
                    }
                }
            }
            else
            {
                int k;
                int mask = 0;
                int iFirstInNextPartition;
                int iThisPartitionSize;

                // Make a clone as we will be modifying the data
                IComparable[] dataC = new IComparable[data.Count];
                try
                {
                    for ( int cnt = 0; cnt < data.Count; ++cnt )
                    {
                        dataC[cnt] = (IComparable)(data[cnt]);
                    }
                }
                catch( InvalidCastException )
                {
                    throw new NMathException("Method requires sorting which can only be performed on objects implementing IComparable.");
                }

                int[] result = new int[dataC.Length];
                for ( int counter = 0; counter < result.Length; ++counter )
                {
                    result[counter] = counter;
                }

                // No need to do anything for just one element
                if ( data.Count == 1 )
                {
                    return new int[1] { 1 };
                }

                // The smallest power of two not below the element count, as in the typed branches.
                mask = (int)Math.Pow( 2, Math.Ceiling( Math.Log( dataC.Length ) /
                                 LogOfTwo ) );

                // FormatException raised while comparing elements during the sort or the rank pass
                // is rethrown as a ColumnConversionException naming Ranks.
                try
                {
                    // Loop through Rounds
                    do
                    {
                        k = (int)(Math.Pow( 2, Math.Ceiling( Math.Log( dataC.Length ) / LogOfTwo ) ));
                        iFirstInNextPartition = 0;
                        iThisPartitionSize = mask;

                        // Loop through Partitions within Rounds
                        while ( true )
                        {
                            // Pass through elements within partitions (actually through all
                            // elements until element in next partition is reached)
                            for ( int i = 0; i < dataC.Length - iThisPartitionSize; ++i )
                            {
                                // Only deal with elements that are in the partition
                                if ( ((i + 1) & mask) == iFirstInNextPartition )
                                {
                                    // Exchange if they are out of order
                                    if ( dataC[i].CompareTo( dataC[i + iThisPartitionSize] ) > 0 )
                                    {
                                        // Swap elements in data
                                        IComparable tmp2 = dataC[i];
                                        dataC[i] = dataC[i + iThisPartitionSize];
                                        dataC[i + iThisPartitionSize] = tmp2;

                                        // Swap elements in result
                                        int tmp1 = result[i];
                                        result[i] = result[i + iThisPartitionSize];
                                        result[i + iThisPartitionSize] = tmp1;
                                    }
                                }
                            }

                            if ( k == mask ) break;

                            iThisPartitionSize = k - mask;
                            k = k / 2;
                            iFirstInNextPartition = mask;
                        }

                        mask = mask / 2;                          // get next mask
                    }
                    while ( mask > 0 );                       // last round mask = 1

                    // Reversal before rank assignment makes the largest element rank 1 for
                    // descending order.
                    if ( order == SortingType.Descending )
                        Array.Reverse( result );

                    // Once we have sorted the data we have to
                    // change the indexes stored in result to the
                    // actual ranks.
                    ranks = new int[result.Length];

                    for ( int i = 0; i < result.Length; i++ )
                    {
                        ranks[result[i]] = i + 1;
                    }

                    // Check for ties in the ranks and give tied elements the same rank
                    for ( int i = 0; i < result.Length - 1; i++ )
                    {
                        // The run test compares the IComparable values with object.Equals, read
                        // through result from the original column.
                        IComparable num = (IComparable)data[result[i]];
                        for ( int j = i + 1; j < result.Length; j++ )
                        {
                            if ( !object.Equals( num, data[result[j]] ) )
                                break;
                            else
                                ranks[result[j]] = ranks[result[i]];
                        }
                    }
                }
                catch( FormatException ex )
                {
                    throw new ColumnConversionException( "Ranks", statsFunctionsType, ex );
                }
            }
            return ranks;
        }

        /// <summary>
        /// Uses the library-wide default order from StatsSettings.Sorting.
        /// </summary>
        public static int[] Ranks(DoubleVector data)
        {
            return Ranks(data, StatsSettings.Sorting);
        }

        public static int[] Ranks(double[] data)
        {
            return Ranks(data, StatsSettings.Sorting);
        }

        public static int[] Ranks(int[] data)
        {
            return Ranks(data, StatsSettings.Sorting);
        }

        /// <summary>
        /// Uses the library-wide default order from StatsSettings.Sorting.
        /// </summary>
        public static int[] Ranks(IDFColumn data)
        {
            return Ranks(data, StatsSettings.Sorting);
        }
        #endregion

        #region RMS

        /// <summary>
        /// Compute the root mean square.
        /// </summary>
        public static double RMS(DoubleVector data)
        {
            // The squares accumulate in double. An empty vector gives 0 / 0, so the result is NaN
            // rather than an exception.
            double sumSq = 0.0;
            for ( int i = 0; i < data.Length; ++i )
            {
                sumSq = sumSq + data[i] * data[i];
            }
            // Example: {3, 4} gives sqrt((9 + 16) / 2), which is about 3.536.
            return Math.Sqrt( sumSq / data.Length );
        }

        /// <summary>
        /// Compute the root mean square.
        /// </summary>
        public static double RMS(double[] data)
        {
            double sumSq = 0.0;
            for ( int i = 0; i < data.Length; ++i )
            {
                sumSq = sumSq + data[i] * data[i];
            }
            // The sum is divided by the element count, so an empty array yields NaN.
            return Math.Sqrt( sumSq / data.Length );
        }

        /// <summary>
        /// Compute the root mean square.
        /// </summary>
        public static double RMS(int[] data)
        {
            // The sum is held in double, and each square is computed in double before it
            // is added.
            double sumSq = 0.0;
            for ( int i = 0; i < data.Length; ++i )
            {
                sumSq = sumSq + (double)data[i] * data[i];
            }
            return Math.Sqrt( sumSq / data.Length );
        }

        /// <summary>
        /// Compute the root mean square.
        /// </summary>
        public static double RMS(IDFColumn data)
        {
            // result accumulates the sum of squares across all three branches before the single
            // square root at the end.
            double result = 0.0;
            if ( data is DFNumericColumn )
            {
                DFNumericColumn cast = (DFNumericColumn)data;
                for ( int i = 0; i < cast.Count; i++ )
                {
                    result += cast[i] * cast[i];
                }
            }
            else if ( data is DFIntColumn )
            {
                DFIntColumn cast = (DFIntColumn)data;
                for ( int i = 0; i < cast.Count; i++ )
                {
                    // Each int value is squared as a double before it is added to the double sum.
                    result += (double)cast[i] * cast[i];
                }
            }
            else
            {
                try
                {
                    // For other column types every element goes through ConvertToDouble. A
                    // FormatException is rethrown as a ColumnConversionException naming RMS.
                    for ( int i = 0; i < data.Count; i++ )
                    {
                        double item = ConvertToDouble(data[i]);
                        result += item * item;
                    }
                }
                catch( FormatException ex )
                {
                    throw new ColumnConversionException( "RMS", statsFunctionsType, ex );
                }
            }
            // This divides by data.Count, so it gives NaN for an empty column.
            return Math.Sqrt( result / data.Count );
        }

        #endregion

        #region Skewness

        /// <summary>
        /// Compute skewness of the data.
        /// </summary>
        /// <remarks>
        /// Skewness is a measure of asymmetry of a data set.  Negative skew
        /// is interpreted as a shift to the left, while positive skew is
        /// interpreted as a shift to the right.  The skew of a normal
        /// distribution is zero.
        /// </remarks>
        /// <param name="data">A DoubleVector.</param>
        /// <returns>A double precision number containing the data skewness.</returns>
        /// <seealso cref="StatsSettings.Bias"/>
        public static double Skewness(DoubleVector data)
        {
            // Uses the library-wide default bias setting from StatsSettings.Bias.
            return Skewness(data, StatsSettings.Bias);
        }

        /// <summary>
        /// Compute skewness of the data.
        /// </summary>
        /// <remarks>
        /// Skewness is a measure of asymmetry of a data set.  Negative skew
        /// is interpreted as a shift to the left, while positive skew is
        /// interpreted as a shift to the right.  The skew of a normal
        /// distribution is zero.
        /// </remarks>
        /// <param name="data">An array of doubles.</param>
        /// <returns>A double precision number containing the data skewness.</returns>
        /// <seealso cref="StatsSettings.Bias"/>
        public static double Skewness(double[] data)
        {
            return Skewness(data, StatsSettings.Bias);
        }

        /// <summary>
        /// Compute skewness of the data.
        /// </summary>
        /// <remarks>
        /// Skewness is a measure of asymmetry of a data set.  Negative skew
        /// is interpreted as a shift to the left, while positive skew is
        /// interpreted as a shift to the right.  The skew of a normal
        /// distribution is zero.
        /// </remarks>
        /// <param name="data">An array of integers.</param>
        /// <returns>A double precision number containing the data skewness.</returns>
        /// <seealso cref="StatsSettings.Bias"/>
        public static double Skewness(int[] data)
        {
            return Skewness(data, StatsSettings.Bias);
        }

        /// <summary>
        /// Compute skewness of the data.
        /// </summary>
        /// <remarks>
        /// Skewness is a measure of asymmetry of a data set.  Negative skew
        /// is interpreted as a shift to the left, while positive skew is
        /// interpreted as a shift to the right.  The skew of a normal
        /// distribution is zero.
        /// </remarks>
        /// <param name="data">An IDFColumn.</param>
        /// <returns>A double precision number containing the data skewness.</returns>
        /// <seealso cref="StatsSettings.Bias"/>
        public static double Skewness(IDFColumn data)
        {
            return Skewness(data, StatsSettings.Bias);
        }

        /// <summary>
        /// Compute skewness of the data.
        /// </summary>
        /// <remarks>
        /// Skewness is a measure of asymmetry of a data set.  Negative skew
        /// is interpreted as a shift to the left, while positive skew is
        /// interpreted as a shift to the right.  The skew of a normal
        /// distribution is zero.
        /// <para>
        /// This function ignores all NaN (Not a Number) values in <paramref name="data"/>.
        /// It produces a result based on the remaining values and the number
        /// of non-NaN elements.  If <paramref name="data"/> contains
        /// all non-NaN values it is equivalent to the non-NaN Skewness function.
        /// </para></remarks>
        /// <param name="data">A DoubleVector.</param>
        /// <returns>A double precision number containing the data skewness.</returns>
        /// <seealso cref="Skewness"/>
        /// <seealso cref="StatsSettings.Bias"/>
        public static double NaNSkewness(DoubleVector data)
        {
            return NaNSkewness(data, StatsSettings.Bias);
        }

        /// <summary>
        /// Compute skewness of the data ignoring NaN values.
        /// </summary>
        /// <remarks>
        /// <para>
        /// This function ignores all NaN (Not a Number) values in <paramref name="data"/>.
        /// It produces a result based on the remaining values and the number
        /// of non-NaN elements.  If <paramref name="data"/> contains
        /// all non-NaN values it is equivalent to the non-NaN Skewness function.
        /// </para><para>
        /// Skewness is a measure of asymmetry of a data set.  Negative skew
        /// is interpreted as a shift to the left, while positive skew is
        /// interpreted as a shift to the right.  The skew of a normal
        /// distribution is zero.
        /// </para></remarks>
        /// <param name="data">An array of doubles.</param>
        /// <returns>A double precision number containing the data skewness.</returns>
        /// <seealso cref="Skewness"/>
        /// <seealso cref="StatsSettings.Bias"/>
        public static double NaNSkewness(double[] data)
        {
            return NaNSkewness(data, StatsSettings.Bias);
        }

        /// <summary>
        /// Compute skewness of the data ignoring NaN values.
        /// </summary>
        /// <remarks>
        /// <para>
        /// This function ignores all NaN (Not a Number) values in <paramref name="data"/>.
        /// It produces a result based on the remaining values and the number
        /// of non-NaN elements.  If <paramref name="data"/> contains
        /// all non-NaN values it is equivalent to the non-NaN Skewness function.
        /// </para><para>
        /// Skewness is a measure of asymmetry of a data set.  Negative skew
        /// is interpreted as a shift to the left, while positive skew is
        /// interpreted as a shift to the right.  The skew of a normal
        /// distribution is zero.
        /// </para></remarks>
        /// <param name="data">An IDFColumn.</param>
        /// <returns>A double precision number containing the data skewness.</returns>
        /// <seealso cref="Skewness"/>
        /// <seealso cref="StatsSettings.Bias"/>
        public static double NaNSkewness(IDFColumn data)
        {
            return NaNSkewness(data, StatsSettings.Bias);
        }

        /// <summary>
        /// Compute skewness of the data.
        /// </summary>
        /// <remarks>
        /// Skewness is a measure of asymmetry of a data set.  Negative skew
        /// is interpreted as a shift to the left, while positive skew is
        /// interpreted as a shift to the right.  The skew of a normal
        /// distribution is zero.
        /// </remarks>
        /// <param name="data">A DoubleVector.</param>
        /// <param name="type">A BiasType value.</param>
        /// <returns>A double precision number containing the data skewness.</returns>
        public static double Skewness(DoubleVector data, BiasType type)
        {
            // At least three elements are required because the unbiased factor divides by (n -
            // 1)(n - 2), which is zero for n = 2.
            if ( data.Length < 3 )
            {
                throw new InvalidArgumentException( "Skewness requires at least three elements." );
            }
            double sum = 0;
            for ( int i = 0; i < data.Length; ++i )
            {
                sum = sum + data[i];
            }
            // The mean is found in a separate first pass, so the central moments below use the
            // exact mean rather than a running estimate.
            double mean = sum / data.Length;

            double SS = 0.0;
            double pow3 = 0.0;
            for ( int i = 0; i < data.Length; i++ )
            {
                double diff = data[i] - mean;
                SS = SS + diff * diff;
                // pow3 is the sum of cubed deviations. Its sign gives the direction of the skew.
                pow3 = pow3 + Math.Pow( diff, 3 );
            }
            double varBiased;
            // Biased divides the sum of squares by n. Any other BiasType value takes the n - 1
            // branch.
            if ( type == BiasType.Biased )
            {
                varBiased = SS / data.Length;
            }
            else
            {
                varBiased = SS / (data.Length - 1);
            }
            // If every value is equal, both SS and pow3 are 0, so this is 0 / 0 and the result is
            // NaN.
            double result = pow3 / Math.Pow( Math.Sqrt( varBiased ), 3 );

            double mlen = data.Length;
            // Example: {1, 2, 6} has mean 3, deviations -2, -1 and 3, SS = 14 and pow3 = 18.
            // Unbiased: the variance is 7, and 18 / 7^1.5 is about 0.972; times 3 / (2 * 1) this
            // gives about 1.458.
            if ( type == BiasType.Unbiased )
            {
                return (mlen / ((mlen - 1.0) * (mlen - 2.0))) * result;
            }
            else
            {
                // Example: for {1, 2, 6} the biased variance is 14 / 3, and 18 / (14/3)^1.5 is
                // about 1.786; divided by 3 this gives about 0.595. This equals m3 / m2^1.5.
                return result / mlen;
            }
        }

        /// <summary>
        /// Compute skewness of the data.
        /// </summary>
        /// <remarks>
        /// Skewness is a measure of asymmetry of a data set.  Negative skew
        /// is interpreted as a shift to the left, while positive skew is
        /// interpreted as a shift to the right.  The skew of a normal
        /// distribution is zero.
        /// </remarks>
        /// <param name="data">An array of doubles.</param>
        /// <param name="type">A BiasType value.</param>
        /// <returns>A double precision number containing the data skewness.</returns>
        public static double Skewness(double[] data, BiasType type)
        {
            // Three elements are required so that the (n - 2) factor below is never zero.
            if ( data.Length < 3 )
            {
                throw new InvalidArgumentException( "Skewness requires at least three elements." );
            }
            double sum = 0;
            for ( int i = 0; i < data.Length; ++i )
            {
                sum = sum + data[i];
            }
            double mean = sum / data.Length;

            double SS = 0.0;
            double pow3 = 0.0;
            for ( int i = 0; i < data.Length; i++ )
            {
                double diff = data[i] - mean;
                SS = SS + diff * diff;
                pow3 = pow3 + Math.Pow( diff, 3 );
            }
            double varBiased;
            if ( type == BiasType.Biased )
            {
                varBiased = SS / data.Length;
            }
            else
            {
                varBiased = SS / (data.Length - 1);
            }
            // Constant input makes this 0 / 0, which is NaN.
            double result = pow3 / Math.Pow( Math.Sqrt( varBiased ), 3 );

            double mlen = data.Length;
            if ( type == BiasType.Unbiased )
            {
                // The unbiased factor is n / ((n - 1)(n - 2)). For n = 3 it is 1.5.
                return (mlen / ((mlen - 1.0) * (mlen - 2.0))) * result;
            }
            else
            {
                return result / mlen;
            }
        }

        /// <summary>
        /// Compute skewness of the data.
        /// </summary>
        /// <remarks>
        /// Skewness is a measure of asymmetry of a data set.  Negative skew
        /// is interpreted as a shift to the left, while positive skew is
        /// interpreted as a shift to the right.  The skew of a normal
        /// distribution is zero.
        /// </remarks>
        /// <param name="data">An array of integers.</param>
        /// <param name="type">A BiasType value.</param>
        /// <returns>A double precision number containing the data skewness.</returns>
        public static double Skewness(int[] data, BiasType type)
        {
            // Three elements are required so that the (n - 2) factor below is never zero.
            if ( data.Length < 3 )
            {
                throw new InvalidArgumentException( "Skewness requires at least three elements." );
            }
            double sum = 0;
            for ( int i = 0; i < data.Length; ++i )
            {
                sum = sum + data[i];
            }
            double mean = sum / data.Length;

            double SS = 0.0;
            double pow3 = 0.0;
            for ( int i = 0; i < data.Length; i++ )
            {
                // The int values are promoted to double before the mean is subtracted, so the
                // moments are fractional.
                double diff = data[i] - mean;
                SS = SS + diff * diff;
                pow3 = pow3 + Math.Pow( diff, 3 );
            }
            double varBiased;
            if ( type == BiasType.Biased )
            {
                varBiased = SS / data.Length;
            }
            else
            {
                varBiased = SS / (data.Length - 1);
            }
            double result = pow3 / Math.Pow( Math.Sqrt( varBiased ), 3 );

            double mlen = data.Length;
            if ( type == BiasType.Unbiased )
            {
                return (mlen / ((mlen - 1.0) * (mlen - 2.0))) * result;
            }
            else
            {
                return result / mlen;
            }
        }

        /// <summary>
        /// Compute skewness of the data.
        /// </summary>
        /// <remarks>
        /// Skewness is a measure of asymmetry of a data set.  Negative skew
        /// is interpreted as a shift to the left, while positive skew is
        /// interpreted as a shift to the right.  The skew of a normal
        /// distribution is zero.
        /// </remarks>
        /// <param name="data">An IDFColumn.</param>
        /// <param name="type">A BiasType value.</param>
        /// <returns>A double precision number containing the data skewness.</returns>
        public static double Skewness(IDFColumn data, BiasType type)
        {
            // The count check covers every column type, including missing rows, because it uses
            // data.Count.
            if ( data.Count < 3 )
            {
                throw new InvalidArgumentException( "Skewness requires at least three elements." );
            }
            // var holds the sum of squared deviations and denom holds the sum of cubed deviations,
            // despite their names. The shared tail below turns them into skewness.
            double var = 0;
            double denom = 0;

            if ( data is DFNumericColumn )
            {
                DFNumericColumn cast = (DFNumericColumn)data;
                double sum = 0;
                for ( int i = 0; i < cast.Count; ++i )
                {
                    sum = sum + cast[i];
                }
                double mean = sum / cast.Count;

                for ( int i = 0; i < cast.Count; ++i )
                {
                    double diff = cast[i] - mean;
                    var = var + diff * diff;
                    denom = denom + Math.Pow( diff, 3 );
                }
            }
            else if ( data is DFIntColumn )
            {
                DFIntColumn cast = (DFIntColumn)data;
                double sum = 0;
                for ( int i = 0; i < cast.Count; ++i )
                {
                    sum = sum + cast[i];
                }
                double mean = sum / cast.Count;

                for ( int i = 0; i < cast.Count; ++i )
                {
                    double diff = cast[i] - mean;
                    var = var + diff * diff;
                    denom = denom + Math.Pow( diff, 3 );
                }
            }
            else
            {
                // Other column types are converted element by element, and the conversion runs
                // twice, once for the mean and once for the moments. A FormatException from either
                // pass is rethrown as a ColumnConversionException naming Skewness.
                double sum = 0.0;
                try
                {
                    for ( int i = 0; i < data.Count; i++ )
                    {
                        sum += ConvertToDouble(data[i]);
                    }
                    double mean = sum / data.Count;
                    for ( int i = 0; i < data.Count; i++ )
                    {
                        double diff = ConvertToDouble(data[i]) - mean;
                        var = var + diff * diff;
                        denom = denom + Math.Pow( diff, 3 );
                    }
                }
                catch( FormatException ex )
                {
                    throw new ColumnConversionException( "Skewness", statsFunctionsType, ex );
                }
            }
            // The shared tail uses data.Count as n for every column type.
            double varBiased;
            if ( type == BiasType.Biased )
            {
                varBiased = var / data.Count;
            }
            else
            {
                varBiased = var / (data.Count - 1);
            }
            // This is the third moment sum over the cubed standard deviation. The bias factor is
            // applied below.
            double result = denom / Math.Pow( Math.Sqrt( varBiased ), 3 );

            double mlen = data.Count;
            if ( type == BiasType.Unbiased )
            {
                return (mlen / ((mlen - 1.0) * (mlen - 2.0))) * result;
            }
            else
            {
                return result / mlen;
            }
        }

        /// <summary>
        /// Compute skewness of the data ignoring NaN values.
        /// </summary>
        /// <remarks>
        /// <para>
        /// This function ignores all NaN (Not a Number) values in <paramref name="data"/>.
        /// It produces a result based on the remaining values and the number
        /// of non-NaN elements.  If <paramref name="data"/> contains
        /// all non-NaN values it is equivalent to the non-NaN Skewness function.
        /// </para><para>
        /// Skewness is a measure of asymmetry of a data set.  Negative skew
        /// is interpreted as a shift to the left, while positive skew is
        /// interpreted as a shift to the right.  The skew of a normal
        /// distribution is zero.
        /// </para></remarks>
        /// <param name="data">A DoubleVector.</param>
        /// <param name="type">A BiasType value.</param>
        /// <returns>A double precision number containing the data skewness.</returns>
        /// <seealso cref="Skewness"/>
        /// <seealso cref="StatsSettings.Bias"/>
        public static double NaNSkewness(DoubleVector data, BiasType type)
        {
            // The indexes of non-NaN entries are collected first, so both passes and the count n
            // use only those entries. The ArrayList stores boxed ints, which are unboxed with
            // (int) on every read.
            ArrayList nonNaNIndexes = new ArrayList();
            for ( int i = 0; i < data.Length; ++i )
            {
                if ( !double.IsNaN( data[i] ) )
                {
                    nonNaNIndexes.Add( i );
                }
            }

            // The three-element minimum applies after NaNs are removed. For example, {1, NaN, 2}
            // throws even though its length is 3.
            if ( nonNaNIndexes.Count < 3 )
            {
                throw new InvalidArgumentException( "NaNSkewness requires at least three non-NaN elements." );
            }

            double sum = 0;
            for ( int i = 0; i < nonNaNIndexes.Count; ++i )
            {
                sum = sum + data[(int)(nonNaNIndexes[i])];
            }
            // The mean divides by the non-NaN count, not by the full length.
            double mean = sum / nonNaNIndexes.Count;

            double SS = 0.0;
            double pow3 = 0.0;
            for ( int i = 0; i < nonNaNIndexes.Count; ++i )
            {
                double diff = data[(int)(nonNaNIndexes[i])] - mean;
                SS = SS + diff * diff;
                pow3 = pow3 + Math.Pow( diff, 3 );
            }
            double varBiased;
            if ( type == BiasType.Biased )
            {
                varBiased = SS / nonNaNIndexes.Count;
            }
            else
            {
                varBiased = SS / (nonNaNIndexes.Count - 1);
            }
            // Constant non-NaN values make this 0 / 0, which is NaN.
            double result = pow3 / Math.Pow( Math.Sqrt( varBiased ), 3 );

            // n here is the non-NaN count, so the bias factors match Skewness run on the filtered
            // data.
            double nonNaNlen = nonNaNIndexes.Count;
            if ( type == BiasType.Unbiased )
            {
                return (nonNaNlen / ((nonNaNlen - 1.0) * (nonNaNlen - 2.0))) * result;
            }
            else
            {
                return result / nonNaNlen;
            }
        }

        /// <summary>
        /// Compute skewness of the data ignoring NaN values.
        /// </summary>
        /// <remarks>
        /// <para>
        /// This function ignores all NaN (Not a Number) values in <paramref name="data"/>.
        /// It produces a result based on the remaining values and the number
        /// of non-NaN elements.  If <paramref name="data"/> contains
        /// all non-NaN values it is equivalent to the non-NaN Skewness function.
        /// </para><para>
        /// Skewness is a measure of asymmetry of a data set.  Negative skew
        /// is interpreted as a shift to the left, while positive skew is
        /// interpreted as a shift to the right.  The skew of a normal
        /// distribution is zero.
        /// </para></remarks>
        /// <param name="data">An array of doubles.</param>
        /// <param name="type">A BiasType value.</param>
        /// <returns>A double precision number containing the data skewness.</returns>
        /// <seealso cref="Skewness"/>
        /// <seealso cref="StatsSettings.Bias"/>
        public static double NaNSkewness(double[] data, BiasType type)
        {
            // Only indexes of non-NaN entries are kept. All later sums and the count n are taken
            // over this list.
            ArrayList nonNaNIndexes = new ArrayList();
            for ( int i = 0; i < data.Length; ++i )
            {
                if ( !double.IsNaN( data[i] ) )
                {
                    nonNaNIndexes.Add( i );
                }
            }

            // At least three non-NaN values are required, regardless of the array length.
            if ( nonNaNIndexes.Count < 3 )
            {
                throw new InvalidArgumentException( "NaNSkewness requires at least three non-NaN elements." );
            }

            double sum = 0;
            for ( int i = 0; i < nonNaNIndexes.Count; ++i )
            {
                sum = sum + data[(int)(nonNaNIndexes[i])];
            }
            double mean = sum / nonNaNIndexes.Count;

            double SS = 0.0;
            double pow3 = 0.0;
            for ( int i = 0; i < nonNaNIndexes.Count; ++i )
            {
                double diff = data[(int)(nonNaNIndexes[i])] - mean;
                SS = SS + diff * diff;
                pow3 = pow3 + Math.Pow( diff, 3 );
            }
            double varBiased;
            if ( type == BiasType.Biased )
            {
                varBiased = SS / nonNaNIndexes.Count;
            }
            else
            {
                varBiased = SS / (nonNaNIndexes.Count - 1);
            }
            double result = pow3 / Math.Pow( Math.Sqrt( varBiased ), 3 );

            // The count of kept entries serves as n in both bias factors.
            double nonNaNlen = nonNaNIndexes.Count;
            if ( type == BiasType.Unbiased )
            {
                return (nonNaNlen / ((nonNaNlen - 1.0) * (nonNaNlen - 2.0))) * result;
            }
            else
            {
                return result / nonNaNlen;
            }
        }

        /// <summary>
        /// Compute skewness of the data ignoring NaN values.
        /// </summary>
        /// <remarks>
        /// <para>
        /// This function ignores all NaN (Not a Number) values in <paramref name="data"/>.
        /// It produces a result based on the remaining values and the number
        /// of non-NaN elements.  If <paramref name="data"/> contains
        /// all non-NaN values it is equivalent to the non-NaN Skewness function.
        /// </para><para>
        /// Skewness is a measure of asymmetry of a data set.  Negative skew
        /// is interpreted as a shift to the left, while positive skew is
        /// interpreted as a shift to the right.  The skew of a normal
        /// distribution is zero.
        /// </para></remarks>
        /// <param name="data">An IDFColumn.</param>
        /// <param name="type">A BiasType value.</param>
        /// <returns>A double precision number containing the data skewness.</returns>
        /// <seealso cref="Skewness"/>
        /// <seealso cref="StatsSettings.Bias"/>
        public static double NaNSkewness(IDFColumn data, BiasType type)
        {
            // Rows are filtered with the column's IsMissing test rather than double.IsNaN, so what
            // counts as absent is decided by the column type.
            double var = 0;
            double denom = 0;
            ArrayList nonNaNIndexes = new ArrayList();
            for ( int i = 0; i < data.Count; ++i )
            {
                if ( !data.IsMissing( i ) )
                {
                    nonNaNIndexes.Add( i );
                }
            }

            // The three-row minimum applies to rows that are not missing.
            if ( nonNaNIndexes.Count < 3 )
            {
                throw new InvalidArgumentException( "NaNSkewness requires at least three elements." );
            }

            if ( data is DFNumericColumn )
            {
                DFNumericColumn cast = (DFNumericColumn)data;
                double sum = 0;
                for ( int i = 0; i < nonNaNIndexes.Count; ++i )
                {
                    sum = sum + cast[(int)(nonNaNIndexes[i])];
                }
                double mean = sum / nonNaNIndexes.Count;

                for ( int i = 0; i < nonNaNIndexes.Count; ++i )
                {
                    double diff = cast[(int)(nonNaNIndexes[i])] - mean;
                    var = var + diff * diff;
                    denom = denom + Math.Pow( diff, 3 );
                }
            }
            else if ( data is DFIntColumn )
            {
                DFIntColumn cast = (DFIntColumn)data;
                double sum = 0;
                for ( int i = 0; i < nonNaNIndexes.Count; ++i )
                {
                    sum = sum + cast[(int)(nonNaNIndexes[i])];
                }
                double mean = sum / nonNaNIndexes.Count;

                for ( int i = 0; i < nonNaNIndexes.Count; ++i )
                {
                    double diff = cast[(int)(nonNaNIndexes[i])] - mean;
                    var = var + diff * diff;
                    denom = denom + Math.Pow( diff, 3 );
                }
            }
            else
            {
                // Other column types convert only the rows that are not missing. A FormatException
                // is rethrown as a ColumnConversionException naming NaNSkewness.
                double sum = 0.0;
                try
                {
                    for ( int i = 0; i < nonNaNIndexes.Count; i++ )
                    {
                        sum += ConvertToDouble(data[(int)(nonNaNIndexes[i])]);
                    }
                    double mean = sum / nonNaNIndexes.Count;

                    for ( int i = 0; i < nonNaNIndexes.Count; i++ )
                    {
                        double diff = ConvertToDouble(data[(int)(nonNaNIndexes[i])]) - mean;
                        var = var + diff * diff;
                        denom = denom + Math.Pow( diff, 3 );
                    }
                }
                catch( FormatException ex )
                {
                    throw new ColumnConversionException( "NaNSkewness", statsFunctionsType, ex );
                }
            }
            // n for both the variance and the bias factor is the number of rows that are not
            // missing.
            double varBiased;
            if ( type == BiasType.Biased )
            {
                varBiased = var / nonNaNIndexes.Count;
            }
            else
            {
                varBiased = var / (nonNaNIndexes.Count - 1);
            }
            double result = denom / Math.Pow( Math.Sqrt( varBiased ), 3 );

            double nonNaNlen = nonNaNIndexes.Count;
            if ( type == BiasType.Unbiased )
            {
                return (nonNaNlen / ((nonNaNlen - 1.0) * (nonNaNlen - 2.0))) * result;
            }
            else
            {
                return result / nonNaNlen;
            }
        }

        #endregion

        #region Sort
        /// <summary>
        /// ToArray gives SortArray an array to sort in place, and the result is wrapped in a new
        /// DoubleVector.
        /// </summary>
        public static DoubleVector Sort(DoubleVector data, SortingType order)
        {
            return new DoubleVector(SortArray(data.ToArray(), order));
        }

        public static double[] Sort(double[] data, SortingType order)
        {
            // SortArray sorts in place, so the caller's array is cloned first.
            return SortArray((double[])data.Clone(), order);
        }

        /// <summary>
        /// This sorts the given array in place and returns the same instance. Callers must pass a
        /// copy. Array.Sort puts NaN before all numbers in ascending order, so descending order
        /// puts NaN last.
        /// </summary>
        private static double[] SortArray(double[] sortMe, SortingType ascDesc)
        {
            Array.Sort<double>(sortMe);
            // Descending order is the ascending order reversed, so equal values stay together.
            if ( ascDesc == SortingType.Descending )
                Array.Reverse(sortMe);
            return sortMe;
        }

        public static int[] Sort(int[] data, SortingType order)
        {
            // This clone keeps the caller's array unchanged, because SortArray sorts in place.
            return SortArray((int[])data.Clone(), order);
        }

        private static int[] SortArray(int[] sortMe, SortingType ascDesc)
        {
            Array.Sort<int>(sortMe);
            if ( ascDesc == SortingType.Descending )
                Array.Reverse(sortMe);
            return sortMe;
        }

        public static IDFColumn Sort(IDFColumn data, SortingType order)
        {
            if ( data is DFNumericColumn )
            {
                // The result is a new column with the same name. Values are sorted independently
                // of any frame rows.
                return new DFNumericColumn(data.Name,
                    SortArray(data.ToDoubleArray(), order));
            }
            else if ( data is DFIntColumn )
            {
                return new DFIntColumn(data.Name,
                    SortArray(data.ToIntArray(), order));
            }
            else
            {
                // Other column types are sorted by placing a clone in a temporary one-column
                // DataFrame and sorting its rows on column 0. The caller's column is left
                // unchanged.
                DataFrame tmp = new DataFrame();
                tmp.AddColumn((IDFColumn)data.Clone());
                tmp.SortRows(new int[1]{ 0 }, new SortingType[]{ order } );
                return tmp[0];
            }
        }

        public static double[] Sort(double[] data)
        {
            return Sort(data, StatsSettings.Sorting);
        }

        public static int[] Sort(int[] data)
        {
            return Sort(data, StatsSettings.Sorting);
        }

        public static IDFColumn Sort(IDFColumn data)
        {
            return Sort(data, StatsSettings.Sorting);
        }

        #endregion

        #region Spearmans

        /// <summary>
        /// Compute a Spearman's Rank Correlation matrix.
        /// </summary>
        /// <remarks>
        /// Spearman's correlation is a nonparametric measure of statistical dependence between two random variables. 
        /// </remarks>
        public static DoubleMatrix Spearmans(DoubleMatrix data)
        {
            // The diagonal starts at 1 from the identity and is then overwritten with each
            // column's correlation with itself.
            DoubleMatrix r = DoubleMatrix.Identity(data.Cols);
            // comvert each coumn into ranks
            int[][] ranks = new int[data.Cols][];
            // All column ranks are computed before the parallel loop starts, so the tasks only
            // read ranks.
            for ( int i = 0; i < ranks.Length; i++ )
            {
                // Columns are ranked with the default StatsSettings.Sorting. Every column uses the
                // same order, so the sign of each correlation is consistent.
                ranks[i] = Ranks(data[Slice.All, i]);
            }
            // compute the correlation matrix
            Action<int> f1 = delegate(int i)
            {
                // Task i fills only cells (i, j) and (j, i) with j >= i. Each cell therefore has
                // exactly one writer, and no two tasks write the same element.
                for ( int j = i; j < data.Cols; ++j ) 
                {
                    r[i, j] = Correlation(ranks[i], ranks[j]);
                    if ( i != j )
                    {
                        r[j, i] = r[i, j];
                    }
                }
            };
            // Parallel.For returns only after every row task has finished, so r is complete when
            // it is returned.
            System.Threading.Tasks.ParallelLoopResult pl = System.Threading.Tasks.Parallel.For(0, data.Cols, f1);

            return r;
        }

        /// <summary>
        /// Compute Spearman rank correlation.
        /// </summary>
        /// <remarks>
        /// Spearman's correlation is a nonparametric measure of statistical dependence between two random variables.  
        /// </remarks>
        public static double Spearmans(DoubleVector data1, DoubleVector data2)
        {
            // This is Pearson correlation applied to the rank arrays. Tied values carry the shared
            // lowest rank produced by Ranks.
            return Correlation(Ranks(data1), Ranks(data2));
        }

        public static double Spearmans(double[] data1, double[] data2)
        {
            return Correlation(Ranks(data1), Ranks(data2));
        }

        public static double Spearmans(int[] data1, int[] data2)
        {
            return Correlation(Ranks(data1), Ranks(data2));
        }

        public static double Spearmans(IDFColumn data1, IDFColumn data2)
        {
            return Correlation(Ranks(data1), Ranks(data2));
        }

        #endregion

        #region Standard Deviation
        /// <summary>
        /// Compute the standard deviation of the data.
        /// </summary>
        /// <remarks>
        /// The standard deviation is the square root of the varance slightly scaled to the degrees of freedom.
        /// </remarks>
        public static double StandardDeviation(DoubleVector data)
        {
            // The result follows whatever bias setting the parameterless Variance applies.
            return Math.Sqrt(NMathFunctions.Variance(data));
        }

        /// <summary>
        /// Compute the standard deviation of the data.
        /// </summary>
        /// <remarks>
        /// The standard deviation is the square root of the varance slightly scaled to the degrees of freedom.
        /// </remarks>
        public static double StandardDeviation(double[] data)
        {
            return Math.Sqrt(Variance(data));
        }

        /// <summary>
        /// Compute the standard deviation of the data.
        /// </summary>
        /// <remarks>
        /// The standard deviation is the square root of the varance slightly scaled to the degrees of freedom.
        /// </remarks>
        public static double StandardDeviation(int[] data)
        {
            return Math.Sqrt(Variance(data));
        }

        /// <summary>
        /// Compute the standard deviation of the data.
        /// </summary>
        /// <remarks>
        /// The standard deviation is the square root of the varance slightly scaled to the degrees of freedom.
        /// </remarks>
        public static double StandardDeviation(IDFColumn data)
        {
            return Math.Sqrt(Variance(data));
        }

        /// <summary>
        /// Compute the standard deviation of the data ignoring NaN values.
        /// </summary>
        /// <remarks>
        /// The standard deviation is the square root of the varance slightly scaled to the degrees of freedom.  This function ignores NaN values rather than returning a NaN result.
        /// </remarks>
        public static double NaNStandardDeviation(DoubleVector data)
        {
            // NaN entries are handled entirely by NaNVariance. The square root is taken of its
            // result.
            return Math.Sqrt(NMathFunctions.NaNVariance(data));
        }

        /// <summary>
        /// Compute the standard deviation of the data ignoring NaN values.
        /// </summary>
        /// <remarks>
        /// The standard deviation is the square root of the varance slightly scaled to the degrees of freedom.  This function ignores NaN values rather than returning a NaN result.
        /// </remarks>
        public static double NaNStandardDeviation(double[] data)
        {
            return Math.Sqrt(NaNVariance(data));
        }

        /// <summary>
        /// Compute the standard deviation of the data ignoring NaN values.
        /// </summary>
        /// <remarks>
        /// The standard deviation is the square root of the varance slightly scaled to the degrees of freedom.  This function ignores NaN values rather than returning a NaN result.
        /// </remarks>
        public static double NaNStandardDeviation(IDFColumn data)
        {
            return Math.Sqrt(NaNVariance(data));
        }

        /// <summary>
        /// Compute the standard deviation of the data.
        /// </summary>
        /// <remarks>
        /// The standard deviation is the square root of the varance slightly scaled to the degrees of freedom.
        /// </remarks>
        public static double StandardDeviation(DoubleVector data, BiasType type)
        {
            // The bias type is passed through to Variance unchanged.
            return Math.Sqrt(Variance(data, type));
        }

        /// <summary>
        /// Compute the standard deviation of the data.
        /// </summary>
        /// <remarks>
        /// The standard deviation is the square root of the varance slightly scaled to the degrees of freedom.
        /// </remarks>
        public static double StandardDeviation(double[] data, BiasType type)
        {
            return Math.Sqrt(Variance(data, type));
        }

        /// <summary>
        /// Compute the standard deviation of the data.
        /// </summary>
        /// <remarks>
        /// The standard deviation is the square root of the varance slightly scaled to the degrees of freedom.
        /// </remarks>
        public static double StandardDeviation(int[] data, BiasType type)
        {
            return Math.Sqrt(Variance(data, type));
        }

        /// <summary>
        /// Compute the standard deviation of the data.
        /// </summary>
        /// <remarks>
        /// The standard deviation is the square root of the varance slightly scaled to the degrees of freedom.
        /// </remarks>
        public static double StandardDeviation(IDFColumn data, BiasType type)
        {
            return Math.Sqrt(Variance(data, type));
        }

        /// <summary>
        /// Compute the standard deviation of the data ignoring NaN values.
        /// </summary>
        /// <remarks>
        /// The standard deviation is the square root of the varance slightly scaled to the degrees of freedom.  This function ignores NaN values rather than returning a NaN result.
        /// </remarks>
        public static double NaNStandardDeviation(DoubleVector data, BiasType type)
        {
            return Math.Sqrt(NaNVariance(data, type));
        }

        /// <summary>
        /// Compute the standard deviation of the data ignoring NaN values.
        /// </summary>
        /// <remarks>
        /// The standard deviation is the square root of the varance slightly scaled to the degrees of freedom.  This function ignores NaN values rather than returning a NaN result.
        /// </remarks>
        public static double NaNStandardDeviation(double[] data, BiasType type)
        {
            return Math.Sqrt(NaNVariance(data, type));
        }

        /// <summary>
        /// Compute the standard deviation of the data ignoring NaN values.
        /// </summary>
        /// <remarks>
        /// The standard deviation is the square root of the varance slightly scaled to the degrees of freedom.  This function ignores NaN values rather than returning a NaN result.
        /// </remarks>
        public static double NaNStandardDeviation(IDFColumn data, BiasType type)
        {
            return Math.Sqrt(NaNVariance(data, type));
        }

        #endregion

        #region Sum

        /// <summary>
        /// Compute the sum of the elements of the input object.
        /// </summary>
        public static double Sum(double[] data)
        {
            // An empty array sums to 0. A single NaN element makes the whole sum NaN.
            double sum = 0;
            for ( int i = 0; i < data.Length; ++i )
            {
                sum = sum + data[i];
            }
            return sum;
        }

        /// <summary>
        /// Compute the sum of the elements of the input object.
        /// </summary>
        public static int Sum(int[] data)
        {
            // The sum is accumulated in int, so the result type matches the input type.
            int sum = 0;
            for ( int i = 0; i < data.Length; ++i )
            {
                sum = sum + data[i];
            }
            return sum;
        }

        /// <summary>
        /// Compute the sum of the elements of the input object.
        /// </summary>
        public static double Sum(IDFColumn data)
        {
            // Numeric and int columns are read directly. Other column types go through
            // ConvertToDouble, and a FormatException is rethrown as a ColumnConversionException
            // naming Sum.
            double sum = 0.0;
            if ( data is DFNumericColumn )
            {
                DFNumericColumn cast = (DFNumericColumn)data;
                for ( int i = 0; i < cast.Count; ++i )
                {
                    sum = sum + cast[i];
                }
            }
            else if ( data is DFIntColumn )
            {
                DFIntColumn cast = (DFIntColumn)data;
                for ( int i = 0; i < cast.Count; i++ )
                {
                    sum = sum + cast[i];
                }
            }
            else
            {
                try
                {
                    for ( int i = 0; i < data.Count; i++ )
                    {
                        sum += ConvertToDouble(data[i]);
                    }
                }
                catch( FormatException ex )
                {
                    throw new ColumnConversionException( "Sum", statsFunctionsType, ex );
                }
            }

            return sum;
        }

        /// <summary>
        /// Compute the sum of the elements of the input object ignoring NaN values.
        /// </summary>
        /// <remarks>
        /// This function ignores all NaN(Not a Number) values of data.  It produces a result based on the remaining values.  If data contains all NaN values this function will return 0.
        /// </remarks>
        public static double NaNSum(double[] data)
        {
            // NaN entries are skipped, so an empty array and an all-NaN array both return 0.
            double sum = 0;
            for ( int i = 0; i < data.Length; ++i )
            {
                if ( !double.IsNaN( data[i] ) )
                {
                    sum += data[i];
                }
            }
            return sum;
        }

        #endregion

    }
}
