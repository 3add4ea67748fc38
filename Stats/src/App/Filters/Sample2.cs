using System;
using System.Text;
using System.Collections;
using CenterSpace.NMath.Stats;

namespace App.Filters {
  /// <summary>
  /// Wraps an array of doubles and provides methods that operate on <c>double[]</c> arrays.
  /// </summary>
  internal class Sample2 : IComparable {

    private double[] data;

    internal Sample2(double[] data) {
      this.data = data;
    }

    /// <summary>
    /// The caller's array is kept by reference and, when sort is true, is sorted in place.
    /// </summary>
    internal Sample2(double[] data, bool sort) {
      this.data = data;
      if (sort) {
        Array.Sort(this.data);
      }
    }

    /// <summary>
    /// Returns the median of an array.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The array is copied first, so the original array is not changed.</para>
    /// <para>
    /// If <paramref name="array"/> is null or has zero length a run time 
    /// exception is thrown. 
    /// </para> 
    /// </remarks>
    internal static double Median(double[] array) {
      int n = array.Length;
      double[] a = Copy(array);
      // For an even count the median is the mean of the two middle order statistics. For n = 4
      // these are the 2nd and 3rd smallest, so {4,1,3,2} gives (2+3)/2 = 2.5.
      if (n % 2 == 0) {
        double top = KthSmallest(a, n / 2);
        double bottom = KthSmallest(a, n / 2 + 1);
        return (top + bottom) / 2;
      }
      else {
        // For an odd count the middle element is the ((n+1)/2)-th smallest. For n = 5 that is the
        // 3rd.
        return KthSmallest(a, (n + 1) / 2);
      }
    }


    /// <summary>
    /// Appends a value to an array. 
    /// </summary>
    /// <param name="array">Array.</param>
    /// <param name="value">Value to append.</param>
    /// <returns>
    /// A new <c>double[]</c> array.
    /// </returns>
    /// <remarks>
    /// <para>
    /// The value is appended at the end of the array, and a copy of the 
    /// array and the appended value is returned; i.e., the original array
    /// is not changed.
    /// </para>
    /// </remarks>
    internal static double[] Append(double[] array, double value) {
      int n = array.Length;
      double[] newArray = new double[n + 1];
      Array.Copy(array, 0, newArray, 0, n);
      newArray[n] = value;
      return newArray;
    }

    /// <summary>
    /// Removes a value with a given index from an array.
    /// </summary>
    /// <param name="array">Array.</param>
    /// <param name="index">Zero-based index of value to remove.</param>
    /// <returns>The modified array.</returns>
    /// <remarks>
    /// If <paramref name="index"/> is invalid, the array is returned unchanged.
    /// </remarks>
    internal static double[] RemoveAt(double[] array, int index) {
      int n = array.Length;
      if (index < 0 || index >= n)
        return array;

      double[] newArray = new double[n - 1];
      Array.Copy(array, 0, newArray, 0, index);
      // Elements after index shift down by one to close the gap. (n - 1) - index of them remain.
      Array.Copy(array, index + 1, newArray, index, (n - 1) - index);
      return newArray;
    }

    /// <summary>
    /// Tests whether an array is sorted.
    /// </summary>
    internal static bool IsSorted(double[] array) {
      for (int i = 1; i < array.Length; i++) {
        if (array[i] < array[i - 1]) return false;
      }
      return true;
    }

    /// <summary>
    /// Sorts the elements of an array.
    /// </summary>
    /// <returns>An <c>int</c> array that contains the indices.</returns>
    /// <remarks>
    /// <para>
    /// After the sort, <paramref name="array"/> is sorted in ascending order.
    /// The return value contains the indices that would sort the vector
    /// in ascending order</para>
    /// <para>
    /// If <paramref name="array"/> is null a run time exception is thrown. 
    /// </para> 
    /// </remarks>
    internal static int[] SortWithIndices(double[] array) {
      // create an array of structs containing the corresponding pairs of
      // indices and values
      int[] indices = new int[array.Length];
      RankedValue[] sortArray = new RankedValue[indices.Length];
      for (int i = 0; i < sortArray.Length; i++) {
        sortArray[i] = new RankedValue(i, array[i]);
      }

      // sort the array
      Array.Sort(sortArray);

      // extract the data
      for (int i = 0; i < sortArray.Length; i++) {
        // The input array is overwritten with its sorted values, and indices[i] gives each value's
        // original position.
        array[i] = sortArray[i].Value;
        indices[i] = sortArray[i].Index;
      }

      return indices;
    }

