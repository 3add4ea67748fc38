using System;
using System.Linq;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
    /// <summary>
    /// Class that encapsulates common statistical functions.
    /// </summary>
    /// <remarks>
    /// <para>
    ///    These methods compute various statistical functions on 
    ///    untyped <see cref="System.Array"/>s of data.
    /// </para>
    ///  
    /// </remarks>
    public partial class StatsFunctions : NMathFunctions
    {
        #region SumIf Method
        /// <summary>
        /// Sum data values decided by the value of corresponding element satisfied a given function.
        /// </summary>
        /// <param name="data">Vector of data values to sum.</param>
        /// <param name="function">Function that returns 
        /// <see langword="true"/> if we want to sum corresponding element in sum
        /// <see langword="false"/> otherwise
        /// </param>
        /// <param name="sum">The data to sum up.</param>
        /// <returns>The sum of the data satisfied function.</returns>
        public static double SumIf(IDFColumn data, Func<double, bool> function, IDFColumn sum)
        {
            // Lengths are checked first because every branch indexes both columns with the same i.
            // Some loops are bounded by data's count and some by sum's; this check makes the two
            // equal.
            if (data.Count != sum.Count)
                throw new MismatchedSizeException("Columns must have the same length to apply SumIf function.");
            // Empty columns return 0 without ever calling function.
            double result = 0;

            // If data is a DFNumericColumn or a DFIntColumn, we do not convert its values. It is unecessary.
            if (data is DFNumericColumn)
            {
                // Within each data kind, the sum kind is tested as well, so typed sum columns are
                // added without conversion. Only the last branch in each group calls
                // ConvertToDouble per element.
                if (sum is DFNumericColumn)
                {
                    DFNumericColumn columnCast = (DFNumericColumn)data;
                    DFNumericColumn sum2 = (DFNumericColumn)sum;
                    for (int i = 0; i < columnCast.Count; i++)
                    {
                        if (function(columnCast[i]))
                        {
                            //
                            // NOTE: No checking for missing value !!!
                            //

                            result += sum2[i];
                        }
                    }

                }
                else if (sum is DFIntColumn)
                {
                    DFNumericColumn columnCast = (DFNumericColumn)data;
                    DFIntColumn sum2 = (DFIntColumn)sum;
                    for (int i = 0; i < columnCast.Count; i++)
                    {
                        if (function(columnCast[i]))
                        {
                            //
                            // NOTE: No checking for missing value !!!
                            //

                            result += sum2[i];
                        }
                    }
                }
                else
                {
                    // ConvertToDouble on a sum entry can throw FormatException. It is rethrown as
                    // ColumnConversionException carrying the function name, with the original as
                    // the inner exception.
                    try
                    {
                        DFNumericColumn columnCast = (DFNumericColumn)data;
                        for (int i = 0; i < columnCast.Count; i++)
                        {
                            if (function(columnCast[i]))
                            {
                                //
                                // NOTE: No checking for missing value !!!
                                //

                                result += ConvertToDouble(sum[i]);
                            }
                        }
                    }
                    catch (FormatException exception)
                    {
                        throw new ColumnConversionException("SumIf", statsFunctionsType, exception);
                    }
                }

            }
            else if (data is DFIntColumn)
            {
                if (sum is DFNumericColumn)
                {
                    DFIntColumn columnCast = (DFIntColumn)data;
                    DFNumericColumn sum2 = (DFNumericColumn)sum;
                    for (int i = 0; i < columnCast.Count; i++)
                    {
                        if (function(columnCast[i]))
                        {
                            //
                            // NOTE: No checking for missing value !!!
                            //

                            result += sum2[i];
                        }
                    }

                }
                else if (sum is DFIntColumn)
                {
                    DFIntColumn columnCast = (DFIntColumn)data;
                    DFIntColumn sum2 = (DFIntColumn)sum;
                    for (int i = 0; i < columnCast.Count; i++)
                    {
                        if (function(columnCast[i]))
                        {
                            //
                            // NOTE: No checking for missing value !!!
                            //

                            result += sum2[i];
                        }
                    }
                }
                else
                {
                    try
                    {

                        DFIntColumn columnCast = (DFIntColumn)data;
                        for (int i = 0; i < columnCast.Count; i++)
                        {
                            if (function(columnCast[i]))
                            {
                                //
                                // NOTE: No checking for missing value !!!
                                //

                                result += ConvertToDouble(sum[i]);
                            }
                        }
                    }
                    catch (FormatException exception)
                    {
                        throw new ColumnConversionException("SumIf", statsFunctionsType, exception);
                    }
                }
            }
            else
            {
                // Here data is neither typed kind, so every data value is converted before
                // function sees it. sum still gets the typed paths.
                try
                {
                    if (sum is DFNumericColumn)
                    {
                        DFNumericColumn columnCast = (DFNumericColumn)sum;
                        for (int i = 0; i < columnCast.Count; i++)
                        {
                            //
                            // NOTE: No checking for missing value !!!
                            //
                            if (function(ConvertToDouble(data[i])))
                            {
                                result += columnCast[i];
                            }
                        }
                    }

                    else if (sum is DFIntColumn)
                    {
                        DFIntColumn columnCast = (DFIntColumn)sum;
                        for (int i = 0; i < columnCast.Count; i++)
                        {
                            //
                            // NOTE: No checking for missing value !!!
                            //
                            if (function(ConvertToDouble(data[i])))
                            {
                                result += columnCast[i];
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < data.Count; i++)
                        {
                            //
                            // NOTE: No checking for missing value !!!
                            //
                            if (function(ConvertToDouble(data[i])))
                            {
                                result += ConvertToDouble(sum[i]);
                            }
                        }
                    }
                }
                catch (FormatException exception)
                {
                    throw new ColumnConversionException("SumIf", statsFunctionsType, exception);
                }
            }
            return result;
        }

        /// <summary>
        /// Sum data values decided by the value of corresponding element satisfied a given function.
        /// </summary>
        /// <param name="data">Vector of data values to sum.</param>
        /// <param name="function">Function that returns 
        /// <see langword="true"/> if we want to sum corresponding element in sum
        /// <see langword="false"/> otherwise
        /// </param>
        /// <param name="sum">The data to sum up.</param>
        /// <returns>The sum of the data satisfied function.</returns>
        public static double SumIf(IDFColumn data, Func<int, bool> function, IDFColumn sum)
        {
            // function receives ints. DFIntColumn values are passed as they are; any other column
            // kind goes through ConvertToInt.
            if (data.Count != sum.Count)
                throw new MismatchedSizeException("Columns must have the same length to apply SumIf function.");
            double result = 0;

            // If data is a DFIntColumn, we does not cast it to int.
            if (data is DFIntColumn)
            {
                if (sum is DFNumericColumn)
                {
                    DFIntColumn columnCast = (DFIntColumn)data;
                    DFNumericColumn sum2 = (DFNumericColumn)sum;
                    for (int i = 0; i < columnCast.Count; i++)
                    {
                        if (function(columnCast[i]))
                        {
                            //
                            // NOTE: No checking for missing value !!!
                            //

                            result += sum2[i];
                        }
                    }
                }
                else if (sum is DFIntColumn)
                {
                    DFIntColumn columnCast = (DFIntColumn)data;
                    DFIntColumn sum2 = (DFIntColumn)sum;
                    for (int i = 0; i < columnCast.Count; i++)
                    {
                        if (function(columnCast[i]))
                        {
                            //
                            // NOTE: No checking for missing value !!!
                            //

                            result += sum2[i];
                        }
                    }
                }
                else
                {
                    try
                    {
                        DFIntColumn columnCast = (DFIntColumn)data;
                        for (int i = 0; i < columnCast.Count; i++)
                        {
                            if (function(columnCast[i]))
                            {
                                //
                                // NOTE: No checking for missing value !!!
                                //

                                result += ConvertToDouble(sum[i]);
                            }
                        }
                    }
                    catch (FormatException exception)
                    {
                        throw new ColumnConversionException("SumIf", statsFunctionsType, exception);
                    }
                }
            }
            else
            {
                try
                {
                    // valueItem is declared outside the try so it can be read after it. Every
                    // catch below throws, so valueItem counts as assigned when function is called.
                    int valueItem;
                    if (sum is DFNumericColumn)
                    {
                        DFNumericColumn columnCast = (DFNumericColumn)sum;
                        for (int i = 0; i < columnCast.Count; i++)
                        {
                            // Conversion of data has its own catch so the exception names
                            // IntFunctionOwner. In the last branch, a FormatException from
                            // converting a sum entry reaches the outer catch, which names
                            // statsFunctionsType instead.
                            try
                            {
                                //
                                // NOTE: No checking for missing value !!!
                                //

                                valueItem = ConvertToInt(data[i]);
                            }
                            catch (FormatException exception)
                            {
                                throw new ColumnConversionException("SumIf", IntFunctionOwner, exception);
                            }
                            if (function(valueItem))
                            {
                                //
                                // NOTE: No checking for missing value !!!
                                //

                                result += columnCast[i];
                            }
                        }
                    }

                    else if (sum is DFIntColumn)
                    {
                        DFIntColumn columnCast = (DFIntColumn)sum;
                        for (int i = 0; i < columnCast.Count; i++)
                        {
                            try
                            {
                                //
                                // NOTE: No checking for missing value !!!
                                //

                                valueItem = ConvertToInt(data[i]);
                            }
                            catch (FormatException exception)
                            {
                                throw new ColumnConversionException("SumIf", IntFunctionOwner, exception);
                            }
                            if (function(valueItem))
                            {
                                //
                                // NOTE: No checking for missing value !!!
                                //

                                result += columnCast[i];
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < data.Count; i++)
                        {
                            try
                            {
                                //
                                // NOTE: No checking for missing value !!!
                                //

                                valueItem = ConvertToInt(data[i]);
                            }
                            catch (FormatException exception)
                            {
                                throw new ColumnConversionException("SumIf", IntFunctionOwner, exception);
                            }
                            if (function(valueItem))
                            {
                                //
                                // NOTE: No checking for missing value !!!
                                //

                                result += ConvertToDouble(sum[i]);
                            }
                        }
                    }
                }
                catch (FormatException exception)
                {
                    throw new ColumnConversionException("SumIf", statsFunctionsType, exception);
                }
            }
            return result;
        }
        #endregion

        #region NaNSumIf Method
        /// <summary>
        /// Sum data values decided by the value of corresponding element satisfied a given function, skipping
        /// NaN element.
        /// </summary>
        /// <param name="data">Vector of data values to sum.</param>
        /// <param name="function">Function that returns 
        /// <see langword="true"/> if we want to sum corresponding element in sum
        /// <see langword="false"/> otherwise
        /// </param>
        /// <param name="sum">The data to sum up.</param>
        /// <returns>The sum of the elements in <paramref name="data"/>.</returns>
        public static double NaNSumIf(DoubleVector data, Func<double, bool> function, DoubleVector sum)
        {
            // function is never called with NaN, so a predicate need not handle it. Only data is
            // screened: a NaN in sum at a selected index makes the result NaN.
            if (data.Length != sum.Length)
                throw new MismatchedSizeException("Vectors must have the same size to apply NaNSumIf function.");
            double result = 0;

            // Go through each element
            for (int i = 0; i < data.Length; i++)
            {
                if (!(Double.IsNaN(data[i])))
                {
                    // When the element is not NaN, we check using function and decide to sum.
                    if (function(data[i]))
                    {
                        result += sum[i];
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Sum data values decided by the value of corresponding element satisfied a given function, skipping
        /// NaN element.
        /// </summary>
        /// <param name="data">untyped array of data values to sum.</param>
        /// <param name="function">Function that returns 
        /// <see langword="true"/> if we want to sum corresponding element in sum
        /// <see langword="false"/> otherwise
        /// </param>
        /// <param name="sum">The data to sum up.</param>
        /// <returns>The sum of the elements in <paramref name="data"/>.</returns>
        public static double NaNSumIf(double[] data, Func<double, bool> function, double[] sum)
        {
            // Same rule as the vector overload: NaN data entries are skipped before function runs,
            // and sum entries are added unscreened.
            if (data.Length != sum.Length)
                throw new MismatchedSizeException("Arrays must have the same length to apply NaNSumIf function.");
            double result = 0;

            // Go through each element
            for (int i = 0; i < data.Length; i++)
            {
                if (!(Double.IsNaN(data[i])))
                {
                    // When the element is not NaN, we check using function and decide to sum.
                    if (function(data[i]))
                    {
                        result += sum[i];
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Sum data values decided by the value of corresponding element satisfied a given function skipping missing
        /// value.
        /// </summary>
        /// <param name="data">Vector of data values to sum.</param>
        /// <param name="function">Function that returns 
        /// <see langword="true"/> if we want to sum corresponding element in sum
        /// <see langword="false"/> otherwise
        /// </param>
        /// <param name="sum">The data to sum up.</param>
        /// <returns>The sum of the data satisfied function.</returns>
        public static double NaNSumIf(IDFColumn data, Func<double, bool> function, IDFColumn sum)
        {
            // Missing data rows are skipped before function runs, so the predicate never sees a
            // missing marker.
            if (data.Count != sum.Count)
                throw new MismatchedSizeException("Columns must have the same length to apply NaNSumIf function.");
            double result = 0;

            // If data is a DFNumericColumn or a DFIntColumn, we do not convert its values. It is unecessary.
            if (data is DFNumericColumn)
            {
                if (sum is DFNumericColumn)
                {
                    DFNumericColumn columnCast = (DFNumericColumn)data;
                    DFNumericColumn sum2 = (DFNumericColumn)sum;
                    for (int i = 0; i < columnCast.Count; i++)
                    {
                        if (!columnCast.IsMissing(i))
                        {
                            if (function(columnCast[i]))
                            {
                                //
                                // NOTE: No checking for missing value in sum column !!!
                                //       Possible run-time error when sum column has missing value.
                                //       But may no need to check because we simply want to keep the simpliest as it can be.
                                //

                                result += sum2[i];
                            }
                        }
                    }

                }
                else if (sum is DFIntColumn)
                {
                    DFNumericColumn columnCast = (DFNumericColumn)data;
                    DFIntColumn sum2 = (DFIntColumn)sum;
                    for (int i = 0; i < columnCast.Count; i++)
                    {
                        if (!columnCast.IsMissing(i))
                        {
                            if (function(columnCast[i]))
                            {
                                //
                                // NOTE: No checking for missing value in sum column !!!
                                //       Possible run-time error when sum column has missing value.
                                //       But may no need to check because we simply want to keep the simpliest as it can be.
                                //

                                result += sum2[i];
                            }
                        }
                    }
                }
                else
                {
                    try
                    {
                        DFNumericColumn columnCast = (DFNumericColumn)data;
                        for (int i = 0; i < columnCast.Count; i++)
                        {
                            // The missing test is on data, before the row is read, so in the
                            // converting branches a missing data entry never reaches function.
                            if (!data.IsMissing(i))
                            {
                                if (function(columnCast[i]))
                                {
                                    //
                                    // NOTE: No checking for missing value in sum column !!!
                                    //       Possible run-time error when sum column has missing value.
                                    //       But may no need to check because we simply want to keep the simpliest as it can be.
                                    //

                                    result += ConvertToDouble(sum[i]);
                                }
                            }
                        }
                    }
                    catch (FormatException exception)
                    {
                        throw new ColumnConversionException("NaNSumIf", statsFunctionsType, exception);
                    }
                }

            }
            else if (data is DFIntColumn)
            {
                if (sum is DFNumericColumn)
                {
                    DFIntColumn columnCast = (DFIntColumn)data;
                    DFNumericColumn sum2 = (DFNumericColumn)sum;
                    for (int i = 0; i < columnCast.Count; i++)
                    {
                        if (!columnCast.IsMissing(i))
                        {
                            if (function(columnCast[i]))
                            {
                                //
                                // NOTE: No checking for missing value in sum column !!!
                                //       Possible run-time error when sum column has missing value.
                                //       But may no need to check because we simply want to keep the simpliest as it can be.
                                //

                                result += sum2[i];
                            }
                        }
                    }
                }
                else if (sum is DFIntColumn)
                {
                    DFIntColumn columnCast = (DFIntColumn)data;
                    DFIntColumn sum2 = (DFIntColumn)sum;
                    for (int i = 0; i < columnCast.Count; i++)
                    {
                        if (!columnCast.IsMissing(i))
                        {
                            if (function(columnCast[i]))
                            {
                                //
                                // NOTE: No checking for missing value in sum column !!!
                                //       Possible run-time error when sum column has missing value.
                                //       But may no need to check because we simply want to keep the simpliest as it can be.
                                //

                                result += sum2[i];
                            }
                        }
                    }
                }
                else
                {
                    try
                    {

                        DFIntColumn columnCast = (DFIntColumn)data;
                        for (int i = 0; i < columnCast.Count; i++)
                        {
                            if (!data.IsMissing(i))
                            {
                                if (function(columnCast[i]))
                                {
                                    //
                                    // NOTE: No checking for missing value in sum column !!!
                                    //       Possible run-time error when sum column has missing value.
                                    //       But may no need to check because we simply want to keep the simpliest as it can be.
                                    //

                                    result += ConvertToDouble(sum[i]);
                                }
                            }
                        }
                    }
                    catch (FormatException exception)
                    {
                        throw new ColumnConversionException("NaNSumIf", statsFunctionsType, exception);
                    }
                }
            }
            else
            {
                try
                {
                    if (sum is DFNumericColumn)
                    {
                        DFNumericColumn columnCast = (DFNumericColumn)sum;
                        for (int i = 0; i < columnCast.Count; i++)
                        {
                            // data.IsMissing is checked before ConvertToDouble, so a missing data
                            // entry never reaches conversion and cannot raise the FormatException
                            // handled below.
                            if (!data.IsMissing(i))
                            {
                                if (function(ConvertToDouble(data[i])))
                                {
                                    result += columnCast[i];
                                }
                            }
                        }
                    }

                    else if (sum is DFIntColumn)
                    {
                        DFIntColumn columnCast = (DFIntColumn)sum;
                        for (int i = 0; i < columnCast.Count; i++)
                        {
                            if (!data.IsMissing(i))
                            {
                                if (function(ConvertToDouble(data[i])))
                                {
                                    result += columnCast[i];
                                }
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < data.Count; i++)
                        {
                            if (!data.IsMissing(i))
                            {
                                if (function(ConvertToDouble(data[i])))
                                {
                                    result += ConvertToDouble(sum[i]);
                                }
                            }
                        }
                    }
                }
                catch (FormatException exception)
                {
                    throw new ColumnConversionException("NaNSumIf", statsFunctionsType, exception);
                }
            }
            return result;
        }

        /// <summary>
        /// Sum data values decided by the value of corresponding element satisfied a given function skipping missing value.
        /// </summary>
        /// <param name="data">Vector of data values to sum.</param>
        /// <param name="function">Function that returns 
        /// <see langword="true"/> if we want to sum corresponding element in sum
        /// <see langword="false"/> otherwise
        /// </param>
        /// <param name="sum">The data to sum up.</param>
        /// <returns>The sum of the data satisfied function.</returns>
        public static double NaNSumIf(IDFColumn data, Func<int, bool> function, IDFColumn sum)
        {
            if (data.Count != sum.Count)
                throw new MismatchedSizeException("Columns must have the same length to apply SumIf function.");
            double result = 0;

            // If data is a DFIntColumn, we does not cast it to int.
            if (data is DFIntColumn)
            {
                if (sum is DFNumericColumn)
                {
                    DFIntColumn columnCast = (DFIntColumn)data;
                    DFNumericColumn sum2 = (DFNumericColumn)sum;
                    for (int i = 0; i < columnCast.Count; i++)
                    {
                        if (!columnCast.IsMissing(i))
                        {
                            if (function(columnCast[i]))
                            {
                                //
                                // NOTE: No checking for missing value !!!
                                //

                                result += sum2[i];
                            }
                        }
                    }
                }
                else if (sum is DFIntColumn)
                {
                    DFIntColumn columnCast = (DFIntColumn)data;
                    DFIntColumn sum2 = (DFIntColumn)sum;
                    for (int i = 0; i < columnCast.Count; i++)
                    {
                        if (!columnCast.IsMissing(i))
                        {
                            if (function(columnCast[i]))
                            {
                                //
                                // NOTE: No checking for missing value !!!
                                //

                                result += sum2[i];
                            }
                        }
                    }
                }
                else
                {
                    try
                    {
                        DFIntColumn columnCast = (DFIntColumn)data;
                        for (int i = 0; i < columnCast.Count; i++)
                        {
                            if (!data.IsMissing(i))
                            {
                                if (function(columnCast[i]))
                                {
                                    //
                                    // NOTE: No checking for missing value !!!
                                    //

                                    result += ConvertToDouble(sum[i]);
                                }
                            }
                        }
                    }
                    catch (FormatException exception)
                    {
                        throw new ColumnConversionException("NaNSumIf", statsFunctionsType, exception);
                    }
                }
            }
            else
            {
                try
                {
                    int valueItem;
                    if (sum is DFNumericColumn)
                    {
                        DFNumericColumn columnCast = (DFNumericColumn)sum;
                        for (int i = 0; i < columnCast.Count; i++)
                        {
                            // data.IsMissing is checked before ConvertToInt, so a missing data
                            // entry never raises the conversion error named with IntFunctionOwner.
                            if (!data.IsMissing(i))
                            {
                                try
                                {
                                    //
                                    // NOTE: No checking for missing value !!!
                                    //

                                    valueItem = ConvertToInt(data[i]);
                                }
                                catch (FormatException exception)
                                {
                                    throw new ColumnConversionException("NaNSumIf", IntFunctionOwner, exception);
                                }
                                if (function(valueItem))
                                {
                                    //
                                    // NOTE: No checking for missing value !!!
                                    //

                                    result += columnCast[i];
                                }
                            }
                        }
                    }

                    else if (sum is DFIntColumn)
                    {
                        DFIntColumn columnCast = (DFIntColumn)sum;
                        for (int i = 0; i < columnCast.Count; i++)
                        {
                            if (!data.IsMissing(i))
                            {
                                try
                                {
                                    //
                                    // NOTE: No checking for missing value !!!
                                    //

                                    valueItem = ConvertToInt(data[i]);
                                }
                                catch (FormatException exception)
                                {
                                    throw new ColumnConversionException("NaNSumIf", IntFunctionOwner, exception);
                                }
                                if (function(valueItem))
                                {
                                    //
                                    // NOTE: No checking for missing value !!!
                                    //

                                    result += columnCast[i];
                                }
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < data.Count; i++)
                        {
                            if (!data.IsMissing(i))
                            {
                                try
                                {
                                    //
                                    // NOTE: No checking for missing value !!!
                                    //

                                    valueItem = ConvertToInt(data[i]);
                                }
                                catch (FormatException exception)
                                {
                                    throw new ColumnConversionException("NaNSumIf", IntFunctionOwner, exception);
                                }
                                if (function(valueItem))
                                {
                                    //
                                    // NOTE: No checking for missing value !!!
                                    //

                                    result += ConvertToDouble(sum[i]);
                                }
                            }
                        }
                    }
                }
                catch (FormatException exception)
                {
                    throw new ColumnConversionException("NaNSumIf", statsFunctionsType, exception);
                }
            }
            return result;
        }
        #endregion
        #region NaNSumIf Method Utilities

        /// <summary>
        /// Evaluates the continued fraction for the incomplete beta function by the modified Lentz
        /// method. Instead of being rewritten from the bottom up, h is built as a running product
        /// of factors. Here f holds the D term of that method and d the C term. It expects positive
        /// aA and bB, and a caller that has already picked the side of the symmetry where the
        /// fraction converges fast; IncompleteBeta does this by testing x against (a+1)/(a+b+2).
        /// </summary>
        private static double BetaContinuedFraction(double aA, double bB, double xX)
        {
            int m;
            double m2, aa, c, d, f, h;
            double qab = aA + bB;
            double qap = aA + 1.0;
            double qam = aA - 1.0;
            d = 1;
            // First level of the fraction, 1 - (a+b)x/(a+1). For a=2, b=3, x=0.3 this is 1 -
            // 5*0.3/3 = 0.5, so h starts at 2.
            f = 1.0 - qab * xX / qap;
            // Any term smaller in magnitude than 1e-07 is replaced by 1e-07 before it is inverted
            // or divided into. A zero term then gives a large finite value, not an infinity or NaN
            // that would spoil every later product in h.
            if (Math.Abs(f) < 1.0e-07)
                f = 1.0e-07;
            f = 1.0 / f;
            h = f;
            m = 1;
            // Each pass applies two levels of the fraction, an even one and an odd one, so the
            // limit of 100000 passes means 200000 levels.
            for (; m <= 100000; m++)
            {
                m2 = m * 2;
                // Even-level coefficient m(b-m)x/((a-1+2m)(a+2m)). It turns negative once m
                // exceeds b, which is why f and d can pass near zero and need the floors below.
                c = m * (bB - m) * xX / ((qam + m2) * (aA + m2));
                f = 1.0 + c * f;
                if (Math.Abs(f) < 1.0e-07)
                    f = 1.0e-07;
                d = 1.0 + c / d;
                if (Math.Abs(d) < 1.0e-07)
                    d = 1.0e-07;
                f = 1.0 / f;
                h *= (f * d);
                // Odd-level coefficient -(a+m)(a+b+m)x/((a+2m)(a+1+2m)). It is negative for
                // positive a, b and x.
                c = -(aA + m) * (qab + m) * xX / ((aA + m2) * (qap + m2));
                f = 1.0 + c * f;
                if (Math.Abs(f) < 1.0e-07)
                    f = 1.0e-07;
                d = 1.0 + c / d;
                if (Math.Abs(d) < 1.0e-07)
                    d = 1.0e-07;
                f = 1.0 / f;
                aa = f * d;
                h *= aa;
                // The loop stops once the last factor changes h by less than 1e-15 relative, close
                // to the spacing of doubles near 1. A looser bound here lowers the accuracy of
                // every IncompleteBeta result.
                if ((Math.Abs(aa - 1.0) < 1.0e-15))
                    break;
            }
            // Reaching the iteration limit throws; no partial h is returned.
            if (m >= 100000)
                throw new NMathException("Failure to converge after " + 100000 + " iterations in betacf.");
            return h;
        }


        /// <summary>
        /// Returns the incomplete beta function I<sub>x</sub>(<paramref name="a"/>,<paramref name="b"/>).
        /// </summary>
        /// <param name="a">Parameter to beta function.</param>
        /// <param name="b">Parameter to beta function.</param>
        /// <param name="x">Incomplete beta factor.</param>
        /// <returns>The incomplete beta function I<sub>x</sub>(<paramref name="a"/>, <paramref name="b"/>).</returns>
        /// <exception cref="InvalidArgumentException">
        /// <paramref name="x"/> is not in the interval [0, 1.0].
        /// </exception>
        [Obsolete("Instead use SpecialFunctions.IncompleteBeta()")]
        public static double IncompleteBeta(double a, double b, double x)
        {
            // NaN needs its own test: both range comparisons are false for NaN, so it would
            // otherwise pass into the logarithms below.
            if (x < 0.0 || x > 1.0 || Double.IsNaN(x))
                throw new InvalidArgumentException("Bad x in IncompleteBeta function. x must be >= 0 and <= 1, but x was " + x + ".");
            double bt;
            // At the end points the prefactor is set to zero, so Log(0) is never evaluated. With
            // positive a and b, x=0 takes the first branch below and returns 0; x=1 takes the
            // second and returns 1 - 0 = 1.
            if (x == 0.0 || x == 1.0)
                bt = 0.0;
            else
                bt = Math.Exp(SpecialFunctions.GammaLn(a + b) - SpecialFunctions.GammaLn(a) -
                         SpecialFunctions.GammaLn(b) + a * Math.Log(x) + b * Math.Log(1.0 - x));
            // Uses I_x(a,b) = 1 - I_{1-x}(b,a) so the fraction is only evaluated where it
            // converges fast. For a=2, b=3 the split point is 3/7, about 0.43. x=0.3 is computed
            // directly; x=0.6 goes through the complement at 0.4 with a and b swapped.
            if (x < (a + 1.0) / (a + b + 2.0))
                return bt * BetaContinuedFraction(a, b, x) / a;
            else
                return 1.0 - bt * BetaContinuedFraction(b, a, 1.0 - x) / b;
        }

        /// <summary>
        /// Returns the Beta function B(<paramref name="z"/>, <paramref name="w"/>).
        /// </summary>
        /// <param name="z">Parameter to beta function.</param>
        /// <param name="w">Parameter to beta function.</param>
        /// <returns>The Beta function B(<paramref name="z"/>, <paramref name="w"/>).</returns>
        [Obsolete("Instead use SpecialFunctions.Beta()")]
        public static double Beta(double z, double w)
        {
            // Works in logarithms because the gamma values overflow long before B does. Γ(172)
            // already exceeds the double range, while B(200, 200) is a small representable number.
            // The result carries the rounding of three log-gamma values.
            return (Math.Exp(SpecialFunctions.GammaLn(z) + SpecialFunctions.GammaLn(w) - SpecialFunctions.GammaLn(z + w)));
        }




        /// <summary>
        /// Returns the incomplete gamma function.
        /// </summary>
        /// <param name="a">The "a" in the integral limit in the incomplete gamma function.</param>
        /// <param name="x">The "x" in the integral limit in the incomplete gamma function.</param>
        /// <returns>The value of the incomplete gamma function.</returns>
        [Obsolete("Instead use SpecialFunctions.IncompleteGamma()")]
        public static double IncompleteGamma(double a, double x)
        {
            // Returns the lower regularized value P(a,x); argument rules are those of the
            // three-argument overload.
            return IncompleteGamma(a, x, false);
        }

        /// <summary>
        /// Returns the complement of the incomplete gamma function.
        /// </summary>
        /// <param name="a">The "a" in the integral limit in the incomplete gamma function.</param>
        /// <param name="x">The "x" in the integral limit in the incomplete gamma function.</param>
        /// <returns>One minus the value of the incomplete gamma function.</returns>
        [Obsolete("Instead use SpecialFunctions.IncompleteGammaComplement()")]
        public static double IncompleteGammaComplement(double a, double x)
        {
            // Returns Q(a,x) = 1 - P(a,x). On the continued-fraction side it is taken directly,
            // without a subtraction from 1.
            return IncompleteGamma(a, x, true);
        }

        /// <summary>
        /// Splits at x = a+1. Below it, the series gives P(a,x) directly. At or above it, the
        /// continued fraction gives Q(a,x) = 1 - P(a,x). Each converges fast on its own side: with
        /// a=3, x=2 goes to the series and x=5 to the fraction. The complement flag picks P or Q,
        /// so a subtraction from 1 happens on at most one side.
        /// </summary>
        [Obsolete("Instead use SpecialFunctions.IncompleteGamma()")]
        public static double IncompleteGamma(double a, double x, bool complement)
        {
            // a must be strictly positive because the helpers divide by a and take ln Γ(a). x=0 is
            // allowed and yields P=0 through the series.
            if (x < 0.0 || a <= 0.0)
                throw new InvalidArgumentException("Invalid arguments in routine gammp.");
            double gammap;
            double gln;
            if (x < (a + 1.0))
            {
                GammaSeries(out gammap, a, x, out gln);
                if (!complement)
                    return gammap;
                else
                    return 1.0 - gammap;
            }
            else
            {
                double gammac;
                GammaContinuedFraction(out gammac, a, x, out gln);
                if (!complement)
                    return 1.0 - gammac;
                else
                    return gammac;
            }
        }

        /// <summary>
        /// Returns the incomplete gamma function computed via a continued fraction.
        /// </summary>
        /// <param name="gammaCf">On output, incomplete gamma function.</param>
        /// <param name="aA">"a" in the incomplete gamma function integral limit.</param>
        /// <param name="xX">"x" in the incomplete gamma function integral limit.</param>
        /// <param name="gammaLn">On output, gamma.</param>
        private static void GammaContinuedFraction(out double gammaCf, double aA, double xX, out double gammaLn)
        {
            // gammaLn receives ln Γ(aA), the logarithm, not Γ(aA) itself.
            gammaLn = SpecialFunctions.GammaLn(aA);
            int i;

            double an, b, d, del, h;

            // Modified Lentz method for the fraction of Q(a,x). b starts at x+1-a and grows by 2
            // per level; the partial numerator at level i is -i(i-a).
            b = xX + 1.0 - aA;
            // cc plays the C term. It starts at 1e20, the inverse of the 1e-20 floor, the usual
            // start when the leading term of the fraction is zero.
            double cc = 1.0e20;
            d = 1.0 / b;
            h = d;
            for (i = 1; i <= 100000; i++)
            {
                an = -i * (i - aA);
                b += 2.0;
                d = an * d + b;
                // Terms smaller in magnitude than 1e-20 are replaced by 1e-20 so the inversion of
                // d and the quotient an/cc stay finite.
                if (Math.Abs(d) < 1.0e-20)
                    d = 1.0e-20;
                cc = b + an / cc;
                if (Math.Abs(cc) < 1.0e-20)
                    cc = 1.0e-20;
                d = 1.0 / d;
                del = d * cc;
                h *= del;
                // Converged when the last factor moves h by less than tinyTolerance relative.
                if (Math.Abs(del - 1.0) < tinyTolerance)
                    break;
            }
            // A break leaves i at or below 100000, so i only exceeds the limit when the loop ran
            // out without converging.
            if (i > 100000)
                throw new NMathException("Failure to converge in gcf.");
            // Multiplies the fraction by e^-x x^a / Γ(a), assembled in logs. On the path from
            // IncompleteGamma, x is at least a+1, so Log(xX) is finite.
            gammaCf = Math.Exp(-xX + aA * Math.Log(xX) - (gammaLn)) * h;
        }

        /// <summary>
        /// Returns the incomplete gamma function computed via a series.
        /// </summary>
        /// <param name="gammaCf">On output, incomplete gamma function.</param>
        /// <param name="aA">"a" in the incomplete gamma function integral limit.</param>
        /// <param name="xX">"x" in the incomplete gamma function integral limit.</param>
        /// <param name="gammaLn">On output, gamma.</param>
        internal static void GammaSeries(out double gammaCf, double aA, double xX, out double gammaLn)
        {
            // This helper is internal, so callers other than IncompleteGamma may reach it with any
            // x. x<0 throws; x=0 returns 0 without evaluating Log(0). gammaLn is set before the
            // check, so it is assigned on every path that returns.
            gammaLn = SpecialFunctions.GammaLn(aA);
            if (xX <= 0.0)
            {
                if (xX < 0.0) //x less than zero
                    throw new InvalidArgumentException("x is less than zero in routine gser");
                gammaCf = 0.0;
                return;
            }
            int n;
            double sum, del;

            // Series sum of x^n / (a(a+1)...(a+n)). Each term is the previous one times x/(a+n),
            // so no factorial or large power is ever formed. For a=1, x=1 the terms are 1, 1/2,
            // 1/6, ..., summing to e-1. Times the prefactor e^-1 this gives P(1,1) = 1 - e^-1,
            // about 0.632.
            del = sum = 1.0 / aA;
            double cx = aA;
            for (n = 1; n <= 10000; n++)
            {
                cx += 1.0;
                del *= xX / cx;
                sum += del;
                // Stops once a term falls below tinyTolerance relative to the running sum. Terms
                // only start shrinking once a+n exceeds x, which is why IncompleteGamma sends only
                // x < a+1 here.
                if (Math.Abs(del) < Math.Abs(sum) * tinyTolerance)
                {
                    gammaCf = sum * Math.Exp(-xX + aA * Math.Log(xX) - (gammaLn));
                    return;
                }
            }
            // Reached only after 10000 terms without meeting the tolerance. That is a tenth of the
            // limit the continued fractions allow.
            throw new NMathException("Failure to converge in gser.");
        }

        /// <summary>
        /// Returns the factorial of an integer. The factorial
        /// of 0 is defined to be 1.
        /// </summary>
        /// <param name="n">The integer.</param>
        /// <returns>The factorial of the integer.</returns>
        /// <exception cref="FactorialOverflowException">
        /// The value of <paramref name="n"/> is too large.
        /// </exception>
        [Obsolete("Instead use SpecialFunctions.Factorial().")]
        public static double Factorial(int n)
        {
            // Kept for compatibility. Range checks, overflow behavior and the value for 0 are
            // those of SpecialFunctions.Factorial.
            return SpecialFunctions.Factorial(n);
        }

        /// <summary>
        /// Returns the natural logarithm of the factorial of an integer. The factorial
        /// of 0 is defined to be 1, so FactorialLn(0) returns zero.
        /// </summary>
        /// <param name="n">The integer.</param>
        /// <returns>The natural logarithm of the factorial of the integer.</returns>
        [Obsolete("Instead use SpecialFunctions.FactorialLn().")]
        public static double FactorialLn(int n)
        {
            // Kept for compatibility; the result is whatever SpecialFunctions.FactorialLn returns
            // for n.
            return SpecialFunctions.FactorialLn(n);
        }

        /// <summary>
        /// Returns the binomial coefficient <em>(n, m)</em>.
        /// </summary>
        /// <param name="n"></param>
        /// <param name="m"></param>
        /// <returns>The binomial coefficient <em>(n, m)</em>.</returns>
        [Obsolete("Instead use SpecialFunctions.Binomial().")]
        public static double Binomial(int n, int m)
        {
            // Kept for compatibility; argument rules are those of SpecialFunctions.Binomial.
            return SpecialFunctions.Binomial(n, m);
        }

        /// <summary>
        /// Returns the natural logarithm of the binomial coefficient <em>(n, m)</em>.
        /// </summary>
        /// <param name="n"></param>
        /// <param name="m"></param>
        /// <returns>The natural logarithm of the binomial coefficient <em>(n, m)</em>.</returns>
        [Obsolete("Instead use SpecialFunctions.BinomialLn().")]
        public static double BinomialLn(int n, int m)
        {
            // Kept for compatibility; argument rules are those of SpecialFunctions.BinomialLn.
            return SpecialFunctions.BinomialLn(n, m);
        }

        #endregion

       #region CentralMoment Method
        /// <summary>
        /// Computes the nth central moment about the mean (i.e.,
        /// the sum of (X[i] - mean)<sup>n</sup>).
        /// </summary>
        /// <remarks>
        /// <para>
        ///    This method does not compute the central moment.  It simply
        ///    computes the numerator of the equation for the <i>n</i>th central moment.
        ///    It's purpose is to allow another method to efficiently compute
        ///    the moments about the mean without recomputing the mean each time.
        ///    You should only use this method if you know exactly what you
        ///    are doing.
        /// </para>
        /// </remarks>
        /// <param name="data"></param>
        /// <param name="order"></param>
        /// <returns>The <i>n</i>th central moment about the mean.</returns>
        public static double CentralMoment(DoubleVector data, int order)
        {
            // Two passes: the mean must be final before any deviation is raised to order. The
            // result is not divided by the count. For {1, 2, 3} and order 2 the mean is 2 and the
            // result is 1 + 0 + 1 = 2.
            double val = 0;
            for (int i = 0; i < data.Length; i++) val += data[i];
            // With no elements the mean is 0/0 = NaN, but the second loop does not run, so an
            // empty input returns 0, not NaN. Order 0 returns the element count, since Math.Pow
            // gives 1 for any base to the power 0. Order 1 returns zero up to rounding.
            double mean = val / data.Length;
            val = 0;
            for (int i = 0; i < data.Length; i++) val += Math.Pow(data[i] - mean, order);
            return val;
        }

        /// <summary>
        /// Computes the nth central moment about the mean (i.e.,
        /// the sum of (X[i] - mean)<sup>n</sup>).
        /// </summary>
        /// <remarks>
        /// <para>
        ///    This method does not compute the central moment.  It simply
        ///    computes the numerator of the equation for the <i>n</i>th central moment.
        ///    It's purpose is to allow another method to efficiently compute
        ///    the moments about the mean without recomputing the mean each time.
        ///    You should only use this method if you know exactly what you
        ///    are doing.
        /// </para>
        /// </remarks>
        /// <param name="data"></param>
        /// <param name="order"></param>
        /// <returns>The <i>n</i>th central moment about the mean.</returns>
        public static double CentralMoment(double[] data, int order)
        {
            double val = 0;
            for (int i = 0; i < data.Length; i++) val += data[i];
            double mean = val / data.Length;
            val = 0;
            for (int i = 0; i < data.Length; i++) val += Math.Pow(data[i] - mean, order);
            return val;
        }

        /// <summary>
        /// Computes the nth central moment about the mean (i.e.,
        /// the sum of (X[i] - mean)<sup>n</sup>).
        /// </summary>
        /// <remarks>
        /// <para>
        ///    This method does not compute the central moment.  It simply
        ///    computes the numerator of the equation for the <i>n</i>th central moment.
        ///    It's purpose is to allow another method to efficiently compute
        ///    the moments about the mean without recomputing the mean each time.
        ///    You should only use this method if you know exactly what you
        ///    are doing.
        /// </para>
        /// </remarks>
        /// <param name="data"></param>
        /// <param name="order"></param>
        /// <returns>The <i>n</i>th central moment about the mean.</returns>
        public static double CentralMoment(int[] data, int order)
        {
            // Sums into a double, so large int inputs cannot overflow an int. The mean keeps its
            // fraction: {1, 2} has mean 1.5.
            double val = 0;
            for (int i = 0; i < data.Length; i++) val += data[i];
            double mean = val / data.Length;
            val = 0;
            for (int i = 0; i < data.Length; i++) val += Math.Pow(data[i] - mean, order);
            return val;
        }

        /// <summary>
        /// Computes the nth central moment about the mean (i.e.,
        /// the sum of (X[i] - mean)<sup>n</sup>).
        /// </summary>
        /// <remarks>
        /// <para>
        ///    This method does not compute the central moment.  It simply
        ///    computes the numerator of the equation for the <i>n</i>th central moment.
        ///    It's purpose is to allow another method to efficiently compute
        ///    the moments about the mean without recomputing the mean each time.
        ///    You should only use this method if you know exactly what you
        ///    are doing.
        /// </para>
        /// </remarks>
        /// <param name="data"></param>
        /// <param name="order"></param>
        /// <returns>The <i>n</i>th central moment about the mean.</returns>
        public static double CentralMoment(IDFColumn data, int order)
        {
            // Typed columns are read directly. Other column kinds go through ConvertToDouble on
            // every read, twice per element. A FormatException from any read is rethrown as
            // ColumnConversionException naming CentralMoment. Missing entries are not skipped
            // here; NaNCentralMoment does that.
            double val = 0;
            int length = data.Count;

            // If data is a DFNumericColumn or a DFIntColumn, we does not cast it to int or double.
            if (data is DFNumericColumn)
            {
                DFNumericColumn column = (DFNumericColumn)data;
                for (int i = 0; i < length; i++) val += column[i];
                double mean = val / length;
                val = 0;
                for (int i = 0; i < length; i++) val += Math.Pow(column[i] - mean, order);
            }

            else if (data is DFIntColumn)
            {
                DFIntColumn column = (DFIntColumn)data;
                for (int i = 0; i < length; i++) val += column[i];
                double mean = val / length;
                val = 0;
                for (int i = 0; i < length; i++) val += Math.Pow(column[i] - mean, order);
            }
            else
            {
                try
                {
                    for (int i = 0; i < length; i++) val += ConvertToDouble(data[i]);
                    double mean = val / length;
                    val = 0;
                    for (int i = 0; i < length; i++) val += Math.Pow(ConvertToDouble(data[i]) - mean, order);
                }
                catch (FormatException exception)
                {
                    throw new ColumnConversionException("CentralMoment", statsFunctionsType, exception);
                }
            }
            return val;
        }

        /// <summary>
        /// Computes the nth central moment about the mean (i.e.,
        /// the sum of (X[i] - mean)<sup>n</sup>) skipping missing
        /// value.
        /// </summary>
        /// <remarks>
        /// <para>
        ///    This method does not compute the central moment.  It simply
        ///    computes the numerator of the equation for the <i>n</i>th central moment.
        ///    It's purpose is to allow another method to efficiently compute
        ///    the moments about the mean without recomputing the mean each time.
        ///    You should only use this method if you know exactly what you
        ///    are doing.
        /// </para>
        /// </remarks>
        /// <param name="data"></param>
        /// <param name="order"></param>
        /// <returns>The <i>n</i>th central moment about the mean.</returns>
        public static double NaNCentralMoment(DoubleVector data, int order)
        {
            // NaN entries are left out of both the count and the second pass, so the mean and the
            // deviations cover the same elements. For {1, NaN, 3} and order 2 the mean is 2 and
            // the result is 2.
            double val = 0;
            int length = 0;
            for (int i = 0; i < data.Length; i++)
            {
                if (!Double.IsNaN(data[i]))
                {
                    val += data[i];
                    length++;
                }
            }
            // If every element is NaN, length is 0 and the mean is NaN, but the second loop adds
            // nothing, so the result is 0.
            double mean = val / length;
            val = 0;
            for (int i = 0; i < data.Length; i++)
            {
                if (!Double.IsNaN(data[i])) val += Math.Pow(data[i] - mean, order);
            }
            return val;
        }

        /// <summary>
        /// Computes the nth central moment about the mean (i.e.,
        /// the sum of (X[i] - mean)<sup>n</sup>) skipping missing
        /// value.
        /// </summary>
        /// <remarks>
        /// <para>
        ///    This method does not compute the central moment.  It simply
        ///    computes the numerator of the equation for the <i>n</i>th central moment.
        ///    It's purpose is to allow another method to efficiently compute
        ///    the moments about the mean without recomputing the mean each time.
        ///    You should only use this method if you know exactly what you
        ///    are doing.
        /// </para>
        /// </remarks>
        /// <param name="data"></param>
        /// <param name="order"></param>
        /// <returns>The <i>n</i>th central moment about the mean.</returns>
        public static double NaNCentralMoment(double[] data, int order)
        {
            double val = 0;
            int length = 0;
            for (int i = 0; i < data.Length; i++)
            {
                if (!Double.IsNaN(data[i]))
                {
                    val += data[i];
                    length++;
                }
            }
            double mean = val / length;
            val = 0;
            for (int i = 0; i < data.Length; i++)
            {
                if (!Double.IsNaN(data[i])) val += Math.Pow(data[i] - mean, order);
            }
            return val;
        }

        /// <summary>
        /// Computes the nth central moment about the mean (i.e.,
        /// the sum of (X[i] - mean)<sup>n</sup>) skipping missing 
        /// value.
        /// </summary>
        /// <remarks>
        /// <para>
        ///    This method does not compute the central moment.  It simply
        ///    computes the numerator of the equation for the <i>n</i>th central moment.
        ///    It's purpose is to allow another method to efficiently compute
        ///    the moments about the mean without recomputing the mean each time.
        ///    You should only use this method if you know exactly what you
        ///    are doing.
        /// </para>
        /// </remarks>
        /// <param name="data"></param>
        /// <param name="order"></param>
        /// <returns>The <i>n</i>th central moment about the mean.</returns>
        public static double NaNCentralMoment(IDFColumn data, int order)
        {
            double val = 0;
            // length is the full row count and bounds both loops. realLength counts only rows that
            // are not missing and is the divisor for the mean.
            int length = data.Count;
            int realLength = 0;

            // If data is a DFNumericColumn or a DFIntColumn, we does not cast it to int or double.
            if (data is DFNumericColumn)
            {
                DFNumericColumn column = (DFNumericColumn)data;
                for (int i = 0; i < length; i++)
                {
                    if (!column.IsMissing(i))
                    {
                        val += column[i];
                        realLength++;
                    }
                }
                // When every row is missing, realLength is 0 and the mean is NaN, but no row
                // enters the second loop, so the result is 0.
                double mean = val / realLength;
                val = 0;
                for (int i = 0; i < length; i++)
                {
                    if (!column.IsMissing(i)) val += Math.Pow(column[i] - mean, order);
                }
            }

            else if (data is DFIntColumn)
            {
                DFIntColumn column = (DFIntColumn)data;
                for (int i = 0; i < length; i++)
                {
                    if (!column.IsMissing(i))
                    {
                        val += column[i];
                        realLength++;
                    }
                }
                double mean = val / realLength;
                val = 0;
                for (int i = 0; i < length; i++)
                {
                    if (!column.IsMissing(i)) val += Math.Pow(column[i] - mean, order);
                }
            }
            else
            {
                try
                {
                    for (int i = 0; i < length; i++)
                    {
                        // The missing test comes before ConvertToDouble, so a missing entry never
                        // reaches conversion and cannot raise the FormatException handled below.
                        if (!data.IsMissing(i))
                        {
                            val += ConvertToDouble(data[i]);
                            realLength++;
                        }
                    }
                    double mean = val / realLength;
                    val = 0;
                    for (int i = 0; i < length; i++)
                    {
                        if (!data.IsMissing(i)) val += Math.Pow(ConvertToDouble(data[i]) - mean, order);
                    }
                }
                catch (FormatException exception)
                {
                    throw new ColumnConversionException("NaNCentralMoment", statsFunctionsType, exception);
                }
            }
            return val;
        }
        #endregion

        #region Correlation Method
        /// <summary>
        /// Corelation Method
        /// </summary>
        /// <param name="data1">DoubleVector</param>
        /// <param name="data2">DoubleVector</param>
        /// <returns>double</returns>
        public static double Correlation(DoubleVector data1, DoubleVector data2)
        {
            // Pearson correlation of two vectors. Lengths must match and be at least two; each
            // case throws its own exception before any sums are formed.
            if (data1.Length != data2.Length)
            {
                throw new MismatchedSizeException("Correlation", data1.Length, data2.Length);
            }
            if (data1.Length == 0)
            {
                throw new InvalidArgumentException("Data in correlation method has zero length.");
            }
            if (data1.Length == 1)
            {
                throw new InvalidArgumentException("Single data point is insufficient for correlation.");
            }
            double valy = 0;
            double valz = 0;
            for (int i = 0; i < data1.Length; i++)
            {
                valy += data1[i];
                valz += data2[i];
            }
            // Both means come from the single pass above. They must be final before any deviation
            // is formed, so the three passes cannot be merged.
            double meany = valy / data1.Length;
            double meanz = valz / data2.Length;
            double val = 0;
            for (int i = 0; i < data1.Length; i++) val += (data1[i] - meany) * (data2[i] - meanz);
            // The covariance and both standard deviations divide by n. The factors cancel in the
            // ratio, so dividing all three by n-1 would give the same result. For {1, 2, 3} and
            // {2, 4, 6}: covariance 4/3, deviations sqrt(2/3) and sqrt(8/3), product 4/3,
            // correlation 1.
            double covar = val / data1.Length;
            valy = 0;
            valz = 0;
            for (int i = 0; i < data1.Length; i++)
            {
                valy += (data1[i] - meany) * (data1[i] - meany);
                valz += (data2[i] - meanz) * (data2[i] - meanz);
            }
            double sddatay = Math.Sqrt(valy / data1.Length);
            double sddataz = Math.Sqrt(valz / data2.Length);
            double div = sddatay * sddataz;
            // Double.Epsilon is the smallest positive double, so this only catches a product that
            // is zero or subnormal. A constant vector has deviation zero and lands here, so the
            // caller gets an exception instead of the NaN that 0/0 would give.
            if (Math.Abs(div) < Double.Epsilon)
                throw new InvalidArgumentException("One of the standard deviations is zero.");
            else
                return covar / div;
        }
        #endregion
    }
}
