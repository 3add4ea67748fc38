using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
    /// <summary>
    /// For setting and retrieving global NMathStats.dll settings.
    /// </summary>
    public class StatsSettings : NMathSettings
    {
        #region Construction

        /// <summary>
        /// Creates a new settings object.
        /// </summary>
        public StatsSettings() { }

        #endregion

        #region Default constant values

        /// <summary>
        /// Default value used when serializing and 
        /// deserializing missing values (NaN).
        /// </summary>
        public static readonly double DEFAULT_NUMERIC_MISSING_VALUE = Double.NaN;

        /// <summary>
        /// Default value used when serializing and 
        /// deserializing missing values (-2147483648).
        /// </summary>
        public static readonly Int32 DEFAULT_INTEGER_MISSING_VALUE = Int32.MinValue;

        /// <summary>
        /// Default value used when serializing and 
        /// deserializing missing strings (".").
        /// </summary>
        public static readonly string DEFAULT_STRING_MISSING_VALUE = ".";

        /// <summary>
        /// Default value used when serializing and 
        /// deserializing missing date/time values.
        /// </summary>
        public static readonly DateTime DEFAULT_DATETIME_MISSING_VALUE = DateTime.MinValue;

        /// <summary>
        /// Default value used when serializing and 
        /// deserializing missing generic (object) values.
        /// </summary>
        public static readonly object DEFAULT_GENERIC_MISSING_VALUE = null;

        /// <summary>
        /// Default value used when serializing numbers
        /// ("F4").
        /// </summary>
        public static readonly string DEFAULT_NUMERIC_FORMAT = "F4";

        /// <summary>
        /// Default value used when serializing date/time values
        /// ("d").
        /// </summary>
        public static readonly string DEFAULT_DATETIME_FORMAT = "d";

        /// <summary>
        /// Default value used when serializing integers ("G").
        /// </summary>
        public static readonly string DEFAULT_INTEGER_FORMAT = "G";

        /// <summary>
        /// Default variance/covariance type. Biased type is N
        /// (number of samples), unbiased type is N-1.
        /// </summary>
        public static readonly BiasType DEFAULT_BIAS_TYPE = BiasType.Biased;

        /// <summary>
        /// Sorting method. Valid values ascending, descending, or
        /// none. If <b>none</b>, sorting is determined by 
        /// each method.  If not <b>none</b> histogram and 
        /// factor level computations will be faster.
        /// </summary>
        public static SortingType DEFAULT_SORTING_TYPE = SortingType.Ascending;

        #endregion

        #region Implementation

        /// <summary>
        /// Every setting is a static field, so a change made through one of the properties affects
        /// all callers in the process, and nothing here synchronizes access.
        /// </summary>
        private static double _numericMissingValue = DEFAULT_NUMERIC_MISSING_VALUE;
        private static Int32 _intMissingValue = DEFAULT_INTEGER_MISSING_VALUE;
        private static string _stringMissingValue = DEFAULT_STRING_MISSING_VALUE;
        private static DateTime _dateMissingValue = DEFAULT_DATETIME_MISSING_VALUE;
        private static object _genericMissingValue = DEFAULT_GENERIC_MISSING_VALUE;
        private static string _numericFormat = DEFAULT_NUMERIC_FORMAT;
        private static string _dateTimeFormat = DEFAULT_DATETIME_FORMAT;
        private static string _intFormat = DEFAULT_INTEGER_FORMAT;
        /// <summary>
        /// These are the tokens treated as missing values. They are compared against upper-cased
        /// text, so each entry must itself be upper case to ever match. The empty string makes
        /// blank cells count as missing.
        /// </summary>
        private static string[] _naValues = new string[] {"?", "NA", "N/A", ".", ""};

        private static BiasType _biasType = DEFAULT_BIAS_TYPE;
        /// <summary>
        /// DEFAULT_SORTING_TYPE is a writable static field rather than readonly like the others, so
        /// it is read at type initialization and again by RestoreDefaults.
        /// </summary>
        private static SortingType _sortingType = DEFAULT_SORTING_TYPE;

        #endregion

        #region Public static properties

        /// <summary>
        /// Default value used when serializing and deserializing double values.
        /// </summary>
        public static double NumericMissingValue
        {
            get { return _numericMissingValue; }
            set { _numericMissingValue = value; }
        }

        /// <summary>
        /// Default value used when serializing and deserializing integer values.
        /// </summary>
        public static Int32 IntegerMissingValue
        {
            get { return _intMissingValue; }
            set { _intMissingValue = value; }
        }

        /// <summary>
        ///  Default value used when serializing and deserializing string values.
        /// </summary>
        public static string StringMissingValue
        {
            get { return _stringMissingValue; }
            set { _stringMissingValue = value; }
        }

        /// <summary>
        ///  Default value used when serializing and deserializing date/time values.
        /// </summary>
        public static DateTime DateTimeMissingValue
        {
            get { return _dateMissingValue; }
            set { _dateMissingValue = value; }
        }

        /// <summary>
        /// Default value used when serializing and deserializing generic values.
        /// </summary>
        public static object GenericMissingValue
        {
            get { return _genericMissingValue; }
            set { _genericMissingValue = value; }
        }

        /// <summary>
        /// Default format specifier string when serializing doubles.
        /// </summary>
        public static string NumericFormat
        {
            get { return _numericFormat; }
            set { _numericFormat = value; }
        }

        /// <summary>
        /// Default format specifier string when serializing integers.
        /// </summary>
        public static string IntegerFormat
        {
            get { return _intFormat; }
            set { _intFormat = value; }
        }

        /// <summary>
        ///  Default format specifier string when serializing date/time.
        /// </summary>
        public static string DateTimeFormat
        {
            get { return _dateTimeFormat; }
            set { _dateTimeFormat = value; }
        }

        /// <summary>
        /// Variance/covariance normalization.  Valid values are
        /// BiasType.Biased (normalize by N) and BiasType.Unbiased
        /// (normalize by N-1).
        /// </summary>
        public static BiasType Bias
        {
            get { return _biasType; }
            set { _biasType = value; }
        }

        /// <summary>
        /// Sorting method (used by histogram and factor level methods).
        /// </summary>
        public static SortingType Sorting
        {
            get { return _sortingType; }
            set { _sortingType = value; }
        }


        /// <summary>
        /// Recover all the default settings for this library.
        /// </summary>
        public static void RestoreDefaults()
        {
            // These resets return every setting to its DEFAULT_ value. The list of missing-value
            // tokens is not reset here because no setter changes it.
            _numericMissingValue = DEFAULT_NUMERIC_MISSING_VALUE;
            _intMissingValue = DEFAULT_INTEGER_MISSING_VALUE;
            _stringMissingValue = DEFAULT_STRING_MISSING_VALUE;
            _dateMissingValue = DEFAULT_DATETIME_MISSING_VALUE;
            _genericMissingValue = DEFAULT_GENERIC_MISSING_VALUE;
            _numericFormat = DEFAULT_NUMERIC_FORMAT;
            _dateTimeFormat = DEFAULT_DATETIME_FORMAT;
            _intFormat = DEFAULT_INTEGER_FORMAT;
            // If DEFAULT_SORTING_TYPE has been reassigned, this restores the reassigned value
            // rather than Ascending.
            _biasType = DEFAULT_BIAS_TYPE;
            _sortingType = DEFAULT_SORTING_TYPE;
        }
        #endregion

        /// <summary>
        /// This returns true when the value's text, upper-cased, exactly equals one of the
        /// missing-value tokens, so "na" and "n/a" match. Surrounding spaces are not trimmed, so "
        /// NA" does not match.
        /// </summary>
        internal static bool IsMissingToken(object naObject)
        {
            if (naObject == null)
            {
                // A null value throws rather than counting as missing, so callers must handle null
                // before calling this.
                throw new InvalidArgumentException("Cannot parse null");
            }

            // ToUpper uses the current culture, so the upper-cased result can differ between
            // locales.
            string test = naObject.ToString().ToUpper();
            for (int i = 0; i < _naValues.Length; ++i)
            {
                if (_naValues[i] == test)
                    return true;
            }
            return false;
        }
    }
}
