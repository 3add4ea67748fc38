/*
 * Fits linear least squares by QR factorization, then updates that factorization in place when
 * predictor columns are appended. Solve factors the matrix, records a rank from R's diagonal,
 * keeps the full Q in orthogonalFactor and copies R into factorStorage, which has spare columns;
 * activeColumns marks how many are in use. AddColumn and AddColumnAndSolve project a new column
 * through Q transposed and then apply Givens rotations from the bottom up to restore R's
 * triangular shape, folding each rotation into Q. CovarianceMatrix and ComputeCoefficients read
 * the triangle of that stored R, so Solve must run before them. Static helpers add an intercept
 * column, predict values and sum squared deviations.
 */
using System;
using CenterSpace.NMath.Core;
using CenterSpace.NMath.Matrix;

namespace App.Filters {
   class LeastSquaresSolver { 
      /// <summary>
      /// Full rows-by-rows Q from the last Solve; each Givens rotation is multiplied into a pair of
      /// its columns so that Q times the stored R still reproduces the factored columns.
      /// </summary>
      private DoubleMatrix orthogonalFactor;
      /// <summary>
      /// Holds R in its top-left block, with ExtraColumns spare columns to the right so appended
      /// columns can normally be written without reallocating.
      /// </summary>
      private DoubleMatrix factorStorage;
      /// <summary>
      /// Cached square triangle used by CovarianceMatrix; set to null whenever R changes.
      /// </summary>
      private DoubleUpperTriMatrix upperTriangular;
      private int rank;
      /// <summary>
      /// Columns of factorStorage in use, always starting at column 0; grows by one per appended
      /// column.
      /// </summary>
      private Slice activeColumns;
      private DoubleMatrix covariance;
      private double tolerance;
      private int extraColumns = 20;

      public LeastSquaresSolver() {
         Tolerance = 1.0E-15;
      }
      public DoubleMatrix OrthogonalFactor {
         
         get {
            return orthogonalFactor;
         }
      }
      public DoubleMatrix DesignMatrix {
        
         get {
            // Returns the stored R factor (all rows of factorStorage, active columns only), not
            // the matrix passed to Solve.
            if (factorStorage != null) {
               return factorStorage[Slice.All,
                                             activeColumns];
            }
            return null;
         }
      }
      public int RowCount {
         get {
            if (orthogonalFactor != null) {
               return orthogonalFactor.Rows;
            }
            return 0;
         }
      }
      public int PredictorCount {
         get {
            if (factorStorage != null) {
               return activeColumns.NumElements;
            }
            return 0;
         }
      }
      /// <summary>
      /// Read only when Solve sizes factorStorage, so a new value takes effect at the next Solve.
      /// </summary>
      public int ExtraColumns {
         get {
            return extraColumns;
         }
         set {
            extraColumns = value;
         }
      }

     public bool SupportsCovariance {
		 get {
			return true;
		}
	 }

      public int Rank {
         get {
            return rank;
         }
      }

	  public bool SupportsInverse {
          get {
			return true;
		 }
		  
	  }

      public DoubleMatrix CovarianceMatrix {
         get {
            // With fewer rows than predictors R has no full square top block to invert.
            if (RowCount < PredictorCount) {
               throw new SingularMatrixException(
            "QR Decomposition is singular.");
            }
            if (covariance == null) {
               DoubleMatrix identity;
               DoubleMatrix inverse;
               if (upperTriangular == null) {
                  // The top Cols rows of R form its square triangle; DeepenThisCopy gives the
                  // slice its own data, which ToUpperTriangular reads column by column from index
                  // 0.
                  DoubleMatrix square = (DesignMatrix)[
              new Slice(0, DesignMatrix.Cols), Slice.All];
                  square.DeepenThisCopy(); 
                  upperTriangular = 
                     ToUpperTriangular(
                    square, DesignMatrix.Cols);
               }
               identity = new DoubleMatrix(upperTriangular.Rows, 
                                       upperTriangular.Cols);
               DoubleVector diagonal = identity.Diagonal().Set(Slice.All, 1.0);
               inverse = MatrixFunctions.Solve(upperTriangular, identity);
               // R^-1 times its transpose equals (R^T R)^-1, which is (A^T A)^-1 for A = QR
               // because Q^T Q = I; no residual variance scaling is applied.
               covariance = 
                              NMathFunctions.Product(inverse, inverse,
                                    ProductTransposeOption.TransposeSecond);
            }
            return covariance;
         }
      }
      public double Tolerance {
         get {
            return tolerance;
         }
         set {
            tolerance = value;
         }
      }
      public DoubleVector Solve(DoubleMatrix
        matrix, DoubleVector y) {
         return Solve(matrix,
           y, true);
      }