    /// <summary>
    /// Computes the zero-based ranks of the elements of an array in ascending order.
    /// </summary>
    /// <returns>An <c>int</c> array that contains the ranks.</returns>
    /// <remarks>
    /// <para>
    /// If <paramref name="array"/> is null a run time exception is thrown. 
    /// </para> 
    /// </remarks>
    internal static int[] Ranks(double[] array) {
      int[] indices = new int[array.Length];
      RankedValue[] sortArray = new RankedValue[array.Length];
      for (int i = 0; i < sortArray.Length; i++) {
        sortArray[i] = new RankedValue(i, array[i]);
      }

      // The output is inverted here: position i in sorted order goes back to the element's
      // original slot, which gives zero-based ranks. Ties get distinct ranks in an unspecified
      // order.
      Array.Sort(sortArray);

      for (int i = 0; i < indices.Length; i++) {
        indices[sortArray[i].Index] = i;
      }
      return indices;
    }

    /// <summary>
    /// Returns the indices that would sort an array in ascending order.
    /// </summary>
    internal static int[] ArgSort(double[] array) {
      int[] indices = new int[array.Length];
      RankedValue[] sortArray = new RankedValue[indices.Length];
      for (int i = 0; i < sortArray.Length; i++) {
        sortArray[i] = new RankedValue(i, array[i]);
      }
      Array.Sort(sortArray);
      for (int i = 0; i < indices.Length; i++) {
        indices[i] = sortArray[i].Index;
      }
      return indices;
    }

    /// <summary>
    /// Computes the ranks of the elements of an array.
    /// </summary>
    /// <returns>
    /// The return value contains the ranks; tied values get the averaged rank.
    /// </returns>
    internal static double[] TiedRanks(double[] array, out double averaged_rank) {
      double[] indices = new double[array.Length];
      RankedValue[] sortArray = new RankedValue[indices.Length];
      for (int i = 0; i < sortArray.Length; i++) {
        sortArray[i] = new RankedValue(i, array[i]);
      }
      Array.Sort(sortArray);

      averaged_rank = 0;
      int curIdx = 0;
      while (curIdx < indices.Length) {
        // find range of ties
        int first = curIdx;
        double val = sortArray[first].Value;
        // The do-while always advances by at least one, so the outer loop ends even when a value
        // has no ties. The == comparison never groups NaN values together.
        do {
          curIdx++;
        }
        while (curIdx < indices.Length && sortArray[curIdx].Value == val);
        int width = curIdx - first;
        // Each tie group of width w adds w^3 - w, so untied values add nothing. After the loop the
        // total is divided by n^3 - n, which gives the fraction used in tie corrections. For
        // {1,2,2,3}, that is (8-2)/(64-4) = 0.1.
        averaged_rank += (double)width * width * width - width;
        // Ranks here are one-based. A tie group that starts at sorted position first and has width
        // w gets the mean of ranks first+1 through first+w. For {1,2,2,3} the two 2s both get 1 +
        // 3/2 = 2.5.
        double averaged_index = first + (width + 1) / 2.0;
        for (int i = 0; i < width; i++) {
          indices[sortArray[first + i].Index] = averaged_index;
        }
      }
      // With zero or one element, n^3 - n is 0, so the division gives NaN.
      averaged_rank = averaged_rank / (NumericHelpers.Cube(indices.Length) - indices.Length);
      return indices;
    }

    /// <summary>
    /// Tests whether an array contains any non-finite values.
    /// </summary>
    internal static bool ContainsNaN(double[] array) {
      for (int i = 0; i < array.Length; i++) {
        if (NumericHelpers.IsNonFinite(array[i])) return true;
      }
      return false;
    }

    /// <summary>
    /// Removes all the non-finite values from an array.
    /// </summary>
    /// <param name="array">array to purge.</param>
    /// <returns>Array with no non-finite values.</returns>
    internal static double[] RemoveNaN(double[] array) {
      DoubleList result = new DoubleList();
      result.Capacity = array.Length;
      for (int i = 0; i < array.Length; i++) {
        if (!NumericHelpers.IsNonFinite(array[i]))
          result.Add(array[i]);
      }
      return result.ToArray();
    }

