// Stand-in for the base numeric library: the exception types that the statistics library throws.
using System;

namespace CenterSpace.NMath.Core
{
  /// <summary>Base class of the library's exceptions.</summary>
  [Serializable]
  public class NMathException : ApplicationException
  {
    public NMathException() { }
    public NMathException( string message ) : base( message ) { }
    public NMathException( string message, Exception inner ) : base( message, inner ) { }
  }

  /// <summary>An argument has an invalid value.</summary>
  [Serializable]
  public class InvalidArgumentException : NMathException
  {
    public InvalidArgumentException( string message ) : base( message ) { }
    public InvalidArgumentException( string message, Exception inner ) : base( message, inner ) { }
  }

  /// <summary>The sizes of two operands do not agree.</summary>
  [Serializable]
  public class MismatchedSizeException : NMathException
  {
    public MismatchedSizeException( string message ) : base( message ) { }
    public MismatchedSizeException( string operation, int size1, int size2 )
      : base( String.Format( "{0}: mismatched sizes {1} and {2}.", operation, size1, size2 ) ) { }
    public MismatchedSizeException( string operation, int rows, int cols, int size )
      : base( String.Format( "{0}: mismatched sizes {1} x {2} and {3}.", operation, rows, cols, size ) ) { }
    public MismatchedSizeException( string operation, int rows1, int cols1, int rows2, int cols2 )
      : base( String.Format( "{0}: mismatched sizes {1} x {2} and {3} x {4}.", operation, rows1, cols1, rows2, cols2 ) ) { }
    public MismatchedSizeException( string operation, DoubleMatrix a, DoubleMatrix b )
      : this( operation, a.Rows, a.Cols, b.Rows, b.Cols ) { }
  }

  /// <summary>An index lies outside the bounds of an object.</summary>
  [Serializable]
  public class IndexOutOfRangeException : NMathException
  {
    public IndexOutOfRangeException( string message ) : base( message ) { }
  }

  /// <summary>A matrix is singular.</summary>
  [Serializable]
  public class SingularMatrixException : NMathException
  {
    public SingularMatrixException( string message ) : base( message ) { }
  }

  /// <summary>A matrix is not square.</summary>
  [Serializable]
  public class MatrixNotSquareException : NMathException
  {
    public MatrixNotSquareException( string message ) : base( message ) { }
  }

  /// <summary>A string cannot be parsed.</summary>
  [Serializable]
  public class NMathFormatException : NMathException
  {
    public NMathFormatException( string message ) : base( message ) { }
  }
}
