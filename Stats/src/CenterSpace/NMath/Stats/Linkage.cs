using System;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Functions for updating the hierarchical cluster analysis distance
  /// matrix in <see cref="HierarchicalCluster"/> and <see cref="Dendrogram"/>.
  /// </summary>
  public class Linkage
  {
		public Linkage() {}

    /// <summary>
    /// Type of a linkage function.
    /// </summary>
    public delegate double Function( double Drp, double Drq, double Dpq, 
      double Nr, double Np, double Nq );

    /// <summary>
    /// Single linkage.
    /// </summary>
    public static Function SingleFunction = new Function( SingleLinkage );

    /// <summary>
    /// Complete linkage.
    /// </summary>
    public static Function CompleteFunction = new Function( CompleteLinkage );

    /// <summary>
    /// Unweighted average linkage.
    /// </summary>
    public static Function UnweightedAverageFunction = 
      new Function( UnweightedAverageLinkage );

    /// <summary>
    /// Weighted average linkage.
    /// </summary>
    public static Function WeightedAverageFunction = 
      new Function( WeightedAverageLinkage );

    /// <summary>
    /// Median linkage.
    /// </summary>
    public static Function MedianFunction = new Function( MedianLinkage );

    /// <summary>
    /// Centroid linkage.
    /// </summary>
    public static Function CentroidFunction = new Function( CentroidLinkage );

    /// <summary>
    /// Ward's linkage.
    /// </summary>
    public static Function WardFunction = new Function( WardLinkage );

    /// <summary>
    /// Single linkage.
    /// </summary>
    public static double SingleLinkage( double Drp, double Drq, double Dpq, 
      double Nr, double Np, double Nq )
    {
      double ap = 1.0/2.0;
      double aq = 1.0/2.0;
      double b = -1.0/2.0;
      // With b = -1/2 this reduces to min(Drp, Drq). For example, Drp=2 and Drq=5 give 1+2.5-1.5 =
      // 2.
      return ap*Drp + aq*Drq + b*Math.Abs( Drp - Drq );
    }

    /// <summary>
    /// Complete linkage.
    /// </summary>
    public static double CompleteLinkage( double Drp, double Drq, double Dpq,
      double Nr, double Np, double Nq )
    {
      double ap = 1.0/2.0;
      double aq = 1.0/2.0;
      double b = 1.0/2.0;
      // With b = +1/2 this reduces to max(Drp, Drq). The same inputs give 5.
      return ap*Drp + aq*Drq + b*Math.Abs( Drp - Drq );
    }

    /// <summary>
    /// Unweighted average linkage.
    /// </summary>
    public static double UnweightedAverageLinkage( double Drp, double Drq, double Dpq,
      double Nr, double Np, double Nq)
    {
      // These weights are proportional to the sizes of p and q. With Np=1 and Nq=3 they are 0.25
      // and 0.75, so Drp=2 and Drq=6 give 5.
      double ap = Np/(Np+Nq);
      double aq = Nq/(Np+Nq);
      double b = 0;
      return ap*Drp + aq*Drq + b*Dpq;
    }

    /// <summary>
    /// Weighted average linkage.
    /// </summary>
    public static double WeightedAverageLinkage( double Drp, double Drq, double Dpq,
      double Nr, double Np, double Nq )
    {
      // This is the plain mean of the two distances and ignores every cluster size.
      return (Drp+Drq)/2.0;
    }

    /// <summary>
    /// Centroid linkage.
    /// </summary>
    public static double CentroidLinkage( double Drp, double Drq, double Dpq,
      double Nr, double Np, double Nq )
    {
      double ap = Np/(Np+Nq);
      double aq = Nq/(Np+Nq);
      // The term subtracts the spread between p and q. With Np=Nq=1, b is -0.25, which matches the
      // median rule.
      double b = -(Np*Nq)/Math.Pow(Np+Nq, 2);
      return ap*Drp + aq*Drq + b*Dpq;
    }

    /// <summary>
    /// Median linkage.
    /// </summary>
    public static double MedianLinkage( double Drp, double Drq, double Dpq,
      double Nr, double Np, double Nq )
    {
      double ap = 1.0/2.0;
      double aq = 1.0/2.0;
      // These are the centroid weights fixed at equal sizes, so the result does not depend on Nr,
      // Np or Nq.
      double b = -1.0/4.0;
      return ap*Drp + aq*Drq + b*Dpq;
    }

    /// <summary>
    /// Ward's linkage.
    /// </summary>
    public static double WardLinkage( double Drp, double Drq, double Dpq,
      double Nr, double Np, double Nq)
    {
      // All three sizes are needed. With Nr=Np=Nq=1, D is 3 and the weights are 2/3, 2/3 and -1/3.
      double D = Nr + Np + Nq;
      double ap = (Nr + Np)/D;
      double aq = (Nr + Nq)/D;
      double b = -Nr/D;
      return ap*Drp + aq*Drq + b*Dpq;
    }
  }
}
