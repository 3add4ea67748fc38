/*
 * Holds one int that callers change in place through set, add, subtract and reset calls, so one
 * shared instance can act as a counter; comparison orders by the held value, and cloning gives a
 * separate instance starting from the same value.
 */
using System;

namespace CenterSpace.NMath.Stats
{
    /// <summary>A mutable Integer.</summary>
    [Serializable]
    internal class Integer : IComparable, ICloneable
    {
        internal Integer(int i)
        {
            aInt = i;
        }

        internal int IntValue { get { return aInt; } }

        internal void SetValue(int i)
        {
            aInt = i;
        }

        internal void Add(int incr)
        {
            aInt += incr;
        }

        internal void Add()
        {
            aInt++;
        }

        internal void Reset()
        {
            aInt = 0;
        }

        internal void Subtract(int incr)
        {
            aInt -= incr;
        }

        internal void Subtract()
        {
            aInt--;
        }

        public override string ToString()
        {
            return aInt.ToString();
        }

        public int CompareTo(Object obj)
        {
            // A non-Integer argument makes this cast throw InvalidCastException; a null argument
            // passes the cast but then fails when its field is read.
            Integer i2 = (Integer)obj;

            return aInt.CompareTo(i2.aInt);
        }

        public Object Clone()
        {
            return new Integer(aInt);
        }

        private int aInt;
    }
}
