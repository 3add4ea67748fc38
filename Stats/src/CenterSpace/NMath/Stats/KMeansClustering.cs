using System;
using System.Linq;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Partition objects into K clusters based on calculating a local optimum of minimizing the distance
  /// between objects and containing cluster's centroid.
  /// </summary>
  /// 
  /// <remarks>
  /// 
  /// <para>
  /// Performs clustering by applying the k-means algorithm developed by MacQueen (see reference in 
  /// description of <see cref="StatsFunctions.InitialCenters(DoubleMatrix,int,int)"/>) using a local
  /// optimization strategy for re-assigning objects from one cluster to a neighboring cluster. 
  /// KMeansClustering picks then iteratively improves upon
  /// an initial guess for the cluster partitioning. Optimized for cases where there are many
  /// more objects than clusters.
  /// </para>
  /// 
  /// <para>
  /// For large datasets, the user first partitions objects into more initial clusters than is desired, K. 
  /// This is accomplished by selecting the first K objects of the dataset. The objects are split evenly among
  /// the K groups in some fahsion. For example, if we have 100 objects and select 20 clusters. The first 20 
  /// objects would be placed in separate clusters, then the next 20 objects are put in the same 
  /// cluster as their nearest cluster center. Thus 20 objects would be in the first group, 
  /// 20 in the second group, and so on up to the 5th group. These 100 objects have a distance from 
  /// their grouping's centroid (also, cluster centroid) that is a sum of squared distances.  We now compute a
  /// distance measurement for moving an object in one group to either a preceding or a later cluster. The distance
  /// measurement is based upon altering the sum of squared distances by moving an object to another cluster.  If 
  /// the adjustment of moving the object to a new cluster reduces the sum of squared distances to such an extent
  /// that it is less than the movement measurement, the object is moved to the new cluster and the new cluster means
  /// are computed (centroids for each cluster). It is now possible that a few additional adjustments of objects
  /// to preceding or later clusters may greatly reduce the sum of squared distances from objects to their cluster
  /// centroids. Thus a number iterations of checking objects for reassignment to a new cluster occurs until a reassignment
  /// has not occurred no movements of objects to different clusters reduces the total sum of squared distances.
  /// </para>
  /// 
  /// <para> As noted above, there is a movement measurement that indicates whether
  /// a move is worth making.  If the movement measurement, as calculated
  /// by MacQueen, is smaller than the decrease of the sum of squares gained by
  /// moving to another cluster, the move is done.  This decrease is always
  /// computed relative to the cluster means at the last step at which all
  /// observations were checked (i.e., not those recomputed during an
  /// intervening pass).  The algorithm is stopped if the class means do not
  /// change during a pass through the entire data set (i.e., no movement of
  /// any objects was computed).
  /// </para>
  /// 
  /// <para> 
  /// 
  /// <para> The algorithm provided in this class was first proposed by Hartigan and Wong (1979) 
  /// (see &lt;a href="#Hartigan">Hartigan and Wong&lt;/a&gt; in the description of
  /// the method <see cref="CenterSpace.NMath.Stats.ClusteringFunctions.HCluster" />) and was adapted from
  /// StatLib/R and S-PLUS. It is quite fast but does move an objects from one open to another unless
  /// a clearly advantageous move has occurred. Often when this happens the local optimum being arrived at
  /// during the object partitioning process is not the best global optimum that can be obtained  . Thus,
  /// an <i>optimal</i> clustering based upon k-means is not calculated. A different algorithm for determining
  /// cluster memberships that endeavors to find a global optimum in addition to a local optimum would be needed.
  /// </para>
  /// 
  /// <h3>Iterations, Interruption, and Maximum Iterations</h3>
  /// 
  /// <para> To read about iterations and working with iterative algorithms in
  /// NMath see <a href="P_CenterSpace_NMath_Core_Iterations.htm">Iterations and
  /// Iterative Algorithms</a>.</para>
  /// 
  /// </remarks>
  /// 
  /// <example>
  /// 
  /// <para>
  /// Here is an example that computes the k-means clustering of some observations being 
  /// organized into three smaller groups. The clustering is started with random 
  /// cluster centers determined by selecting some random observations (although a seed is set
  /// for the random number generator prior to the start of the clustering method).
  /// </para>
  ///   
  /// <code language="cs">
  /// 
  /// DoubleMatrix a = new DoubleMatrix( new double[,] {
  /// { 5.1, 3.5, 1.4, 0.2 },
  /// { 5.7, 3.8, 1.7, 0.3 },
  /// { 5.1, 3.8, 1.5, 0.3 },
  /// { 5.4, 3.4, 1.7, 0.2 },
  /// { 5.1, 3.7, 1.5, 0.4 },
  /// { 5.6, 3.6, 1.0, 0.2 },
  /// { 5.1, 3.3, 1.7, 0.5 },
  /// { 4.8, 3.4, 1.9, 0.2 },
  /// { 5.0, 3.0, 1.6, 0.2 },
  /// { 5.0, 3.4, 1.6, 0.4 },
  /// { 5.7, 3.5, 2.1, 0.0 },
  /// { 5.4, 3.4, 1.5, 0.4 },
  /// { 5.2, 3.4, 1.4, 0.2 },
  /// { 6.9, 3.1, 4.9, 1.5 },
  /// { 5.5, 2.4, 3.8, 1.1 },
  /// { 6.5, 2.8, 4.6, 1.5 },
  /// { 5.7, 2.8, 4.5, 1.3 },
  /// { 6.3, 3.3, 4.7, 1.6 },
  /// { 4.9, 2.4, 3.3, 1.0 },
  /// { 6.6, 2.9, 4.6, 1.3 },
  /// { 5.2, 2.7, 3.9, 1.4 },
  /// { 5.0, 2.0, 3.5, 1.0 },
  /// { 5.9, 3.0, 4.2, 1.5 },
  /// { 6.0, 2.2, 4.0, 1.0 },
  /// { 6.1, 2.9, 4.7, 1.4 },
  /// { 5.6, 2.9, 3.6, 1.3 },
  /// { 6.7, 3.1, 4.4, 1.4 },
  /// { 5.6, 3.0, 4.5, 1.5 },
  /// { 5.8, 2.7, 4.1, 1.0 },
  /// { 6.2, 2.2, 4.5, 1.5 },
  /// { 5.6, 2.5, 3.9, 1.1 },
  /// { 5.9, 3.2, 4.8, 1.8 },
  /// { 6.1, 2.8, 4.0, 1.3 },
  /// { 6.3, 2.5, 4.9, 1.5 },
  /// { 6.1, 2.8, 4.7, 1.2 },
  /// { 6.4, 2.9, 4.3, 1.3 },
  /// { 6.6, 3.0, 4.4, 1.4 },
  /// { 6.8, 2.8, 4.8, 1.4 },
  /// { 6.7, 3.0, 5.0, 1.7 },
  /// { 6.3, 2.9, 5.6, 1.8 },
  /// { 6.5, 3.0, 5.8, 2.2 },
  /// { 7.6, 3.0, 6.6, 2.1 },
  /// { 4.9, 2.5, 4.5, 1.7 },
  /// { 7.3, 2.9, 6.3, 1.8 },
  /// { 6.7, 2.5, 5.8, 1.8 },
  /// { 7.2, 3.6, 6.1, 2.5 },
  /// { 6.5, 3.2, 5.1, 2.0 },
  /// { 6.4, 2.7, 5.3, 1.9 },
  /// { 6.8, 3.0, 5.5, 2.1 },
  /// { 5.7, 2.5, 5.0, 2.0 },
  /// { 5.8, 2.8, 5.1, 2.4 },
  /// { 6.4, 3.2, 5.3, 2.3 },
  /// { 6.5, 3.0, 5.5, 1.8 },
  /// { 7.7, 3.8, 6.7, 2.2 },
  /// { 7.7, 2.6, 6.9, 2.3 },
  /// { 6.0, 2.2, 5.0, 1.5 },
  /// { 6.9, 3.2, 5.7, 2.3 },
  /// { 5.6, 2.8, 4.9, 2.0 },
  /// { 7.7, 2.8, 6.7, 2.0 },
  /// { 6.3, 2.7, 4.9, 1.8 },
  /// { 6.7, 3.3, 5.7, 2.1 },
  /// { 7.2, 3.2, 6.0, 1.8 },
  /// { 6.2, 2.8, 4.8, 1.8 },
  /// { 6.1, 3.0, 4.9, 1.8 },
  /// { 6.4, 2.8, 5.6, 2.1 },
  /// { 7.2, 3.0, 5.8, 1.6 },
  /// { 7.4, 2.8, 6.1, 1.9 },
  /// { 7.9, 3.8, 6.4, 2.0 },
  /// { 6.4, 2.8, 5.6, 2.2 },
  /// { 6.3, 2.8, 5.1, 1.5 },
  /// { 6.1, 2.6, 5.6, 1.4 },
  /// { 7.7, 3.0, 6.1, 2.3 },
  /// { 6.3, 3.4, 5.6, 2.4 },
  /// { 6.4, 3.1, 5.5, 1.8 },
  /// { 6.0, 3.0, 4.8, 1.8 },
  /// { 6.9, 3.1, 5.4, 2.1 },
  /// { 6.7, 3.1, 5.6, 2.4 },
  /// { 6.9, 3.1, 5.1, 2.3 },
  /// { 5.8, 2.7, 5.1, 1.9 },
  /// { 6.8, 3.2, 5.9, 2.3 },
  /// { 6.7, 3.3, 5.7, 2.5 },
  /// { 6.7, 3.0, 5.2, 2.3 },
  /// { 6.3, 2.5, 5.0, 1.9 },
  /// { 6.5, 3.0, 5.2, 2.0 },
  /// { 6.2, 3.4, 5.4, 2.3 },
  /// { 5.9, 3.0, 5.1, 1.8 }}
  /// );
  /// 
  /// // Set the random number generator seed
  /// RandGenMTwist generator = new RandGenMTwist(42);
  /// 
  /// KMeansClustering cl = new KMeansClustering( a );
  /// cl.Cluster( 3, generator ); 
  /// for (int i = 0; i < cl.FinalCenters.Rows; i++) {  // write 3 centers
  ///		Console.WriteLine( "Cluster {0}", i + 1 );
  ///		Console.WriteLine();
  ///		Console.WriteLine( cl.FinalCenters[i, Slice.All] );
  ///	}
  ///	// Write final cluster sizes
  ///	Console.WriteLine("Sizes: {0}", String.Join( ", ", cl.Sizes));
  ///
  ///	// Write out the clusters
  /// int[] classification = cl.Clusters.ToLabels();
  /// for (int i = 0; i < classification.Length; i++) {
  ///		Console.Write("c{0} ", classification[i]);
  ///	}
  /// Console.WriteLine();
  ///
  /// // Write withinss that calculates squared distances from observations
  /// // to their containing cluster mean
  ///	Console.WriteLine( "WSS:  {0}", String.Join( ", ", cl.WithinSumOfSquares ) );
  /// 
  /// </code>
  /// 
  /// 	<para>The result for the clustering is:</para>
  /// 
  /// <code>
  /// 
  /// Input objects:
  /// 
  ///	5.1  3.5  1.4  0.2
  ///	5.7  3.8  1.7  0.3
  ///	5.1  3.8  1.5  0.3
  ///	5.4  3.4  1.7  0.2
  ///	5.1  3.7  1.5  0.4
  ///	5.6  3.6  1  0.2
  ///	5.1  3.3  1.7  0.5
  ///	4.8  3.4  1.9  0.2
  ///	5    3  1.6  0.2
  ///	5    3.4  1.6  0.4
  ///	5.7  3.5  2.1  0
  ///	5.4  3.4  1.5  0.4
  ///	5.2  3.4  1.4  0.2
  ///	6.9  3.1  4.9  1.5
  ///	5.5  2.4  3.8  1.1
  ///	6.5  2.8  4.6  1.5
  ///	5.7  2.8  4.5  1.3
  ///	6.3  3.3  4.7  1.6
  ///	4.9  2.4  3.3  1
  ///	6.6  2.9  4.6  1.3
  ///	5.2  2.7  3.9  1.4
  ///	5    2  3.5  1
  ///	5.9  3    4.2  1.5
  ///	6    2.2  4    1
  ///	6.1  2.9  4.7  1.4
  ///	5.6  2.9  3.6  1.3
  ///	6.7  3.1  4.4  1.4
  ///	5.6  3    4.5  1.5
  ///	5.8  2.7  4.1  1
  ///	6.2  2.2  4.5  1.5
  ///	5.6  2.5  3.9  1.1
  ///	5.9  3.2  4.8  1.8
  ///	6.1  2.8  4    1.3
  ///	6.3  2.5  4.9  1.5
  ///	6.1  2.8  4.7  1.2
  ///	6.4  2.9  4.3  1.3
  ///	6.6  3    4.4  1.4
  ///	6.8  2.8  4.8  1.4
  ///	6.7  3    5    1.7
  ///	6.3  2.9  5.6  1.8
  ///	6.5  3    5.8  2.2
  ///	7.6  3    6.6  2.1
  ///	4.9  2.5  4.5  1.7
  ///	7.3  2.9  6.3  1.8
  ///	6.7  2.5  5.8  1.8
  ///	7.2  3.6  6.1  2.5
  ///	6.5  3.2  5.1  2
  ///	6.4  2.7  5.3  1.9
  ///	6.8  3    5.5  2.1
  ///	5.7  2.5  5    2
  ///	5.8  2.8  5.1  2.4
  ///	6.4  3.2  5.3  2.3
  ///	6.5  3    5.5  1.8
  ///	7.7  3.8  6.7  2.2
  ///	7.7  2.6  6.9  2.3
  ///	6    2.2  5    1.5
  ///	6.9  3.2  5.7  2.3
  ///	5.6  2.8  4.9  2
  ///	7.7  2.8  6.7  2
  ///	6.3  2.7  4.9  1.8
  ///	6.7  3.3  5.7  2.1
  ///	7.2  3.2  6    1.8
  ///	6.2  2.8  4.8  1.8
  ///	6.1  3    4.9  1.8
  ///	6.4  2.8  5.6  2.1
  ///	7.2  3    5.8  1.6
  ///	7.4  2.8  6.1  1.9
  ///	7.9  3.8  6.4  2
  ///	6.4  2.8  5.6  2.2
  ///	6.3  2.8  5.1  1.5
  ///	6.1  2.6  5.6  1.4
  ///	7.7  3    6.1  2.3
  ///	6.3  3.4  5.6  2.4
  ///	6.4  3.1  5.5  1.8
  ///	6    3    4.8  1.8
  ///	6.9  3.1  5.4  2.1
  ///	6.7  3.1  5.6  2.4
  ///	6.9  3.1  5.1  2.3
  ///	5.8  2.7  5.1  1.9
  ///	6.8  3.2  5.9  2.3
  ///	6.7  3.3  5.7  2.5
  ///	6.7  3    5.2  2.3
  ///	6.3  2.5  5    1.9
  ///	6.5  3    5.2  2
  ///	6.2  3.4  5.4  2.3
  ///	5.9  3    5.1  1.8
  ///	
  /// Final cluster means for 3 clusters: cluster 1
  ///
  /// 5.006  3.418  1.464  0.244 
  /// 
  /// Final cluster means for 3 clusters: cluster 2
  /// 
  /// 6.85   3.07333  5.74211  2.07105 
  /// 
  /// Final cluster means for 3 clusters: cluster 3
  /// 
  /// 5.90161  2.74839  4.39355  1.43387 
  /// 
  /// Sizes: 50, 31, 38
  /// 
  ///	cluster memberships of input p objects:
  ///	c1 c1 c1 c1 c1 c1 c1 c1 c1 c1 c1 c1 c1 c3 c3 c3 c3 c3 c3 c3 c3 c3 c3 c3 c3 c3 c3 c3 c3 c3 c3
  ///	c2 c2 c3 c3 c3 c3 c3 c3 c2 c3 c3 c2 c2 c2 c2 c2 c2 c2 c2 c2 c2 c2 c2 c2 c2 c2 c2 c3 c3 c2 c2
  ///	c2 c2 c2 c2 c2 c2 c3 c2 c3 c3 c2 c2 c2 c2 c2 c3 c2 c2 c3 c3 c3 c3 c3 c2 c3 c3 c3 c2 c3 c2 c2
  ///	c3 c2 c2 c2 c2 c2 c2 c3 c2 c2 c3 c3 c3 c3 c3 c3 c3 c3 c3 c2 c3 c3 c2 c2 c2 c2 c3 c3 c3 c3 c3
  ///	
  /// WSS:  15.1514785714286, 39.8212580645161, 23.8776710526316
  /// </code>
  /// </example>

  [Serializable]
  public class KMeansClustering : ICloneable
  {
    /// <summary>
    /// Specifies the starting node, good enough, or a
    /// random set of numbers.
    /// </summary>
    public enum Start
    {
      /// <summary>
      /// Start initial clusters with a random selection among the observations.
      /// </summary>
      Random,
      /// <summary>
      /// Start initial clusters by using the first p objects and partitioned among
      /// k clusters.
      /// </summary>
      QuickCluster
    }

    // The data to be clustered.
    protected DoubleMatrix data_;

    // The starting centers, stored as KxP matrix. No object is within
    // data by identity (use distinct copies for each object - make instance of
    // Cluster.
    protected DoubleMatrix initialCenters_;

    // The final centers, stored as KxP matrix
    protected DoubleMatrix finalCenters_;

    // Clusters.
    protected ClusterSet clusters_;

    // Contains the sum of squared distances from each data element to the mean of
    // its cluster.
    protected DoubleVector withinss_;

    // The number of elements in each cluster.
    protected int[] sizes_;

    // The number of iterations done during clustering. If this equals max_,
    // then the iterative algorithm stopped because it reached the maximum
    // number of iterations allowed.
    protected int iter_;

    // The maximum number of iterations the algorithm can do.
    protected int max_;

    #region Object Serialization Tags
    private const string DataTag = "Data";
    private const string InitialCentersTag = "InitialCenters";
    private const string FinalCentersTag = "FinalCenters";
    private const string ClustersTag = "Clusters";
    private const string WithinSumOfSquaresTag = "WithinSumOfSquares";
    private const string SizesTag = "Sizes";
    private const string IterationsTag = "Iterations";
    private const string MaxIterationsTag = "MaxIterations";
    #endregion

    #region Constructors

    /// <summary>
    /// Construct a k-means clustering with the given data and maximum number
    /// </summary>
    /// 
    /// <remarks>
    /// Note that <b><paramref name="data"/> is massaged to work with KMeansClustering</b> and
    /// if an object within <paramref name="data"/> contains a missing value then the
    /// object <b>is not clustered</b> (it is not used).
    /// </remarks>
    /// 
    /// <param name="data">Observation data to cluster.</param>
    /// <param name="maxIterations">The maximum iterations to perform per
    /// clustering attempt.</param>
    /// 
    public KMeansClustering( DoubleMatrix data, int maxIterations )
    {
      data_ = data;
      max_ = maxIterations;
    }

    /// <summary>
    /// Construct a k-means clustering with the given data.
    /// </summary>
    /// 
    /// <remarks>
    /// Note that <b><paramref name="data"/> is massaged to work with KMeansClustering</b> and
    /// if an object within <paramref name="data"/> contains a missing value then the
    /// object <b>is not clustered</b> (it is not used).
    /// </remarks>
    /// 
    /// <param name="data">Observation data to cluster.</param>
    /// 
    public KMeansClustering( DoubleMatrix data )
        : this( data, DefaultMaxIterations )
    { }

    /// <summary>
    /// Construct a k-means clustering with the given data and maximum number
    /// of training iterations.
    /// </summary>
    /// 
    /// <remarks>
    /// 
    /// Note that <b><paramref name="data"/> is massaged to work with KMeansClustering</b> and
    /// if an object withing <paramref name="data"/> contains a missing value then the
    /// object <b>is not clustered</b> (it is not used).
    /// </remarks>
    /// <param name="data">Observation data to cluster.</param>
    /// <param name="maxIterations">The maximum iterations to perform per
    /// clustering attempt.</param>
    /// 
    public KMeansClustering( DataFrame data, int maxIterations )
        : this( data.ToDoubleMatrix(), maxIterations )
    { }

    /// <summary>
    /// Construct a k-means clustering with the given data.
    /// </summary>
    /// 
    /// <remarks>
    /// 
    /// Note that <b><paramref name="data"/> is massaged to work with KMeansClustering</b> and
    /// if an object within <paramref name="data"/> contains a missing value then the
    /// object <b>is not clustered</b> (it is not used).
    /// </remarks>
    /// <param name="data">Observation data to cluster.</param>
    ///  
    /// 
    public KMeansClustering( DataFrame data )
        : this( data.ToDoubleMatrix(), DefaultMaxIterations )
    { }

    /// <summary>
    /// Construct an empty k-means clustering.
    /// </summary>
    protected KMeansClustering()
    { }

    #endregion

    #region Properties

    /// <summary>
    /// Get or set the default maximum number of iterations a KMeansClustering
    /// object. If not explictly specified, the default number of iterations to be
    /// performed per clustering attempt is used. 
    /// </summary>

    protected static int DEFAULT_MAX_ITER = 1000;
    /// <summary>
    /// Get or set the default maximum number of
    /// iterations a KMeansClustering object. If not explictly specified, the default 
    /// number of iterations to be performed per clustering attempt is used. 
    /// </summary>

    public static int DefaultMaxIterations
    {
      get { return DEFAULT_MAX_ITER; }
      set { DEFAULT_MAX_ITER = value; }
    }

    /// <summary>
    /// Get or set the objects to be clustered.
    /// </summary>
    /// 
    /// <remarks>
    /// The variables are observable for each object. All missing values of
    /// variables within the observation do not participate in clustering.
    /// </remarks>

    public DoubleMatrix Data
    {
      get { return data_; }
      set { data_ = value; }
    }

    /// <summary>
    /// Retrieves the number of objects that are set to be clustered.
    /// </summary>

    public int N
    {
      get { return data_.Rows; }
    }

    /// <summary>
    /// Retrieves K, the number of clusters that are formed in clustering objects.
    /// </summary>
    /// 
    /// <remarks>
    /// If 0 is returned no clustering has occurred.
    /// </remarks>

    public int K
    {
      get
      {
        if ( finalCenters_ != null )
        {
          return finalCenters_.Rows;
        }
        else
        {
          return 0;
        }

      }
    }

    /// <summary>
    /// Get the initial cluster centers, represented as a K x D matrix of K cluster 
    /// centers in Dth dimensional data space.
    /// </summary>
    /// 
    /// <remarks>
    /// Initialized to 'null' prior to clustering.
    /// </remarks>

    public DoubleMatrix InitialCenters
    {
      get { return initialCenters_; }
    }

    /// <summary>
    /// Get the final clusters centers, represented as a K x D matrix of K cluster 
    /// centers in Dth dimensional data space.
    /// </summary>

    public DoubleMatrix FinalCenters
    {
      get { return finalCenters_; }
    }

    /// <summary>
    /// Retrieves the array of cluster memberships.
    /// </summary>
    /// 
    /// <remarks>
    /// Initialized to 'null' prior to clustering.
    /// </remarks>

    public ClusterSet Clusters
    {
      get { return clusters_; }
    }

    /// <summary>
    /// Retrieves the within sum of squared distances from objects to
    /// their cluster's centroid.
    /// </summary>
    /// 
    /// <remarks>
    /// Initialized to 'null' prior to clustering.
    /// </remarks>

    public DoubleVector WithinSumOfSquares
    {
      get { return withinss_; }
    }


    /// <summary>
    /// Retrieves the number of objects within each cluster.
    /// </summary>

    public int[] Sizes
    {
      get { return sizes_; }
    }

    /// <summary>
    /// Get or set the maximum number of iterations to perform while training the
    /// clustering.
    /// </summary>
    /// 
    /// <include file='docs/cluster.xml' path='docs/class[@name="Cluster"]/remarks/node()[@name="iterations"]/*' />
    /// <seealso cref="Iterations" />
    /// <seealso cref="MaxIterationsMet" />

    public int MaxIterations
    {
      get { return max_; }
      set { max_ = value; }
    }

    /// <summary>
    /// Get the number of iterations performed while clustering objects.
    /// </summary>
    /// 
    /// <remarks>
    /// 
    /// Over the course of Training, an instance of KMeansClustering executes
    /// a number of iterations for trying to group objects together. If this
    /// property accesor returns a nonzero value a clustering attempt has been made
    /// but the resulting clustering of objects may not be considered stable.
    /// 
    /// The stability of a solution can be determined by comparing the
    /// value returned by this property accessor to the value of the 
    /// <paramref name="MaxIterations"/> property. This property can be 
    /// set by a user to extend the <paramref name="MaxIterations"/> 
    /// number of training iterations.  For example, if <paramref name="Iterations"/> is
    /// equal to <paramref name="MaxIterations"/> then <paramref name="MaxIterations"/> 
    /// maybe increased and re-clustering the objects may occur. In this fashion, 
    /// when <paramref name="MaxIterations"/> is equal to <paramref name="Iterations"/>,
    /// <i>iterating</i> in a <code>for</code> or <code>while</code> loop and increasing each time 
    /// <paramref name="MaxIterations"/> may result in a better clustering 
    /// solution.
    /// 
    /// <note type="seealso">
    /// <para>For information on training cycles for NMath, see 
    /// <see cref="Iterations"/>.</para>
    /// </note>
    /// 
    /// </remarks>

    public int Iterations
    {
      get { return iter_; }
    }

    /// <summary>
    /// True if the maximum number of iterations allotted for clustering
    /// objects has been reached. 
    /// </summary>
    /// <remarks>
    /// 
    /// <para>
    /// This property accessor may be useful if it is suspected or known that some
    /// of the objects have settled into a stable solution. For example, if the 
    /// maximum number of iterations allowed have been reached (MaxIterationsMet is true), 
    /// one can then use the clustering evaluation functions to assess the validity 
    /// of the clustering solution. The clustering solution may be good even if 
    /// the maximum number of iterations allowed to cluster the objects the 
    /// property accessor MaxIterationsMet returns true.
    /// </para>
    /// 
    /// <note type="seealso">
    /// <para>For more information on clustering, see <see cref="Iterations"/> and 
    /// <see cref="MaxIterations"/>.</para>
    /// </note>
    /// </remarks>

    public bool MaxIterationsMet
    {
      get { return iter_ == max_; }
    }

    #endregion

    #region Methods

    #region ICloneable Members

    /// <summary>
    /// Get a copy of the KMeansClustering object.
    /// </summary>
    /// 
    /// <remarks>
    /// 
    /// This method creates a new KMeansClustering object that refers to the same
    /// data, cluster memberships, centers, within sums of squares and sizes as
    /// this one, with the same iteration counts.
    /// 
    /// </remarks>
    /// 
    /// <returns>A copy of an KMeansClustering object that is identical to the original.</returns>

    public object Clone()
    {
      KMeansClustering clone = new KMeansClustering();

      clone.data_ = data_;
      clone.initialCenters_ = initialCenters_;
      clone.finalCenters_ = finalCenters_;
      clone.clusters_ = clusters_; 
      clone.withinss_ = withinss_; 
      clone.sizes_ = sizes_; 
      clone.iter_ = iter_; 
      clone.max_ = max_;

      return clone;
    }

    #endregion

    /// <summary>
    /// Clusters the set of objects into the number of clusters specified by <paramref name="centers"/>
    /// and returns the group memberships.
    /// </summary>
    /// 
    /// <remarks>
    /// There must be as many starting centers as there are different variables being observed
    /// for objects.
    /// </remarks>
    /// 
    /// <param name="centers"></param>
    /// <returns></returns>
    /// <exception cref="InvalidArgumentException">
    /// <paramref name="centers"/> does not contain the right number of columns equal to
    /// the dimensionality of the observed <see cref="Data">data</see> objects. Also, throws this
    /// exception if there are two few or too many (more than k, the objects)
    /// starting clusters.
    /// </exception>
    public ClusterSet Cluster( DoubleMatrix centers )
    {
      if ( centers.Cols != data_.Cols )
      {
        throw new InvalidArgumentException(
          "Starting centers of wrong dimensonality [" + centers.Cols +
          "] for data set [" + data_.Cols + "]" );
      }

      // Fewer than one center, or more centers than objects, cannot give k non-empty clusters.
      if ( ( centers.Rows <= 0 ) || ( centers.Rows > data_.Rows ) )
      {
        throw new InvalidArgumentException(
          "Number of clusters must be greater than 0 and less than or equal to the number of objects [" +
          data_.Rows + "]" );
      }

      // The caller's matrix is kept by reference; cluster() works on a clone, so it is not
      // modified.
      initialCenters_ = centers;

      return cluster();
    }

    /// <summary>
    /// Cluster a collection or objects into the specified number of 
    /// clusters (<paramref name="k"/>).
    /// </summary>
    /// <remarks>
    /// 
    /// <para>
    /// The cluster centers (means) for each cluster are set to random objects.
    /// </para>
    /// 
    /// </remarks>
    /// <exception cref="InvalidArgumentException">
    /// <para>Throws this exception if there are two few or to many (more than K, 
    /// the objects) starting clusters.
    /// </para></exception>
    /// 
    /// <param name="k">The number of clusters to partition the objects into. A 
    /// value greater than 0 and less than or equal to the number of objects must be 
    /// specified.
    /// </param>
    /// 
    /// <returns></returns>

    public ClusterSet Cluster( int k )
    {
      return cluster( k, Start.Random, null );
    }

    /// <summary>
    /// Cluster a collection or objects into the specified number of 
    /// clusters (<paramref name="k"/>).
    /// </summary>
    /// <remarks>
    /// 
    /// <para>
    /// The cluster centers (means) for each cluster are set to random objects.
    /// </para>
    /// 
    /// </remarks>
    /// <exception cref="InvalidArgumentException">
    /// <para>Throws this exception if there are two few or to many (more than K, 
    /// the objects) starting clusters.
    /// </para></exception>
    /// 
    /// <param name="k">The number of clusters to partition the objects into. A 
    /// value greater than 0 and less than or equal to the number of objects must be 
    /// specified.
    /// </param>
    /// <param name="rnd">The random number number generator for generating objects for the
    /// clusters' centers.</param>
    /// 
    /// <returns></returns>

    public ClusterSet Cluster( int k, RandGenMTwist rnd )
    {
      return cluster( k, Start.Random, rnd );
    }

    /// <summary>
    /// Cluster a collection or objects into the specified number of 
    /// clusters (<paramref name="k"/>).
    /// </summary>
    /// 
    /// <remarks>
    /// 
    /// <para>
    /// For a large dataset a <paramref name="start"/> of 
    /// KMeansClustering.Start.QuickCluster can reduce computation time. 
    /// 
    /// For a small dataset KMeansClustering.start.Random may improve performance 
    /// and provide more stable results.
    /// 
    /// If a user selects QuickCluster but wants the stability of a random start.
    /// It is possible to select p objects from the dataset and cluster them
    /// into groups using Cluster using the <a href="Overload_CenterSpace_NMath_Stats_HierarchicalCluster_Cluster.htm">Cluster</a>
    /// method overload that takes learning cluster centers for observations.
    /// 
    /// The starting cluster centroids for particular number of clusters can then
    /// be placed in X and this class can then be used to group all of the objects.
    /// The results of this clustering will likely improve upon the initial starting
    /// objects to a more optimal clustering for all the input data and groups.
    /// </para>
    /// </remarks>
    /// 
    /// <param name="k">The number of clusters to assign objects to. A 
    /// value greater than 0 and less than or equal to the number of observed
    /// objects must be specified.
    /// </param>
    /// <param name="start">Specifies either Start.Random for 
    /// starting with initial clusters being distinct observed objects &#8212
    /// which results in a greater likelihodd of convergence to an optimal set of
    /// clusters or Start.QuickCluster for HierarchicalClustering's methods for starting
    /// clusters.
    /// 
    /// Start.QuickCluster start the training of objects with cluster centers
    /// by partitioning the objects &#8212 which results in shorter computation
    /// time if many more objects are being clustered than cluster being formed.
    /// It is not advisable to use a large k with such a method because many of the
    /// clusters may contain different randomly chosen objects.</param>
    /// <returns></returns>
    /// <exception cref="InvalidArgumentException">
    /// <para>Throws this exception if there are two few or to many (more than K, 
    /// the objects) starting clusters.
    /// </para></exception>

    public ClusterSet Cluster( int k, Start start )
    {
      return cluster( k, start, null );
    }

    private ClusterSet cluster( int k, Start start, RandGenMTwist rnd )
    {
      // The same bounds as the explicit-center overload, checked before starts is indexed by i <
      // k.
      if ( ( k <= 0 ) || ( k > data_.Rows ) )
      {
        throw new InvalidArgumentException(
          "Number of clusters must be greater than 0 and less than or equal to the number of objects [" +
          data_.Rows + "]" );
      }

      int[] starts = new int[0];

      switch ( start )
      {
        case Start.Random:
          if ( rnd == null )
          {
            // Only the first k entries of the sample are used as row indices for the starting
            // centers.
            starts = Subset.Sample( data_.Rows );
          }
          else
          {
            starts = Subset.Sample( data_.Rows, rnd );
          }
          break;
        case Start.QuickCluster:
          starts = StatsFunctions.InitialCenters( data_, k );
          break;
        default:
          throw new InvalidArgumentException(
           "Unsupported enum value for start method: " + start );
      }

      // Get the random start centers (the random objects)
      initialCenters_ = new DoubleMatrix( k, data_.Cols );
      for ( int i = 0; i < initialCenters_.Rows; i++ )
      {
        // Copies the rows, so updating the centers later never writes into data_.
        initialCenters_[i, Slice.All] = data_.Row( starts[i] );
      }

      return cluster();
    }

    // This is an implementation of the algorithm proposed by MacQueen(1967) used in the 
    // Hartigan & Wong article "Algorithm AS136. A k-Means Clustering Algorithm" Empiricial
    // Applied Statistics vol 28 1979
    //
    // On input: data is a matrix whose rows correspond to observations and whose
    // columns correspond to variables (could be 'scaled' version of observation data,
    // initialCenters is a matrix whose rows correspond to initial cluster centers
    // and whose columns correspond to variables.
    //
    // On output: finalCenters is a matrix whose rows correspond to final cluster
    // centers and whose columns correspond to variables.
    //
    //            clusters contain the cluster indices to which each observation belongs.
    //
    //            withinss contains the sum of squared distances from each observation to the
    //            the mean (center) of the observation's cluster.
    //
    //            sizes contain the number of observations within each cluster.

    private ClusterSet cluster()
    {
      // Work starts on a clone so InitialCenters keeps the starting values after clustering.
      finalCenters_ = (DoubleMatrix)initialCenters_.Clone();
      withinss_ = new DoubleVector( finalCenters_.Rows );
      sizes_ = new int[finalCenters_.Rows];
      // iter_ starts at 1, so at most max_ - 1 steps run in qtran and optra, and MaxIterationsMet
      // compares against this count.
      iter_ = 1;

      int[] cIndex = new int[data_.Rows];
      Slice rAll = Slice.All;
      int i,j;

      // Special case when k = 1
      if ( finalCenters_.Rows == 1 )
      {
        // With one cluster every object has index 0 and the center is the column mean. No
        // iteration is done, so iter_ stays 1.
        Array.Clear( cIndex, 0, cIndex.Length );
        finalCenters_ = new DoubleMatrix( 1, data_.Cols );
        finalCenters_[0, rAll] = NMathFunctions.Mean( data_ );
        sizes_[0] = data_.Rows;
        for ( i = 0; i < data_.Rows; i++ )
        {
          withinss_[0] += ( data_[i, rAll] - finalCenters_[0, rAll] ).TwoNormSquared();
        }
        clusters_ = new ClusterSet( cIndex );
        return clusters_;
      }

      // Special case when k equals the number of observations
      if ( finalCenters_.Rows == data_.Rows )
      {
        // With k equal to the number of objects each object is its own center; withinss_ stays all
        // zeros and the given starting centers are ignored.
        finalCenters_ = (DoubleMatrix)data_.Clone();
        int length = cIndex.Length;
        for ( i = 0; i < length; i++ )
        {
          cIndex[i] = i;
          sizes_[i] = 1;
        }
        clusters_ = new ClusterSet( cIndex );
        return clusters_;
      }

      // IC2 holds each object's second-closest center, used as the first candidate when a move is
      // tested.
      int[] IC2 = new int[data_.Rows];
      bool[] ic1indc = new bool[finalCenters_.Rows];
      int[] indc = new int[finalCenters_.Rows];
      DoubleVector r1 = new DoubleVector( finalCenters_.Rows );
      DoubleVector r2 = new DoubleVector( finalCenters_.Rows );
      // The removal costs and the live set are kept across the transfer stages.
      double[] removalCost = new double[data_.Rows];
      int[] live = new int[finalCenters_.Rows];

      double[] distances = new double[2];

      // Finds the closest (cIndex) and second-closest (IC2) centers for each object. The first two
      // centers seed the pair, and each later center either takes the second slot or pushes the
      // current best down to it.
      for ( i = 0; i < data_.Rows; i++ )
      {
        cIndex[i] = 0;
        IC2[i] = 1;
        distances[0] = ( data_[i, rAll] - finalCenters_[0, rAll] ).TwoNormSquared();
        distances[1] = ( data_[i, rAll] - finalCenters_[1, rAll] ).TwoNormSquared();

        // Ties keep center 0 as the closest.
        if ( distances[1] < distances[0] )
        {
          cIndex[i] = 1;
          IC2[i] = 0;
          double temp = distances[0];
          distances[0] = distances[1];
          distances[1] = temp;
        }

        for ( j = 2; j < finalCenters_.Rows; j++ )
        {
          double d = ( data_[i, rAll] - finalCenters_[j, rAll] ).TwoNormSquared();

          if ( d < distances[1] )
          {
            if ( distances[0] <= d )
            {
              distances[1] = d;
              IC2[i] = j;
            }
            else
            {
              distances[1] = distances[0];
              IC2[i] = cIndex[i];
              distances[0] = d;
              cIndex[i] = j;
            }
          }
        }
      }

      for ( j = 0; j < finalCenters_.Rows; j++ )
      {
        sizes_[j] = 0;
        ic1indc[j] = false;
      }
      // The centers are rebuilt from the new memberships as column sums, then divided by the sizes
      // below.
      finalCenters_ = new DoubleMatrix( finalCenters_.Rows, finalCenters_.Cols );
      for ( i = 0; i < data_.Rows; i++ )
      {
        j = cIndex[i];
        sizes_[j] = sizes_[j] + 1;
        finalCenters_[j, rAll] = finalCenters_[j, rAll] + data_[i, rAll];
      }

      for ( i = 0; i < sizes_.Length; i++ )
      {
        // The division below needs every cluster to have at least one object; a starting center
        // that is nobody's nearest would leave a cluster empty.
        if ( sizes_[i] == 0 )
        {
          throw new NMathException( "Empty cluster detected. Re-cluster with different starting centers." );
        }
      }

      for ( j = 0; j < finalCenters_.Rows; j++ )
      {
        double n = sizes_[j];
        finalCenters_[j, rAll] = finalCenters_[j, rAll] / n;
        // r2 = n/(n+1) scales the squared distance to give the cost of adding an object to a
        // cluster of size n. Example: n = 3 gives 0.75.
        r2[j] = n / ( n + 1 );
        // r1 = n/(n-1) gives the saving from removing an object. A single-member cluster gets the
        // largest double so that saving is never exceeded and the cluster never empties.
        r1[j] = n > 1 ? n / ( n - 1 ) : double.MaxValue;
        // Every cluster starts marked as changed, so the first qtran pass treats all of them as
        // live.
        ic1indc[j] = true;
        indc[j] = -1;
      }

      int num = 0;

      while ( iter_ < max_ )
      {
        // qtran runs before optra, as in the Hartigan-Wong method. num counts consecutive objects
        // checked without a move; a full count means a pass changed nothing.
        qtran( ref cIndex, r1, r2, ref ic1indc, ref num, ref IC2, ref indc, rAll, removalCost,
          live );

        // Stops once a whole pass moves no object.
        if ( num == data_.Rows )
        {
          break;
        }

        optra( ref cIndex, r1, r2, ref ic1indc, ref num, ref IC2, ref indc, rAll, removalCost );

        // With two clusters a single round of transfers is taken as final and the loop ends.
        if ( finalCenters_.Rows == 2 )
        {
          break;
        }

        for ( j = 0; j < indc.Length; j++ )
        {
          // Clears the per-cluster step markers before the next round of transfers.
          indc[j] = 0;
        }
      }

      // The centers are recomputed from the final memberships so the rounding from incremental
      // updates during transfers is dropped; sizes_ is reused as it stands.
      finalCenters_ = new DoubleMatrix( finalCenters_.Rows, finalCenters_.Cols );
      withinss_ = new DoubleVector( finalCenters_.Rows );
      // recalculate cluster centers

      for ( i = 0; i < data_.Rows; i++ )
      {
        j = cIndex[i];
        finalCenters_[j, rAll] = finalCenters_[j, rAll] + data_[i, rAll];
      }

      for ( j = 0; j < finalCenters_.Rows; j++ )
      {
        finalCenters_[j, rAll] = finalCenters_[j, rAll] / sizes_[j];
      }

      for ( i = 0; i < data_.Rows; i++ )
      {
        j = cIndex[i];
        withinss_[j] = withinss_[j] + ( data_[i, rAll] - finalCenters_[j, rAll] ).TwoNormSquared();
      }

      clusters_ = new ClusterSet( cIndex );
      return clusters_;
    }

    private void qtran( ref int[] IC1, DoubleVector r1, DoubleVector r2, ref bool[] ic1ndc,
      ref int num, ref int[] IC2, ref int[] indc, Slice rAll, double[] temp, int[] live )
    {
      int l1, l2, l;
      int icoun;

      double al1, alst;
      double av1, av2;
      double f, rr;

      double[] distances = new double[2];

      for ( int ii = 0; ii < finalCenters_.Rows; ii++ )
      {
        if ( ic1ndc[ii] )
        {
          // A cluster that changed in the last pass stays live past every object index in this
          // pass.
          live[ii] = data_.Rows;
        }
      }

      for ( int ii = 0; ii < data_.Rows; ii++ )
      {
        // Every object checked counts as one iteration, so the limit can stop in the middle of a
        // pass.
        if ( iter_ == max_ )
        {
          return;
        }

        iter_++;
        num = num + 1;
        l1 = IC1[ii];
        l2 = IC2[ii];
        l = l2;

        if ( sizes_[l1] > 1 )
        {
          // The distance to the own center is refreshed only when the cluster is marked as
          // changed; otherwise the value in temp from an earlier step is reused.
          if ( indc[l1] != 0 )
          {
            distances[0] = ( data_[ii, rAll] - finalCenters_[l1, rAll] ).TwoNormSquared();
            temp[ii] = distances[0] * r1[l1];
          }

          // f is the cost of moving the object into its current second choice; it shrinks whenever
          // another center would cost less.
          f = ( data_[ii, rAll] - finalCenters_[l2, rAll] ).TwoNormSquared() * r2[l2];
          for ( icoun = 0; icoun < finalCenters_.Rows; icoun++ )
          {
            // A center is tested only when the object's own cluster or that center is still live.
            if ( ( live[l1] > ii ) || ( live[icoun] > ii ) )
            {
              if ( ( l1 != icoun ) && ( l != icoun ) )
              {
                // Compares the raw distance with f/r2[icoun] so that r2 is multiplied in only when
                // a center actually qualifies.
                rr = f / r2[icoun];
                distances[0] = ( data_[ii, rAll] - finalCenters_[icoun, rAll] ).TwoNormSquared();

                if ( distances[0] < rr )
                {
                  f = distances[0] * r2[icoun];
                  l2 = icoun;
                }
              }
            }
          }
          // No move while the saving of leaving (temp) is at most the cost of joining; the best
          // alternative is still kept as the second choice.
          if ( temp[ii] <= f )
          {
            IC2[ii] = l2;
          }
          else
          {
            // After a move num restarts from zero, so a full quiet pass is counted only after the
            // last change.
            num = 0;
            live[l1] = data_.Rows + ii;
            live[l2] = data_.Rows + ii;
            // Steps count from 1, so 0 still reads as not changed in this stage.
            indc[l1] = ii + 1;
            indc[l2] = ii + 1;
            av1 = sizes_[l1];
            alst = av1 - 1;
            av2 = sizes_[l2];
            al1 = av2 + 1;

            for ( int k = rAll.Start; k < data_.Cols; k++ )
            {
              // Incremental mean update: remove the object from l1 (n to n-1) and add it to l2 (m
              // to m+1). Example: mean 4 of 3 points minus the point 1 gives (12 - 1) / 2 = 5.5.
              finalCenters_[l1, k] = ( finalCenters_[l1, k] * av1 - data_[ii, k] ) / alst;
              finalCenters_[l2, k] = ( finalCenters_[l2, k] * av2 + data_[ii, k] ) / al1;
            }
            sizes_[l1] = sizes_[l1] - 1;
            sizes_[l2] = sizes_[l2] + 1;
            r2[l1] = alst / av1;
            // r1 and r2 are refreshed from the new sizes; a cluster dropping to one member is
            // again protected from emptying.
            r1[l1] = alst > 1 ? alst / ( alst - 1 ) : double.MaxValue;
            r1[l2] = al1 / av2;
            r2[l2] = al1 / ( al1 + 1 );
            IC1[ii] = l2;
            IC2[ii] = l1;
          }
        }
        if ( num == data_.Rows )
        {
          return;
        }
      }

      // Clearing the changed flags only after a full pass means the next pass treats as live only
      // the clusters that optra marks; a move in this pass keeps its cluster live up to that object.
      for ( int ii = 0; ii < ic1ndc.Length; ii++ )
      {
        ic1ndc[ii] = false;
        live[ii] = live[ii] - data_.Rows;
      }
    }

    private void optra( ref int[] IC1, DoubleVector r1, DoubleVector r2, ref bool[] ic1ndc,
      ref int num, ref int[] IC2, ref int[] indc, Slice rAll, double[] d )
    {
      int it = 0, nc = 0;
      int l1, l2;

      double al1, al2;
      double alt;
      double av1, av2;

      double[] distances = new double[2];

      while ( true )
      {
        for ( int ii = 0; ii < data_.Rows; ii++ )
        {
          if ( iter_ == max_ )
          {
            return;
          }

          iter_++;
          it = it + 1;
          nc = nc + 1;
          l1 = IC1[ii];
          l2 = IC2[ii];

          if ( sizes_[l1] > 1 )
          {
            // indc holds the step at which a cluster last changed. d is recomputed only while it
            // is fresh and otherwise comes from an earlier step.
            if ( indc[l1] >= nc )
            {
              d[ii] = r1[l1] * ( data_[ii, rAll] - finalCenters_[l1, rAll] ).TwoNormSquared();
            }

            // The swap between the closest and second-closest clusters is tested only if one of
            // them changed within the last pass.
            if ( ( indc[l1] > nc ) || ( indc[l2] > nc ) )
            {
              // A move is made when the cost of joining l2 falls below the saving of leaving l1.
              alt = d[ii] / r2[l2];
              distances[0] = ( data_[ii, rAll] - finalCenters_[l2, rAll] ).TwoNormSquared();
              if ( distances[0] < alt )
              {
                // it restarts at 0 after a move, so the loop ends only after n consecutive checks
                // with no move.
                it = 0;
                num = 0;
                ic1ndc[l1] = true;
                ic1ndc[l2] = true;
                // The cluster stays recent for one more full pass beyond the current step.
                indc[l1] = nc + data_.Rows;
                indc[l2] = nc + data_.Rows;
                av1 = sizes_[l1];
                al1 = sizes_[l1] - 1;
                av2 = sizes_[l2];
                al2 = sizes_[l2] + 1;

                for ( int k = rAll.Start; k < data_.Cols; k++ )
                {
                  finalCenters_[l1, k] = ( finalCenters_[l1, k] * av1 - data_[ii, k] ) / al1;
                  finalCenters_[l2, k] = ( finalCenters_[l2, k] * av2 + data_[ii, k] ) / al2;
                }

                sizes_[l1] = sizes_[l1] - 1;
                sizes_[l2] = sizes_[l2] + 1;
                r2[l1] = al1 / av1;
                // The inner assignment also sets r1[l1] to the largest double before that value is
                // stored again.
                r1[l1] = al1 > 1.0 ? al1 / ( al1 - 1 ) : r1[l1] = double.MaxValue;
                r1[l2] = al2 / av2;
                r2[l2] = al2 / ( al2 + 1 );
                IC1[ii] = l2;
                IC2[ii] = l1;
              }
            }
          }
          // This is the only exit apart from the iteration limit, reached after n consecutive
          // objects are checked with no move.
          if ( it == data_.Rows )
          {
            return;
          }
        }
      }
    }

    #endregion
  }
}
