/*
 * Wraps a bool array so it can be compared by content: Equals, GetHashCode and CompareTo all look
 * at the elements, and the hash is cached on first use. Static helpers build, fill, convert, copy,
 * join, cut and index plain bool arrays without the wrapper. The implicit conversion hands back
 * the wrapped array itself, not a copy.
 */
using System;
using System.Collections;

namespace CenterSpace.NMath.Stats
{
	internal class BoolArray : IComparable
	{
    internal BoolArray(bool[] bArray)
    {
      this.bArray = bArray;
    }

    /// <summary>
    /// When sort is true, the caller's array is sorted in place with every false before every true,
    /// so two arrays holding the same number of trues compare equal afterwards.
    /// </summary>
    internal BoolArray(bool[] bArray, bool sort) 
    {
      this.bArray = bArray;
      if (sort)
        Array.Sort(this.bArray);
    }

    public static implicit operator bool[](BoolArray boolArray)
    {
      return boolArray.bArray;
    }

    internal static int Count(bool[] array)
    {
      int count = 0;
      for (int i = 0; i < array.Length; i++)
      {
        if (array[i])
        {
          count++;
        }
      }
      return count;
    }
    internal static bool Equals(bool[] array1, bool[] array2)
    {
      if (array1.Length != array2.Length) return false;
      for (int i=0; i<array1.Length; i++)
      {
        if (array1[i] != array2[i]) return false;
      }
      return true;
    }
    /// <summary>
    /// Orders element by element with false below true, then by length. For example, {false,true}
    /// against {true} gives -1 at index 0, and {true} against {true,false} gives -1 because the
    /// shorter array is a prefix of the longer one.
    /// </summary>
    internal static int Compare(bool[] array1, bool[] array2)
    {
      int n1 = array1.Length; int n2 = array2.Length;
      for (int i = 0, len = Math.Min(n1, n2); i < len; i++)
      {
        int temp = array1[i].CompareTo(array2[i]);
        if (temp != 0)
        {
          return temp;
        }
      }
      if (n1 > n2)
      {
        return 1;
      }

      if (n1 < n2)
      {
        return -1;
      }

      return 0;
    }
    internal static bool[] New(int count, bool aBool)
    {
      bool[] array = new bool[count];
      // A new bool array already holds only false, so filling is needed only for true.
      if (!aBool) return array;
      Fill(array, aBool);
      return array;
    }
    internal static bool[] Convert(ICollection c)
    {
      bool[] array = new bool[c.Count];
      IEnumerator enumerator = c.GetEnumerator(); 
      for (int i=0; i < array.Length; i++)
      {
        enumerator.MoveNext();
        string str = enumerator.Current.ToString();
        // Markers for missing or false text map to false. Anything else goes to Convert.ToBoolean
        // on the original element, which throws FormatException for strings such as "T" that are
        // not a true or false spelling.
        if (str == "" || str == "F" || str.ToUpper() == "FALSE" 
          || str.ToUpper() == "N/A" || str == "." || str == "?")
          array[i] = false;
        else
          array[i] = System.Convert.ToBoolean(enumerator.Current);
      }
      return array;
    }
    internal static void Fill(bool[] bArray, int from, int length, bool aBool)
    {
      // Writes positions from through from+length-1; a range that runs past the end throws
      // IndexOutOfRangeException.
      for (int i = from; i < from+length; i++)
      {
        bArray[i] = aBool;
      }
    }
    internal static void Fill(bool[] bArray, bool aBool)
    {
      Fill(bArray, 0, bArray.Length, aBool);
    }
    internal static bool[] Copy(bool[] bArray)
    {
      if (bArray == null) return null;
      bool[] newArray = new bool[bArray.Length];
      Array.Copy(bArray, newArray, bArray.Length);
      return newArray;
    }
    internal static bool[] ToArray(ICollection c)
    {
      bool[] array = new bool[c.Count];
      c.CopyTo(array, 0);
      return array;
    }
    internal static bool[] Append(bool[] b1, bool[] b2)
    {
      bool[] result = new bool[b1.Length + b2.Length];
      Array.Copy(b1, 0, result, 0, b1.Length);
      Array.Copy(b2, 0, result, b1.Length, b2.Length);
      return result;
    }

    internal static bool[] Truncate(bool[] b1, int length)
    {
      // Drops the last length elements, so {a,b,c,d} with length 1 gives {a,b,c}; TruncateLeft
      // below drops the first ones instead.
      bool[] result = new bool[b1.Length-length];
      Array.Copy(b1, 0, result, 0, result.Length);
      return result;
    }

    internal static bool[] TruncateLeft(bool[] b1, int length)
    {
      bool[] result = new bool[b1.Length-length];
      Array.Copy(b1, length, result, 0, result.Length);
      return result;
    }

    internal static bool[] SubArray(bool[] bArray, Subset subset)
    {
      bool[] array = new bool[subset.Length];
      int[] indices = subset.Indices;
      for (int i = 0; i < indices.Length; i++)
      {
        array[i] = bArray[indices[i]];
      }
      return array;
    } // SubArray

    /// <summary>
    /// The hash comes from a string holding '0' for each true and '1' for each false. It is
    /// computed once and kept in hashCode, where -1 means not yet computed, so the array must not
    /// change after the first call.
    /// </summary>
    public override int GetHashCode()
    {
      if (hashCode == -1)
      {
        char[] temp = new char[bArray.Length];
        for (int i = 0; i < bArray.Length; i++)
        {
          temp[i] = bArray[i] == true?'0':'1';
        }
        hashCode = new String(temp).GetHashCode();
      }
      return hashCode;
    } // GetHashCode

    public override bool Equals(object obj) 
    {
      BoolArray boolArrayObj = obj as BoolArray;
      if (boolArrayObj == null) return false;
      return BoolArray.Equals(bArray, boolArrayObj.bArray);
    }

    public override string ToString() 
    {
      return App.Filters.CollectionHelpers.Join(bArray, ",");
    }

    public int CompareTo(object obj) 
    {
      BoolArray boolArrayObj = obj as BoolArray;
      return BoolArray.Compare(bArray, boolArrayObj.bArray);
    }

    private int hashCode = -1;
    private bool[] bArray;
  }
}
