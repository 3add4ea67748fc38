/*
 * Column and vector helpers over NMath matrices and vectors: scaling columns by their sample
 * standard deviation, subtracting column means, subtracting one matrix from another, centering and
 * normalizing vectors, Euclidean distance and matrix-vector products. Each method is static and
 * independent, with no shared state. Size checks throw MismatchedSizeException before any
 * arithmetic.
 */
using System;
using CenterSpace.NMath.Core;
using CenterSpace.NMath.Stats;

namespace App.Filters
{
    internal class MatrixHelpers
    {
        #region Constructors
        public MatrixHelpers()
        {          
        }

        #endregion

        #region Public methods

        // 2D
        // Each column of other, when given, is divided by the same deviation as mat's column.
        public static void StandardizeColumns(DoubleMatrix mat, DoubleMatrix other = null) {
            // Unbiased variance divides by n−1, so a matrix with fewer than two rows is left
            // untouched.
            if (mat.Rows <= 1) {
                return;
            }

            for (int i = 0; i < mat.Cols; i++) {
                // The sample standard deviation of column i, e.g. values [1,3] give a variance of
                // 2 and a deviation of about 1.414.
                double sigm = Math.Sqrt( StatsFunctions.Variance(mat.Col(i), BiasType.Unbiased));
                // A constant column has zero deviation and is skipped, which avoids dividing by
                // zero.
                if (sigm > 0) {
                    DoubleVector v = mat.Col(i).Scale(1 / sigm);
                    other?.Col(i).Scale(1 / sigm);
                }
            }
        }
        public static DoubleMatrix CenterColumns(DoubleMatrix mat) {
            // Works on a clone, so mat keeps its values; e.g. a column [1,3] with mean 2 becomes
            // [-1,1].
            DoubleMatrix res = (DoubleMatrix)mat.Clone();

            for (int i = 0; i < mat.Cols; i++) {
                double avg = NMathFunctions.Mean(mat.Col(i));
                for (int j = 0; j < mat.Rows; j++) {
                    res[j, i] -= avg;
                }

            }

            return res;
        }

        public static void DecrementMatrix(DoubleMatrix mat, DoubleMatrix subtractMat) {
            // Both matrices must have exactly the same shape.
            if (mat.Cols != subtractMat.Cols || mat.Rows != subtractMat.Rows) {
                throw new MismatchedSizeException("Decrement Matrix", mat.Rows, mat.Cols, subtractMat.Rows, subtractMat.Cols);
            }

            for (int i = 0; i < mat.Cols; i++) {
                // Goes column by column, passing each column's data block and stride to the
                // kernel, so strided column views are handled.
                NMathKernel.Kernel.Subtract(mat.Rows, 
                                            mat.Col(i).DataBlock, mat.Col(i).Stride, 
                                            subtractMat.Col(i).DataBlock, subtractMat.Col(i).Stride);
            }
        }

        public static void CenterVector(DoubleVector vec) {
            // sigm holds the mean here; e.g. [2,4] becomes [-1,1].
            double sigm = NMathFunctions.Mean(vec);
            for (int i = 0; i < vec.Length; i++) {
                vec[i] -= sigm;
            }
        }

        public static DoubleVector NormalizeVector(DoubleVector vec) {
            // A null or empty vector is returned as given.
            if (vec == null || vec.Length == 0) {
                return vec;
            }

            double sigm = 1/vec.TwoNorm();
            // A zero vector has a two-norm of 0, so 1/0 is infinity and the vector is returned
            // unchanged.
            if (double.IsInfinity(sigm)) {
                return vec;
            }
            DoubleVector norm = vec.Scale(sigm);
            return vec;
        }

        public static double EuclideanDistance(DoubleVector v1, DoubleVector v2) {
            if (v1.Length != v2.Length) {
                throw new MismatchedSizeException("NormSqr", v1.Length, v2.Length);
            }
            double res = 0.0;
            double temp;
            // Sums squared differences, e.g. (0,0) and (3,4) give 9+16=25, and the square root is
            // 5.
            for (int i = 0; i < v1.Length; i++) {
                temp = v1[i] - v2[i];
                res += temp * temp;
            }

            return Math.Sqrt(res);
        }

        public static void MultiplyMatrixVector(DoubleMatrix a, DoubleVector v, DoubleVector result) {
            // v must have one entry per column of a.
            if (a.Cols != v.Length) {
                throw new MismatchedSizeException("Matrix/Vector multiply", a.Cols, v.Length);
            }
            // result must have one entry per row of a, e.g. a 3×2 matrix with a 2-vector needs a
            // 3-vector.
            if (a.Rows != result.Length) {
                throw new MismatchedSizeException("Matrix/Vector multiply", a.Rows, result.Length);
            }

            // first set result to 0.0
            DoubleVector resultView = result.Set(Slice.All, 0.0);

            // Now do operation
            NMathKernel.Kernel.Product(a.Rows, a.Cols, a.DataBlock, a.RowStride, a.ColStride,
                                       v.DataBlock, v.Stride, result.DataBlock, result.Stride);
        }
        #endregion
    }
}
