/*
 * Packs an array of strings into a single char array plus an array of their lengths, and rebuilds
 * the strings from these. The constructor and ToStringArray walk the same running offsets, so the
 * order and lengths of the strings are kept.
 */
using CenterSpace.NMath.Core;

using System;

namespace CenterSpace.NMath.Stats {
    [Serializable()]
    internal class Rope {
        #region Private members

        /// <summary>
        /// All characters of the input strings, end to end.
        /// </summary>
        private char[] rope;
        /// <summary>
        /// The length of each input string, in input order.
        /// </summary>
        private int[] lengthArray;

        #endregion

        #region Constructors

        internal Rope(string[] stringArray) {

            // Save the lengths of the input strings.
            lengthArray = new int[stringArray.Length];
            for (int i = 0; i < stringArray.Length; i++) {
                // A null entry throws here.
                lengthArray[i] = stringArray[i].Length;
            }

            // Allocate char array and copy input strings to it.
            rope = new char[App.Filters.ArrayLengthHelpers.Sum(lengthArray)];
            // Running offset, e.g. "ab","cde" gives lengths 2 and 3, so "cde" starts at 2.
            int iBegin = 0;
            for (int i = 0; i < stringArray.Length; i++) {
                int iLength = lengthArray[i];
                stringArray[i].CopyTo(0, rope, iBegin, iLength);
                iBegin += iLength;
            }
        }

        #endregion

        #region Public methods

        internal string[] ToStringArray() {
            int iBegin = 0;
            string[] stringArray = new string[lengthArray.Length];
            for (int i = 0; i < lengthArray.Length; i++) {
                int iLength = lengthArray[i];
                // Empty strings have length 0 and come back as empty entries.
                stringArray[i] = new string(rope, iBegin, iLength);
                iBegin += iLength;
            }
            return stringArray;
        }

        #endregion
    }
}
