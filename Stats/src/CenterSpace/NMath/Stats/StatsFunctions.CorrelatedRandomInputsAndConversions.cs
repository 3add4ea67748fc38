using System;
using CenterSpace.NMath.Core;
using CenterSpace.NMath.Matrix;

namespace CenterSpace.NMath.Stats
{
    /// <summary>
    /// Encapsulates the assembly-level mathematics functions.
    /// </summary>
    public partial class StatsFunctions : NMathFunctions
    {
        /// <summary>
        /// Generates a correlated pair of random input vectors.
        /// </summary>
        /// <remarks>
        /// <para>
        /// If the vectors <m>x</m> and <m>y</m> represent the
        /// generator output of the two supplied
        /// <paramref name="xInputs"/> and <paramref name="yInputs"/>
        /// random number generators respectively, 
        /// <see cref="CorrelatedRandomInputs" />
        /// correlate them as tightly  as possible to have 
        /// rank correlation
        /// 
        /// <m>-1 \le r \le 1</m>.  
        /// </para>
        /// <para>
        /// This is a convenience method that uses the
        /// ReducedVarianceInputCorrelator class to do the actual
        /// work.  If you need fine grained control of the
        /// process, consult the help for
        /// ReducedVarianceInputCorrelator.
        /// </para>
        /// <seealso cref="ReducedVarianceInputCorrelator"/>
        /// </remarks>
        /// <returns>
        /// 
        /// A <see cref = "DoubleMatrix" /> with two columns which are 
        /// <paramref name="numSamples" /> elements long.
        /// The columns are a correlated version of the random 
        /// numbers from the given <paramref name="xInputs"/>
        /// and <paramref name="yInputs"/> random number 
        /// generators.
        /// </returns>
        /// <param name="numSamples">
        /// The number of samples to draw from each generator.
        /// </param>
        /// <param name="desiredCorrelation">
        /// The desired rank correlation, in the range [-1,1].
        /// </param>
        /// <param name="xInputs">
        /// The random number generator for the first column.
        /// </param>
        /// <param name="yInputs">
        /// The random number generator for the second column.
        /// </param>
        public static DoubleMatrix CorrelatedRandomInputs(
            int numSamples,
            double desiredCorrelation,
            RandomNumberGenerator xInputs,
            RandomNumberGenerator yInputs)
        {
            // The range check runs before any samples are drawn, so a rejected correlation leaves
            // both generators unadvanced. Values exactly at -1 or 1 pass, and NaN also passes
            // because both comparisons with NaN are false.
            if (desiredCorrelation < -1.0 ||
                desiredCorrelation > 1.0)
            {
                // The message carries the offending value so the caller can see how far outside
                // [-1,1] it was.
                throw new InvalidArgumentException(
                    String.Format("Expected rank correlation in [-1,1], " +
                                  "found {0}",
                                  desiredCorrelation));
            }

            // Fill the two columns with the desired number of random
            // samples from each input.
            DoubleMatrix samples = new DoubleMatrix(numSamples, 2);

            // Each column is filled from its own generator, so column 0 holds only x draws and
            // column 1 only y draws. The x column is filled completely before the y generator is
            // first called.
            DoubleVector col = samples.Col(0);
            for (int i = 0; i < col.Length; i++)
            {
                // One draw per row; numSamples rows consume exactly numSamples values from
                // xInputs.
                col[i] = xInputs.NextDouble();
            }

            // The y column is filled only after the x column, so if both arguments are the same
            // generator object, column 0 takes its first numSamples draws and column 1 the next
            // numSamples.
            col = samples.Col(1);
            for (int i = 0; i < col.Length; i++)
            {
                // One draw per row, consuming exactly numSamples values from yInputs.
                col[i] = yInputs.NextDouble();
            }

            // Create our desired correlation matrix and our correlator.
            // We try to correlate x and y as tightly as possible
            // to have rank correlation r.

            DoubleSymmetricMatrix R = new DoubleSymmetricMatrix(
                new DoubleVector(3, 1.0d)
                { [1] = desiredCorrelation });

            // The correlator is sized by numSamples, the same row count as samples, so the matrix
            // it is given matches what it was built for. The three-element vector above fills the
            // 2x2 symmetric matrix as 1, r, 1: with r = 0.5 that gives [[1, 0.5], [0.5, 1]], a
            // unit diagonal with r off the diagonal.
            ReducedVarianceInputCorrelator correlator
                = new ReducedVarianceInputCorrelator(numSamples, R);

            // This does the work.
            return correlator.GetCorrelatedInputs(samples);
        }