    /// <summary>
    /// Generates an array of random numbers.
    /// </summary>
    /// <param name="n">Dimension of array.</param>
    /// <returns>Array of dimension <paramref name="n"/> of uniform random numbers.</returns>
    internal static double[] RandomUniform(int n) {
      double[] x = new double[n];
      CenterSpace.NMath.Core.RandGenMTwist generator = new CenterSpace.NMath.Core.RandGenMTwist();
      for (int i = 0; i < x.Length; i++) {
        x[i] = generator.NextDouble();
      }
      return x;
    } // RandomUniform

    /// <summary>
    /// Returns the elements of an array that satisfy a criterion expression.
    /// </summary>
    internal static double[] FilterByExpression(double[] x, string expression) {
      // A null, empty or "*" expression returns the input array itself, not a copy.
      if (expression == "" || expression == null || expression == "*") return x;

      DoubleList result = new DoubleList();

      try {
        DoubleFilter criterion = DoubleFilter.Parse(expression);
        for (int i = 0; i < x.Length; i++) {
          if (criterion.Matches(x[i])) result.Add(x[i]);
        }
        return result.ToArray();
      }
      catch (Exception) {
        return new double[] { };
      }
    }

    // Reference: McNames, J., "An Efficient Running Order Statistics     
    // Filter"
    internal static double KthSmallest(double[] x, int k) {
      // The array is reordered in place, and k is one-based, from 1 to x.Length. Median passes a
      // copy so that the caller's array keeps its order.
      int i, ir, j, l, mid, n = x.Length;
      double a;

      //reassign k to be zero-based
      k -= 1;

      l = 0;
      ir = n - 1;
      for (; ; ) {
        if (ir <= l + 1) { //Active partition contains 1 or 2 elements.
          if (ir == l + 1 && x[ir] < x[l]) {
            NumericHelpers.Swap(ref x[l], ref x[ir]);
          }
          return x[k];
        }
        else {
          // The median of the left, centre and right elements is moved to l+1 as the pivot, and
          // after the three swaps x[l] <= x[l+1] <= x[ir]. x[l] and x[ir] then act as sentinels,
          // so neither inner scan can run past the active partition.
          mid = (l + ir) >> 1; // Choose median of left, center, and
          NumericHelpers.Swap(ref x[mid], ref x[l + 1]); // right elements as partitioning
          if (x[l] > x[ir]) {     // element a. Also rearrange so that
            NumericHelpers.Swap(ref x[l], ref x[ir]); // a[l] <= a[l+1] <= a[ir].
          }
          if (x[l + 1] > x[ir]) {
            NumericHelpers.Swap(ref x[l + 1], ref x[ir]);
          }
          if (x[l] > x[l + 1]) {
            NumericHelpers.Swap(ref x[l], ref x[l + 1]);
          }
          i = l + 1;        // Initialize pointers for partitioning.
          j = ir;
          a = x[l + 1];     //Partitioning element.
          for (; ; ) {    // Beginning of innermost loop.
            do
              i++;
            while (x[i] < a);  // Scan up to find element > a.
            do
              j--;
            while (x[j] > a);  // Scan down to find element < a.
            if (j < i) break;  // Pointers crossed. Exit with partitioning complete.
            NumericHelpers.Swap(ref x[i], ref x[j]);    // Exchange elements.
          }                   // End of innermost loop.
          // When the pointers cross, j marks the pivot's final place: everything left of j is <=
          // the pivot and everything right of it is >= the pivot.
          x[l + 1] = x[j];        // Insert partitioning element.
          x[j] = a;
          // Only the side that holds index k stays active. If j equals k, both bounds move past
          // it, the partition becomes empty and the next pass returns x[k].
          if (j >= k) ir = j - 1; // Keep active the partition that
          if (j <= k) l = i;    // contains the kth element.
        }
      } // for(;;)
    } // KthSmallest

    /// <summary>
    /// Reverses the order of the elements of an array in place.
    /// </summary>
    internal static void ReverseInPlace(double[] x) {
      // A full copy is read from while x is overwritten, so every element is taken from its
      // original value.
      double[] copy = Copy(x);
      for (int i = 0; i < x.Length; i++) {
        x[i] = copy[x.Length - i - 1];
      }
    }

