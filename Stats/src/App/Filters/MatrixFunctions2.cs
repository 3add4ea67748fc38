using System;
using System.Collections.Generic;
using CenterSpace.NMath.Core;
using CenterSpace.NMath.Matrix;
using CenterSpace.NMath.Stats;

namespace App.Filters
{
    /// <summary>
    /// Internal Sparse Pls Functions class.  Do not use.
    /// </summary>
    internal class MatrixFunctions2
    {
        /// <summary>
        /// Centres and scales the columns of xMatrix in place, ignoring NaN entries, and returns
        /// the column means and standard deviations in that order. NaN entries stay NaN.
        /// </summary>
        static public System.Tuple<DoubleVector, DoubleVector> CenterAndScaleColumns(DoubleMatrix xMatrix)
        // Like Scale, but column centered around the mean that does not
        // count Missing Values and scaled to have deviation one!
        {
            // First compute the NaN-mean resp. centroid
            DoubleVector mu = NMathFunctions.NaNMean(xMatrix);
            DoubleVector std = new DoubleVector(xMatrix.Cols);
            int[] notNaNs = new int[xMatrix.Cols];
            for (int j = 0; j < xMatrix.Cols; j++)
            {
                for (int i = 0; i < xMatrix.Rows; i++)
                {
                    double aVal = xMatrix[i, j];
                    if (!Double.IsNaN(aVal))
                    {
                        // center 
                        aVal = aVal - mu[j];
                        xMatrix[i, j] = aVal;
                        // count and add to variance
                        std[j] += aVal * aVal;
                        notNaNs[j]++;
                    }
                }
                // The divisor is the non-NaN count minus one, floored at 1, so a column with one
                // or zero values divides by 1 rather than 0 or -1. Example: values 2, 4, NaN give
                // mean 3, squared sum 2, divisor 1, std 1. A constant column gets std 0, and the
                // scaling loop below then turns its values into NaN (0/0).
                std[j] = Math.Sqrt(std[j] / Math.Max((double)1.0, notNaNs[j] - 1.0));
            }

            // Now scale
            for (int j = 0; j < xMatrix.Cols; j++)
            {
                for (int i = 0; i < xMatrix.Rows; i++)
                {
                    // NaNs are skipped so that missing values stay missing instead of becoming
                    // NaN/std.
                    if (!Double.IsNaN(xMatrix[i, j]))
                        xMatrix[i, j] /= std[j];
                }
            }
            return new System.Tuple<DoubleVector, DoubleVector>(mu, std);
        }

        /// <summary>
        /// Returns a new matrix and leaves xMatrix unchanged. A null center means 0 and a null
        /// scale means 1 for every column, so passing both as null returns a copy.
        /// </summary>
        static public DoubleMatrix Scale(DoubleMatrix xMatrix, DoubleVector center = null, DoubleVector scale = null)
        // Center and divide by the vector of scales, see scale() in R.
        // Check validity of parameters 
        {
            if (center != null)
                if (center.Length != xMatrix.Cols)
                    throw new MismatchedSizeException("SparsePlsFunctions.Scale",
                    xMatrix.Cols, center.Length);
            if (scale != null)
                if (scale.Length != xMatrix.Cols)
                    throw new MismatchedSizeException("SparsePlsFunctions.Scale",
                    xMatrix.Cols, scale.Length);

            // The work is done on a clone, so the caller's matrix is never modified.
            DoubleMatrix retval = (DoubleMatrix)xMatrix.Clone();
            // center data matrix and scale in the same step
            for (int j = 0; j < retval.Cols; j++)
            {
                double thisMean = center == null ? 0 : center[j];
                double thisStd = scale == null ? 1 : scale[j];
                for (int i = 0; i < retval.Rows; i++)
                {
                    double val = retval[i, j];
                    retval[i, j] = (val - thisMean) / thisStd;
                }
            }
            return retval;
        }

        static public DoubleVector Scale(DoubleVector xVector, DoubleVector center = null, DoubleVector scale = null)
        // Center and divide by the vector of scales, see scale() in R.
        // Check validity of parameters 
        {
            if (center != null)
                if (center.Length != xVector.Length)
                    throw new MismatchedSizeException("SparsePlsFunctions.Scale",
                    xVector.Length, center.Length);
            if (scale != null)
                if (scale.Length != xVector.Length)
                    throw new MismatchedSizeException("SparsePlsFunctions.Scale",
                    xVector.Length, scale.Length);
            DoubleVector retval = (DoubleVector)xVector.Clone();
            // Indexes the clone's raw storage from 0 over the full array length, which assumes the
            // clone is packed with offset 0 and stride 1.
            double[] x = retval.DataBlock.Data;

            // The raw-array path is used only when both center and scale start at offset 0 with
            // stride 1, because only then does raw index i match element i.
            if (center != null && center.DataBlock.Offset == 0 && center.Stride == 1
                && scale != null && scale.DataBlock.Offset == 0 && scale.Stride == 1
                )
            {
                double[] ptr_cent = center.DataBlock.Data;
                double[] ptr_std = scale.DataBlock.Data;

                for (int i = 0; i < x.Length; i++)
                {
                    double val = x[i];
                    x[i] = (val - ptr_cent[i]) / ptr_std[i];
                }
            }
            else
            {
                // generic data access 
                for (int i = 0; i < x.Length; i++)
                {
                    double val = x[i];
                    double thisMean = center == null ? 0 : center[i];
                    double thisStd = scale == null ? 1 : scale[i];
                    x[i] = (val - thisMean) / thisStd;
                }
            }
            return retval;
        }

