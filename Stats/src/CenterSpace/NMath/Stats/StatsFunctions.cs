using System;
using System.Reflection;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats {
  /// <summary>
  /// A static object used to access NMath Stats functions.
  /// </summary>
  /// <remarks>
  /// <para>
  /// The functions found in the StatsFunctions class are functions
  /// that can be used in "vectorized" expressions.  For example, if
  /// <i>v</i> is a <c>DoubleVector</c>, then the expression
  /// </para>
  ///
  /// <code language="CS">double s = v.SumIf( StatsFunctions.IsGreaterThanZero );</code>
  ///
  /// <para>
  /// Sums all elements greater than zero in the vector <i>v</i>.
  /// This is equivalent to the computation:
  /// </para>
  ///
  /// <code language="CS">
  ///double s = 0;
  ///for ( int i = 0; i &lt; v.Length; i++ )
  ///{
  ///  if ( v[i] &gt; 0 )
  ///  {
  ///    s += v[i];
  ///  }
  ///}</code>
  ///
  /// <para>
  /// This class is also enclosed in another class, <c>NMathStats</c>, that
  /// provides easy, unqualified access to the functions it includes. Therefore
  /// the previous call to <c>SumIf</c> can also be made like this:
  /// </para>
  ///
  /// <code language="CS">
  ///double s = v.SumIf( IsGreaterThanZero );
  ///</code>
  ///
  /// <para>
  /// To get <c>NMathStats</c>, you must <c>inherit</c>
  /// it or qualify it's usage with its class name. Here is a complete
  /// program (minus the comments) that shows you how to do this:
  /// </para>
  /// <code language="CS">
  ///using System;
  ///using CenterSpace.NMath.Core;
  ///using CenterSpace.NMath.Stats;
  ///
  ///namespace CenterSpace.NMath.Examples.CS
  ///{
  ///  public class NMathStatsIntroSample : NMathStats
  ///  {
  ///    0static void Main()
  ///    {
  ///      DoubleVector h = new DoubleVector( "[6 10 15 25]" );
  ///      DoubleVector wh = new DoubleVector( "[125 150 175]" );
  ///
  ///      double totalWeight = SumIf( h, IsGreaterThan(10), wh );
  ///      Console.WriteLine("totalWeight = " + totalWeight);
  ///    }
  ///  }
  ///}
  /// </code>
  ///
  /// <para>
  /// These "vectorized" expressions may seem a bit mysterious at
  /// first glance, but the syntax is actually quite simple. The
  /// function <c>SumIf</c> is a method on <c>DoubleVector</c>. It
  /// computes the sum of the <c>DoubleVector</c> elements that pass
  /// a given predicate. The given predicate is written as a simple
  /// boolean expression comparing the current element with some value
  /// or variable. In our example predicate, we only wanted
  /// <c>SumIf</c> to include the elements in our vector <c>v</c>
  /// that were greater than zero. Therefore we wrote our
  /// computation as,
  /// </para>
  ///
  /// <code language="CS">double s = v.SumIf( IsGreaterThanZero );</code>
  ///
  /// <para>
  /// Other expressions follow a similar pattern. Here are several more statements that,
  /// apply somewhat more elaborate predicates that also compare the current
  /// element with other external variables or values:
  /// </para>
  ///
  /// <code language="CS">
  ///double x = 0d;
  ///DoubleVector v = new DoubleVector( "[ .5 1 1.5 2 2.5 ]"
  ///
  ///// Compute the sum of the elements of v less than the current value of x, or
  ///// the integer 2.
  ///double s = v.SumIf( IsLessThan(x) || IsEqual(2) );
  ///
  ///// Compute the sum of the elements of v within 1% of x.
  ///double s = v.SumIf( IsGreaterThan(0.99*x) || IsLessThan(1.01*x) );
  ///
  ///// Sum the elements of v less than the mean of v.
  ///double s = v.SumIf( IsLessThan(v.Mean()) );
  ///</code>
  ///
  /// <para>
  /// Each expression is valid code. However, the semantics of the
  /// expressions may seem confusing at first. To understand the semantics,
  /// try reading the expression as, "the sum of the elements of
  /// <c>v</c> that are &lt; the mean of <c>v</c> is s".
  /// Expressions constructed in this way will always have the correct
  /// meaning.
  /// </para>
  /// </remarks>
  public partial class StatsFunctions : NMathFunctions {

    private static int polynomialSolveResult = PolynomialQPSolver.Solve( 4 );
    private static Type statsFunctionsType = typeof( double );
    private static Type IntFunctionOwner = typeof( int );

    /// <summary>
    /// The NMath Stats version string for the current assembly.
    /// </summary>
    public static string NMATH_STATS_VERSION = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

    private static readonly double tinyTolerance = 1e-12;
    private static readonly double LogOfTwo = Math.Log( 2d );
    private static readonly double[] logGammaCoefficients = new double[] {
      76.18009172947146, -86.50532032941678, 24.01409824083091,
      -1.231739572450155, 0.001208650973866179, -5.395239384953e-06 };

    /// <summary>
    /// Counts the number of elements that pass a given predicate. The
    /// general form of the predicate is any boolean expression that
    /// involves the current element in some form. If the predicate
    /// evaluates to <c>true</c>, then the current element counts.
    /// </summary>
    /// <param name="data">an input <c>DoubleVector</c> passed in place
    /// of the current element to the predicate.</param>
    /// <param name="function">a predicate which operates on each
    /// element of the input <c>DoubleVector</c>, and which returns
    /// a value of <c>true</c> if the element passes the test.</param>
    /// <returns>the count of the number of elements that passed the
    /// predicate.</returns>
    /// <remarks>
    /// <para>
    /// This function assumes the missing data code for a
    /// <see cref="DoubleVector"/> is "NaN".
    /// </para>
    /// </remarks>
    public static int CountIf( DoubleVector data, System.Func<double, bool> function ) {
      int count = 0;

      // The walk starts at the vector's offset into its shared storage and steps by Stride. This
      // reads the right elements even when the vector is a view over a larger block. Indexing Data
      // by i alone would read the wrong elements for any view.
      int index = data.DataBlock.Offset;
      for ( int i = 0; i < data.Length; i++ ) {
        // NaN elements are passed to the predicate like any other value, so they are counted
        // whenever the predicate accepts them.
        if ( function( data.DataBlock.Data[index] ) ) count++;
        index += data.Stride;
      }

      return count;
    }

    /// <summary>
    /// Counts the number of elements that pass a given predicate. The
    /// general form of the predicate is any boolean expression that
    /// involves the current element in some form. If the predicate
    /// evaluates to <c>true</c>, then the current element counts.
    /// </summary>
    /// <param name="data">an input array of double passed in place
    /// of the current element to the predicate.</param>
    /// <param name="function">a predicate which operates on each
    /// element of the input <see cref="double"/> array, and which returns
    /// a value of <c>true</c> if the element passes the test.</param>
    /// <returns>the count of the number of elements that passed the
    /// predicate.</returns>
    /// <remarks>
    /// <para>
    /// This method consider <c>NaN</c> not a missing value code.
    /// </para>
    /// </remarks>
    public static int CountIf( double[] data, System.Func<double, bool> function ) {
      int count = 0;
      for ( int i = 0; i < data.Length; i++ ) {
        if ( function( data[i] ) ) count++;
      }
      return count;
    }

    /// <summary>
    /// Counts the number of elements that pass a given predicate. The
    /// general form of the predicate is any boolean expression that
    /// involves the current element in some form. If the predicate
    /// evaluates to <c>true</c>, then the current element counts.
    /// </summary>
    /// <param name="data">an input array of int passed in place
    /// of the current element to the predicate.</param>
    /// <param name="function">a predicate which operates on each
    /// element of the input <see cref="int"/> array, and which returns
    /// a value of <c>true</c> if the element passes the test.</param>
    /// <returns>the count of the number of elements that passed the
    /// predicate.</returns>
    public static int CountIf( int[] data, System.Func<int, bool> function ) {
      int count = 0;
      for ( int i = 0; i < data.Length; i++ ) {
        if ( function( data[i] ) ) count++;
      }
      return count;
    }

    /// <summary>
    /// Counts the number of elements that pass a given predicate. The
    /// general form of the predicate is any boolean expression that
    /// involves the current element in some form. If the predicate
    /// evaluates to <c>true</c>, then the current element counts.
    /// </summary>
    /// <param name="data">an input array of int passed in place
    /// of the current element to the predicate.</param>
    /// <param name="function">a predicate which operates on each
    /// element of the input <see cref="double"/> array, and which returns
    /// a value of <c>true</c> if the element passes the test.</param>
    /// <returns>the count of the number of elements that passed the
    /// predicate.</returns>
    /// <remarks>
    /// <para>
    /// The a <see cref="double"/> argument in the predicate means that
    /// Boolean method that takes a <see cref="double"/> can be used as
    /// a predicate.</para>
    /// </remarks>
    public static int CountIf( int[] data, System.Func<double, bool> function ) {
      int count = 0;
      for ( int i = 0; i < data.Length; i++ ) {
        if ( function( data[i] ) ) count++;
      }
      return count;
    }

    /// <summary>
    /// Counts the number of elements that pass a given predicate. The
    /// general form of the predicate is any boolean expression that
    /// involves the current element in some form. If the predicate
    /// evaluates to <c>true</c>, then the current element counts.
    /// </summary>
    /// <param name="data">the input <see cref="IDFColumn"/> passed in place
    /// of the current element to the predicate.</param>
    /// <param name="function">a predicate which operates on each
    /// element of the input <see cref="IDFColumn"/>, and which returns
    /// a value of <c>true</c> if the element passes the test.</param>
    /// <returns>the count of the number of elements that passed the
    /// predicate.</returns>
    /// <remarks>
    /// <para>
    /// This method consider <c>NaN</c> not a missing value.
    /// </para>
    /// <para>
    /// The a <see cref="double"/> argument in the predicate means that
    /// Boolean method that takes a <see cref="double"/> can be used as
    /// a predicate.
    /// </para>
    /// </remarks>
    public static int CountIf( IDFColumn data, System.Func<double, bool> function ) {
      int count = 0;
      // Numeric columns are tried first, then int columns. Only other column kinds go through
      // per-element conversion, which is the only step that can fail on format.
      DFNumericColumn numCol = data as DFNumericColumn;
      if ( numCol != null ) {
        for ( int i = 0; i < numCol.Count; i++ ) {
          if ( function( numCol[i] ) ) count++;
        }
      } else {
        DFIntColumn intCol = data as DFIntColumn;
        if ( intCol != null ) {
          for ( int i = 0; i < intCol.Count; i++ ) {
            if ( function( intCol[i] ) ) count++;
          }
        } else {
          // A FormatException from any element stops the whole count and is rethrown as a
          // ColumnConversionException naming this method and the target type. No partial count is
          // returned. Other exceptions pass through unchanged.
          try {
            for ( int i = 0; i < data.Count; i++ ) {
              if ( function( ConvertToDouble( data[i] ) ) ) count++;
            }
          }
          catch ( FormatException e ) {
            throw new ColumnConversionException( "CountIf", typeof( double ), e );
          }
        }
      }
      return count;
    }

    /// <summary>
    /// Counts the number of elements that pass a given predicate. The
    /// general form of the predicate is any boolean expression that
    /// involves the current element in some form. If the predicate
    /// evaluates to <c>true</c>, then the current element counts.
    /// </summary>
    /// <param name="data">The input <see cref="IDFColumn"/> passed in place
    /// of the current element to the predicate.</param>
    /// <param name="function">a predicate which operates on each
    /// element of the input <see cref="IDFColumn"/>, and which returns
    /// a value of <c>true</c> if the element passes the test.</param>
    /// <returns>the count of the number of elements that passed the
    /// predicate.</returns>
    /// <remarks>
    /// <para>
    /// The a <see cref="int"/> argument in the predicate means that
    /// Boolean method that takes a <see cref="int"/> can be used as
    /// a predicate.
    /// </para>
    /// </remarks>
    public static int CountIf( IDFColumn data, System.Func<int, bool> function ) {
      int count = 0;
      // Only an int column is read directly. Any other column, numeric ones included, goes through
      // ConvertToInt element by element.
      DFIntColumn intCol = data as DFIntColumn;
      if ( intCol != null ) {
        for ( int i = 0; i < intCol.Count; i++ ) {
          if ( function( intCol[i] ) ) count++;
        }
      } else {
        // A single unconvertible element aborts the whole call with a ColumnConversionException
        // for int.
        try {
          for ( int i = 0; i < data.Count; i++ ) {
            if ( function( ConvertToInt( data[i] ) ) ) count++;
          }
        }
        catch ( FormatException e ) {
          throw new ColumnConversionException( "CountIf", typeof( int ), e );
        }
      }
      return count;
    }

    /// <summary>
    /// Counts the number of elements that pass a given predicate. The
    /// general form of the predicate is any boolean expression that
    /// involves the current element in some form. If the predicate
    /// evaluates to <c>true</c>, then the current element counts.
    /// </summary>
    /// <param name="data">The input <see cref="IDFColumn"/> passed in place
    /// of the current element to the predicate.</param>
    /// <param name="function">a predicate which operates on each
    /// element of the input <see cref="IDFColumn"/>, and which returns
    /// a value of <c>true</c> if the element passes the test.</param>
    /// <returns>the count of the number of elements that passed the
    /// predicate.</returns>
    /// <remarks>
    /// <para>
    /// The a <see cref="string"/> argument in the predicate means that
    /// Boolean method that takes a <see cref="string"/> can be used as
    /// a predicate.
    /// </para>
    /// </remarks>
    public static int CountIf( IDFColumn data, System.Func<string, bool> function ) {
      int count = 0;
      for ( int i = 0; i < data.Count; i++ ) {
        // Every entry is handed to the predicate as its ToString text, so any column kind works
        // and nothing is converted.
        if ( function( data.ToString( i ) ) ) count++;
      }
      return count;
    }

    /// <summary>
    /// Counts the number of non-NaN elements that pass a given predicate. The
    /// general form of the predicate is any boolean expression that
    /// involves the current element in some form. If the predicate
    /// evaluates to <c>true</c>, then the current element counts.
    /// </summary>
    /// <param name="data">the input <see cref="DoubleVector"/> passed in place
    /// of the current element to the predicate.</param>
    /// <param name="function">a predicate which operates on each
    /// element of the input <see cref="DoubleVector"/>, and which returns
    /// a value of <c>true</c> if the element passes the test.</param>
    /// <returns>the count of the number of elements that passed the
    /// predicate.</returns>
    /// <remarks>
    /// <para>
    /// This function assumes the missing data code for a
    /// <see cref="DoubleVector"/> is "NaN".
    /// </para>
    /// <para>
    /// The a <see cref="double"/> argument in the predicate means that
    /// Boolean method that takes a <see cref="double"/> can be used as
    /// a predicate.
    /// </para>
    /// </remarks>
    public static int NaNCountIf( DoubleVector data, System.Func<double, bool> function ) {
      int count = 0;

      // The walk uses the same offset and stride as CountIf, so it also works on views. NaN is
      // tested before the predicate, so the predicate never receives NaN.
      int index = data.DataBlock.Offset;
      for ( int i = 0; i < data.Length; i++ ) {
        double x = data.DataBlock.Data[index];
        if ( !Double.IsNaN( x ) ) {
          if ( function( x ) ) count++;
        }
        index += data.Stride;
      }

      return count;
    }

    /// <summary>
    /// Counts the number of non-NaN elements that pass a given predicate. The
    /// general form of the predicate is any boolean expression that
    /// involves the current element in some form. If the predicate
    /// evaluates to <c>true</c>, then the current element counts.
    /// </summary>
    /// <param name="data">an input array of <see cref="double"/> passed in place
    /// of the current element to the predicate.</param>
    /// <param name="function">a predicate which operates on each
    /// element of the input <see cref="double"/> array, and which returns
    /// a value of <c>true</c> if the element passes the test.</param>
    /// <returns>the count of the number of elements that passed the
    /// predicate.</returns>
    /// <remarks>
    /// <para>
    /// The a <see cref="double"/> argument in the predicate means that
    /// Boolean method that takes a <see cref="double"/> can be used as
    /// a predicate.
    /// </para>
    /// </remarks>
    public static int NaNCountIf( double[] data, System.Func<double, bool> function ) {
      int count = 0;
      for ( int i = 0; i < data.Length; i++ ) {
        if ( !Double.IsNaN( data[i] ) ) {
          if ( function( data[i] ) ) count++;
        }
      }
      return count;
    }

    /// <summary>
    /// Counts the number of non-missing elements that pass a given predicate. The
    /// general form of the predicate is any boolean expression that
    /// involves the current element in some form. If the predicate
    /// evaluates to <c>true</c>, then the current element counts.
    /// </summary>
    /// <param name="data">The input <see cref="IDFColumn"/> passed in place
    /// of the current element to the predicate.</param>
    /// <param name="function">a predicate which operates on each
    /// element of the input <see cref="IDFColumn"/>, and which returns
    /// a value of <c>true</c> if the element passes the test.</param>
    /// <returns>the count of the number of elements that passed the
    /// predicate.</returns>
    /// <remarks>
    /// <para>
    /// The a <see cref="double"/> argument in the predicate means that
    /// Boolean method that takes a <see cref="double"/> can be used as
    /// a predicate.
    /// </para>
    /// </remarks>
    public static int NaNCountIf( IDFColumn data, System.Func<double, bool> function ) {
      int count = 0;
      // The branch order matches CountIf, but here the column's own IsMissing decides what to skip
      // instead of a NaN test.
      DFNumericColumn numCol = data as DFNumericColumn;
      if ( numCol != null ) {
        for ( int i = 0; i < numCol.Count; i++ ) {
          if ( !numCol.IsMissing( i ) ) {
            if ( function( numCol[i] ) ) count++;
          }
        }
      } else {
        DFIntColumn intCol = data as DFIntColumn;
        if ( intCol != null ) {
          for ( int i = 0; i < intCol.Count; i++ ) {
            if ( !intCol.IsMissing( i ) ) {
              if ( function( intCol[i] ) ) count++;
            }
          }
        } else {
          // IsMissing is checked before ConvertToDouble, so missing entries never reach the
          // conversion and cannot raise a FormatException.
          try {
              for ( int i = 0; i < data.Count; i++ ) {
              if ( !data.IsMissing( i ) ) {
                if ( function( ConvertToDouble( data[i] ) ) ) count++;
              }
            }
          }
          catch ( FormatException e ) {
            throw new ColumnConversionException( "NaNCountIf", typeof( double ), e );
          }
        }
      }
      return count;
    }

    /// <summary>
    /// Counts the number of non-missing elements that pass a given predicate. The
    /// general form of the predicate is any boolean expression that
    /// involves the current element in some form. If the predicate
    /// evaluates to <c>true</c>, then the current element counts.
    /// </summary>
    /// <param name="data">The input <see cref="IDFColumn"/> passed in place
    /// of the current element to the predicate.</param>
    /// <param name="function">a predicate which operates on each
    /// element of the input <see cref="IDFColumn"/>, and which returns
    /// a value of <c>true</c> if the element passes the test.</param>
    /// <returns>the count of the number of elements that passed the
    /// predicate.</returns>
    /// <remarks>
    /// <para>
    /// The a <see cref="int"/> argument in the predicate means that
    /// Boolean method that takes a <see cref="int"/> can be used as
    /// a predicate.
    /// </para>
    /// </remarks>
    public static int NaNCountIf( IDFColumn data, System.Func<int, bool> function ) {
      int count = 0;
      // Missing int entries are skipped through IsMissing. Other columns are converted to int only
      // for their non-missing entries.
      DFIntColumn intCol = data as DFIntColumn;
      if ( intCol != null ) {
        for ( int i = 0; i < intCol.Count; i++ ) {
          if ( !intCol.IsMissing( i ) ) {
            if ( function( intCol[i] ) ) count++;
          }
        }
      } else {
        try {
          for ( int i = 0; i < data.Count; i++ ) {
            if ( !data.IsMissing( i ) ) {
              if ( function( ConvertToInt( data[i] ) ) ) count++;
            }
          }
        }
        catch ( FormatException e ) {
          throw new ColumnConversionException( "NaNCountIf", typeof( int ), e );
        }
      }
      return count;
    }

    /// <summary>
    /// Counts the number of non-missing elements that pass a given predicate. The
    /// general form of the predicate is any boolean expression that
    /// involves the current element in some form. If the predicate
    /// evaluates to <c>true</c>, then the current element counts.
    /// </summary>
    /// <param name="data">The input <see cref="IDFColumn"/> passed in place
    /// of the current element to the predicate.</param>
    /// <param name="function">a predicate which operates on each
    /// element of the input <see cref="IDFColumn"/>, and which returns
    /// a value of <c>true</c> if the element passes the test.</param>
    /// <returns>the count of the number of elements that passed the
    /// predicate.</returns>
    /// <remarks>
    /// <para>
    /// The a <see cref="string"/> argument in the predicate means that
    /// Boolean method that takes a <see cref="string"/> can be used as
    /// a predicate.
    /// </para>
    /// </remarks>
    public static int NaNCountIf( IDFColumn data, System.Func<string, bool> function ) {
      int count = 0;
      for ( int i = 0; i < data.Count; i++ ) {
        // Missing entries are skipped before ToString. Only present values reach the string
        // predicate.
        if ( !data.IsMissing( i ) ) {
          if ( function( data.ToString( i ) ) ) count++;
        }
      }
      return count;
    }


    /// <summary>
    /// Builds a <see cref="bool"/> array populated with the results of
    /// applying the given predicate to the data.
    /// </summary>
    /// <param name="data">The input <see cref="DoubleVector"/> passed in place
    /// of the current element to the predicate.</param>
    /// <param name="function">a predicate which operates on each
    /// element of the input <see cref="DoubleVector"/>, and which returns
    /// a value of <c>true</c> if the element passes the test.</param>
    /// <returns>a <see cref="bool"/> array populated with the results of
    /// applying the given predicate to the data.</returns>
    /// <remarks>
    /// <para>
    /// This function assumes the missing data code for a
    /// <see cref="DoubleVector"/> is "NaN".
    /// </para>
    /// </remarks>
    public static bool[] If( DoubleVector data, System.Func<double, bool> function ) {
      // The output has one entry per input element, in order. An empty vector gives an empty
      // array. NaN elements are still passed to the predicate.
      bool[] results = new bool[data.Length];
      for ( int i = 0; i < data.Length ; i++ ) {
        results[i] = function( data[i] );
      }
      return results;
    }

    /// <summary>
    /// Builds a <see cref="bool"/> array populated with the results of
    /// applying the given predicate to the data.
    /// </summary>
    /// <param name="data">an input array of <see cref="int"/> passed in place
    /// of the current element to the predicate.</param>
    /// <param name="function">a predicate which operates on each
    /// element of the input <see cref="int"/> array, and which returns
    /// a value of <c>true</c> if the element passes the test.</param>
    /// <returns>a <see cref="bool"/> array populated with the results of
    /// applying the given predicate to the data.</returns>
    public static bool[] If( int[] data, System.Func<int, bool> function ) {
      bool[] results = new bool[data.Length];
      for ( int i = 0; i < data.Length ; i++ ) {
        results[i] = function( data[i] );
      }
      return results;
    }

    /// <summary>
    /// Builds a <see cref="bool"/> array populated with the results of
    /// applying the given predicate to the data.
    /// </summary>
    /// <param name="data">an input array of <see cref="int"/> passed in place
    /// of the current element to the predicate.</param>
    /// <param name="function">a predicate which operates on each
    /// element of the input <see cref="int"/> array, and which returns
    /// a value of <c>true</c> if the element passes the test.</param>
    /// <returns>a <see cref="bool"/> array populated with the results of
    /// applying the given predicate to the data.</returns>
    /// <remarks>
    /// <para>
    /// The a <see cref="double"/> argument in the predicate means that
    /// Boolean method that takes a <see cref="double"/> can be used as
    /// a predicate.
    /// </para>
    /// </remarks>
    public static bool[] If( int[] data, System.Func<double, bool> function ) {
      bool[] results = new bool[data.Length];
      for ( int i = 0; i < data.Length ; i++ ) {
        results[i] = function( data[i] );
      }
      return results;
    }

    /// <summary>
    /// Builds a <see cref="bool"/> array populated with the results of
    /// applying the given predicate to the data.
    /// </summary>
    /// <param name="data">an input array of <see cref="double"/> passed in place
    /// of the current element to the predicate.</param>
    /// <param name="function">a predicate which operates on each
    /// element of the input <see cref="double"/> array, and which returns
    /// a value of <c>true</c> if the element passes the test.</param>
    /// <returns>a <see cref="bool"/> array populated with the results of
    /// applying the given predicate to the data.</returns>
    public static bool[] If( double[] data, System.Func<double, bool> function ) {
      bool[] results = new bool[data.Length];
      for ( int i = 0; i < data.Length ; i++ ) {
        results[i] = function( data[i] );
      }
      return results;
    }

    /// <summary>
    /// Builds a <see cref="bool"/> array populated with the results of
    /// applying the given predicate to the data.
    /// </summary>
    /// <param name="data">The input <see cref="IDFColumn"/> passed in place
    /// of the current element to the predicate.</param>
    /// <param name="function">a predicate which operates on each
    /// element of the input <see cref="DoubleVector"/>, and which returns
    /// a value of <c>true</c> if the element passes the test.</param>
    /// <returns>a <see cref="bool"/> array populated with the results of
    /// applying the given predicate to the data.</returns>
    /// <remarks>
    /// <para>
    /// This function assumes the missing data code for a
    /// <see cref="DoubleVector"/> is "NaN".
    /// </para>
    /// <para>
    /// The a <see cref="double"/> argument in the predicate means that
    /// Boolean method that takes a <see cref="double"/> can be used as
    /// a predicate.
    /// </para>
    /// </remarks>
    public static bool[] If( IDFColumn data, System.Func<double, bool> function ) {
      // The array is sized from data.Count before the branch, so every branch fills it position
      // for position.
      bool[] results = new bool[data.Count];
      DFNumericColumn numCol = data as DFNumericColumn;
      if ( numCol != null ) {
        for ( int i = 0; i < numCol.Count; i++ ) {
          results[i] = function( numCol[i] );
        }
      } else {
        DFIntColumn intCol = data as DFIntColumn;
        if ( intCol != null ) {
          for ( int i = 0; i < intCol.Count; i++ ) {
            results[i] = function( intCol[i] );
          }
        } else {
          // A conversion failure partway through discards the partly filled array and throws
          // ColumnConversionException.
          try {
            for ( int i = 0; i < data.Count; i++ ) {
              results[i] = function( ConvertToDouble( data[i] ) );
            }
          }
          catch ( FormatException e ) {
            throw new ColumnConversionException( "If", typeof( double ), e );
          }
        }
      }
      return results;
    }

    /// <summary>
    /// Builds a <see cref="bool"/> array populated with the results of
    /// applying the given predicate to the data.
    /// </summary>
    /// <param name="data">The input <see cref="IDFColumn"/> passed in place
    /// of the current element to the predicate.</param>
    /// <param name="function">a predicate which operates on each
    /// element of the input <see cref="IDFColumn"/>, and which returns
    /// a value of <c>true</c> if the element passes the test.</param>
    /// <returns>a <see cref="bool"/> array populated with the results of
    /// applying the given predicate to the data.</returns>
    /// <remarks>
    /// <para>
    /// The a <see cref="int"/> argument in the predicate means that
    /// Boolean method that takes a <see cref="int"/> can be used as
    /// a predicate.
    /// </para>
    /// </remarks>
    public static bool[] If( IDFColumn data, System.Func<int, bool> function ) {
      // Only an int column is read directly. Other kinds are converted element by element, and a
      // FormatException becomes a ColumnConversionException for int.
      bool[] results = new bool[data.Count];
      DFIntColumn intCol = data as DFIntColumn;
      if ( intCol != null ) {
        for ( int i = 0; i < intCol.Count; i++ ) {
          results[i] = function( intCol[i] );
        }
      } else {
        try {
          for ( int i = 0; i < data.Count; i++ ) {
            results[i] = function( ConvertToInt( data[i] ) );
          }
        }
        catch ( FormatException e ) {
          throw new ColumnConversionException( "If", typeof( int ), e );
        }
      }
      return results;
    }

    /// <summary>
    /// Builds a <see cref="bool"/> array populated with the results of
    /// applying the given predicate to the data.
    /// </summary>
    /// <param name="data">The input <see cref="IDFColumn"/> passed in place
    /// of the current element to the predicate.</param>
    /// <param name="function">a predicate which operates on each
    /// element of the input <see cref="IDFColumn"/>, and which returns
    /// a value of <c>true</c> if the element passes the test.</param>
    /// <returns>a <see cref="bool"/> array populated with the results of
    /// applying the given predicate to the data.</returns>
    /// <remarks>
    /// <para>
    /// The a <see cref="string"/> argument in the predicate means that
    /// Boolean method that takes a <see cref="string"/> can be used as
    /// a predicate.
    /// </para>
    /// </remarks>
    public static bool[] If( IDFColumn data, System.Func<string, bool> function ) {
      // The predicate receives each entry as text, so no conversion can fail here.
      bool[] results = new bool[data.Count];
      for ( int i = 0; i < data.Count; i++ ) {
        results[i] = function( data.ToString( i ) );
      }
      return results;
    }

    /// <summary>
    /// Builds a <see cref="bool"/> array populated with the results of
    /// applying the given predicate to the non-missing data.
    /// </summary>
    /// <param name="data">The input <see cref="DoubleVector"/> passed in place
    /// of the current element to the predicate.</param>
    /// <param name="function">a predicate which operates on each
    /// element of the input <see cref="DoubleVector"/>, and which returns
    /// a value of <c>true</c> if the element passes the test.</param>
    /// <returns>a <see cref="bool"/> array populated with the results of
    /// applying the given predicate to the non-missing data.</returns>
    /// <remarks>
    /// <para>
    /// This function assumes the missing data code for a
    /// <see cref="DoubleVector"/> is "NaN".
    /// </para>
    /// <para>
    /// The a <see cref="double"/> argument in the predicate means that
    /// Boolean method that takes a <see cref="double"/> can be used as
    /// a predicate.
    /// </para>
    /// </remarks>
    public static bool[] NaNIf( DoubleVector data, System.Func<double, bool> function ) {
      // The result is only as long as the count NaNCount reports for data, not data.Length. j
      // therefore advances only for elements that are kept, and result positions no longer line up
      // with positions in data. For example, [1 NaN 3] gives a two-element result for 1 and 3.
      bool[] results = new bool[NaNCount( data )];

      int j = 0;
      // The NaN test has to sit in the same loop as the write to results[j]. Writing for a NaN
      // element would step j past the array sized by NaNCount.
      for ( int i = 0; i < data.Length ; i++ ) {
        if ( !Double.IsNaN( data[i] ) ) {
          results[j] = function( data[i] );
          j++;
        }
      }
      return results;
    }

    /// <summary>
    /// Builds a <see cref="bool"/> array populated with the results of
    /// applying the given predicate to the non-missing data.
    /// </summary>
    /// <param name="data">an input array of <see cref="double"/> passed in place
    /// of the current element to the predicate.</param>
    /// <param name="function">a predicate which operates on each
    /// element of the input <see cref="int"/> array, and which returns
    /// a value of <c>true</c> if the element passes the test.</param>
    /// <returns>a <see cref="bool"/> array populated with the results of
    /// applying the given predicate to the non-missing data.</returns>
    /// <remarks>
    /// <para>
    /// This method considers <c>NaN</c> not a missing data code.
    /// </para>
    /// </remarks>
    public static bool[] NaNIf( double[] data, System.Func<double, bool> function ) {
      // The result is sized from NaNCount and filled through a separate cursor j. The kept
      // elements come out in their original order, packed together.
      bool[] results = new bool[NaNCount( data )];

      int j = 0;
      for ( int i = 0; i < data.Length ; i++ ) {
        if ( !Double.IsNaN( data[i] ) ) {
          results[j] = function( data[i] );
          j++;
        }
      }
      return results;
    }

    /// <summary>
    /// Builds a <see cref="bool"/> array populated with the results of
    /// applying the given predicate to the non-missing data.
    /// </summary>
    /// <param name="data">The input <see cref="IDFColumn"/> passed in place
    /// of the current element to the predicate.</param>
    /// <param name="function">a predicate which operates on each
    /// element of the input <see cref="IDFColumn"/>, and which returns
    /// a value of <c>true</c> if the element passes the test.</param>
    /// <returns>a <see cref="bool"/> array populated with the results of
    /// applying the given predicate to the non-missing data.</returns>
    /// <remarks>
    /// <para>
    /// The a <see cref="double"/> argument in the predicate means that
    /// Boolean method that takes a <see cref="double"/> can be used as
    /// a predicate.
    /// </para>
    /// </remarks>
    public static bool[] NaNIf( IDFColumn data, System.Func<double, bool> function ) {
      // The result is sized by NaNCount of the column, so j must advance only where IsMissing is
      // false. Each branch below keeps that rule so the array is filled exactly.
      bool[] results = new bool[NaNCount( data )];

      int j = 0;
      DFNumericColumn numCol = data as DFNumericColumn;
      if ( numCol != null ) {
        for ( int i = 0; i < numCol.Count; i++ ) {
          if ( !numCol.IsMissing( i ) ) {
            results[j] = function( numCol[i] );
            j++;
          }
        }
      } else {
        DFIntColumn intCol = data as DFIntColumn;
        if ( intCol != null ) {
          for ( int i = 0; i < intCol.Count; i++ ) {
            if ( !intCol.IsMissing( i ) ) {
              results[j] = function( intCol[i] );
              j++;
            }
          }
        } else {
          try {
            for ( int i = 0; i < data.Count; i++ ) {
              if ( !data.IsMissing( i ) ) {
                results[j] = function( ConvertToDouble( data[i] ) );
                j++;
              }
            }
          }
          catch ( FormatException e ) {
            throw new ColumnConversionException( "NaNIf", typeof( double ), e );
          }
        }
      }
      return results;
    }

    /// <summary>
    /// Builds a <see cref="bool"/> array populated with the results of
    /// applying the given predicate to the non-missing data.
    /// </summary>
    /// <param name="data">The input <see cref="IDFColumn"/> passed in place
    /// of the current element to the predicate.</param>
    /// <param name="function">a predicate which operates on each
    /// element of the input <see cref="IDFColumn"/>, and which returns
    /// a value of <c>true</c> if the element passes the test.</param>
    /// <returns>a <see cref="bool"/> array populated with the results of
    /// applying the given predicate to the non-missing data.</returns>
    /// <remarks>
    /// <para>
    /// The a <see cref="int"/> argument in the predicate means that
    /// Boolean method that takes a <see cref="int"/> can be used as
    /// a predicate.
    /// </para>
    /// </remarks>
    public static bool[] NaNIf( IDFColumn data, System.Func<int, bool> function ) {
      // The result is sized by NaNCount. Missing entries are skipped before any conversion, so a
      // missing value never reaches ConvertToInt.
      bool[] results = new bool[NaNCount( data )];

      int j = 0;
      DFIntColumn intCol = data as DFIntColumn;
      if ( intCol != null ) {
        for ( int i = 0; i < intCol.Count; i++ ) {
          if ( !intCol.IsMissing( i ) ) {
            results[j] = function( intCol[i] );
            j++;
          }
        }
      } else {
        try {
          for ( int i = 0; i < data.Count; i++ ) {
            if ( !data.IsMissing( i ) ) {
              results[j] = function( ConvertToInt( data[i] ) );
              j++;
            }
          }
        }
        catch ( FormatException e ) {
          throw new ColumnConversionException( "NaNIf", typeof( int ), e );
        }
      }
      return results;
    }

    /// <summary>
    /// Builds a <see cref="bool"/> array populated with the results of
    /// applying the given predicate to the non-missing data.
    /// </summary>
    /// <param name="data">The input <see cref="IDFColumn"/> passed in place
    /// of the current element to the predicate.</param>
    /// <param name="function">a predicate which operates on each
    /// element of the input <see cref="IDFColumn"/>, and which returns
    /// a value of <c>true</c> if the element passes the test.</param>
    /// <returns>a <see cref="bool"/> array populated with the results of
    /// applying the given predicate to the non-missing data.</returns>
    /// <remarks>
    /// <para>
    /// The al <see cref="string"/> argument in the predicate means that
    /// Boolean method that takes a <see cref="string"/> can be used as
    /// a predicate.
    /// </para>
    /// </remarks>
    public static bool[] NaNIf( IDFColumn data, System.Func<string, bool> function ) {
      // The predicate sees each non-missing entry as text through ToString. The output is packed
      // by j and is shorter than the column whenever entries are missing.
      bool[] results = new bool[NaNCount( data )];

      int j = 0;
      for ( int i = 0; i < data.Count; i++ ) {
        if ( !data.IsMissing( i ) ) {
          results[j] = function( data.ToString( i ) );
          j++;
        }
      }
      return results;
    }

    #region If IfTrue

    /// <summary>
    /// Replaces elements of data with ifTrue if the given predicate
    /// evaluates to true for the element.
    /// </summary>
    /// <param name="data">the input <see cref="DoubleVector"/> to check.</param>
    /// <param name="function">a predicate.</param>
    /// <param name="ifTrue">the value to replace with if predicate is true.</param>
    /// <returns>a new <see cref="DoubleVector"/>.</returns>
    /// <remarks>
    /// <para>
    /// This function assumes the missing data code for a
    /// <see cref="DoubleVector"/> is "NaN".
    /// </para>
    /// <para>
    /// The a <see cref="double"/> argument in the predicate means that
    /// Boolean method that takes a <see cref="double"/> can be used as
    /// a predicate.
    /// </para>
    /// </remarks>
    public static DoubleVector If( DoubleVector data, System.Func<double, bool> function, double ifTrue ) {
      // The clone supplies a vector of the right length. Every element is then written, either
      // with ifTrue or with the original value, so data itself is never changed.
      DoubleVector results = (DoubleVector) data.Clone();
      for ( int i = 0; i < data.Length ; i++ ) {
        if ( function( data[i] ) ) {
          results[i] = ifTrue;
        } else {
          results[i] = data[i];
        }
      }
      return results;
    }

    /// <summary>
    /// Replaces elements of an array of <see cref="double"/> with ifTrue if
    /// the given predicate evaluates to true for the element.
    /// </summary>
    /// <param name="data">the array to check.</param>
    /// <param name="function">a predicate.</param>
    /// <param name="ifTrue">the value to replace with if predicate is true.</param>
    /// <returns>a new array.</returns>
    public static double[] If( double[] data, System.Func<double, bool> function, double ifTrue ) {
      // A fresh array is filled, so the input array is left untouched. An empty input gives an
      // empty result.
      double[] results = new double[data.Length];
      for ( int i = 0; i < data.Length ; i++ ) {
        if ( function( data[i] ) ) {
          results[i] = ifTrue;
        } else {
          results[i] = data[i];
        }
      }
      return results;
    }

    /// <summary>
    /// Replaces elements of an array of <see cref="int"/> with ifTrue if
    /// the given predicate evaluates to true for the element.
    /// </summary>
    /// <param name="data">the array to check.</param>
    /// <param name="function">a predicate.</param>
    /// <param name="ifTrue">the value to replace with if predicate is true.</param>
    /// <returns>a new array.</returns>
    public static int[] If( int[] data, System.Func<int, bool> function, int ifTrue ) {
      // Elements that fail the test are copied unchanged into the new array. The input is not
      // modified.
      int[] results = new int[data.Length];
      for ( int i = 0; i < data.Length; i++ ) {
        if ( function( data[i] ) ) {
          results[i] = ifTrue;
        } else {
          results[i] = data[i];
        }
      }
      return results;
    }

    /// <summary>
    /// Replaces elements of an array of <see cref="int"/> with ifTrue if
    /// the given predicate evaluates to true for the element.
    /// </summary>
    /// <param name="data">the array to check.</param>
    /// <param name="function">a predicate.</param>
    /// <param name="ifTrue">the value to replace with if predicate is true.</param>
    /// <returns>a new array of <see cref="double"/>.</returns>
    /// <remarks>
    /// <para>
    /// The a <see cref="double"/> argument in the predicate means that
    /// Boolean method that takes a <see cref="double"/> can be used as
    /// a predicate.
    /// </para>
    /// </remarks>
    public static double[] If( int[] data, System.Func<double, bool> function, double ifTrue ) {
      // Each int is widened to double for both the test and the copy, so the result is a double
      // array even though the input holds ints.
      double[] results = new double[data.Length];
      for ( int i = 0; i < data.Length; i++ ) {
        if ( function( (double) data[i] ) ) {
          results[i] = ifTrue;
        } else {
          results[i] = data[i];
        }
      }
      return results;
    }


    /// <summary>
    /// Replaces elements of <paramref name="data"/> with <paramref name="ifTrue"/>
    /// if the given <paramref name="function"/> evaluates to true for the element.
    /// </summary>
    /// <param name="data">the input <see cref="IDFColumn"/> to check.</param>
    /// <param name="function">a predicate.</param>
    /// <param name="ifTrue">the value to replace with if predicate is true.</param>
    /// <returns>a new <see cref="IDFColumn"/>.</returns>
    /// <remarks>
    /// <para>
    /// This function assumes the missing data code for a
    /// <see cref="DoubleVector"/> is "NaN".
    /// </para>
    /// <para>
    /// The a <see cref="double"/> argument in the predicate means that
    /// Boolean method that takes a <see cref="double"/> can be used as
    /// a predicate.
    /// </para>
    /// </remarks>
    public static IDFColumn If( IDFColumn data, System.Func<double, bool> function, double ifTrue ) {
      DFNumericColumn res;
      DFNumericColumn numCol = data as DFNumericColumn;
      if ( numCol != null ) {
        // Cloning keeps the column's other contents. Only the elements that pass are overwritten,
        // so data is not changed.
        res = (DFNumericColumn) numCol.Clone();
        for ( int i = 0; i < res.Count; i++ ) {
          if ( function( res[i] ) ) {
            res[i] = ifTrue;
          }
        }
      } else {
        DFIntColumn intCol = data as DFIntColumn;
        if ( intCol != null ) {
          // An int column produces a new numeric column with the same name. The result type
          // differs from the input whenever ifTrue must be stored as a double.
          res = new DFNumericColumn( intCol.Name );
          for ( int i = 0; i < intCol.Count; i++ ) {
            if ( function( intCol[i] ) ) {
              res.Add( ifTrue );
            } else {
              res.Add( intCol[i] );
            }
          }
        } else {
          // Any other column kind is rebuilt as numeric, element by element. A FormatException
          // aborts the call, and no partial column is returned.
          res = new DFNumericColumn( data.Name );
          try {
            double x;
            for ( int i = 0; i < data.Count; i++ ) {
              // The converted value is kept in x so the same number is tested and, when the
              // predicate rejects it, copied, without converting twice.
              x = ConvertToDouble( data[i] );
              if ( function( x ) ) {
                res.Add( ifTrue );
              } else {
                res.Add( x );
              }
            }
          }
          catch ( FormatException e ) {
            throw new ColumnConversionException( "If", typeof( double ), e );
          }
        }
      }
      return res;
    }

    /// <summary>
    /// Replaces elements of <paramref name="data"/> with <paramref name="ifTrue"/>
    /// if the given predicate evaluates to true for the element.
    /// </summary>
    /// <param name="data">the input <see cref="IDFColumn"/> to check.</param>
    /// <param name="function">a predicate.</param>
    /// <param name="ifTrue">the value to replace with if predicate is true.</param>
    /// <returns>a new <see cref="IDFColumn"/>.</returns>
    /// <remarks>
    /// <para>
    /// The a <see cref="int"/> argument in the predicate means that
    /// Boolean method that takes a <see cref="int"/> can be used as
    /// a predicate.
    /// </para>
    /// </remarks>
    public static IDFColumn If( IDFColumn data, System.Func<int, bool> function, int ifTrue ) {
      DFIntColumn res;
      DFIntColumn intCol = data as DFIntColumn;
      if ( intCol != null ) {
        // An int column is cloned and changed in place on the clone. Other kinds become a new int
        // column through ConvertToInt.
        res = (DFIntColumn) intCol.Clone();
        for ( int i = 0; i < res.Count; i++ ) {
          if ( function( res[i] ) ) {
            res[i] = ifTrue;
          }
        }
      } else {
        res = new DFIntColumn( data.Name );
        try {
          int x;
          for ( int i = 0; i < data.Count; i++ ) {
            // A failed conversion stops the build and throws ColumnConversionException for int.
            x = ConvertToInt( data[i] );
            if ( function( x ) ) {
              res.Add( ifTrue );
            } else {
              res.Add( x );
            }
          }
        }
        catch ( FormatException e ) {
          throw new ColumnConversionException( "If", typeof( int ), e );
        }
      }
      return res;
    }

    /// <summary>
    /// Replaces elements of <paramref name="data"/> with <paramref name="ifTrue"/>
    /// if the given predicate evaluates to true for the element.
    /// </summary>
    /// <param name="data">the input <see cref="IDFColumn"/> to check.</param>
    /// <param name="function">a predicate.</param>
    /// <param name="ifTrue">the value to replace with if predicate is true.</param>
    /// <returns>a new <see cref="IDFColumn"/>.</returns>
    /// <remarks>
    /// <para>
    /// The a <see cref="string"/> argument in the predicate means that
    /// Boolean method that takes a <see cref="string"/> can be used as
    /// a predicate.
    /// </para>
    /// </remarks>
    public static IDFColumn If( IDFColumn data, System.Func<string, bool> function, string ifTrue ) {
      // The string column is built from data, so each entry is its text form. The predicate tests
      // that text before an entry is overwritten with ifTrue.
      DFStringColumn res = new DFStringColumn( data.Name, data );
      for ( int i = 0; i < res.Count; i++ ) {
        if ( function( res.ToString( i ) ) ) {
          res[i] = ifTrue;
        }
      }
      return res;
    }

    #endregion If IfTrue

    #region If IfTrue IfFalse

    /// <summary>
    /// Replaces elements of <paramref name="data"/> with <paramref name="ifTrue"/>
    /// if the given predicate evaluates to true for the element and with
    /// <paramref name="ifFalse"/> if not.
    /// </summary>
    /// <param name="data">the input <see cref="DoubleVector"/> to check.</param>
    /// <param name="function">a predicate.</param>
    /// <param name="ifTrue">the value to replace with if predicate is true.</param>
    /// <param name="ifFalse">the value to replace with if predicate is false.</param>
    /// <returns>a new <see cref="DoubleVector"/>.</returns>
    /// <remarks>
    /// <para>
    /// This function assumes the missing data code for a
    /// <see cref="DoubleVector"/> is "NaN".
    /// </para>
    /// </remarks>
    public static DoubleVector If( DoubleVector data,
                                   System.Func<double, bool> function, double ifTrue, double ifFalse ) {
      // The clone only provides the shape, because every element is overwritten with ifTrue or
      // ifFalse. No input value survives in the result.
      DoubleVector results = (DoubleVector) data.Clone();
      for ( int i = 0; i < data.Length ; i++ ) {
        if ( function( data[i] ) ) {
          results[i] = ifTrue;
        } else {
          results[i] = ifFalse;
        }
      }
      return results;
    }

    /// <summary>
    /// Replaces elements of <paramref name="data"/> with <paramref name="ifTrue"/>
    /// if the given predicate evaluates to true for the element and with
    /// <paramref name="ifFalse"/> if not.
    /// </summary>
    /// <param name="data">the input array to check.</param>
    /// <param name="function">a predicate.</param>
    /// <param name="ifTrue">the value to replace with if predicate is true.</param>
    /// <param name="ifFalse">the value to replace with if predicate is false.</param>
    /// <returns>a new array of <see cref="double"/>.</returns>
    public static double[] If( double[] data, System.Func<double, bool> function, double ifTrue, double ifFalse ) {
      // The result depends on data only through the predicate. Each position holds either ifTrue
      // or ifFalse.
      double[] results = new double[data.Length];
      for ( int i = 0; i < data.Length ; i++ ) {
        if ( function( data[i] ) ) {
          results[i] = ifTrue;
        } else {
          results[i] = ifFalse;
        }
      }
      return results;
    }

    /// <summary>
    /// Replaces elements of <paramref name="data"/> with <paramref name="ifTrue"/>
    /// if the given predicate evaluates to true for the element and with
    /// <paramref name="ifFalse"/> if not.
    /// </summary>
    /// <param name="data">the input array to check.</param>
    /// <param name="function">a predicate.</param>
    /// <param name="ifTrue">the value to replace with if predicate is true.</param>
    /// <param name="ifFalse">the value to replace with if predicate is false.</param>
    /// <returns>a new array of <see cref="double"/>.</returns>
    /// <remarks>
    /// <para>
    /// The a <see cref="double"/> argument in the predicate means that
    /// Boolean method that takes a <see cref="double"/> can be used as
    /// a predicate.
    /// </para>
    /// </remarks>
    public static double[] If( int[] data, System.Func<double, bool> function, double ifTrue, double ifFalse ) {
      // Each int is widened to double for the test. The output holds only the two given double
      // values.
      double[] results = new double[data.Length];
      for ( int i = 0; i < data.Length ; i++ ) {
        if ( function( data[i] ) ) {
          results[i] = ifTrue;
        } else {
          results[i] = ifFalse;
        }
      }
      return results;
    }

    /// <summary>
    /// Replaces elements of <paramref name="data"/> with <paramref name="ifTrue"/>
    /// if the given predicate evaluates to true for the element and with
    /// <paramref name="ifFalse"/> if not.
    /// </summary>
    /// <param name="data">the input array to check.</param>
    /// <param name="function">a predicate.</param>
    /// <param name="ifTrue">the value to replace with if predicate is true.</param>
    /// <param name="ifFalse">the value to replace with if predicate is false.</param>
    /// <returns>a new array of <see cref="int"/>.</returns>
    public static int[] If( int[] data, System.Func<int, bool> function, int ifTrue, int ifFalse ) {
      // The output holds only ifTrue or ifFalse. An empty input gives an empty array.
      int[] results = new int[data.Length];
      for ( int i = 0; i < data.Length ; i++ ) {
        if ( function( data[i] ) ) {
          results[i] = ifTrue;
        } else {
          results[i] = ifFalse;
        }
      }
      return results;
    }

    /// <summary>
    /// Replaces elements of <paramref name="data"/> with <paramref name="ifTrue"/>
    /// if the given predicate evaluates to true for the element and with
    /// <paramref name="ifFalse"/> if not.
    /// </summary>
    /// <param name="data">the input <see cref="IDFColumn"/> to check.</param>
    /// <param name="function">a predicate.</param>
    /// <param name="ifTrue">the value to replace with if predicate is true.</param>
    /// <param name="ifFalse">the value to replace with if predicate is false.</param>
    /// <returns>a new <see cref="IDFColumn"/>.</returns>
    /// <remarks>
    /// <para>
    /// This function assumes the missing data code for a
    /// <see cref="DoubleVector"/> is "NaN".
    /// </para>
    /// <para>
    /// The a <see cref="double"/> argument in the predicate means that
    /// Boolean method that takes a <see cref="double"/> can be used as
    /// a predicate.
    /// </para>
    /// </remarks>
    public static IDFColumn If( IDFColumn data,
                               System.Func<double, bool> function, double ifTrue, double ifFalse ) {
      DFNumericColumn res;
      DFNumericColumn numCol = data as DFNumericColumn;
      if ( numCol != null ) {
        // Every element of the clone is overwritten, so only the column's name and length carry
        // over from data.
        res = (DFNumericColumn) numCol.Clone();
        for ( int i = 0; i < data.Count; i++ ) {
          if ( function( res[i] ) ) {
            res[i] = ifTrue;
          } else {
            res[i] = ifFalse;
          }
        }
      } else {
        DFIntColumn intCol = data as DFIntColumn;
        if ( intCol != null ) {
          // An int column yields a new numeric column with the same name, filled with ifTrue or
          // ifFalse in order.
          res = new DFNumericColumn( data.Name );
          for ( int i = 0; i < intCol.Count; i++ ) {
            if ( function( intCol[i] ) ) {
              res.Add( ifTrue );
            } else {
              res.Add( ifFalse );
            }
          }
        } else {
          // Other kinds are converted per element only to run the test. A FormatException aborts
          // the call with ColumnConversionException.
          res = new DFNumericColumn( data.Name );
          try {
            for ( int i = 0; i < data.Count; i++ ) {
              if ( function( ConvertToDouble( data[i] ) ) ) {
                res.Add( ifTrue );
              } else {
                res.Add( ifFalse );
              }
            }
          }
          catch ( FormatException e ) {
            throw new ColumnConversionException( "If", typeof( double ), e );
          }
        }
      }
      return res;
    }

    /// <summary>
    /// Replaces elements of <paramref name="data"/> with <paramref name="ifTrue"/>
    /// if the given predicate evaluates to true for the element and with
    /// <paramref name="ifFalse"/> if not.
    /// </summary>
    /// <param name="data">the input <see cref="IDFColumn"/> to check.</param>
    /// <param name="function">a predicate.</param>
    /// <param name="ifTrue">the value to replace with if predicate is true.</param>
    /// <param name="ifFalse">the value to replace with if predicate is false.</param>
    /// <returns>a new <see cref="IDFColumn"/>.</returns>
    /// <remarks>
    /// <para>
    /// The a <see cref="int"/> argument in the predicate means that
    /// Boolean method that takes a <see cref="int"/> can be used as
    /// a predicate.
    /// </para>
    /// </remarks>
    public static IDFColumn If( IDFColumn data,
                                System.Func<int,bool> function, int ifTrue, int ifFalse ) {
      DFIntColumn res;
      DFIntColumn intCol = data as DFIntColumn;
      if ( intCol != null ) {
        // The int column is cloned, then every element is replaced with ifTrue or ifFalse.
        res = (DFIntColumn) intCol.Clone();
        for ( int i = 0; i < data.Count; i++ ) {
          if ( function( res[i] ) ) {
            res[i] = ifTrue;
          } else {
            res[i] = ifFalse;
          }
        }
      } else {
        // Other kinds go through ConvertToInt for the test. One bad entry throws
        // ColumnConversionException for int.
        res = new DFIntColumn( data.Name );
        try {
          for ( int i = 0; i < data.Count; i++ ) {
            if ( function( ConvertToInt( data[i] ) ) ) {
              res.Add( ifTrue );
            } else {
              res.Add( ifFalse );
            }
          }
        }
        catch ( FormatException e ) {
          throw new ColumnConversionException( "If", typeof( int ), e );
        }
      }
      return res;
    }

    /// <summary>
    /// Replaces elements of <paramref name="data"/> with <paramref name="ifTrue"/>
    /// if the given predicate evaluates to true for the element and with
    /// <paramref name="ifFalse"/> if not.
    /// </summary>
    /// <param name="data">the input <see cref="IDFColumn"/> to check.</param>
    /// <param name="function">a predicate.</param>
    /// <param name="ifTrue">the value to replace with if predicate is true.</param>
    /// <param name="ifFalse">the value to replace with if predicate is false.</param>
    /// <returns>a new <see cref="IDFColumn"/>.</returns>
    /// <remarks>
    /// <para>
    /// The a <see cref="string"/> argument in the predicate means that
    /// Boolean method that takes a <see cref="string"/> can be used as
    /// a predicate.
    /// </para>
    /// </remarks>
    public static IDFColumn If( IDFColumn data, System.Func<string, bool> function,
    string ifTrue, string ifFalse ) {
      // The text form of each entry is tested before it is replaced. Every position ends up
      // holding either ifTrue or ifFalse.
      DFStringColumn res = new DFStringColumn( data.Name, data );
      for ( int i = 0; i < data.Count; i++ ) {
        if ( function( res.ToString( i ) ) ) {
          res[i] = ifTrue;
        } else {
          res[i] = ifFalse;
        }
      }
      return res;
    }

    #endregion If IfTrue IfFalse

    #region SumIf

    /// <summary>
    /// Sums the elements of a <see cref="DoubleVector"/> that pass
    /// <paramref name="function"/>.
    /// </summary>
    /// <param name="data">the input <see cref="DoubleVector"/> to check.</param>
    /// <param name="function">a predicate.</param>
    /// <returns>the sum.</returns>
    /// <remarks>
    /// <para>
    /// This function assumes the missing data code for a
    /// <see cref="DoubleVector"/> is "NaN".
    /// </para>
    /// </remarks>
    public static double SumIf( DoubleVector data, System.Func<double, bool> function ) {
      // An empty vector gives 0. A NaN element that passes the predicate makes the whole sum NaN,
      // since NaN is not skipped here.
      double sum = 0;
      for ( int i = 0; i < data.Length; i++ ) {
        if ( function( data[i] ) ) sum += data[i];
      }

      return sum;
    }

    /// <summary>
    /// Sums the elements of a <see cref="double"/> array that pass
    /// <paramref name="function"/>.
    /// </summary>
    /// <param name="data">the input array to check.</param>
    /// <param name="function">a predicate.</param>
    /// <returns>the sum.</returns>
    public static double SumIf( double[] data, System.Func<double, bool> function ) {
      // Only elements the predicate accepts are added. An empty array gives 0.
      double sum = 0;
      for ( int i = 0; i < data.Length; i++ ) {
        if ( function( data[i] ) ) sum += data[i];
      }
      return sum;
    }

    /// <summary>
    /// Sums the elements of a <see cref="int"/> array that pass
    /// <paramref name="function"/>.
    /// </summary>
    /// <param name="data">the input array to check.</param>
    /// <param name="function">a predicate.</param>
    /// <returns>the sum.</returns>
    /// <remarks>
    /// <para>
    /// The a <see cref="double"/> argument in the predicate means that
    /// Boolean method that takes a <see cref="double"/> can be used as
    /// a predicate.
    /// </para>
    /// </remarks>
    public static int SumIf( int[] data, System.Func<double, bool> function ) {
      // The test runs on the element widened to double, but the running total stays an int. In an
      // unchecked context a large total wraps around.
      int sum = 0;
      for ( int i = 0; i < data.Length; i++ ) {
        if ( function( (double) data[i] ) ) sum += data[i];
      }
      return sum;
    }

    /// <summary>
    /// Sums the elements of a <see cref="int"/> array that pass
    /// <paramref name="function"/>.
    /// </summary>
    /// <param name="data">the input array to check.</param>
    /// <param name="function">a predicate.</param>
    /// <returns>the sum.</returns>
    public static int SumIf( int[] data, System.Func<int, bool> function ) {
      // The total is accumulated in an int, so in an unchecked context a large total wraps instead
      // of throwing.
      int sum = 0;
      for ( int i = 0; i < data.Length; i++ ) {
        if ( function( data[i] ) ) sum += data[i];
      }
      return sum;
    }

    /// <summary>
    /// Sums the elements of a <see cref="IDFColumn"/>> that pass
    /// <paramref name="function"/>.
    /// </summary>
    /// <param name="data">the input <see cref="IDFColumn"/> to check.</param>
    /// <param name="function">a predicate.</param>
    /// <returns>the sum.</returns>
    /// <remarks>
    /// <para>
    /// This function assumes the missing data code for a
    /// <see cref="DoubleVector"/> is "NaN".
    /// </para>
    /// <para>
    /// The a <see cref="double"/> argument in the predicate means that
    /// Boolean method that takes a <see cref="double"/> can be used as
    /// a predicate.
    /// </para>
    /// </remarks>
    public static double SumIf( IDFColumn data, System.Func<double, bool> function ) {
      // Numeric and int columns are read directly. Other kinds are converted once per element and
      // the converted value is what gets summed.
      double sum = 0;
      DFNumericColumn numCol = data as DFNumericColumn;
      if ( numCol != null ) {
        for ( int i = 0; i < numCol.Count; i++ ) {
          if ( function( numCol[i] ) ) sum += numCol[i];
        }
      } else {
        DFIntColumn intCol = data as DFIntColumn;
        if ( intCol != null ) {
          for ( int i = 0; i < intCol.Count; i++ ) {
            if ( function( intCol[i] ) ) sum += intCol[i];
          }
        } else {
          // A FormatException on any element discards the running sum and throws
          // ColumnConversionException for double.
          try {
            double x;
            for ( int i = 0; i < data.Count; i++ ) {
              x = ConvertToDouble( data[i] );
              if ( function( x ) ) sum += x;
            }
          }
          catch ( FormatException e ) {
            throw new ColumnConversionException( "SumIf", typeof( double ), e );
          }
        }
      }
      return sum;
    }

    /// <summary>
    /// Sums the elements of a <see cref="IDFColumn"/>> that pass
    /// <paramref name="function"/>.
    /// </summary>
    /// <param name="data">the input <see cref="IDFColumn"/> to check.</param>
    /// <param name="function">a predicate.</param>
    /// <returns>the sum.</returns>
    /// <remarks>
    /// <para>
    /// The a <see cref="int"/> argument in the predicate means that
    /// Boolean method that takes a <see cref="int"/> can be used as
    /// a predicate.
    /// </para>
    /// </remarks>
    public static int SumIf( IDFColumn data, System.Func<int, bool> function ) {
      // Only int columns are read directly. All other kinds go through ConvertToInt, and the int
      // total can wrap in an unchecked context.
      int sum = 0;
      DFIntColumn intCol = data as DFIntColumn;
      if ( intCol != null ) {
        for ( int i = 0; i < intCol.Count; i++ ) {
          if ( function( intCol[i] ) ) sum += intCol[i];
        }
      } else {
        try {
          int x;
          for ( int i = 0; i < data.Count; i++ ) {
            x = ConvertToInt( data[i] );
            if ( function( x ) ) sum += x;
          }
        }
        catch ( FormatException e ) {
          throw new ColumnConversionException( "SumIf", typeof( int ), e );
        }
      }
      return sum;
    }

    /// <summary>
    /// Sums the non-missing elements of a <see cref="DoubleVector"/> that pass
    /// <paramref name="function"/>.
    /// </summary>
    /// <param name="data">the input <see cref="DoubleVector"/> to check.</param>
    /// <param name="function">a predicate.</param>
    /// <returns>the sum.</returns>
    /// <remarks>
    /// <para>
    /// This function assumes the missing data code for a
    /// <see cref="DoubleVector"/> is "NaN".
    /// </para>
    /// </remarks>
    public static double NaNSumIf( DoubleVector data, System.Func<double, bool> function ) {
      // NaN elements are skipped before the predicate, so one NaN cannot turn the result into NaN.
      double sum = 0;
      for ( int i = 0; i < data.Length; i++ ) {
        if ( !Double.IsNaN( data[i] ) ) {
          if ( function( data[i] ) ) sum += data[i];
        }
      }

      return sum;
    }

    /// <summary>
    /// Sums the non-missing elements of a <see cref="double"/> array that pass
    /// <paramref name="function"/>.
    /// </summary>
    /// <param name="data">the input array to check.</param>
    /// <param name="function">a predicate.</param>
    /// <returns>the sum.</returns>
    /// <remarks>
    /// <para>
    /// This method considers <c>NaN</c> not a missing value.
    /// </para>
    /// </remarks>
    public static double NaNSumIf( double[] data, System.Func<double, bool> function ) {
      double sum = 0;
      for ( int i = 0; i < data.Length; i++ ) {
        // The && short-circuits, so the predicate is never called with NaN.
        if ( !Double.IsNaN( data[i] ) && function( data[i] ) ) sum += data[i];
      }
      return sum;
    }

    /// <summary>
    /// Sums the non-missing elements of a <see cref="IDFColumn"/>> that pass
    /// <paramref name="function"/>.
    /// </summary>
    /// <param name="data">the input <see cref="DoubleVector"/> to check.</param>
    /// <param name="function">a predicate.</param>
    /// <returns>the sum.</returns>
    /// <remarks>
    /// <para>
    /// The a <see cref="double"/> argument in the predicate means that
    /// Boolean method that takes a <see cref="double"/> can be used as
    /// a predicate.
    /// </para>
    /// </remarks>
    public static double NaNSumIf( IDFColumn data, System.Func<double,bool> function ) {
      // Missing entries are skipped through IsMissing before reading or converting. Only present
      // values can reach the sum.
      double sum = 0;
      DFNumericColumn numCol = data as DFNumericColumn;
      if ( numCol != null ) {
        for ( int i = 0; i < numCol.Count; i++ ) {
          if ( !numCol.IsMissing( i ) ) {
            if ( function( numCol[i] ) ) sum += numCol[i];
          }
        }
      } else {
        DFIntColumn intCol = data as DFIntColumn;
        if ( intCol != null ) {
          for ( int i = 0; i < intCol.Count; i++ ) {
            if ( !intCol.IsMissing( i ) ) {
              if ( function( intCol[i] ) ) sum += intCol[i];
            }
          }
        } else {
          try {
            double x;
            for ( int i = 0; i < data.Count; i++ ) {
              // IsMissing comes before ConvertToDouble, so missing entries cannot cause a
              // conversion failure.
              if ( !data.IsMissing( i ) ) {
                x = ConvertToDouble( data[i] );
                if ( function( x ) ) sum += x;
              }
            }
          }
          catch ( FormatException e ) {
            throw new ColumnConversionException( "NaNSumIf", typeof( double ), e );
          }
        }
      }
      return sum;
    }

    /// <summary>
    /// Sums the non-missing elements of a <see cref="IDFColumn"/>> that pass
    /// <paramref name="function"/>.
    /// </summary>
    /// <param name="data">the input <see cref="IDFColumn"/> to check.</param>
    /// <param name="function">a predicate.</param>
    /// <returns>the sum.</returns>
    /// <remarks>
    /// <para>
    /// The a <see cref="int"/> argument in the predicate means that
    /// Boolean method that takes a <see cref="int"/> can be used as
    /// a predicate.
    /// </para>
    /// </remarks>
    public static int NaNSumIf( IDFColumn data, System.Func<int, bool> function ) {
      // Missing entries are skipped before ConvertToInt. Any conversion failure among the present
      // values throws ColumnConversionException for int.
      int sum = 0;
      DFIntColumn intCol = data as DFIntColumn;
      if ( intCol != null ) {
        for ( int i = 0; i < intCol.Count; i++ ) {
          if ( !intCol.IsMissing( i ) ) {
            if ( function( intCol[i] ) ) sum += intCol[i];
          }
        }
      } else {
        try {
          int x;
          for ( int i = 0; i < data.Count; i++ ) {
            if ( !data.IsMissing( i ) ) {
              x = ConvertToInt( data[i] );
              if ( function( x ) ) sum += x;
            }
          }
        }
        catch ( FormatException e ) {
          throw new ColumnConversionException( "NaNSumIf", typeof( int ), e );
        }
      }
      return sum;
    }

    /// <summary>
    /// Sums the (elementwise) corresponding <paramref name="sum"/>
    /// elements of <see cref="DoubleVector"/> that pass
    /// <paramref name="function"/>.
    /// </summary>
    /// <param name="data">the input <see cref="DoubleVector"/> to check.</param>
    /// <param name="sum">the input <see cref="DoubleVector"/> to be summed.</param>
    /// <param name="function">a predicate.</param>
    /// <returns>the sum.</returns>
    /// <remarks>
    /// <para>
    /// This function assumes the missing data code for a
    /// <see cref="DoubleVector"/> is "NaN".
    /// </para>
    /// </remarks>
    public static double SumIf( DoubleVector data,
                                System.Func<double, bool> function,
                                DoubleVector sum ) {
      // The length check runs before anything is summed, so a mismatch throws without returning a
      // partial total. The predicate is tested on data[i], but the value added comes from sum at
      // the same position. For example, data [6 10 15], sum [125 150 175] and a predicate true
      // above 10 give 175, because only 15 passes and its partner is 175.
      if ( data.Length != sum.Length ) {
        throw new MismatchedSizeException( "Vectors must have the same size " +
                                           "to apply SumIf function." );
      }
      double result = 0;
      // index always moves in step with i, so data[i] and sum[index] are the same position in the
      // two vectors. Keep both increments together if this loop is reworked.
      int index = 0;
      for ( int i = 0; i < data.Length; i++ ) {
        if ( function( data[i] ) ) result += sum[index];
        index++;
      }

      return result;
    }

    /// <summary>
    /// Sums the (elementwise) corresponding <paramref name="sum"/>
    /// elements of <see cref="double"/> array that pass
    /// <paramref name="function"/>.
    /// </summary>
    /// <param name="data">the input array to check.</param>
    /// <param name="sum">the input array to be summed.</param>
    /// <param name="function">a predicate.</param>
    /// <returns>the sum.</returns>
    public static double SumIf( double[] data,
               System.Func<double, bool> function,
               double[] sum ) {
      // Both arrays must have the same length, checked before summing. data decides which
      // positions count and sum supplies the values. Empty arrays pass the check and give 0.
      if ( data.Length != sum.Length ) {
        throw new MismatchedSizeException( "Arrays must have the same length " +
                                           "to apply SumIf function." );
      }
      double result = 0;
      int index = 0;
      for ( int i = 0; i < data.Length; i++ ) {
        if ( function( data[i] ) ) result += sum[index];
        index++;
      }
      return result;
    }

    /// <summary>
    /// Sums the (elementwise) corresponding <paramref name="sum"/>
    /// elements of <see cref="double"/> array that pass
    /// <paramref name="function"/>.
    /// </summary>
    /// <param name="data">the input array to check.</param>
    /// <param name="sum">the input array to be summed.</param>
    /// <param name="function">a predicate.</param>
    /// <returns>the sum.</returns>
    /// <remarks>
    /// <para>
    /// The a <see cref="double"/> argument in the predicate means that
    /// Boolean method that takes a <see cref="double"/> can be used as
    /// a predicate.
    /// </para>
    /// </remarks>
    public static double SumIf( int[] data,
                                System.Func<double, bool> function,
                                double[] sum ) {
      // Each int in data is widened to double before the predicate sees it. The widening is exact,
      // so the test matches what it would be on the int. The doubles added come only from sum.
      if ( data.Length != sum.Length ) {
        throw new MismatchedSizeException( "Arrays must have the same " +
                                           "length to apply SumIf function." );
      }
      double result = 0;
      int index = 0;
      for ( int i = 0; i < data.Length; i++ ) {
        if ( function( (double) data[i] ) ) result += sum[index];
        index++;
      }
      return result;
    }

    /// <summary>
    /// Sums the (elementwise) corresponding <paramref name="sum"/>
    /// elements of <see cref="int"/> array that pass
    /// <paramref name="function"/>.
    /// </summary>
    /// <param name="data">the input array to check.</param>
    /// <param name="sum">the input array to be summed.</param>
    /// <param name="function">a predicate.</param>
    /// <returns>the sum.</returns>
    public static int SumIf( double[] data,
                             System.Func<double, bool> function,
                             int[] sum ) {
      // The total is accumulated in an int from the int array sum. In an unchecked context a very
      // large total wraps around instead of throwing.
      if ( data.Length != sum.Length ) {
        throw new MismatchedSizeException( "Arrays must have the same " +
                                           "length to apply SumIf function." );
      }
      int result = 0;
      int index = 0;
      for ( int i = 0; i < data.Length; i++ ) {
        if ( function( data[i] ) ) result += sum[index];
        index++;
      }
      return result;
    }

    /// <summary>
    /// Sums the (elementwise) corresponding <paramref name="sum"/>
    /// elements of <see cref="int"/> array that pass
    /// <paramref name="function"/>.
    /// </summary>
    /// <param name="data">the input array to check.</param>
    /// <param name="sum">the input array to be summed.</param>
    /// <param name="function">a predicate.</param>
    /// <returns>the sum.</returns>
    /// <remarks>
    /// <para>
    /// The a <see cref="double"/> argument in the predicate means that
    /// Boolean method that takes a <see cref="double"/> can be used as
    /// a predicate.
    /// </para>
    /// </remarks>
    public static int SumIf( int[] data,
                             System.Func<double, bool> function,
                             int[] sum ) {
      // The int data is widened to double for the predicate, while the int total is built from
      // sum. Lengths must match first.
      if ( data.Length != sum.Length ) {
        throw new MismatchedSizeException( "Arrays must have the same length " +
                                           "to apply SumIf function." );
      }
      int result = 0;
      int index = 0;
      for ( int i = 0; i < data.Length; i++ ) {
        if ( function( data[i] ) ) result += sum[index];
        index++;
      }
      return result;
    }

    /// <summary>
    /// Sums the (elementwise) corresponding <paramref name="sum"/>
    /// elements of <see cref="int"/> array that pass
    /// <paramref name="function"/>.
    /// </summary>
    /// <param name="data">the input array to check.</param>
    /// <param name="sum">the input array to be summed.</param>
    /// <param name="function">a predicate.</param>
    /// <returns>the sum.</returns>
    public static int SumIf( int[] data,
                             System.Func<int, bool> function,
                             int[] sum ) {
      // Everything here is int: the test on data and the total from sum. The length check comes
      // first, so indexing sum by the same position cannot run past its end.
      if ( data.Length != sum.Length ) {
        throw new MismatchedSizeException( "Arrays must have the same " +
                                           "length to apply SumIf function." );
      }
      int result = 0;
      int index = 0;
      for ( int i = 0; i < data.Length; i++ ) {
        if ( function( data[i] ) ) result += sum[index];
        index++;
      }
      return result;
    }

    /// <summary>
    /// Sums the (elementwise) corresponding <paramref name="sum"/>
    /// elements of <see cref="int"/> array that pass
    /// <paramref name="function"/>.
    /// </summary>
    /// <param name="data">the input array to check.</param>
    /// <param name="sum">the input array to be summed.</param>
    /// <param name="function">a predicate.</param>
    /// <returns>the sum.</returns>
    public static double SumIf( int[] data,
                                System.Func<int, bool> function,
                                double[] sum ) {
      // The predicate takes the int element from data directly. Only the values added come from
      // the double array sum.
      if ( data.Length != sum.Length ) {
        throw new MismatchedSizeException( "Arrays must have the same " +
                                           "length to apply SumIf function." );
      }
      double result = 0;
      int index = 0;
      for ( int i = 0; i < data.Length; i++ ) {
        if ( function( data[i] ) ) result += sum[index];
        index++;
      }
      return result;
    }

    #endregion SumIf
  }
}