    /// <summary>
    /// Unpacks the lower triangle of a square matrix, stored row by row, into a jagged array.
    /// </summary>
    internal static double[][] UnpackTriangular(double[] x, int order) {
      int expected = order * (order + 1) / 2;
      // A row-wise lower triangle of order n has n(n+1)/2 entries. Order 3 needs 6: row i holds
      // i+1 values.
      if (x.Length != expected) {
        throw new CenterSpace.NMath.Core.InvalidArgumentException("Invalid array: " + expected + " elements expected.");
      }
      double[][] result = new double[order][];
      int k = 0;
      for (int i = 0; i < order; i++) {
        result[i] = new double[i + 1];
        for (int j = 0; j <= i; j++) {
          result[i][j] = x[k++];
        }
      }
      return result;
    }

    /// <summary>
    /// Joins the formatted elements of an array with a separator.
    /// </summary>
    internal static string Join(double[] x, string separator) {
      StringBuilder sb = new StringBuilder();
      for (int i = 0; i < x.Length - 1; i++) {
        sb.Append(NumericHelpers.Format(x[i]));
        sb.Append(separator);
      }
      // The last element is written after the loop so that no trailing separator appears. An empty
      // array gives an empty string.
      if (x.Length != 0) {
        sb.Append(NumericHelpers.Format(x[x.Length - 1]));
      }
      return sb.ToString();
    }

    /// <summary>
    /// Joins the formatted elements of an array with commas.
    /// </summary>
    internal static string JoinWithComma(double[] x) {
      return Join(x, ",");
    }

    internal static int CompareLexicographic(double[] x, double[] y) {
      int n, i;

      n = Math.Min(x.Length, y.Length);
      for (i = 0; i < n; i++) {
        int result = x[i].CompareTo(y[i]);
        if (result != 0) return result;
      }

      // If one array is a prefix of the other, the shorter one sorts first.
      if (x.Length > y.Length) return 1;
      if (x.Length < y.Length) return -1;

      return 0;
    }

    /// <summary>
    /// Creates an array of a given length with every element set to a value.
    /// </summary>
    internal static double[] CreateFilled(int length, double value) {
      double[] x = new double[length];

      // A new double array already holds zeros, so filling can be skipped.
      if (value == 0) return x;

      Fill(x, value);

      return x;
    }

    /// <summary>
    /// Creates a jagged array with every element set to a value.
    /// </summary>
    internal static double[][] CreateFilledJagged(int rows, int columns, double value) {
      double[][] termMatrix = new double[rows][];
      for (int i = 0; i < termMatrix.Length; i++) {
        termMatrix[i] = CreateFilled(columns, value);
      }
      return termMatrix;
    }

    /// <summary>
    /// Creates a matrix with every element set to a value.
    /// </summary>
    internal static double[,] CreateFilledMatrix(int rows, int columns, double value) {
      double[,] returnValue = new double[rows, columns];
      for (int i = 0; i < rows; i++)
        for (int j = 0; j < columns; j++)
          returnValue[i, j] = value;
      return returnValue;
    }

    /// <summary>
    /// Convert an array of <c>int</c>s into an array of <c>double</c>s.
    /// </summary>
    internal static double[] ToDoubleArray(int[] x) {
      double[] doubleArray = new double[x.Length];
      for (int i = 0; i < x.Length; i++) {
        doubleArray[i] = (double)x[i];
      }
      return doubleArray;
    } // ToDoubleArray

    /// <summary>
    /// Parses the string forms of the items of an ICollection into an array of doubles.
    /// </summary>
    internal static double[] ParseStrings(ICollection values) {
      double[] newArray = new double[values.Count];
      IEnumerator myEnumerator = values.GetEnumerator();
      for (int i = 0; i < newArray.Length; i++) {
        // Items are read in enumeration order. ToString is applied to each item, so a null item
        // throws.
        bool b = myEnumerator.MoveNext();
        newArray[i] = NumericHelpers.ParseOrNaN(myEnumerator.Current.ToString());
      }
      return newArray;
    } // ParseStrings

    /// <summary>
    /// Converts the items of an ICollection into an array of doubles; items that
    /// cannot be converted become <c>NaN</c>.
    /// </summary>
    internal static double[] ConvertCollection(ICollection values) {
      double[] newArray = new double[values.Count];
      IEnumerator myEnumerator = values.GetEnumerator();
      for (int i = 0; i < newArray.Length; i++) {
        bool b = myEnumerator.MoveNext();
        try {
          newArray[i] = Convert.ToDouble(myEnumerator.Current);
        }
        catch (Exception) {
          newArray[i] = Double.NaN;
        }
      }
      return newArray;
    }

