using System;
using System.Collections;
using CenterSpace.NMath.Core;
using CenterSpace.NMath.Stats;

namespace App.Filters {
  /// <summary>
  /// Wraps an array of ints and provides methods that operate on <c>int[]</c> arrays.
  /// </summary>
  internal class ArrayLengthHelpers {

    private int[] data;

    internal ArrayLengthHelpers(int[] data) {
      this.data = data;
    }

    /// <summary>
    /// Returns the array 0, 1, ..., n - 1.
    /// </summary>
    internal static int[] Range(int n) {
      return Range(0, n, 1);
    }

    /// <summary>
    /// Returns <paramref name="length"/> values, the first <paramref name="start"/> and each next
    /// one <paramref name="stepSize"/> further on.
    /// </summary>
    internal static int[] Range(int start, int length, int stepSize) {
      int[] newArray = new int[length];
      for (int i = 0; i < length; i++) {
        newArray[i] = start + i * stepSize;
      }
      return newArray;
    }

    /// <summary>
    /// Returns a new array of a given length with every element set to a value.
    /// </summary>
    internal static int[] NewArray(int length, int value) {
      int[] newArray = new int[length];
      Fill(newArray, 0, length, value);
      return newArray;
    }

    /// <summary>
    /// Initializes a subarray of an array to a constant.
    /// </summary>
    internal static void Fill(int[] vec, int beginIndex, int length, int value) {
      for (int i = beginIndex; i < beginIndex + length; i++) {
        vec[i] = value;
      }
    }

    /// <summary>
    /// Return a new array which is a copy of an existing array.
    /// </summary>
    internal static int[] Copy(int[] x) {
      int[] newArray = new int[x.Length];
      Array.Copy(x, 0, newArray, 0, x.Length);
      return newArray;
    }

    /// <summary>
    /// Appends a value to a copy of an array; the original array is not changed.
    /// </summary>
    internal static int[] Append(int[] array, int value) {
      int n = array.Length;
      int[] newArray = new int[n + 1];
      Array.Copy(array, 0, newArray, 0, n);
      newArray[n] = value;
      return newArray;
    }

    /// <summary>
    /// Removes a value with a given index from an array; an invalid index returns the array unchanged.
    /// </summary>
    internal static int[] RemoveAt(int[] array, int index) {
      int n = array.Length;
      if (index < 0 || index >= n)
        return array;

      int[] newArray = new int[n - 1];
      Array.Copy(array, 0, newArray, 0, index);
      Array.Copy(array, index + 1, newArray, index, (n - 1) - index);
      return newArray;
    }

    /// <summary>
    /// Reverses the elements of an array in place.
    /// </summary>
    internal static void Reverse(int[] x) {
      Array.Reverse(x);
    }

    /// <summary>
    /// Returns the elements of an array at the indices of a subset.
    /// </summary>
    internal static int[] Select(int[] values, Subset subset) {
      int[] indices = subset.Indices;
      int[] newArray = new int[indices.Length];
      for (int i = 0; i < indices.Length; i++) {
        newArray[i] = values[indices[i]];
      }
      return newArray;
    }

    /// <summary>
    /// Sums the elements of an array.
    /// </summary>
    internal static int Sum(int[] x) {
      int seed = 0;
      for (int i = 0; i < x.Length; i++) {
        seed += x[i];
      }
      return seed;
    }

    /// <summary>
    /// Converts the items of an ICollection into an array of ints.
    /// </summary>
    internal static int[] ToIntArray(ICollection values) {
      int[] newArray = new int[values.Count];
      IEnumerator myEnumerator = values.GetEnumerator();
      for (int i = 0; i < newArray.Length; i++) {
        myEnumerator.MoveNext();
        newArray[i] = Convert.ToInt32(myEnumerator.Current);
      }
      return newArray;
    }

    /// <summary>
    /// Parses the string forms of the items of an ICollection into an array of ints.
    /// </summary>
    internal static int[] ParseStrings(ICollection values) {
      int[] newArray = new int[values.Count];
      IEnumerator myEnumerator = values.GetEnumerator();
      for (int i = 0; i < newArray.Length; i++) {
        myEnumerator.MoveNext();
        newArray[i] = int.Parse(myEnumerator.Current.ToString());
      }
      return newArray;
    }

    /// <summary>
    /// Puts the elements of an array in a random order, in place.
    /// </summary>
    internal static void Shuffle(int[] x) {
      Shuffle(x, new RandGenMTwist());
    }

    /// <summary>
    /// Puts the elements of an array in a random order drawn from a generator, in place
    /// (Fisher-Yates).
    /// </summary>
    internal static void Shuffle(int[] x, RandGenMTwist rand) {
      for (int i = x.Length - 1; i > 0; i--) {
        int j = (int)(rand.NextDouble() * (i + 1));
        int temp = x[i];
        x[i] = x[j];
        x[j] = temp;
      }
    }

    public override string ToString() {
      return CollectionHelpers.Join(data, ",");
    }
  }
}
