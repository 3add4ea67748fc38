using System;
using System.Text; // StringBuilder
using System.Collections; // IEnumerable
using System.Collections.Specialized; // NameValueCollection
using System.Collections.Generic; // List
using System.Runtime.Serialization; // OnDeserialized
using CenterSpace.NMath.Core; // NMath vector & Matrices
using CenterSpace.NMath.Matrix;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Represents a connectivity matrix, quite like a DoubleSymmetricMatrix but with a label on the
  /// rows and columns.
  /// </summary>
  [Serializable]
  public class ConnectivityMatrix : DoubleSymmetricMatrix
  {
    #region Fields

    /// <summary>
    /// The default label format, used if the user does not supply their own labels.
    /// Currently: string.Format(DEFAULT_LABEL_FORMAT, i) where i is an integer index.
    /// </summary>
    public static string DEFAULT_LABEL_FORMAT = "S{0}";

    /// <summary>
    /// The list is rebuilt from labelsSerialized_ by the serialization callbacks at the end of the
    /// class.
    /// </summary>
    [NonSerialized]
    /// <summary>
    /// Protected label list
    /// </summary>
    protected List<string> labels_;

    // List<string> is NOT serializable, so we serialize an array instead.
    private string[] labelsSerialized_;

    #endregion

    #region Constructors

    /// <summary>
    /// Construct an initialized connectivity matrix of a given order with
    /// default labels S0...Sn.
    /// </summary>
    public ConnectivityMatrix( int order )
      : base( order )
    {
      Initialize( order );
    }

    /// <summary>
    /// Construct an initialized connectivity matrix of a given order with
    /// given labels.
    /// </summary>
    /// <param name="order">Order of the connectivity matrix</param>
    /// <param name="labels">The labels for the rows and columns, if one is missing
    /// the default will be used</param>
    public ConnectivityMatrix( int order, IEnumerable<string> labels )
      : base( order )
    {
      // No base order call here, so labels are padded with defaults up to Order; extra labels
      // beyond Order are kept.
      SetLabels( labels );
    }

    /// <summary>
    /// Construct a connectivity matrix with the specified lower-diagonal
    /// elements.
    /// </summary>
    /// <param name="data"> A DoubleVector of length order*(order+1)/2, containing
    /// the lower-diagonal elements.</param>
    /// <remarks>
    /// The data is packed consecutively in memory in column-major order.
    /// </remarks>
    public ConnectivityMatrix( DoubleVector data )
      : base( data )
    {
      Initialize( this.Order );
    }

    /// <summary>
    /// Constructs a connectivity matrix with the specified lower-diagonal
    /// elements and labels.
    /// </summary>
    /// <param name="data">A DoubleVector containing the lower-diagonal
    /// elements.</param>
    /// <param name="labels">The labels, one for each row/column</param>
    /// <remarks>
    /// The data is packed consecutively in memory in column-major order.</remarks>
    public ConnectivityMatrix( DoubleVector data, IEnumerable<string> labels )
      : base( data )
    {
      SetLabels( labels );
    }

    /// <summary>
    /// Constructs a connectivity matrix with the specified order and the
    /// lower-diagonal elements given in a DoubleVector.
    /// </summary>
    /// <param name="data">A DoubleVector containing the lower-diagonal
    /// elements.</param>
    /// <param name="order">The order of the matrix.</param>
    /// <remarks>
    /// The lower-diagonal elements are packed consecutively in memory in
    /// column-major order.
    /// </remarks>
    public ConnectivityMatrix( DoubleVector data, int order )
      : base( data, order )
    {
      Initialize( this.Order );
    }

    /// <summary>
    /// Constructs a connectivity matrix with the specified order and the
    /// lower-diagonal elements given in a DoubleVector, and labels.
    /// </summary>
    /// <param name="data">A DoubleVector containing the lower-diagonal
    /// elements.</param>
    /// <param name="order">The order of the matrix.</param>
    /// <param name="labels">The labels, one for each row/column</param>
    /// <remarks>
    /// The lower-diagonal elements are packed consecutively in memory in
    /// column-major order.
    /// </remarks>
    public ConnectivityMatrix( DoubleVector data, int order, IEnumerable<string> labels )
      : base( data, order )
    {
      SetLabels( labels );
    }

    /// <summary>
    /// Constructs a double connectivity matrix from a DoubleMatrix.
    /// </summary>
    /// <param name="A">This DoubleMatrix contains lower-diagonal
    /// elements of the connectivity matrix. The connectivity matrix will have the same number
    /// of rows as A.</param>
    public ConnectivityMatrix( DoubleMatrix A )
      : base( A )
    {
      Initialize( this.Order );
    }

    /// <summary>
    /// Constructs a double connectivity matrix from a DoubleMatrix, with labels.
    /// </summary>
    /// <param name="A">This DoubleMatrix contains lower-diagonal
    /// elements of the connectivity matrix. The connectivity matrix will have the same number
    /// of rows as A.</param>
    /// <param name="labels">the labels to use</param>
    public ConnectivityMatrix( DoubleMatrix A, IEnumerable<string> labels )
      : base( A )
    {
      SetLabels( labels );
    }

    /// <summary>
    /// Construct a connectivity matrix.
    /// </summary>
    /// <remarks>
    /// This constructor is only used for deserialization.
    /// </remarks>
    protected ConnectivityMatrix( DoubleVector data, int order,
      bool check )
      : base( data, order )
    {
      Initialize( order );
    }
    #endregion

    #region Serialization

    /// <summary>
    /// The serialized labelList
    /// is left public for use by various ideas
    /// </summary>
    public IList<string> Labels
    {
      // Returns the live list, so callers can add or remove labels and make NumberOfLabels differ
      // from Order.
      get { return labels_; }
      set
      {
        // Copies the given sequence, so later changes to the caller's collection do not reach this
        // matrix. Labels are not padded or trimmed to Order here.
        labels_ = new List<string>( value );
      }
    }

    /// <summary>
    /// the number of labels.
    /// Can be more than the order of the matrix.
    /// Extra labels may be introduced by users and view options.
    /// </summary>
    public int NumberOfLabels { get { return labels_.Count; } }
    #endregion

    #region Object overrides

    /// <summary>
    /// Creates a copy of this ConnectivityMatrix. This implements an
    /// interface required by NMath.NET.
    /// </summary>
    /// <returns>A copy of this connectivity matrix.</returns>
    public object Clone()
    {
      // Labels are copied into a new list so the clone and the original can be relabelled
      // independently.
      return new ConnectivityMatrix( (DoubleVector) this.DataVector.Clone(), this.Order ) { labels_ = new List<string>( labels_ ) };
    }

    /// <summary>
    /// Determines whether this ConnectivityMatrix instance is equal to
    /// another.
    /// </summary>
    /// <param name="o">The ConnectivityMatrix to compare to this instance.</param>
    /// <returns>true if the ConnectivityMatrix is equal, false if they are
    /// not equal, or the argument is null or not a ConnectivityMatrix.</returns>
    /// <remarks>
    /// Two ConnectivityMatrices are equal if their data vectors, order and labels are equal.
    /// </remarks>
    public override bool Equals( object o )
    {
      if (o == null || o.GetType() != this.GetType()) return false;
      DoubleSymmetricMatrix m = (DoubleSymmetricMatrix) o;

      // base.Equals compares data and order; labels are then compared as a set, not by position.
      if (!base.Equals( m )) return false;

      // Counts must match first, because the loop below checks only that every label of o occurs
      // here.
      if (labels_.Count != ((ConnectivityMatrix) o).labels_.Count) return false;

      foreach (string s in ((ConnectivityMatrix) o).labels_)
      {
        // Order is ignored, so {S0,S1} equals {S1,S0}, and duplicates can make unequal lists
        // compare equal, e.g. {A,A,B} and {A,B,B}.
        if (!labels_.Contains( s )) return false; // no match
      }
      return true;
    }

    /// <summary>
    /// Hash function used to bucket a ConnectivityMatrix in a hashtable.
    /// </summary>
    /// <remarks>
    /// This is not intended to be a high quality hash function, it just
    /// adds the hash code of the data matrix and the number of labels.
    /// </remarks>
    public override int GetHashCode()
    {
      // Equals compares the labels by count and membership, not by order, so only their count
      // takes part; matrices that are Equal hash the same.
      return base.GetHashCode() + labels_.Count;
    }

    protected void SetLabels( IEnumerable<string> labels )
    {
      // A null labels argument throws here. Missing trailing labels get defaults at their own
      // index: two labels for order 4 give {x, y, S2, S3}.
      labels_ = new List<string>( labels );
      if ( labels_.Count < Order )
      {
        int j = labels_.Count;
        while ( j < Order )
        {
          labels_.Add( string.Format( DEFAULT_LABEL_FORMAT, j ) );
          j++;
        }
      }
    }

    private void Initialize( int order )
    {
      // Default labels use zero-based indices, e.g. order 3 gives S0, S1, S2.
      this.labels_ = new List<string>( order );
      
      for( int i = 0; i < order; i++ )
      {
        labels_.Add( string.Format( DEFAULT_LABEL_FORMAT, i ) );
      }
    }
    #endregion

    #region Operator Overloads
    /// <summary>
    /// Determine whether specified DoubleSymmetricMatrix are equal.
    /// </summary>
    /// <param name="A">The first DoubleSymmetricMatrix to compare.</param>
    /// <param name="B">The second DoubleSymmetricMatrix to compare.</param>
    /// <returns> true if object A is equal to B.</returns>
    public static bool operator ==( ConnectivityMatrix A, ConnectivityMatrix B )
    {
      if( (object) A == null ) 
        return ( (object) B == null );
      return A.Equals( B );
    }

    /// <summary>
    /// Determine whether specified DoubleSymmetricMatrix are not equal.
    /// </summary>
    /// <param name="A">The first DoubleSymmetricMatrix to compare.</param>
    /// <param name="B">The second DoubleSymmetricMatrix to compare.</param>
    /// <returns> true if object A is not equal to B.</returns>
    public static bool operator !=( ConnectivityMatrix A, ConnectivityMatrix B )
    {
      return !( A == B );
    }

    /// <summary>
    /// Unary plus operator for ConnectivityMatrix.
    /// </summary>
    /// <param name="A">Matrix on which to operate.</param>
    /// <returns>Returns the same ConnectivityMatrix.</returns>
    public static ConnectivityMatrix operator +( ConnectivityMatrix A )
    {
      return A;
    }

    /// <summary>
    /// Unary minus operator for ConnectivityMatrix
    /// </summary>
    /// <param name="A">Matrix on which to operate.</param>
    /// <returns>Returns a new matrix with each element the negative of the
    /// corresponding element in A.</returns>
    public static ConnectivityMatrix operator -( ConnectivityMatrix A )
    {
      // Results from every arithmetic operator get fresh default labels; the operands' labels are
      // not carried over.
      return new ConnectivityMatrix( -A.DataVector, A.Order );
    }

    /// <summary>
    /// Increment operator for ConnectivityMatrix.
    /// </summary>
    /// <param name="A">Matrix on which to operate.</param>
    /// <returns>Returns a new matrix with each element one greater than
    /// the corresponding element in A.</returns>
    public static ConnectivityMatrix operator ++( ConnectivityMatrix A )
    {
      DoubleVector data = A.DataVector;
      // ++ gives a new vector, so A keeps its data; the new matrix keeps A's labels.
      ConnectivityMatrix Inc = new ConnectivityMatrix( ++data, A.Order, A.Labels );
      return Inc;
    }

    /// <summary>
    /// Decrement operator.
    /// </summary>
    /// <param name="A">Matrix on which to operate.</param>
    /// <returns>Returns a new matrix with each element one less than
    /// the corresponding element in A.</returns>
    public static ConnectivityMatrix operator --( ConnectivityMatrix A )
    {
      DoubleVector data = A.DataVector;
      ConnectivityMatrix Dec = new ConnectivityMatrix( --data, A.Order, A.Labels );
      return Dec;
    }

    /// <summary>
    /// Add two ConnectivityMatrix objects.
    /// </summary>
    /// <param name="A">Matrix on the left of the addition operator.</param>
    /// <param name="B">Matrix on the right of the addition operator.</param>
    /// <returns>Returns a ConnectivityMatrix containing the sum of
    /// corresponding elements on A and B. Resulting ConnectivityMatrix will be of
    /// the same order as A and B.</returns>
    /// <exception cref="MismatchedSizeException"> Thrown if the orders
    /// of A and B are different.</exception>
    public static ConnectivityMatrix operator +( ConnectivityMatrix A, ConnectivityMatrix B )
    {
      // Only the orders are compared; differing labels do not stop the operation.
      if ( A.Order != B.Order )
        throw new MismatchedSizeException( "Adding lower connectivity matrices", A.Order, B.Order );
      return new ConnectivityMatrix( A.DataVector + B.DataVector, A.Order );
    }

    /// <summary>
    /// Add a ConnectivityMatrix and a scalar.
    /// </summary>
    /// <param name="A">ConnectivityMatrix on the left of the addition operator.</param>
    /// <param name="s">Scalar on the right of the addition operator.</param>
    /// <returns>A new ConnectivityMatrix containing A + s.</returns>
    public static ConnectivityMatrix operator +( ConnectivityMatrix A, double s )
    {
      return new ConnectivityMatrix( A.DataVector + s, A.Order );
    }

    /// <summary>
    /// Add a scalar and a ConnectivityMatrix.
    /// </summary>
    /// <param name="s">Scalar on the left of the addition operator.</param>
    /// <param name="A">ConnectivityMatrix on the right of the addition operator.</param>
    /// <returns>A new ConnectivityMatrix containing s + A.</returns>
    public static ConnectivityMatrix operator +( double s, ConnectivityMatrix A )
    {
      return new ConnectivityMatrix( A.DataVector + s, A.Order );
    }

    /// <summary>
    /// Subtracts one ConnectivityMatrix from another.
    /// </summary>
    /// <param name="A">ConnectivityMatrix on the left of the subtraction
    /// operator.</param>
    /// <param name="B">ConnectivityMatrix on the right of the subtraction
    /// operator.</param>
    /// <returns> Returns a new symmetric matrix containing the difference
    /// between corresponding elements of A and B.</returns>
    /// <exception cref="MismatchedSizeException"> Thrown if the order of
    /// A and B are different.</exception>
    public static ConnectivityMatrix operator -( ConnectivityMatrix A, ConnectivityMatrix B )
    {
      if ( A.Order != B.Order )
        throw new MismatchedSizeException( "Subtracting lower connectivity matrices", A.Order, B.Order );
      return new ConnectivityMatrix( A.DataVector - B.DataVector, A.Order );
    }

    /// <summary>
    /// Subtracts one ConnectivityMatrix from a scalar.
    /// </summary>
    /// <param name="A">ConnectivityMatrix on the left of the subtraction
    /// operator.</param>
    /// <param name="s">Scalar on the right of the subtraction operator.</param>
    /// <returns>New ConnectivityMatrix containing A minus s.</returns>
    public static ConnectivityMatrix operator -( ConnectivityMatrix A, double s )
    {
      return new ConnectivityMatrix( A.DataVector - s, A.Order );
    }

    /// <summary>
    /// Subtracts a scalar from a symmetric matrix.
    /// </summary>
    /// <param name="s">Scalar on the left of the subtraction operator.</param>
    /// <param name="A">ConnectivityMatrix on the right of the subtraction
    /// operator.</param>
    /// <returns>New ConnectivityMatrix containing s minus A.</returns>
    public static ConnectivityMatrix operator -( double s, ConnectivityMatrix A )
    {
      return new ConnectivityMatrix( s - A.DataVector, A.Order );
    }

    /// <summary>
    /// Multiply two symmetric matrices elementwise.
    /// </summary>
    /// <param name="A">ConnectivityMatrix on the left of the multiplication
    /// operator.</param>
    /// <param name="B">ConnectivityMatrix on the right of the multiplication
    /// operator.</param>
    /// <returns>New ConnectivityMatrix with each element containing the product of
    /// corresponding elements of A and B.</returns>
    /// <remarks>
    /// The result is NOT the same as the matrix product A*B.
    /// </remarks>
    public static ConnectivityMatrix operator *( ConnectivityMatrix A, ConnectivityMatrix B )
    {
      if ( A.Order != B.Order )
        throw new MismatchedSizeException( "Multiplying lower connectivity matrices", A.Order, B.Order );
      // Elementwise over the packed lower triangle, so the result stays symmetric.
      return new ConnectivityMatrix( A.DataVector * B.DataVector, A.Order );
    }

    /// <summary>
    /// Multiplies a scalar by a symmetric matrix.
    /// </summary>
    /// <param name="A">ConnectivityMatrix on the left of the multiplication
    /// operator.</param>
    /// <param name="s">Scalar value on the right of the multiplication
    /// operator.</param>
    /// <returns>Returns a new symmetric matrix with each element containing
    /// the product of corresponding element in A and the scalar s.</returns>
    public static ConnectivityMatrix operator *( ConnectivityMatrix A, double s )
    {
      return new ConnectivityMatrix( A.DataVector * s, A.Order );
    }

    /// <summary>
    /// Multiplies a scalar by a symmetric matrix.
    /// </summary>
    /// <param name="s">Scalar value on the left of the multiplication
    /// operator.</param>
    /// <param name="A">ConnectivityMatrix on the right of the multiplication
    /// operator..</param>
    /// <returns>New ConnectivityMatrix with each element containing
    /// the product of corresponding elements in A and s.</returns>
    public static ConnectivityMatrix operator *( double s, ConnectivityMatrix A )
    {
      // Multiplication by a scalar commutes, so this reuses the matrix-first overload.
      return A * s;
    }

    /// <summary>
    /// Divide one symmetric matrix by another elementwise.
    /// </summary>
    /// <param name="A">Dividend.</param>
    /// <param name="B">Divisor.</param>
    /// <returns>New ConnectivityMatrix with each element containing the result
    /// of dividing corresponding elements of A and B.</returns>
    /// <exception cref="MismatchedSizeException"> Thrown if the orders
    /// A and B are different.</exception>
    public static ConnectivityMatrix operator /( ConnectivityMatrix A, ConnectivityMatrix B )
    {
      if ( A.Order != B.Order )
        throw new MismatchedSizeException( "Dividing lower connectivity matrices", A.Order, B.Order );
      // Elementwise division; zeros in B follow IEEE double rules and give infinities or NaN
      // rather than an exception.
      return new ConnectivityMatrix( A.DataVector / B.DataVector, A.Order );
    }

    /// <summary>
    /// Divide symmetric matrix by a scalar.
    /// </summary>
    /// <param name="A">Dividend.</param>
    /// <param name="s">Divisor.</param>
    /// <returns> New ConnectivityMatrix with each element containing the result of
    /// dividing corresponding element of A by s.</returns>
    public static ConnectivityMatrix operator /( ConnectivityMatrix A, double s )
    {
      return new ConnectivityMatrix( A.DataVector / s, A.Order );
    }

    /// <summary>
    /// Divide a scalar by a ConnectivityMatrix.
    /// </summary>
    /// <param name="s">Dividend.</param>
    /// <param name="A">Divisor.</param>
    /// <returns>New ConnectivityMatrix with each element containing the result of
    /// dividing s by the corresponding elements of A.</returns>
    public static ConnectivityMatrix operator /( double s, ConnectivityMatrix A )
    {
      return new ConnectivityMatrix( s / A.DataVector, A.Order );
    }

    #endregion

    #region Serialization

    [OnSerializing]
    void Serializing( StreamingContext ctx )
    {
      // Snapshot taken just before writing, since labels_ itself is not serialized.
      this.labelsSerialized_ = this.labels_.ToArray();
    }

    [OnDeserialized]
    void Deserialized( StreamingContext ctx )
    {
      // Restores the working list from the array read back; labels_ is null until this runs.
      this.labels_ = new List<string>( this.labelsSerialized_ );
    }
    #endregion
  }

}