        static public DoubleVector Normalize(DoubleVector xV)
        // very simple divide by Enorm
        {
            if (xV == null || xV.Length == 0)
                return xV;
            double scalFactor = 1.0 / xV.TwoNorm();
            xV.Scale(scalFactor);

            return xV;
        }

        /// <summary>
        /// Returns the rank of each element in sort order. The flag selects 0-based ranks (true) or
        /// 1-based ranks (false). Tied values all get the rank of the last member of the tie group.
        /// Example: values 5, 1, 5 with true give 1, 0, 1.
        /// </summary>
        static public int[] ComputeRanks(DoubleVector xV, bool tiedMembersHaveLowestRank)
        {
            // The raw data array is read directly, so element i must be at array index i.
            if (xV.Stride != 1 || xV.DataBlock.Offset != 0)
                throw new InvalidArgumentException("Vector stride must be one and offset must be zero");

            double[] xVal = xV.DataBlock.Data;
            double[] keys = new double[xV.Length];
            System.Array.Copy(xVal, 0, keys, 0, xV.Length);

            // The array length is taken from xV.Length, not the data block, which may be longer
            // than the vector.
            int[] values = new int[xV.Length];
            for (int i = 0; i < values.Length; i++)
                values[i] = i;

            // sort the permutation vector and key based on key
            var c = new DoubleComparer();
            Array.Sort(keys, values, c);

            int[] retval = new int[values.Length];
            for (int i = 0; i < retval.Length; i++)
            {
                if (tiedMembersHaveLowestRank)
                    retval[values[i]] = i;
                else
                    retval[values[i]] = i + 1;
            }

            // After sorting, equal keys sit next to each other. Each run of equal keys is
            // collapsed to the rank of its last member, and the loop then jumps past the whole
            // run.
            for (int i = 0; i < retval.Length - 1; )
            {
                var key = keys[i];
                if (keys[i + 1] == key)
                {
                    int j;
                    for (j = i + 1; j < retval.Length && keys[j] == key; j++) 
                        {}
                    int n_ties = j - i;
                    int r = retval[values[j - 1]];
                    for (int k = 0; k < n_ties; k++)
                        retval[values[i + k]] = r;
                    i += n_ties;
                }
                else
                    i++;
            }
            return retval;
        }

        public class DoubleComparer : System.Collections.IComparer
        {
            /// <summary>
            /// Orders by the sign of the difference. A NaN difference is neither zero nor negative,
            /// so any comparison involving NaN returns 1.
            /// </summary>
            public int Compare(object x, object y)
            {
                double valX = (double)x;
                double valY = (double)y;

                double delta = valX - valY;
                if (delta == 0.0)
                    return (0);
                if (delta < 0)
                    return (-1);
                else
                    return 1;
            }
        }

        /// <summary>
        /// The threshold is compared against 0-based ranks of |beta|. Example: thresh 2 zeroes the
        /// two smallest magnitudes, and every other entry shrinks toward zero by d, the larger of
        /// those two magnitudes.
        /// </summary>
        static public double SoftThreshold(DoubleVector betaV, double thresh)
        // soft thresholding by thresh, the vector is soft-thresholded in place
        // and the threshold used is returned (negative if nothing was changed).
        {
            bool sameScale = true;
            DoubleVector absBeta = NMathFunctions.Abs(betaV);
            int[] rankAbsBeta = ComputeRanks(absBeta, sameScale);

            // d starts at -1 so that, when no rank is below thresh (for example thresh <= 0), the
            // method returns a negative value and leaves betaV unchanged.
            double d = -1.0;
            // d is the largest element of abs(beta) such that rank(abs(beta)) < thresh, 
            for (int i = 0; i < betaV.Length; i++)
            {
                if (rankAbsBeta[i] < thresh)
                {
                    d = Math.Max(d, absBeta[i]);
                }
            }

            if (d < 0.0)
                return d;

            for (int i = 0; i < betaV.Length; i++)
            {
                if (rankAbsBeta[i] < thresh)
                {
                    betaV[i] = 0.0;
                }
                else
                {
                    // Entries that survive are shrunk by d while keeping their sign. Tied
                    // magnitudes share a rank, so all copies of a value are either all zeroed or
                    // all kept.
                    betaV[i] = Math.Sign(betaV[i]) * (absBeta[i] - d);
                }
            }
            return d;
        }