    /// <summary>
    /// Return a new array which is a copy of an existing array.
    /// </summary>
    internal static double[] Copy(double[] x) {
      if (x == null) return null;
      double[] newArray = new double[x.Length];
      Array.Copy(x, 0, newArray, 0, x.Length);
      return newArray;
    }

    /// <summary>
    /// Append one array to another.
    /// </summary>
    internal static double[] Concat(double[] array1, double[] array2) {
      double[] newArray = new double[array1.Length + array2.Length];
      Array.Copy(array1, 0, newArray, 0, array1.Length);
      Array.Copy(array2, 0, newArray, array1.Length, array2.Length);
      return (newArray);
    }

    /// <summary>
    /// Initializes a subarray of an array to a constant.
    /// </summary>
    internal static void FillRange(double[] vec, int beginIndex, int length, double value) {
      for (int i = beginIndex; i < beginIndex + length; i++) {
        vec[i] = value;
      }
    }

    /// <summary>
    /// Initializes an array to a constant.
    /// </summary>
    internal static void Fill(double[] vec, double value) {
      for (int i = 0; i < vec.Length; i++) {
        vec[i] = value;
      }
    }

    /// <summary>
    /// Copies an <c>ICollection</c> of doubles to an array of doubles.
    /// </summary>
    internal static double[] CopyCollectionToDoubles(ICollection values) {
      double[] newArray = new double[values.Count];
      values.CopyTo(newArray, 0);
      return newArray;
    }

    /// <summary>
    /// Returns the elements of an array at the indices of a subset.
    /// </summary>
    internal static double[] SelectSubset(double[] values, Subset subset) {
      double[] newArray = new double[subset.Length];
      int[] indices = subset.Indices;
      for (int i = 0; i < indices.Length; i++) {
        newArray[i] = values[indices[i]];
      }
      return newArray;
    }

    /// <summary>
    /// Divides each element of an array by the sum of the elements.
    /// </summary>
    internal static void Normalize(double[] x) {
      double sum = 0;
      for (int i = 0; i < x.Length; i++) sum += x[i];
      // The sum is computed once before dividing. A zero sum yields infinities or NaN.
      for (int i = 0; i < x.Length; i++) x[i] = x[i] / sum;
    }

    /// <summary>
    /// Removes all the <c>NaN</c>s from an array, replacing the array.
    /// </summary>
    internal static void RemoveNaNInPlace(ref double[] array) {
      IntList intList = new IntList();
      for (int i = 0; i < array.Length; i++) {
        // Only NaN is dropped here, while RemoveNaN also drops infinities.
        if (!Double.IsNaN(array[i])) intList.Add(i);
      }
      array = SelectSubset(array, new Subset(intList.ToArray()));
    }

    /// <summary>
    /// Divides each element of a matrix by the sum of the elements.
    /// </summary>
    internal static void NormalizeMatrix(double[,] x) {
      double sum = SumMatrix(x);
      for (int i = 0; i < x.GetLength(0); i++)
        for (int j = 0; j < x.GetLength(1); j++)
          x[i, j] /= sum;
    }

    /// <summary>
    /// Standardizes the elements of a vector to zero mean and unit standard deviation.
    /// </summary>
    /// <remarks>
    /// <para>
    /// If <c>mean</c> and <c>sd</c> are the mean and standard deviation of the
    /// elements, respectively, then each element <c>x[i]</c> is replaced by 
    /// <code>(x[i]-mean)/sd</code>
    /// </para>
    /// </remarks>
    internal static void Standardize(double[] x) {
      double mean = Mean(x);
      double sd = StandardDeviation(x);

      // If all values are equal, sd is 0 and every element becomes 0 instead of NaN. A single
      // element has an sd of NaN, so it falls through and becomes NaN.
      if (sd == 0d) {       // all x[i] are identical
        for (int i = 0; i < x.Length; i++) {
          x[i] = 0d;
        }
        return;
      }

      for (int i = 0; i < x.Length; i++) {
        x[i] = (x[i] - mean) / sd;
      }
    }

    /// <summary>
    /// Applies a function to each element of an array in place.
    /// </summary>
    internal static void ApplyInPlace(double[] x, FO1To1 funcObj) {
      for (int i = 0; i < x.Length; i++) {
        x[i] = funcObj.Transform(x[i]);
      }
    }

