// Stand-in for the base numeric library: the base of the library settings classes.
namespace CenterSpace.NMath.Core
{
  /// <summary>Global library settings; the statistics settings derive from it.</summary>
  public class NMathSettings
  {
  }
}