       /// <summary>
       /// Factors the matrix, stores Q and R for later column updates, and returns R^-1 Q^T y;
       /// preserve is passed straight to GetDecomp.
       /// </summary>
       public DoubleVector Solve(DoubleMatrix matrix, 
         DoubleVector y, bool preserve) {
         upperTriangular = null;
         covariance = null;
         int rows = matrix.Rows;
         int cols = matrix.Cols;
         if (y.Length != rows) {
            throw new MismatchedSizeException
         ("Solve QR Least Squares.", rows, cols, y.Length
               );
         }
         // Without pivoting the columns stay in input order, so coefficient i belongs to column i
         // and the rank scan follows that order.
         DoubleQRDecomp decomp = new DoubleQRDecompServer() { Pivoting = false }.GetDecomp(matrix,
                                                 false, 
                                                 preserve
         );
         DoubleQRDecomp qr = decomp;
         DoubleVector rDiagonal = qr.RDiagonal();
         int minDimension = rows < cols ? rows : cols;
         // Counts leading diagonal entries above Tolerance and stops at the first small one:
         // diagonal (5, 1e-3, 0, 2) gives rank 2 although the last entry is large.
         rank = 0;
         while (rank < minDimension) {
            if (Math.Abs(rDiagonal[rank]) <= Tolerance) {
               break;
            }
            rank++;
         }
         DoubleVector qty = qr.QTx(y);
         DoubleVector coefficients = qr.RInvx(qty);

         orthogonalFactor = qr.QFull;
         // The R block is copied into the top-left corner; the remaining extraColumns columns stay
         // zero for AddColumn.
         factorStorage = new DoubleMatrix(rows, qr.R.Cols +
           extraColumns);
         Slice rowSlice = new Slice(0, qr.R.Rows);
         activeColumns = new Slice(0, qr.R.Cols);
         
         factorStorage[rowSlice, activeColumns] = qr.R;
         return coefficients;
      }