        /// <summary>
        /// Generates a set of correlated random inputs.
        /// </summary>
        /// <remarks>
        /// <para>
        /// 
        /// If <paramref name="inputs">inputs</paramref> is a
        /// <m>k \times n</m> matrix, each column of which consists
        /// of <m>k</m> sample values from a separate random
        /// number generator, <see cref="CorrelatedRandomInputs" />
        /// correlates them as tightly as possible to have rank
        /// correlations specified by
        /// <paramref name="desiredCorrelations">desiredCorrelations</paramref>.
        /// </para>
        /// <para>
        /// For example, suppose we give the n=7 inputs the
        /// following desired rank correlations:
        /// </para>
        /// <img src="NMathStatsHelp/StatsFunctions.CorrelatedRandomInputs.png" alt=" " />
        /// <para>
        /// Then we can try to induce that pattern with the
        /// following method calls:
        /// </para>
        /// <code>
        /// DoubleSymmetricMatrix r
        ///     = new DoubleSymmetricMatrix(
        ///         new double[] { 1.0, 0.8, 0.6, -0.7, 0.8, 0.25, 0.6 });
        ///         
        /// DoubleMatrix corrInputs
        ///     = StatsFunctions.CorrelatedRandomInputs(inputs, r);
        /// // or
        /// DoubleMatrix corrInputs
        ///     = StatsFunctions.CorrelatedRandomInputs(inputs, 0.8, 0.6, -0.7, 0.25);
        ///     // this method fills out R with 1.0's on the diagonal
        ///     // and symmetric entries above and below the diagonal.
        /// </code>
        /// <para>
        /// When this method returns you will have a
        /// <m>k \times n</m> matrix, each column of which consists
        /// of <m>k</m> correlated sample values so that input column 
        /// <m>i</m> (one based) has a rank correlation with 
        /// column <m>j</m> of <m>r_{ij}</m>.
        /// The degree to which this pattern 
        /// can actually be induced depends on the 
        /// distribution of <paramref name="inputs"/>.  
        /// It might not be possible to
        /// induce the desired correlations exactly.
        /// </para>
        /// <para>
        /// The current implementation uses the <i>reduced covariance</i>
        /// correlation method.
        /// </para>
        /// <para>
        /// This is a convenience method that uses the
        /// ReducedVarianceInputCorrelator class to do the actual
        /// work.  If you need fine grained control of the
        /// process, consult the help for
        /// ReducedVarianceInputCorrelator.
        /// </para>
        /// </remarks>
        /// <returns>
        /// 
        /// A <see cref = "DoubleMatrix" /> with <see cref="Matrix.Cols">n
        /// columns</see> where each column is a correlated version of
        /// the corresponding column of 
        /// <paramref name="inputs">the incoming random numbers</paramref>.
        /// </returns>
        /// <param name="inputs">
        /// A <see cref="DoubleMatrix" /> containing inputs to
        /// be correlated.
        /// </param>
        /// <param name="desiredCorrelations">
        /// A <see cref="DoubleSymmetricMatrix" /> which specifies
        /// the desired correlation for each pairing of inputs.
        /// </param>
        /// <seealso cref="ReducedVarianceInputCorrelator"/>
        public static DoubleMatrix CorrelatedRandomInputs(
           DoubleMatrix inputs,
           DoubleSymmetricMatrix desiredCorrelations)
        {
            // The row count of inputs is the sample count, so the correlator always matches the
            // matrix it is given. No range check on the correlations happens here, unlike the
            // two-generator overload.
            ReducedVarianceInputCorrelator correlator
                = new ReducedVarianceInputCorrelator(
                    inputs.Rows,
                    desiredCorrelations);

            // The column count of inputs is expected to match the order of desiredCorrelations,
            // with one correlation row and column per input column.
            return correlator.GetCorrelatedInputs(inputs);
        }

