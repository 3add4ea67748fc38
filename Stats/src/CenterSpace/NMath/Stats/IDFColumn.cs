using System;
using System.Collections;
using CenterSpace.NMath.Core;
using CenterSpace.NMath.Matrix;

namespace CenterSpace.NMath.Stats {

  /// <summary>
  /// Represents a column in an <see cref="DataFrame"/>.
  /// </summary>
  /// <remarks>
  /// <para>
  /// A data frame is constructed from equal-length columns, named variables, 
  /// and accompanying global attributes to yield a stucture analogous 
  /// to a database table.  As with database columns, each column in a data
  /// frame has a fixed data type, and can only contain data of that type.
  /// For example, the Employee id column is of type <c>int</c>.
  /// </para>
  /// <para>
  /// Some columns, such as Gender, have a fixed set of values.  
  /// Factors are special columns that tell you this set of
  /// values, or levels, can be used when dealing with the data in 
  /// a categorical fashion.  For instance, computing the mean
  /// of all female employee ages.
  /// </para>
  /// </remarks>
  public interface IDFColumn : ICollection, 
    ICloneable {
    #region Properties

    /// <summary>
    /// Gets the <see cref="Type"/> of data this column can contain.
    /// </summary>
    Type ColumnType { get; }

    /// <summary>
    /// Gets whether this column is numeric.
    /// </summary>
    /// <value>true if this column contains data derived from numbers; otherwise, false.</value>
    /// <remarks>
    /// A column is considered numeric if it can return its data as
    /// a <see cref="DoubleVector"/>
    /// </remarks>
    bool IsNumeric { get; }

    /// <summary>
    /// Gets or sets the column's label.
    /// </summary>
    /// <returns>The label for this column; or String.Empty if no label has been assigned.</returns>
    string Label { get; set; }

    /// <summary>
    /// Gets or sets the column's missing value indicator.
    /// </summary>
    /// <value>The column's missing value indicator.</value>
    /// <exception cref="ArgumentNullException">
    /// Thrown if the assigned value is null.
    /// </exception>
    /// <exception cref="MissingValueException">
    /// Thrown if the assigned value is not missing and is not of
    /// the same type as the column.
    /// </exception>
    /// <remarks>
    /// The missing value is defaulted to the standard value associated
    /// with the column's type.  For example, the default missing value
    /// for a column of <c>double</c>s is <c>NaN</c>, and the default
    /// missing value for a column of <c>string</c>s is "NA".
    /// </remarks>
    object MissingValue { get; set; }

    /// <summary>
    /// Gets the name of the column or null if no name has been assigned.
    /// </summary>
    string Name { get; }

    /// <summary>
    /// Gets or sets the object at a given position.
    /// </summary>
    /// <exception cref="IndexOutOfRangeException">
    /// Thrown if the index is out of range.
    /// </exception>
    object this[int position] { get; set; }

    #endregion

    #region Operations

    /// <summary>
    /// Add an object to the end of the column.
    /// </summary>
    /// <param name="obj">the object to add</param>
    /// <exception cref="ArgumentNullException">
    /// Thrown when the given object is null.
    /// </exception>
    /// <exception cref="InvalidCastException">
    /// Thrown when the object cannot be converted to the appropriate
    /// type for the column.
    /// </exception>
    void Add(object obj);

    /// <summary>
    /// Removes missing values from a column.
    /// </summary>
    /// <returns>
    /// A new clean column without any missing values.
    /// </returns>
    IDFColumn Clean();

    /// <summary>
    /// Converts an object to a compatible type for this column.
    /// </summary>
    /// <param name="obj">the <see cref="Object"/> to covert for this column</param>
    /// <returns>a converted copy of the given object</returns>
    /// <remarks>
    /// The <see cref="NFactor"/> column returns an <see cref="Int32"/>.
    /// The <see cref="DFactor"/> column returns a <see cref="String"/>.
    /// </remarks>
    object Convert(object obj);

    /// <summary>
    /// Returns a factor version of this column.
    /// </summary>
    /// <returns>a factor version of this column.</returns>
    /// <remarks>
    /// If the column is not already in factor form, it is
    /// converted to a factor with the factor levels implied
    /// by the values in the column.  
    /// </remarks>
    Factor GetFactor();

    /// <summary>
    /// Returns a factor version of this column with the given
    /// factor levels.
    /// </summary>
    /// <param name="levels">the factor levels to use for the column</param>
    /// <returns>a factor version of this column.</returns>
    Factor GetFactor(object[] levels);

    /// <summary>
    /// Inserts an object to the column at the given position.
    /// </summary>
    /// <param name="position">the position in the column at which to insert the object</param>
    /// <param name="obj">the object to insert</param>
    /// <exception cref="ArgumentNullException">
    /// Thrown when the given object is null.
    /// </exception>
    /// <exception cref="IndexOutOfRangeException">
    /// Thrown if the position is out of range.
    /// </exception>
    /// <exception cref="InvalidCastException">
    /// Thrown when the object cannot be converted to the appropriate
    /// type for the column.
    /// </exception>
    void Insert(int position, object obj);

    /// <summary>
    /// Determine if the value at a particular position is 
    /// a missing value in the data frame.
    /// </summary>
    /// <param name="i">position in the column</param>
    /// <returns>true if the value is missing; otherwise, false</returns>
    /// <exception cref="IndexOutOfRangeException">
    /// Thrown if the i is out of range.
    /// </exception>
    bool IsMissing(int i);

    /// <summary>
    /// Remove an object from the column at the given position.
    /// </summary>
    /// <param name="position">the position in the column of the object to remove</param>
    /// <returns>the object that was removed from the column</returns>
    object RemoveAt(int position);

    /// <summary>
    /// Create a sub column from the column.
    /// </summary>
    /// <param name="slice">the slice of elements to include in the sub column</param>
    /// <returns>a sub column of this column</returns>
    IDFColumn SubColumn(Slice slice);

    /// <summary>
    /// Create a sub column from the column.
    /// </summary>
    /// <param name="subset">the subset of elements to include in the sub column</param>
    /// <returns>a sub column of this column</returns>
    IDFColumn SubColumn(Subset subset);

    /// <summary>
    /// Swaps two elements in the column.
    /// </summary>
    /// <param name="position1">the first position of the element to swap</param>
    /// <param name="position2">the second position of the element to swap</param>
    /// <exception cref="IndexOutOfRangeException">
    /// Thrown if the position is out of range.
    /// </exception>
    void Swap(int position1, int position2);

    /// <summary>
    /// Get a <see cref="Array"/> representation of the column's data.
    /// </summary>
    /// <returns>A <see cref="Array"/> of the column's data.</returns>
    Array ToArray();

    /// <summary>
    /// Get a string-array representation of the column's data.
    /// </summary>
    /// <returns>A string-array of the column's data.</returns>
    string[] ToStringArray();

    /// <summary>
    /// Get a double-array representation of the column's data.
    /// </summary>
    /// <returns>A double-array of the column's data.</returns>
    double[] ToDoubleArray();

    /// <summary>
    /// Get a <see cref="DoubleVector"/> representation of the column's data.
    /// </summary>
    /// <returns>A <see cref="DoubleVector"/> </returns>
    DoubleVector ToDoubleVector();

    /// <summary>
    /// Get an integer-array representation of the column's data.
    /// </summary>
    /// <returns>An integer-array representation of the column's data.</returns>
    int[] ToIntArray();

    /// <summary>
    /// Get a string representation of an element of the column.
    /// </summary>
    /// <param name="index">the index in the column of the element whose string representation to return.</param>
    /// <returns>the string represntation of element <c>index</c>.</returns>
    string ToString(int index);

    #endregion
  }
}
