// Stand-in for the base numeric library: linkage functions of hierarchical cluster analysis.
using System;

namespace CenterSpace.NMath.Core
{
  /// <summary>
  /// Functions that give the distance from a cluster r to the cluster formed by merging
  /// clusters p and q (the Lance-Williams update), from the distances Drp, Drq and Dpq and the
  /// cluster sizes Nr, Np and Nq.
  /// </summary>
  public class LinkageFunction
  {
    /// <summary>Type of a linkage function.</summary>
    public delegate double Function( double Drp, double Drq, double Dpq,
      double Nr, double Np, double Nq );

    /// <summary>Single linkage: the smaller of Drp and Drq.</summary>
    public static Function SingleFunction = new Function( SingleLinkage );

    private static double SingleLinkage( double Drp, double Drq, double Dpq,
      double Nr, double Np, double Nq )
    {
      return 0.5 * Drp + 0.5 * Drq - 0.5 * Math.Abs( Drp - Drq );
    }
  }
}