    /// <summary>
    /// Returns a new array holding a function applied to each element of an array.
    /// </summary>
    internal static double[] Apply(double[] x, FO1To1 funcObj) {
      double[] newArray = new double[x.Length];
      for (int i = 0; i < x.Length; i++) {
        newArray[i] = funcObj.Transform(x[i]);
      }
      return newArray;
    }

    /// <summary>
    /// Computes the number of elements of a vector that satisfy a Boolean
    /// criterion.
    /// </summary>
    /// <param name="x">vector</param>
    /// <param name="criterion">Boolean criterion</param>
    /// <returns>the number of elements of <paramref name="x"/> that
    /// satisfy the criterion given by <paramref name="criterion"/></returns>
    internal static int Count(double[] x, DoubleFilter criterion) {
      int count = 0;
      for (int i = 0; i < x.Length; i++) {
        if (criterion.Matches(x[i])) count++;
      }
      return count;
    } // Count

    /// <summary>
    /// Finds the indices of the elements of a vector that satisfy a Boolean criterion.
    /// </summary>
    /// <returns>The number of matching elements.</returns>
    internal static int FindIndices(double[] x, DoubleFilter criterion, out int[] indices) {
      IntList trueIndices = new IntList(x.Length);
      for (int i = 0; i < x.Length; i++) {
        if (criterion.Matches(x[i])) trueIndices.Add(i);
      }
      indices = trueIndices.ToArray();
      return indices.Length;
    }

    /// <summary>
    /// Counts the elements of a vector that fall into each bin given by consecutive bin edges.
    /// </summary>
    internal static int[] BinCounts(double[] x, double[] bins) {
      // n edges define n - 1 bins. Values outside [bins[0], bins[last]] are not counted.
      int[] counts = new int[bins.Length - 1];
      for (int i = 0; i < bins.Length - 1; i++) {
        double lowerBound = bins[i];
        double upperBound = bins[i + 1];
        // All bins are half-open except the last, which also includes its upper edge. As a result,
        // a value that sits on an inner edge is counted once, and bins.Max is counted as well.
        // With bins {0,1,2}, the value 1 goes only into the second bin, and 2 is counted.
        ValueFilters.IntervalType option = (i == bins.Length - 2) ? ValueFilters.IntervalType.Closed : ValueFilters.IntervalType.ClosedOpen;
        DoubleFilter criterion = new ValueFilters.Between(lowerBound, upperBound, option);
        counts[i] = Count(x, criterion);
      }
      return counts;
    } // BinCounts

    /// <summary>
    /// Returns the minimum element of a vector.
    /// </summary>
    /// <param name="x">The vector.</param>
    /// <returns>The minimum element of the vector.</returns>
    /// <remarks>
    /// If <paramref name="x"/> is null or empty, a run
    /// time exception is thrown.
    /// </remarks>
    internal static double Min(double[] x) {
      return x[ArgMin(x)];
    } // Min

    /// <summary>
    /// Returns the index of the minimum element of a vector.
    /// </summary>
    internal static int ArgMin(double[] x) {
      // The search starts from Double.MaxValue with index 0. An all-NaN array, or one holding only
      // values >= MaxValue, therefore reports index 0.
      double minValue = Double.MaxValue;
      int minIndex = 0;
      for (int i = 0; i < x.Length; i++) {
        if (x[i] < minValue) {
          minValue = x[i];
          minIndex = i;
        }
      }
      return minIndex;
    }

    /// <summary>
    /// Returns the maximum element of a vector.
    /// </summary>
    /// <param name="x">The vector.</param>
    /// <returns>The maximum element of the vector.</returns>
    /// <remarks>
    /// If <paramref name="x"/> is null or empty, a run
    /// time exception is thrown.
    /// </remarks>
    internal static double Max(double[] x) {
      return x[ArgMax(x)];
    } // Max

    /// <summary>
    /// Returns the index of the maximum element of a vector.
    /// </summary>
    internal static int ArgMax(double[] x) {
      // Double.MinValue is the most negative finite double, not the smallest positive one, so
      // negative data is handled. If nothing exceeds it, index 0 is returned.
      double maxValue = Double.MinValue;
      int maxIndex = 0;
      for (int i = 0; i < x.Length; i++) {
        if (x[i] > maxValue) {
          maxValue = x[i];
          maxIndex = i;
        }
      }
      return maxIndex;
    }

    /// <summary>
    /// Sums the elements of a vector that satisfy a Boolean criterion.
    /// </summary>
    internal static double SumWhere(double[] x, DoubleFilter criterion) {
      double seed = 0.0;
      for (int i = 0; i < x.Length; i++) {
        if (criterion.Matches(x[i])) seed += x[i];
      }
      return seed;
    }

