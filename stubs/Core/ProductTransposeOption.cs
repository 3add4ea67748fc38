// Stand-in for the base numeric library: which factor of a matrix product is transposed.
namespace CenterSpace.NMath.Core
{
  /// <summary>Which operand of a matrix product enters transposed.</summary>
  public enum ProductTransposeOption
  {
    /// <summary>A' B.</summary>
    TransposeFirst,

    /// <summary>A B'.</summary>
    TransposeSecond,

    /// <summary>A B'; the same as TransposeSecond.</summary>
    BTrans = TransposeSecond
  }
}