       /// <summary>
       /// Appends one predictor column and updates Q and R in place without refactoring; cached
       /// triangle and covariance are cleared first.
       /// </summary>
       public void AddColumn(DoubleVector
           column) {
         upperTriangular = null;
         covariance = null;
         int rows = DesignMatrix.Rows;
         int cols = DesignMatrix.Cols;
         int size = rows * cols;
         // Storage is full only when every column is active, so the data length is exactly
         // rows*cols and resizing to size+rows adds room for one column.
         if (DesignMatrix.Cols + 1 > factorStorage.Cols) {
            double[] data = factorStorage.DataBlock.Data;
            Array.Resize(ref data, size + rows);
            factorStorage = new DoubleMatrix(rows, cols + 1, new DoubleDataBlock(data, 0));
         }
         activeColumns.Set(0, activeColumns.NumElements +
           1, 1);
         // Expressing the new column in Q's basis as Q^T column gives the new R column before its
         // lower entries are zeroed.
         factorStorage.Col(cols)[Slice.All] = 
          NMathFunctions.TransposeProduct(orthogonalFactor, column);
         cols++;
         Range rowRange = new Range(0, 1);
         Range colRange = new Range(0, 1);
         DoubleMatrix product = new DoubleMatrix(rows, 2);
         DoubleMatrix rotation = new DoubleMatrix(2, 2);
         // Walks row pairs upward, zeroing the new column below its diagonal: with rows 5 and cols
         // 3 the loop rotates pairs (3,4) then (2,3), leaving entry 2 as the diagonal.
         for (int row = rows - 2; row >= cols - 1; row--) {
            rowRange.Set(row, row + 1, 1);
            DoubleVector pair = factorStorage[rowRange, cols - 1];
            // pair is also the result, so its entries become (norm, 0).
            ComputeGivensRotation(pair, rotation, pair);
            if (row < cols - 1) {
               colRange.Set(row + 1, cols - 1, 1);
               factorStorage[rowRange, colRange] = 
                  NMathFunctions.Product(rotation, DesignMatrix[rowRange, colRange]);
            }
            // Rotating rows r and r+1 of R by G is balanced by replacing Q's columns r and r+1
            // with their product by G^T, so Q R is unchanged.
            NMathFunctions.Product(OrthogonalFactor[Slice.All, rowRange], rotation, product,
                                       ProductTransposeOption.TransposeSecond);
            OrthogonalFactor[Slice.All, rowRange] = product;
         }
      }
      /// <summary>
      /// Performs the same in-place column update as AddColumn, then solves for all coefficients
      /// against y.
      /// </summary>
      public DoubleVector AddColumnAndSolve(DoubleVector
        column, DoubleVector y) {
         upperTriangular = null;
         covariance = null;
         int rows = DesignMatrix.Rows;
         int cols = DesignMatrix.Cols;
         int size = rows * cols;
         if (DesignMatrix.Cols + 1 > factorStorage.Cols) {
            double[] data = factorStorage.DataBlock.Data;
            Array.Resize(ref data, size + rows);
            factorStorage = new DoubleMatrix(rows, cols + 1, new DoubleDataBlock(data, 0));
         }
         activeColumns.Set(0, activeColumns.NumElements +
           1, 1);
         factorStorage.Col(cols)[Slice.All] = 
        NMathFunctions.TransposeProduct(orthogonalFactor, column);
         cols++;
         Range rowRange = new Range(0, 1);
         Range colRange = new Range(0, 1);
         DoubleMatrix product = new DoubleMatrix(rows, 2);
         DoubleMatrix rotation = new DoubleMatrix(2, 2);
         for (int row = rows - 2; row >= cols - 1; row--) {
            rowRange.Set(row, row + 1, 1);
            DoubleVector pair = factorStorage[rowRange, cols - 1];
            ComputeGivensRotation(pair, rotation, pair);
            if (row < cols - 1) {
               colRange.Set(row + 1, cols - 1, 1);
               factorStorage[rowRange, colRange] = NMathFunctions.Product(rotation,
                                       DesignMatrix[rowRange, colRange]);
            }
            NMathFunctions.Product(OrthogonalFactor[Slice.All, rowRange], rotation, product,
                                       ProductTransposeOption.TransposeSecond);
            OrthogonalFactor[Slice.All, rowRange] = product;
         }
         return ComputeCoefficients(y);
      }
      /// <summary>
      /// Copies tolerance and spare column count, deep-copies Q and the R storage, and builds a new
      /// active-column slice.
      /// </summary>
      public object Clone() {
         LeastSquaresSolver copy = new LeastSquaresSolver() {
            extraColumns = extraColumns 
         };
         copy.Tolerance = Tolerance;
         copy.orthogonalFactor = orthogonalFactor == null ?
            null : (DoubleMatrix)orthogonalFactor.Clone(); 
         copy.factorStorage = factorStorage ==
            null ? null : (DoubleMatrix)factorStorage.Clone();
         copy.activeColumns = new
           Slice(activeColumns.Start,
           activeColumns.NumElements, activeColumns.Stride);
         copy.rank = rank;
         upperTriangular =
            upperTriangular == null ? null :
              (DoubleUpperTriMatrix)upperTriangular.Clone();
         return copy;
      }
      /// <summary>
      /// Solves R c = Q1^T y, where Q1 is the first PredictorCount columns of Q and R the active
      /// triangle.
      /// </summary>
      public DoubleVector ComputeCoefficients(DoubleVector
         y){
         Slice columns = new Slice(0, PredictorCount);
         return ComputeCoefficients(orthogonalFactor[Slice.All, columns],
           DesignMatrix, y);
      }
      private DoubleVector ComputeCoefficients(DoubleMatrix
     orthogonal, DoubleMatrix design, DoubleVector y) {
         DoubleUpperTriMatrix upper = ToUpperTriangular(design, PredictorCount);
         DoubleVector qty = NMathFunctions.TransposeProduct(orthogonal,
                                             y);
         return MatrixFunctions.Solve(upper, qty);
      }
      /// <summary>
      /// With hasIntercept, coefficients[0] is the intercept and the rest multiply x's columns:
      /// coefficients (2, 0.5) and row [4] give 0.5*4 + 2 = 4.
      /// </summary>
      public static double[] PredictValues(DoubleMatrix
     x, CenterSpace.NMath.Core.DoubleVector
     coefficients, bool hasIntercept)  {
         double[] values = null;
         if (hasIntercept) {
            values = NMathFunctions.Product(x,
                                              coefficients[
                  new Range(1, Position.End)]).DataBlock.Data;
            double intercept = coefficients[0];
            for (int i = 0; i < values.Length; i++) {
               values[i] += intercept;
            }
         } else {
            values = NMathFunctions.Product(x,
                                              coefficients).DataBlock.Data;
         }
         return values;
      }
      /// <summary>
      /// Shifts x's column-major data by Rows entries into a one-column-wider matrix, then fills
      /// the first column with 1.0; a 3x2 x lands at indexes 3 to 8 of a 3x3 result.
      /// </summary>
      public static DoubleMatrix AddInterceptColumn(DoubleMatrix x) {
         DoubleMatrix result = new DoubleMatrix(x.Rows,
                                             x.Cols + 1);
         Array.Copy(x.DataBlock.Data, 0, result.DataBlock.Data,
             x.Rows,
             x.DataBlock.Data.Length);
         for (int i = 0; i < x.Rows; i++) {
            result.DataBlock.Data[i] = 1.0;
         }
         return result;
      }
      /// <summary>
      /// Values {1, 3} with mean 2 give 1 + 1 = 2.
      /// </summary>
      public static double SumSquaredDeviations(double[] values,
                         double mean) {
         double sum = 0.0;
         for (int i = 0; i < values.Length; i++) {
            double deviation = values[i] - mean;
            sum += deviation * deviation;
         }
         return sum;
      }
      /// <summary>
      /// Packs the upper triangle column by column from the raw column-major array, taking col+1
      /// entries from offset col*Rows; rows below size are ignored.
      /// </summary>
      public static DoubleUpperTriMatrix ToUpperTriangular(DoubleMatrix matrix, int size) {
         if (matrix.Rows < size || matrix.Cols != size) {
            throw new MatrixNotSquareException
            (
        "Non-square matrix cannot be made into a square triangular matrix.");
         }
         // When Cols equals size this is size(size+1)/2: size 3 gives 6 entries, with columns
         // starting at offsets 0, 1 and 3.
         DoubleVector packed = new 
           DoubleVector(size * (size - 1) / 2 +
             matrix.Cols);
         double[] data = matrix.DataBlock.Data;
         int offset = 0;
         int col = 0;
         while (col < matrix.Cols) {
            int count = col + 1;
            Array.Copy(data,
             col * matrix.Rows,
             packed.DataBlock.Data,
             offset,
             count);
            offset += count;
            col++;
         }
         return new DoubleUpperTriMatrix(packed);
      }
      /// <summary>
      /// Builds G with G*pair = (norm, 0): pair (3, 4) gives norm 5, cos 0.6, sin 0.8, and G*(3, 4)
      /// = (1.8+3.2, -2.4+2.4) = (5, 0).
      /// </summary>
      public static void ComputeGivensRotation(DoubleVector pair, DoubleMatrix
         rotation, DoubleVector result = null) {
         double cos = pair[0];
         double sin = pair[1];
         double norm = Math.Sqrt(cos * cos + sin * sin);
         // When the second entry is already zero G is the identity and result is left untouched,
         // so a negative first entry keeps its sign.
         if (sin != 0.0) {
            cos /= norm;
            sin /= norm;
            rotation[0, 0] = cos;
            rotation[0, 1] = sin;
            rotation[1, 0] = -sin;
            rotation[1, 1] = cos;
            if (result != null) {
               result[0] = norm;
               result[1] = 0.0;
            }
         } else {
            rotation[0, 0] = 1.0;
            rotation[0, 1] = 0.0;
            rotation[1, 0] = 0.0;
            rotation[1, 1] = 1.0;
         }
      }
   }
}