    /// <summary>
    /// Sums the elements of a vector.
    /// </summary>
    internal static double Sum(double[] x) {
      double seed = 0.0;
      for (int i = 0; i < x.Length; i++) {
        seed += x[i];
      }
      return seed;
    }

    /// <summary>
    /// Sums the absolute values of the elements of a vector.
    /// </summary>
    internal static double AbsoluteSum(double[] x) {
      double seed = 0.0;
      for (int i = 0; i < x.Length; i++) {
        seed += Math.Abs(x[i]);
      }
      return seed;
    }

    /// <summary>
    /// Sums the elements of a matrix.
    /// </summary>
    internal static double SumMatrix(double[,] x) {
      double seed = 0.0;
      for (int i = 0; i < x.GetLength(0); i++)
        for (int j = 0; j < x.GetLength(1); j++)
          seed += x[i, j];
      return seed;
    }

    /// <summary>
    /// Applies a function to the corresponding elements of two vectors.
    /// </summary>
    internal static double[] Combine(double[] x, double[] y, FO2To1 funcObj) {
      double[] result = new double[x.Length];
      for (int i = 0; i < x.Length; i++) {
        result[i] = funcObj.Transform(x[i], y[i]);
      }
      return result;
    }

    /// <summary>
    /// Sums a function applied to the corresponding elements of two vectors.
    /// </summary>
    internal static double SumCombined(double[] x, double[] y, FO2To1 funcObj) {
      double sum = 0;
      for (int i = 0; i < x.Length; i++) {
        sum += funcObj.Transform(x[i], y[i]);
      }
      return sum;
    }

    /// <summary>
    /// Applies a function of a whole vector.
    /// </summary>
    internal static double Transform(double[] x, FOnTo1 funcObj) {
      return funcObj.Transform(x);
    }

    /// <summary>
    /// Returns the mean of the elements of a vector.
    /// </summary>
    internal static double Mean(double[] x) {
      return Sum(x) / (double)x.Length;
    }

    /// <summary>
    /// Returns the entropy of a vector of proportions.
    /// </summary>
    internal static double Entropy(double[] x) {
      double sum = 0;
      for (int i = 0; i < x.Length; i++) {
        // Proportions at or below ZeroTolerance are skipped, which treats 0 * log 0 as 0 and
        // avoids log of a negative value.
        if (!(x[i] <= NumericHelpers.ZeroTolerance)) {
          sum += x[i] * Math.Log(x[i]);
        }
      }
      return -1 * sum;
    }

    /// <summary>
    /// Returns the entropy of a vector of proportions divided by log 2.
    /// </summary>
    internal static double NormalizedEntropy(double[] x) {
      double sum = 0;
      for (int i = 0; i < x.Length; i++) {
        // Only exact zeros are skipped here. Negative entries make Math.Log return NaN.
        if (x[i] != 0) {
          sum += x[i] * Math.Log(x[i]);
        }
      }
      return -1 * (sum / NumericHelpers.LogTwo);

    }

    /// <summary>
    /// Returns the Simpson diversity of a vector of proportions.
    /// </summary>
    internal static double SimpsonDiversity(double[] x) {
      double sum = 0;
      for (int i = 0; i < x.Length; i++) {
        sum += x[i] * x[i];
      }
      return 1 - sum;
    }

    /// <summary>
    /// Returns the sample variance of a vector.
    /// </summary>
    internal static double Variance(double[] x) {
      double mean = Mean(x);
      double accum = 0;
      int count = 0;
      for (int i = 0; i < x.Length; i++) {
        accum += (mean - x[i]) * (mean - x[i]);
        count += 1;
      }
      // The divisor is n - 1 for sample variance. One element gives 0/0 = NaN, and an empty array
      // gives NaN because the mean is NaN.
      return accum / (count - 1);
    }

    /// <summary>
    /// Returns the sample standard deviation of a vector.
    /// </summary>
    internal static double StandardDeviation(double[] x) {
      return Math.Sqrt(Variance(x));
    }

    /// <summary>
    /// Returns the sample covariance of two vectors.
    /// </summary>
    internal static double Covariance(double[] x, double[] y) {
      double xMean = Mean(x);
      double yMean = Mean(y);
      double accum = 0;
      for (int i = 0; i < x.Length; i++) {
        accum += (x[i] - xMean) * (y[i] - yMean);
      }
      return accum / (x.Length - 1);
    }