        /// <summary>
        /// Generates a set of correlated random inputs.
        /// </summary>
        /// <remarks>
        /// <para>
        /// 
        /// If <paramref name="randomInputs">randomInputs</paramref> is a
        /// <m>k \times n</m> matrix, each column of which consists
        /// of <m>k</m> sample values from a separate random
        /// number generator, <see cref="CorrelatedRandomInputs" />
        /// correlates them as tightly as possible to have rank
        /// correlations specified by
        /// <paramref name="desiredCorrelations">desiredCorrelations</paramref>.
        /// </para>
        /// <para>
        /// For example, suppose we give the n=7 inputs the
        /// following desired rank correlations:
        /// </para>
        /// <img src="NMathStatsHelp/StatsFunctions.CorrelatedRandomInputs.png" alt=" " />
        /// <para>
        /// Then we can try to induce that pattern with the
        /// following method calls:
        /// </para>
        /// <code>
        /// DoubleSymmetricMatrix r
        ///     = new DoubleSymmetricMatrix(
        ///         new double[] { 1.0, 0.8, 0.6, -0.7, 0.8, 0.25, 0.6 });
        ///         
        /// DoubleMatrix corrInputs
        ///     = StatsFunctions.CorrelatedRandomInputs(inputs, r);
        /// // or
        /// DoubleMatrix corrInputs
        ///     = StatsFunctions.CorrelatedRandomInputs(inputs, 0.8, 0.6, -0.7, 0.25);
        ///     // this method fills out R with 1.0's on the diagonal
        ///     // and symmetric entries above and below the diagonal.
        /// </code>
        /// <para>
        /// When this method returns you will have a
        /// <m>k \times n</m> matrix, each column of which consists
        /// of <m>k</m> correlated sample values so that input column 
        /// <m>i</m> (one based) has a rank correlation with 
        /// column <m>j</m> of <m>r_{ij}</m>.
        /// The degree to which this pattern 
        /// can actually be induced depends on the 
        /// distribution of <paramref name="randomInputs"/>.  
        /// It might not be possible to
        /// induce the desired correlations exactly.
        /// </para>
        /// <para>
        /// The current implementation uses the <i>reduced covariance</i>
        /// correlation method.
        /// </para>
        /// <para>
        /// This is a convenience method that uses the
        /// ReducedVarianceInputCorrelator class to do the actual
        /// work.  If you need fine grained control of the
        /// process, consult the help for
        /// ReducedVarianceInputCorrelator.
        /// </para>
        /// </remarks>
        /// <returns>
        /// 
        /// A <see cref = "DoubleMatrix" /> with <see cref="Matrix.Cols">n
        /// columns</see> where each column is a correlated version of
        /// the corresponding column of 
        /// <paramref name="randomInputs">the incoming random numbers</paramref>.
        /// </returns>
        /// <param name="randomInputs">
        /// A <see cref="DoubleMatrix" /> containing inputs to
        /// be correlated.
        /// </param>
        /// <param name="desiredCorrelations">
        /// A <see cref="DoubleMatrix" /> which specifies
        /// the desired correlation for each pairing of inputs.
        /// </param>
        /// <seealso cref="ReducedVarianceInputCorrelator"/>
        public static DoubleMatrix CorrelatedRandomInputs(
            DoubleMatrix randomInputs,
            DoubleMatrix desiredCorrelations)
        {
            // The general matrix is turned into a symmetric matrix, then handled by the symmetric
            // overload, so both overloads share one path.
            return CorrelatedRandomInputs(
                randomInputs,
                new DoubleSymmetricMatrix(desiredCorrelations));
        }


