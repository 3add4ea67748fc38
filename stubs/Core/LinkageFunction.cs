// Stand-in for the base numeric library: linkage functions of hierarchical cluster analysis.
using System;

namespace CenterSpace.NMath.Core
{
  /// <summary>
  /// Linkage functions of hierarchical cluster analysis. ClusterAnalysis names this type in a
  /// using alias (<c>Linkage</c>), but inside namespace CenterSpace.NMath.Stats the name
  /// <c>Linkage</c> binds first to CenterSpace.NMath.Stats.Linkage, which holds the delegate and
  /// every linkage function; only the alias's target is needed here.
  /// </summary>
  public class LinkageFunction
  {
  }
}