    /// <summary>
    /// Returns the correlation coefficient of two vectors.
    /// </summary>
    internal static double Correlation(double[] x, double[] y) {
      return Covariance(x, y) / (Math.Sqrt(Variance(x) * Variance(y)));
    }

    /// <summary>
    /// Evaluates the relative accumulation function at a given point.
    /// </summary>
    internal static double ProportionLessOrEqual(double[] x, double value,
      bool sort) {
      if (sort) Array.Sort(x);
      return (double)Count(x, new ValueFilters.LessThanOrEqual(value)) / (double)x.Length;
    }

    /// <summary>
    /// Evaluates the proportion of elements greater than or equal to a given point.
    /// </summary>
    internal static double ProportionGreaterOrEqual(double[] x, double value,
      bool sort) {
      if (sort) Array.Sort(x);
      return (double)Count(x, new ValueFilters.GreaterThanOrEqual(value)) / (double)x.Length;
    }

    /// <summary>
    /// Returns twice the smaller of the lower and upper tail proportions at a given point.
    /// </summary>
    internal static double TwoTailedProportion(double[] x, double value, bool sort) {
      if (sort) Array.Sort(x);
      // The array was already sorted above if requested, so the helpers are told not to sort
      // again. Counting does not depend on order anyway.
      double acc = ProportionLessOrEqual(x, value, false);
      double pres = ProportionGreaterOrEqual(x, value, false);
      // A value equal to elements of x falls in both tails, so the result can exceed 1. For
      // {1,2,3} at 2 it is min(2/3, 2/3) * 2 = 4/3.
      return Math.Min(acc, pres) * 2;
    }

    /// <summary>
    /// Returns the bounds of the central interval holding a given fraction of the elements.
    /// </summary>
    internal static DoublePair CentralInterval(double[] x, double percent,
      bool sort) {
      // Passing true sorts the caller's array in place. Passing false assumes it is already
      // sorted.
      if (sort) Array.Sort(x);

      // Both positions are truncated toward zero. For 10 elements and percent 0.9, index1 =
      // (int)0.5 = 0 and index2 = (int)(9.5 - 1) = 8.
      int index1 = (int)(x.Length * (1 - percent) / 2);
      int index2 = (int)(x.Length * (1 + percent) / 2 - 1);

      // With a small percent or a short array, index2 can fall below index1. The pair is swapped
      // so that the lower bound comes first.
      if (index1 < index2) {
        return new DoublePair(x[index1], x[index2]);
      }
      else {
        return new DoublePair(x[index2], x[index1]);
      }
    }

    /// <summary>
    /// Returns the array wrapped by a sample.
    /// </summary>
    public static double[] ToValueArray(Sample2 sample) {
      // This returns the wrapped array itself, so changes to it are seen by the sample.
      return sample.data;
    }

    public override string ToString() {
      return JoinWithComma(data);
    }

    internal string FormatWithSeparator(string separator) {
      return Join(data, separator);
    }

    /// <summary>
    /// Formats the elements of an array with a format string, separated by tabs.
    /// </summary>
    internal static string FormatRows(double[] x, string format) {
      StringBuilder sb = new StringBuilder();
      for (int i = 0; i < x.Length - 1; i++) {
        sb.Append(NumericHelpers.Format(x[i], format));
        sb.Append("\t");
      }
      if (x.Length != 0) {
        sb.Append(NumericHelpers.Format(x[x.Length - 1], format));
      }
      return sb.ToString();
    }

    /// <summary>
    /// The argument must be a Sample2, because any other object or null makes other null and throws
    /// on other.data.
    /// </summary>
    public int CompareTo(object obj) {
      Sample2 other = obj as Sample2;
      return CompareLexicographic(data, other.data);
    }

    #region Private Types

    /// <summary>
    /// Values are compared only by Value and never by Index. Array.Sort is not stable, so among
    /// equal values the order of the indices is not fixed.
    /// </summary>
    private struct RankedValue : IComparable {
      internal int Index;
      internal double Value;

      internal RankedValue(int index, double value) {
        this.Index = index;
        this.Value = value;
      }

      public int CompareTo(object obj) {
        RankedValue val = (RankedValue)obj;
        return this.Value.CompareTo(val.Value);
      }
    }

    #endregion
  }

}
