/*
 * Tiles vectors and integer arrays into larger grids and marks which columns of a matrix peak at
 * the same row. BuildColumnConnectivity chains the helpers: ColumnMaxIndices finds each column's
 * peak row, RepeatBlocks and CyclicExpand lay those indices out along rows and down columns, and
 * BuildEqualityMatrix compares the two grids cell by cell. The helpers are static and keep no
 * shared state.
 */
using System;
using CenterSpace.NMath.Core;
using CenterSpace.NMath.Stats;
using NMAPI = CenterSpace.NMath.Core.NMathKernel.Kernel;
namespace App.Filters {
	internal class ReplicationHelpers {
		public ReplicationHelpers () {}
		/// <summary>
		/// Row i holds colRepeats copies of values[i % length]; values {4,7} with rowRepeats 2 and
		/// colRepeats 3 gives rows {4,4,4},{7,7,7},{4,4,4},{7,7,7}. Empty values give zero rows, so
		/// the modulo never runs.
		/// </summary>
		static internal int[][] CyclicExpand(int[] values,int rowRepeats,int colRepeats) {
			int length = values.Length;
			int rowCount = rowRepeats*length;
			int[][] result = new int[rowCount][];
			int end = 0;
			for (int i = 0; i < rowCount; i++) {
				result[i] = new int[colRepeats];
				end = i % length;
				for (int j = 0; j < colRepeats; j++)
					result[i][j] = values[end];
			}
			return result;
		}
		static internal void ReplicateColumnsCompact(DoubleVector vector,int rowRepeats,int colRepeats,DoubleMatrix output) {
			if (output.Rows != rowRepeats * vector.Length || output.Cols != colRepeats)
				throw new MismatchedSizeException(string.Format("RepMatCol: Expected output matrix to be {0} x {1}, found {2} x {3}", rowRepeats * vector.Length, colRepeats, output.Rows, output.Cols));
			// The bulk copies need column-major, gap-free storage, so each column is one
			// contiguous run of Rows doubles.
			if (output.RowStride != 1 || output.ColStride != output.Rows || vector.Stride != 1)
				throw new InvalidArgumentException("RepMatColCompactStrides: Non-compact strides found");
			int offset = output.DataBlock.Offset;
			int length = vector.Length;
			double[] source = vector.DataBlock.Data;
			double[] target = output.DataBlock.Data;
			// Each output column receives rowRepeats back-to-back copies of the vector, filling
			// exactly Rows slots.
			for (int i = 0; i < colRepeats; i++)
				for (int j = 0; j < rowRepeats; j++) {
					Array.Copy(source, vector.DataBlock.Offset, target, offset, length);
					offset += length;
				}
		}
		static internal void ReplicateRowsStrided(DoubleVector vector,int rowRepeats,int colRepeats,DoubleMatrix output) {
			if (output.Rows != rowRepeats || output.Cols != colRepeats * vector.Length)
				throw new MismatchedSizeException(string.Format("RepMatRowCompactStrides: Expected output matrix to be {0} x {1}, found {2} x {3}", rowRepeats, colRepeats * vector.Length, output.Rows, output.Cols));
			int offset = 0;
			int length = vector.Length;
			int colStride = output.ColStride;
			DoubleDataBlock source = vector.DataBlock;
			DoubleDataBlock target = output.DataBlock;
			for (int i = 0; i < rowRepeats; i++) {
				// Row i starts at element i, and stepping by ColStride walks along that row.
				offset = i;
				for (int j = 0; j < colRepeats; j++) {
					// Writes the vector into length consecutive columns of row i, then moves on to
					// the next block of columns.
					NMAPI.copy(length, source, 0, vector.Stride, target, offset, colStride);
					offset += length * colStride;
				}
			}
		}
		static internal int[] ColumnMaxIndices(DoubleMatrix matrix) {
			int[] indices = new int[matrix.Cols];
			for (int i = 0; i < matrix.Cols; i++)
				indices[i] = NMathFunctions.MaxIndex(matrix.Col(i));
			return indices;
		}
		static internal int[][] RepeatBlocks(int[] values,int rowRepeats,int colRepeats) {
			int length = values.Length;
			int[][] result = new int[rowRepeats][];
			for (int i = 0; i < rowRepeats; i++) {
				result[i] = new int[length * colRepeats];
				int offset = 0;
				for (int j = 0; j < colRepeats; j++) {
					Array.Copy(values, 0, result[i], offset, length);
					offset += length;
				}
			}
			return result;
		}
		/// <summary>
		/// Only cells with j &lt;= i are set, so row i of both inputs needs at least i+1 entries.
		/// </summary>
		static internal ConnectivityMatrix BuildEqualityMatrix(int[][] a,int[][] b) {
			if (a.GetLength(0) != b.GetLength(0))
				throw new MismatchedSizeException("EqualityMatrix", a.GetLength(0), b.GetLength(0));
			ConnectivityMatrix result = new ConnectivityMatrix(a.GetLength(0));
			for (int i = 0; i < a.GetLength(0); i++)
				for (int j = 0; j <= i; j++)
					result[i, j] = (a[i][j] == b[i][j]) ? 1 : 0;
			return result;
		}
		/// <summary>
		/// With column peaks {0,2,0}, cell (i,j) is 1 when indices[j] equals indices[i], so (2,0)
		/// is 1 and (1,0) is 0.
		/// </summary>
		static internal ConnectivityMatrix BuildColumnConnectivity(DoubleMatrix matrix) {
			int cols = matrix.Cols;
			int[] indices = ColumnMaxIndices(matrix);
			int[][] repeated = RepeatBlocks(indices, cols, 1);
			int[][] expanded = CyclicExpand(indices, 1, cols);
			return BuildEqualityMatrix(repeated, expanded);
		}
		/// <summary>
		/// The result takes the shape of a, so each row of b must be at least as long as the
		/// matching row of a.
		/// </summary>
		static internal int[][] ElementwiseEquals(int[][] a,int[][] b) {
			if (a.GetLength(0) != b.GetLength(0))
				throw new MismatchedSizeException("a and b do not have consumate dimensions");
			int[][] result = new int[a.GetLength(0)][];
			for (int i = 0; i < a.GetLength(0); i++) {
				result[i] = new int[a[i].Length];
				for (int j = 0; j < a[i].Length; j++)
					result[i][j] = (a[i][j] == b[i][j]) ? 1 : 0;
			}
			return result;
		}
	}
}