        /// <summary>
        /// This returns a new matrix with the same shape as A, and A itself is left unchanged. It
        /// throws on the first NaN or infinite entry in row-major order, and the message gives that
        /// entry's row and column.
        /// </summary>
        internal static FloatMatrix CopyValidated(FloatMatrix A)
        {
            // The result is a separate matrix, so later changes to the copy never reach the
            // caller's matrix.
            FloatMatrix B = new FloatMatrix(A.Rows, A.Cols);
            for (int i = 0; i < A.Rows; i++)
            {
                for (int j = 0; j < A.Cols; j++)
                {
                    float a = A[i, j];
                    // NaN is tested on its own because it fails every comparison and would spread
                    // silently through later arithmetic.
                    if (Single.IsNaN(a))
                    {
                        throw new InvalidArgumentException(
                                string.Format(
                                "NaN value not allowed in matrix at row {0}, col {1}.", i, j));
                    }
                    // This catches both positive and negative infinity.
                    if (Single.IsInfinity(a))
                    {
                        throw new InvalidArgumentException(
                                    string.Format(
                                    "Infinity value not allowed in matrix at row {0}, col {1}.", i, j));
                    }
                    // An entry is copied only after both checks pass, so a matrix that is returned
                    // holds no NaN or infinite value.
                    B[i, j] = a;
                }

            }
            return B;
        }



        /// <summary>
        /// This is the vector form of the check above: it returns a new vector of the same length,
        /// leaves x unchanged, and throws on the first NaN or infinite element, giving that
        /// element's index.
        /// </summary>
        internal static DoubleVector CopyValidated(DoubleVector x)
        {
            DoubleVector B = new DoubleVector(x.Length);
            for (int i = 0; i < x.Length; ++i)
            {
                double v = x[i];
                // NaN is rejected before the infinity check, so the message names the specific
                // kind of bad value.
                if (Double.IsNaN(v))
                {
                    throw new InvalidArgumentException(
                                string.Format(
                                "NaN value not allowed in vector at index {0}.", i));
                }
                // This catches both positive and negative infinity.
                if (Double.IsInfinity(v))
                {
                    throw new InvalidArgumentException(
                                string.Format(
                                "Infinity value not allowed in vector at index {0}.", i));
                }
                // An element is copied only after both checks pass, so a vector that is returned
                // holds no NaN or infinite value.
                B[i] = v;
            }
            return B;
        }


        /// <summary>
        /// Convert.ToInt32 rounds fractional values to the nearest integer, with ties going to the
        /// even number, so 2.5 becomes 2. It throws OverflowException for values outside the Int32
        /// range and FormatException for strings that are not numbers.
        /// </summary>
        internal static Int32 ConvertToInt(object o)
        {
            return Convert.ToInt32(o);
        }

        internal static double ConvertToDouble(object o)
        {
            return Convert.ToDouble(o);
        }

        /// <summary>
        /// This wraps a FormatException with the name of the column and the type it could not be
        /// converted to.
        /// </summary>
        internal class ColumnConversionException : InvalidArgumentException
        {
            private string columnName;
            private Type targetType;
            private FormatException formatError;

            internal ColumnConversionException(string columnName, Type targetType, FormatException formatError)
                : base("Could not convert column data to " + targetType.ToString() + " in " + columnName, formatError)
            {
                this.columnName = columnName;
                this.targetType = targetType;
                this.formatError = formatError;
            }

            /// <summary>
            /// This copies the target type and the underlying format error from the inner exception
            /// under a new column name, so the original FormatException is kept as the inner
            /// exception.
            /// </summary>
            internal ColumnConversionException(string columnName, ColumnConversionException inner)
                : this(columnName, inner.targetType, inner.formatError)
            {
            }
        }
    }
}