        static public double SquaredDistance(DoubleVector v0, DoubleVector v1)
        {
            if (v0.Length != v1.Length)
                throw new InvalidArgumentException("Vectors must have the same length");

            double retval = 0.0;
            // The raw-array path is taken only when both vectors have stride 1 and offset 0. The
            // else branch uses the indexer and gives the same sum for any layout.
            if (v0.Stride == 1 && v0.DataBlock.Offset == 0 &&
                v1.Stride == 1 && v1.DataBlock.Offset == 0)
            {
                double[] ptr0 = v0.DataBlock.Data;
                double[] ptr1 = v1.DataBlock.Data;
                for (int i = 0; i < v0.Length; i++)
                {
                    double tmp = (ptr0[i] - ptr1[i]);
                    retval += tmp * tmp;
                }
            }
            else
                for (int i = 0; i < v0.Length; i++)
                {
                    double tmp = (v0[i] - v1[i]);
                    retval += tmp * tmp;
                }
            return retval;
        }

        /// <summary>
        /// Scans a matrix for missing values
        /// </summary>
        /// <param name="matrix">Matrix to scan.</param>
        /// <param name="indices">Output: Vector of missing values indices 
        ///     as IntPair row, col vales</param>
        public static bool FindMissing(DoubleMatrix matrix, out IntPair[] indices)
        {
            var indexList = new List<IntPair>();
            bool retval = false;
            for (int i = 0; i < matrix.Rows; i++)
            {
                for (int j = 0; j < matrix.Cols; j++)
                {
                    if (Double.IsNaN(matrix[i, j]))
                    {
                        indexList.Add(new IntPair(i, j));
                        retval = true;
                    }
                }
            }
            // The pairs are listed in row-major order. The array is empty, never null, when the
            // method returns false.
            indices = indexList.ToArray();
            return retval;
        }

        /// <summary>
        /// Scans a matrix for missing values
        /// </summary>
        /// <param name="matrix">Matrix to scan.</param>
        /// <param name="bitMask">Output: matrix with 0/1 entries showing where 
        /// matrix has missing values</param>
        public static bool CreateMissingMask(DoubleMatrix matrix, out bool[,] bitMask)
        {
            bitMask = new bool[matrix.Rows, matrix.Cols];
            bool retval = false;
            for (int i = 0; i < matrix.Rows; i++)
            {
                for (int j = 0; j < matrix.Cols; j++)
                {
                    if (Double.IsNaN(matrix[i, j]))
                    {
                        bitMask[i, j] = true;
                        retval = true;
                    }
                    else
                        bitMask[i, j] = false;
                }
            }
            return retval;
        }

        /// <summary>
        /// Subtracts rhs from lhs in place, storing the result in lhs. The fast path walks the
        /// first Rows*Cols elements of each data array, which assumes they are packed from the start.
        /// </summary>
        static public void Subtract(DoubleMatrix lhs, DoubleMatrix rhs)
        {
            if (lhs.Rows != rhs.Rows || lhs.Cols != rhs.Cols)
                throw new MismatchedSizeException("Subtract", lhs, rhs);

            // compact data access enabled ? 
            if (lhs.IsCompactStride && rhs.IsCompactStride && lhs.DataBlock.Offset == 0 &&
                rhs.DataBlock.Offset == 0)
            {
                double[] lhsPtr = lhs.DataBlock.Data;
                double[] rhsPtr = rhs.DataBlock.Data;
                for (int i = 0; i < lhs.Rows * lhs.Cols; i++)
                {
                    lhsPtr[i] -= rhsPtr[i];
                }
            }
            else
            {
                for (int i = 0; i < lhs.Rows; i++)
                    for (int j = 0; j < lhs.Cols; j++)
                        lhs[i, j] -= rhs[i, j];
            }
        }
        
        /// <summary>
        /// Builds one row per observation and one column per level, with 1 in the column of the
        /// observation's level code and 0 everywhere else.
        /// </summary>
        static public DoubleMatrix ToIndicatorMatrix(Factor yF)
        {
            var yMat = new DoubleMatrix(yF.Length, yF.NumberOfLevels);
            for (int i = 0; i < yF.Data.Length; i++)
                yMat[i, yF.Data[i]] = 1.0;

            return yMat;
        }
    }
}
