/*
 * Keeps a set of integers from 0 to maxIndex-1 as bits in a BitArray, with the element count
 * tracked beside it so Count needs no scan. Add and Remove change the count only when a bit
 * actually flips, so repeated adds or removes do no harm. ToArray lists the members in ascending
 * order.
 */
using System;
using System.Collections;

namespace CenterSpace.NMath.Stats
{
  internal class IndexSet
  {
    internal IndexSet(int maxIndex)
    {
      bArray = new BitArray(maxIndex);
      count = 0;
    } // ctor

    internal void Clear()
    {
      count = 0;
      bArray.SetAll(false);
    } // Clear

    internal int Capacity
    {
      get { return bArray.Length; }
    } // Capacity

    internal int Count
    {
      get { return count; }
    } // Count

    internal bool Contains(int index) 
    { 
      return bArray[index]; 
    }// Contains

    internal void Add(int index) 
    { 
      if (!bArray[index]) count++;
      bArray[index] = true;
    }// Add

    internal void Remove(int index) 
    { 
      if (bArray[index]) count--;
      bArray[index] = false;
    }// Remove

    internal int[] ToArray()
    {
      int[] array = new int[count];
      for (int i=0, j=0; i<bArray.Length; i++)
      {
        if (bArray[i])
        {
          array[j++] = i; 
        }
      }
      return array;
    } // ToArray

    private BitArray bArray; 
    private int count;
  }
}
