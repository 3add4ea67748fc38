using System;
using System.Collections; // IEnumerable
using System.Text; // StringBuilder
using System.Runtime.Serialization; // IDeserializationCallback
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{

  /// <summary>
  /// Represents the cluster group number of a collection of elements.
  /// </summary>
  /// <example>
  /// Consider some sort of clustering analysis on an data set of 100
  /// elements (i.e. of 100 observations). The result of the clustering might be two
  /// groups of roughly equal size. This object could be used to represent the
  /// group membership, as follows: the zeroth element of the array would be set to
  /// 0 if the observation is a member of the first group, or 1 if it is a member
  /// of the second.
  /// </example>
  /// <remarks>
  /// An immutable type.
  /// </remarks>
  [Serializable]
  public class ClusterSet : IEnumerable, ICloneable
  {
    #region Private fields

    // Cluster number array
    private int[] clusters_;

    // Number of clusters = largest cluster number plus one.
    // Assumes clusters are numbered starting at zero.
    private int numClusters_;

    #endregion

    #region Constructors

    /// <summary>
    /// Creates a clustered data set based on a cluster number integer array.
    /// </summary>
    internal ClusterSet(int[] clusters)
    {
      // The array is kept by reference, not copied, so later changes by the caller show through
      // Clusters and leave NumberOfClusters stale.
      clusters_ = clusters;
      ComputeNumberOfClusters();
    }


    #endregion

    #region Serialization

    // Required for correct serialization.
    private ClusterSet()
    {
    }

    // The following method is called by the serialization engine after
    // Deserialization is done.
    [OnDeserialized]
    public void OnDeserialized( StreamingContext ctx )
    {
      // numClusters_ is serialized too, but it is recomputed here so it always matches the
      // deserialized array.
      ComputeNumberOfClusters();
    }
    #endregion

    /// <summary>
    /// Retrieves the array of cluster numbers.
    /// </summary>
    public int[] Clusters
    {
      get { return clusters_; }
    }

    /// <summary>
    /// Retrieves the number of elements in the cluster set.
    /// </summary>
    public int Count
    {
      get { return clusters_.Length; }
    }

    /// <summary>
    /// Retrieves the number of distinct clusters.
    /// </summary>
    public int NumberOfClusters
    {
      get { return numClusters_; }
    }

    /// <summary>
    /// Retrieves the cluster number of the <paramref name="index"/>th
    /// element.
    /// </summary>
    /// <param name="index">Zero-based index of element.</param>
    /// <returns>Cluster number of element.</returns>
    /// <exception cref="CenterSpace.NMath.Core.IndexOutOfRangeException">Thrown if
    /// <paramref name="index"/> is out of bounds.</exception>
    public int this[int index]
    {
      get
      {
        if (index < 0 || index >= clusters_.Length)
          throw new
            CenterSpace.NMath.Core.IndexOutOfRangeException( String.Format("index {0} is out of bounds.", index) );
        return clusters_[index];
      }
    }

    #region Object overrides

    /// <summary>
    /// Creates a copy of this <see cref="ClusterSet"/>. This implements an
    /// interface required by NMath.NET.
    /// </summary>
    public object Clone()
    {
      // The private constructor leaves clusters_ null; a clone of such an instance stays null,
      // with zero clusters.
      ClusterSet ret = new ClusterSet();

      if (clusters_ != null)
      {
        ret.clusters_ = new int[clusters_.Length];
        Array.Copy( clusters_, ret.clusters_, clusters_.Length );
        ret.numClusters_ = this.numClusters_;
      }

      return ret;
    }

    /// <summary>
    /// Determines whether this ClusterSet is equal to another.
    /// </summary>
    /// <param name="o">ClusterSet to compare with this one.</param>
    /// <returns>true if the ClusterSets are the equal, false if they
    /// are different.</returns>
    public override bool Equals( object o )
    {
      // Exact type match, so a subclass instance never equals a base ClusterSet even with the same
      // cluster numbers.
      if (o == null || o.GetType() != this.GetType()) return false;
      ClusterSet cm = (ClusterSet) o;

      // Check #elements
      if (cm.Count != clusters_.Length) return false;

      // Check every element
      for (int i = 0; i < cm.Count; i++)
      {
        if (this[i] != cm[i]) return false;
      }

      return true;
    }

    /// <summary>
    /// Gets the enumerator for the :ClusterSet. This implements an
    /// interface required by NMath.NET. Allows the use of "foreach" for
    /// enumerating a ClusterSet.
    /// </summary>
    public IEnumerator GetEnumerator()
    {
      // Enumerates the boxed int cluster numbers in element order.
      return clusters_.GetEnumerator();
    }


    /// <summary>
    /// Hash function used to bucket the ClusterSet in a hashtable.
    /// </summary>
    /// <remarks>
    /// This is not intended to be a high quality hash function, it just
    /// XORs the numerical values of the cluster numbers. Note that
    /// clusterings of differently-sized elements may have the same hash code.
    /// </remarks>
    public override int GetHashCode()
    {
      // Seeded with 1, so an empty set hashes to 1. XOR cancels pairs: {2,2} and {} both hash to
      // 1, and {1,2} hashes like {2,1}.
      int ret = 1;
      for (int i = 0; i < clusters_.Length; i++)
        ret ^= this[i].GetHashCode();

      return ret;
    }
    #endregion

    /// <summary>
    /// Create a vector whose length is the number of elements in the cluster
    /// set, and whose elements are the element numbers of the
    /// <paramref name="clusterNum"/>th cluster.
    /// </summary>
    /// <param name="clusterNum">The <paramref name="clusterNum"/>th cluster.</param>
    /// <returns>An array of the element numbers corresponding to
    /// <paramref name="clusterNum"/>.</returns>
    /// <remarks>
    /// For example, if this clusterset contains the data
    /// { 1 0 1 1 0 0 0 1 1 1 0 0 }, and cluster number 0 is requested, Cluster(0)
    /// would contain { 1 4 5 6 10 11 }, the cluster elements.
    /// </remarks>
    public int[] Cluster( int clusterNum )
    {
      ArrayList theCluster = new ArrayList();

      // Indices come out in ascending order. A cluster number that never occurs, including
      // negatives, gives an empty array rather than an error.
      for (int i = 0; i < clusters_.Length; i++)
        if (clusters_[i] == clusterNum)
          theCluster.Add( i );

      int[] ret = new int[theCluster.Count];

      for (int i = 0; i < ret.Length; i++)
        ret[i] = (int) theCluster[i];

      return ret;
    }

    /// <summary>
    /// Overrides object.ToString(). Returns ClusterSet as a
    /// comma-separated list.
    /// </summary>
    /// <returns>Cluster numbers of each element, separated by commas.</returns>
    public override string ToString()
    {
      StringBuilder ret = new StringBuilder();
      for (int i = 0; i < clusters_.Length; i++)
      {
        ret.Append( clusters_[i] );
        // No trailing comma; an empty set yields an empty string.
        if (i != clusters_.Length - 1) ret.Append( "," );
      }
      return ret.ToString();
    }

    // Computes the number of clusters, by searching the cluster array and
    // returning the largest cluster number plus one (because clusters are
    // numbered from zero).
    private void ComputeNumberOfClusters()
    {
      // Starting at 0 means an empty array, or one holding only negatives, still reports one
      // cluster. Gaps count: {0, 5} reports 6 clusters.
      int largestClusterNumber = 0;

      for (int i = 0; i < clusters_.Length; i++)
      {
        if (clusters_[i] > largestClusterNumber)
        {
          largestClusterNumber = clusters_[i];
        }
      }

      numClusters_ = largestClusterNumber + 1;
    }

    #region Operator Overloads
    /// <summary>
    /// Allows implicit cast of a ClusterSet to it's int[].
    /// </summary>
    public static implicit operator int[] ( ClusterSet clusters )
    {
      // Returns the internal array itself, so writes through the result change this instance. A
      // null ClusterSet throws here.
      return clusters.Clusters;
    }
    /// <summary>Determines whether a ClusterSet is equal to another</summary>
    public static bool operator == ( ClusterSet x, ClusterSet y )
    {
      // Cast to object so the null test does not call this operator again.
      if ((object) x == null)
      {
        return ((object) y == null);
      }
      else
      {
        return x.Equals( y );
      }
    }

    /// <summary>Determines whether a ClusterSet is different from
    /// another.</summary>
    public static bool operator != ( ClusterSet x, ClusterSet y )
    {
      return !(x == y);
    }
    #endregion
  }

}
