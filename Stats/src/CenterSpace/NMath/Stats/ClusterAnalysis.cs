using System;
using System.Collections;
using CenterSpace.NMath.Core;

using Distance = CenterSpace.NMath.Core.DistanceFunction;
using Linkage = CenterSpace.NMath.Core.LinkageFunction;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Provides methods for performing and analyzing hierarchical
  /// cluster analysis of a given data set.
  /// </summary>
  /// <remarks>
  ///<para>
  /// The clusters are constructed in N-1 agglomeration steps
  /// as follows.  Each initial vector is placed in a separate  cluster.
  /// Then a link function is used to compare each pair of clusters and 
  /// merge a suitable pair of clusters.  The link function is defined
  /// with respect to a particular distance function between two
  /// vectors.  None of the source functions seem to be necessarily
  /// optimal.  If two nodes <m>i</m> and <m>j</m> are merged to form
  /// node <m>n+1</m>, then for any node <m>k</m>,
  /// the distance between <m>k</m> and <m>n+1</m> can
  /// be defined by the <i>Lance-Williams internodal distance</i> formula.
  /// <blockquote>
  /// <c>d[k][n+1] = AlphaI(m[i],m[j],m[k]) * d[k][i] + AlphaJ(m[i],m[j],m[k]) * d[k][j]
  ///			+ Beta(m[i],m[j],m[k]) * d[i][j] + Gamma(m[i],m[j],m[k]) * Abs(d[k][i] - d[k][j]);</c>
  /// </blockquote>
  /// Here <c>d[i][j]</c> is the distance between i and j, <c>m[i]</c> is the
  /// number of elements in node i, and the coefficients 
  /// AlphaI, AlphaJ, Beta, and Gamma
  /// are defined by the following table.  
  /// <list type="table">
  /// <item>
  /// <term><b>Method</b></term>
  /// <description><b>AlphaI</b></description>
  /// <description><b>AlphaJ</b></description>
  /// <description><b>Beta</b></description>
  /// <description><b>Gamma</b></description>
  /// </item>
  /// <item>
  /// <term>Average Linkage</term>
  /// <description><m> \frac{m_i}{(m_i + m_j)}</m></description>
  ///  <description><m> \frac{m_j}{(m_i + m_j)} </m></description>
  /// <description><m>0</m></description>
  /// <description><m>0</m></description>
  /// </item>
  /// <item>
  /// <term>Centroid Linkage</term>
  /// <description><m> \frac{m_i}{(m_i + m_j)}</m></description>
  ///  <description><m> \frac{m_j}{(m_i + m_j)} </m></description>
  /// <description><m>- \frac{m_i m_j}{(m_i + m_j)^2} </m></description>
  /// <description><m>0</m></description>
  /// </item>
  /// <item>
  /// <term>Complete Linkage</term>
  /// <description><m> \frac{1}{2}</m></description>
  ///  <description><m> \frac{1}{2} </m></description>
  /// <description><m>0</m></description>
  /// <description><m>\frac{1}{2} </m></description>
  /// </item>
  /// <item>
  /// <term>Median Linkage</term>
  /// <description><m> \frac{1}{2}</m></description>
  ///  <description><m> \frac{1}{2} </m></description>
  /// <description><m>-\frac{m_i m_j}{(m_i + m_j)^2} </m></description>
  /// <description><m>0</m></description>
  /// </item>
  /// <item>
  /// <term>Single Linkage </term>
  /// <description><m> \frac{1}{2}</m></description>
  ///  <description><m> \frac{1}{2} </m></description>
  /// <description><m>0</m></description>
  /// <description><m>-\frac{1}{2} </m></description>
  /// </item>
  /// <item>
  /// <term>Ward Linkage </term>
  /// <description><m> \frac{m_i}{(m_i + m_j + m_k)}</m></description>
  ///  <description><m> \frac{m_j}{(m_i + m_j + m_k)} </m></description>
  /// <description><m> -\frac{m_k}{(m_i + m_j + m_k)} </m></description>
  /// <description><m>0</m></description>
  /// </item>
  /// </list>
  ///</para>
  /// </remarks>
  [Serializable]
  public class ClusterAnalysis : ICloneable
  {

    #region Protected Data Members

    /// <summary>
    /// The number of data vectors analyzed by the cluster analysis.
    /// </summary>
    protected int observationCount;
    /// <summary>
    /// The N(N-1)/2 upper diagonal elements of the N-by-N matrix
    /// containing the distance <c>d[i][j]</c> between each vector
    /// <c>i</c> and each vector <c>j</c>.
    /// </summary>
    protected DoubleVector distances_;
    /// <summary>
    /// A (N-1)-by-3 matrix containing the vector indices
    /// and distances of successive cluster merges.  At the
    /// <c>k</c>th merge, elements <c>i</c>
    /// and <c>j</c> were merged into one node with
    /// index <c>n+k-1</c>.  The
    /// <c>k</c>th rows contain values <c>i</c>, 
    /// <c>j</c>, and <c>d[i][j]</c>.
    /// </summary>
    protected DoubleMatrix linkages_;
    /// <summary>
    /// The N(N-1)/2 upper diagonal elements of the N-by-N matrix
    /// containing the cophenetic distances between each vector
    /// <c>i</c> and each vector <c>j</c>.
    /// </summary>
    protected DoubleVector cophenetic_;
    /// <summary>
    /// The distance function for identifying the two nodes to merge.
    /// </summary>
    /// <remarks>
    /// Any function that returns
    /// a scalar when given two vectors can be used as a distance function.
    /// A distance function for two vectors <c>x</c>, <c>y</c> must satisfy the
    /// following rules:
    /// <list type="bullet">
    /// <item><description><c>dist(x, y)</c> = <c>dist(y, x)</c>,</description></item>
    /// <item><description><c>dist(x, y)</c> >= 0,</description></item>
    /// <item><description><c>dist(x, y)</c> = 0 iff <c>x</c> = <c>y</c>.</description></item>
    /// </list>
    /// </remarks>
    protected Distance.Function distanceFunction_;
    /// <summary>
    /// The linkage function used to compute distances between nodes.
    /// </summary>
    /// <remarks>
    /// Any function that returns
    /// a scalar when given distance values and
    /// cluster sizes can be used as a node link function.
    /// When nodes i and j are merged, the node link function is called
    /// for each other node k with the distances dist_ki, dist_kj, dist_ij
    /// and the cluster sizes m_k, m_i, m_j.
    /// </remarks>
    protected Linkage.Function linkageFunction_;
    #endregion

    #region Constructors

    /// <summary>
    /// Constructs an empty cluster analysis.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This constructor sets the distance function
    /// to the default distance function, <see cref="DefaultDistanceFunction"/>, 
    /// and the linkage function to the default linkage function, 
    /// <see cref="DefaultLinkageFunction"/>.
    /// </para>
    /// <para>
    /// The properties <see cref="DistanceFunction"/> and 
    /// <see cref="LinkageFunction"/> can be set in an 
    /// empty ClusterAnalysis to apply the relevant functions for
    /// that cluster analysis only.  Different functions and 
    /// linkages can be set for each ClusterAnalysis object
    /// without affecting other cluster analysis objects.
    /// </para>
    /// </remarks>
    public ClusterAnalysis()
    {
      // The defaults are read when the object is built; later changes to the static defaults do
      // not reach existing instances.
      distanceFunction_ = DefaultDistanceFunction;
      linkageFunction_ = DefaultLinkageFunction;
    }

    /// <summary>
    /// Create a new ClusterAnalysis instance and perform cluster analysis.
    /// </summary>
    /// <param name="data">
    /// The n-by-m data matrix, where each row of
    /// <paramref name="data"/> is a vector of m observations.
    /// </param>
    /// <remarks>
    /// This constructor uses the current default distance
    /// function, <see cref="DefaultDistanceFunction"/>, and the 
    /// current default linkage function, <see cref="DefaultLinkageFunction"/>.
    /// </remarks>
    public ClusterAnalysis(DoubleMatrix data)
      : this(data, DefaultDistanceFunction, DefaultLinkageFunction)
    {
    }

    /// <summary>
    /// Create a new ClusterAnalysis instance using a different
    /// distance function and performs cluster analysis.
    /// </summary>
    /// <param name="data">
    /// The n-by-m data matrix, where each row of
    /// <paramref name="data"/> is a vector of m observations.
    /// </param>
    /// <param name="distanceFunction">
    /// A scalar valued distance function that
    /// defines how to compute distances between vectors.  
    /// </param>
    /// <remarks>
    /// This constructor uses the current default
    /// linkage function, <see cref="DefaultLinkageFunction"/>.
    /// </remarks>
    public ClusterAnalysis(DoubleMatrix data, Distance.Function distanceFunction)
      : this(data, distanceFunction, DefaultLinkageFunction)
    {
    }

    /// <summary>
    /// Create a new ClusterAnalysis instance using a different
    /// linkage function and performs cluster analysis.
    /// </summary>
    /// <param name="data">
    /// The n-by-m data matrix, where each row of
    /// <paramref name="data"/> is a vector of m observations.
    /// </param>
    /// <param name="linkageFunction">
    /// Defines how to merge clusters.
    /// See the <see cref="ClusterAnalysis">class overview</see>
    /// for a table defining the available linkage functions.
    /// </param>
    /// <remarks>
    /// This constructor uses the current default
    /// distance function, <see cref="DefaultDistanceFunction"/>.
    /// </remarks>
    public ClusterAnalysis(DoubleMatrix data, Linkage.Function linkageFunction)
      : this(data, DefaultDistanceFunction, linkageFunction)
    {
    }


    /// <summary>
    /// Create a new ClusterAnalysis instance using different
    /// distance and linkage functions and performs cluster analysis.
    /// </summary>
    /// <param name="data">
    /// The n-by-m data matrix, where each row of
    /// <paramref name="data"/> is a vector of m observations.
    /// </param>
    /// <param name="distanceFunction">
    /// A scalar valued distance function that
    /// defines how to compute distances between vectors.  
    /// </param>
    /// <param name="linkageFunction">
    /// Defines how to merge clusters.
    /// See the <see cref="ClusterAnalysis">class overview</see>
    /// for a table defining the available linkage functions.
    /// </param>
    public ClusterAnalysis(DoubleMatrix data, Distance.Function distanceFunction,
      Linkage.Function linkageFunction)
    {
      distanceFunction_ = distanceFunction;
      linkageFunction_ = linkageFunction;
      // With null data the functions are stored but no analysis runs, so Distances, Linkages and
      // CutTree have no results until Update is called.
      if (data != null)
      {
        ClusterAnalyze(data);
      }
    }

    /// <summary>
    /// Create a new ClusterAnalysis instance and performs cluster analysis.
    /// </summary>
    /// <param name="data">
    /// The n-by-m data frame, where each row of
    /// <paramref name="data"/> is a vector of m observations.
    /// </param>
    /// <remarks>
    /// This constructor uses the current default distance function, 
    /// <see cref="DefaultDistanceFunction"/>, and the current default 
    /// linkage function, <see cref="DefaultLinkageFunction"/>.
    /// </remarks>
    public ClusterAnalysis(DataFrame data)
      : this(data.ToDoubleMatrix(),
        DefaultDistanceFunction,
        DefaultLinkageFunction)
    {
    }

    /// <summary>
    /// Create a new ClusterAnalysis instance using a different
    /// distance function and performs cluster analysis.
    /// </summary>
    /// <param name="data">
    /// The n-by-m data frame, where each row of
    /// <paramref name="data"/> is a vector of m observations.
    /// </param>
    /// <param name="distanceFunction">
    /// A scalar valued distance function that
    /// defines how to compute distances between vectors.  
    /// </param>
    /// <remarks>
    /// This constructor uses the current default
    /// linkage function, <see cref="DefaultLinkageFunction"/>.
    /// </remarks>
    public ClusterAnalysis(DataFrame data, Distance.Function distanceFunction)
      : this(data.ToDoubleMatrix(),
        distanceFunction,
        DefaultLinkageFunction)
    {
    }

    /// <summary>
    /// Create a new ClusterAnalysis instance using a different
    /// linkage function and performs cluster analysis.
    /// </summary>
    /// <param name="data">
    /// The n-by-m data frame, where each row of
    /// <paramref name="data"/> is a vector of m observations.
    /// </param>
    /// <param name="linkageFunction">
    /// Defines how to merge clusters.
    /// See the <see cref="ClusterAnalysis">class overview</see>
    /// for a table defining the available linkage functions.
    /// </param>
    /// <remarks>
    /// This constructor uses the current default
    /// distance function, <see cref="DefaultDistanceFunction"/>.
    /// </remarks>
    public ClusterAnalysis(DataFrame data, Linkage.Function linkageFunction)
      : this(data.ToDoubleMatrix(),
        DefaultDistanceFunction,
        linkageFunction)
    {
    }


    /// <summary>
    /// Create a new ClusterAnalysis instance using different
    /// distance and linkage functions and performs cluster analysis.
    /// </summary>
    /// <param name="data">
    /// The n-by-m data frame, where each row of
    /// <paramref name="data"/> is a vector of m observations.
    /// </param>
    /// <param name="distanceFunction">
    /// A scalar valued distance function that
    /// defines how to compute distances between vectors.  
    /// </param>
    /// <param name="linkageFunction">
    /// Defines how to merge clusters.
    /// See the <see cref="ClusterAnalysis">class overview</see>
    /// for a table defining the available linkage functions.
    /// </param>
    public ClusterAnalysis(DataFrame data, Distance.Function distanceFunction,
      Linkage.Function linkageFunction)
      : this(data.ToDoubleMatrix(),
        distanceFunction,
        linkageFunction)
    {
    }

    #endregion

    #region Linkage functions

    private static Distance.Function defaultDistanceFunction
      = Distance.EuclideanFunction;

    private static Linkage.Function defaultLinkageFunction
      = Linkage.SingleFunction;

    /// <summary>
    /// The current defaults start equal to the built-in Euclidean and single-linkage functions and
    /// can be replaced process-wide through the static properties.
    /// </summary>
    private static Distance.Function current_defaultDistanceFunction
      = defaultDistanceFunction;

    private static Linkage.Function current_defaultLinkageFunction
      = defaultLinkageFunction;

    /// <summary>
    /// Gets or sets the default distance function.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The default distance function will be used by newly created
    /// ClusterAnalysis instances if the distance function is not 
    /// explicitly specified.
    /// </para>
    /// <para>
    /// The default is <see cref="Distance.EuclideanFunction">EuclideanFunction</see>
    /// unless a new function is set.
    /// </para>
    /// </remarks>
    public static Distance.Function DefaultDistanceFunction
    {
      get { return current_defaultDistanceFunction; }
      set { current_defaultDistanceFunction = value; }
    }

    /// <summary>
    /// Gets or sets the default linkage function.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The default linkage function will be used by newly created
    /// ClusterAnalysis instances if the linkage function is not 
    /// explicitly specified.
    /// </para>
    /// <para>
    /// The default is <see cref="Linkage.SingleFunction">SingleFunction</see>
    /// unless a new function is set.
    /// </para>
    /// </remarks>
    public static Linkage.Function DefaultLinkageFunction
    {
      get { return current_defaultLinkageFunction; }
      set { current_defaultLinkageFunction = value; }
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets the number of vectors in the <c>data</c> matrix.
    /// </summary>
    public int N
    {
      get { return observationCount; }
    }

    /// <summary>
    /// Gets the N(N-1)/2 upper diagonal elements of the distances 
    /// matrix ordered by rows, that is, by column.
    /// </summary>
    public DoubleVector Distances
    {
      get { return distances_; }
    }

    /// <summary>
    /// Gets the N-1 x 3 matrix where the first two columns
    /// contain indices of clusters that have been linked and
    /// the third column contains the distance between the two objects
    /// at the time of linkage. The original observations are numbered 0,...,N-1; newly formed
    /// clusters are numbered N,....
    /// </summary>
    public DoubleMatrix Linkages
    {
      get { return linkages_; }
    }

    /// <summary>
    /// Gets the N(N-1)/2 upper diagonal elements of the cophenetic 
    /// distances ordered by rows, that is, by column.
    /// </summary>
    public DoubleVector CopheneticDistances
    {
      get
      {
        // Cophenetic distances are computed lazily on first access and discarded by each new
        // analysis.
        if (linkages_ == null) return null;
        if (cophenetic_ == null)
        {
          cophenetic_ = new DoubleVector(distances_.Length);
          int z = 0;
          // Pairs are visited in the same i<j row order as Distances, so position z matches
          // between the two vectors.
          for (int i = 0; i < observationCount; i++)
          {
            for (int j = i + 1; j < observationCount; j++)
            {
              int x = i;
              int y = j;
              // Each point is followed up the merge history, and its node id is replaced by the
              // new node n + k whenever it is merged; the first step where both ids coincide is
              // their joining merge, whose height is the cophenetic distance.
              for (int k = 0; k < linkages_.Rows; k++)
              {
                // Because merges are processed in order, x can only match a row after the row that
                // created it, so a single forward pass suffices.
                if (linkages_[k, 0] == x || linkages_[k, 1] == x)
                {
                  x = k + observationCount;
                }
                if (linkages_[k, 0] == y || linkages_[k, 1] == y)
                {
                  y = k + observationCount;
                }
                if (x == y)
                {
                  cophenetic_[z++] = linkages_[k, 2];
                  break;
                }
              }
            }
          }
        }
        return cophenetic_;
      }
    }

    /// <summary>Gets or sets the distance function for this instance of
    /// ClusterAnalysis.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Setting the <c>DistanceFunction</c> of a 
    /// ClusterAnalysis instance only affects that cluster analysis and
    /// overrides any default distance function.  
    /// Different functions and linkages can be set for each 
    /// cluster analysis object without affecting other cluster 
    /// analysis objects.
    /// </para>
    /// <para>
    /// If <c>DistanceFunction</c> is not explicitly set, then the default
    /// distance function is used. 
    /// </para>
    /// </remarks>
    /// <seealso cref="DefaultDistanceFunction"/>
    public Distance.Function DistanceFunction
    {
      get { return distanceFunction_; }
      set { distanceFunction_ = value; }
    }

    /// <summary>Gets or sets the linkage function for this instance of
    /// ClusterAnalysis.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Setting the <c>LinkageFunction</c> of a 
    /// ClusterAnalysis instance only affects that cluster analysis and
    /// overrides any default linkage function.  
    /// Different functions and linkages can be set for each 
    /// cluster analysis object without affecting other cluster 
    /// analysis objects.
    /// </para>
    /// <para>
    /// If <c>LinkageFunction</c> is not explicitly set, then the default
    /// linkage function is used. 
    /// </para>
    /// </remarks>
    /// <seealso cref="DefaultLinkageFunction"/>
    public Linkage.Function LinkageFunction
    {
      get { return linkageFunction_; }
      set { linkageFunction_ = value; }
    }
    #endregion

    #region Object-style methods

    /// <include file='ICloneable.xmldoc' path='class/method[@name="Clone"]/*' />
    public object Clone()
    {
      // The default constructor sets the default functions, which are then overwritten with this
      // instance's.
      ClusterAnalysis clone = new ClusterAnalysis();
      // Copy over the base class...
      clone.observationCount = observationCount;
      clone.distanceFunction_ = distanceFunction_;
      clone.linkageFunction_ = linkageFunction_;
      if (cophenetic_ != null)
      {
        // The result arrays are deep-copied, so the clone is independent of this instance; the
        // delegates are shared.
        clone.cophenetic_ = (DoubleVector)cophenetic_.Clone();
      }
      if (distances_ != null)
      {
        clone.distances_ = (DoubleVector)distances_.Clone();
      }
      if (linkages_ != null)
      {
        clone.linkages_ = (DoubleMatrix)linkages_.Clone();
      }
      return clone;
    }
    #endregion

    #region Methods

    /// <summary>
    /// Updates the results of a cluster analysis on a new data set.
    /// </summary>
    /// <param name="data">The new data set to cluster.</param>
    /// <remarks>
    /// <para>
    /// This method updates clustering results with a new data set.
    /// This avoids allocating a new ClusterAnalysis instance and
    /// is the preferred method for updating results.
    /// </para>
    /// <para>
    /// The default distance and linkage function will be used unless 
    /// the <see cref="DistanceFunction"/> and/or
    /// <see cref="LinkageFunction"/> have been explicitly set.
    /// </para>
    /// <para>
    /// The <paramref name="data"/> parameter should be consistent with the 
    /// parameter specified to a constructor or a previous call to 
    /// <see cref="Update(DataFrame)">Update</see>.  
    /// Although they need not be identical (the actual number of rows and 
    /// columns can change), <paramref name="data"/> should have a 
    /// consistent "meaning" across calls to this method.
    /// </para>
    /// </remarks>
    public void Update(DataFrame data)
    {
      ClusterAnalyze(data.ToDoubleMatrix());
    }

    /// <summary>
    /// Updates the results of a cluster analysis using 
    /// a new distance function.
    /// </summary>
    /// <param name="data">The new data set to cluster.</param>
    /// <param name="distance">The distance function to use.</param>
    /// <remarks>
    /// <para>
    /// This method updates clustering results with a new data set.
    /// This avoids allocating a new ClusterAnalysis instance and
    /// is the preferred method for updating results.
    /// </para>
    /// <para>
    /// The <paramref name="data"/> parameter should be consistent with the 
    /// parameter specified to a constructor or a previous call to 
    /// <see cref="Update(DataFrame)">Update</see>.  
    /// Although they need not be identical (the actual number of rows and 
    /// columns can change), <paramref name="data"/> should have a 
    /// consistent "meaning" across calls to this method.
    /// </para>
    /// <para>
    /// The <paramref name="distance"/> function is only applied to this
    /// particular <c>ClusterAnalysis</c> instance and overrides any
    /// default or specified distance function.
    /// </para>
    /// </remarks>
    public void Update(DataFrame data, Distance.Function distance)
    {
      DistanceFunction = distance;
      ClusterAnalyze(data.ToDoubleMatrix());
    }

    /// <summary>
    /// Updates the results of a cluster analysis using 
    /// a new linkage function.
    /// </summary>
    /// <param name="data">The new data set to cluster.</param>
    /// <param name="linkage">The linkage function to use.</param>
    /// <remarks>
    /// <para>
    /// This method updates clustering results with a new data set.
    /// This avoids allocating a new ClusterAnalysis instance and
    /// is the preferred method for updating results.
    /// </para>
    /// <para>
    /// The <paramref name="data"/> parameter should be consistent with the 
    /// parameter specified to a constructor or a previous call to 
    /// <see cref="Update(DataFrame)">Update</see>.  
    /// Although they need not be identical (the actual number of rows and 
    /// columns can change), <paramref name="data"/> should have a 
    /// consistent "meaning" across calls to this method.
    /// </para>
    /// <para>
    /// The <paramref name="linkage"/> function is only applied to this
    /// particular <c>ClusterAnalysis</c> instance and overrides any
    /// default or specified linkage function.
    /// </para>
    /// </remarks>
    public void Update(DataFrame data, Linkage.Function linkage)
    {
      LinkageFunction = linkage;
      ClusterAnalyze(data.ToDoubleMatrix());
    }

    /// <summary>
    /// Updates the results of a cluster analysis using 
    /// a new distance and linkage function.
    /// </summary>
    /// <param name="data">The new data set to cluster.</param>
    /// <param name="distance">The distance function to use.</param>
    /// <param name="linkage">The linkage function to use.</param>
    /// <remarks>
    /// <para>
    /// This method updates clustering results with a new data set.
    /// This avoids allocating a new ClusterAnalysis instance and
    /// is the preferred method for updating results.
    /// </para>
    /// <para>
    /// The <paramref name="data"/> parameter should be consistent with the 
    /// parameter specified to a constructor or a previous call to 
    /// <see cref="Update(DataFrame)">Update</see>.  
    /// Although they need not be identical (the actual number of rows and 
    /// columns can change), <paramref name="data"/> should have a 
    /// consistent "meaning" across calls to this method.
    /// </para>
    /// <para>
    /// The <paramref name="distance"/> and <paramref name="linkage"/> 
    /// functions are only applied to this particular <c>ClusterAnalysis</c> 
    /// instance and overrides any default or specified distance or 
    /// linkage functions.
    /// </para>
    /// </remarks>
    public void Update(DataFrame data, Distance.Function distance,
      Linkage.Function linkage)
    {
      DistanceFunction = distance;
      LinkageFunction = linkage;
      ClusterAnalyze(data.ToDoubleMatrix());
    }

    /// <summary>
    /// Updates the results of a cluster analysis on a new data set.
    /// </summary>
    /// <param name="data">The new data set to cluster.</param>
    /// <remarks>
    /// <para>
    /// This method updates clustering results with a new data set.
    /// This avoids allocating a new ClusterAnalysis instance and
    /// is the preferred method for updating results.
    /// </para>
    /// <para>
    /// The default distance and linkage function will be used unless 
    /// the <see cref="DistanceFunction"/> and/or
    /// <see cref="LinkageFunction"/> have been explicitly set.
    /// </para>
    /// <para>
    /// The <paramref name="data"/> parameter should be consistent with the 
    /// parameter specified to a constructor or a previous call to 
    /// <see cref="Update(DoubleMatrix)">Update</see>.  
    /// Although they need not be identical (the actual number of rows and 
    /// columns can change), <paramref name="data"/> should have a 
    /// consistent "meaning" across calls to this method.
    /// </para>
    /// </remarks>
    public void Update(DoubleMatrix data)
    {
      ClusterAnalyze(data);
    }

    /// <summary>
    /// Updates the results of a cluster analysis using 
    /// a new distance function.
    /// </summary>
    /// <param name="data">The new data set to cluster.</param>
    /// <param name="distance">The distance function to use.</param>
    /// <remarks>
    /// <para>
    /// This method updates clustering results with a new data set.
    /// This avoids allocating a new ClusterAnalysis instance and
    /// is the preferred method for updating results.
    /// </para>
    /// <para>
    /// The <paramref name="data"/> parameter should be consistent with the 
    /// parameter specified to a constructor or a previous call to 
    /// <see cref="Update(DoubleMatrix)">Update</see>.  
    /// Although they need not be identical (the actual number of rows and 
    /// columns can change), <paramref name="data"/> should have a 
    /// consistent "meaning" across calls to this method.
    /// </para>
    /// <para>
    /// The <paramref name="distance"/> function is only applied to this
    /// particular <c>ClusterAnalysis</c> instance and overrides any
    /// default or specified distance function.
    /// </para>
    /// </remarks>
    public void Update(DoubleMatrix data, Distance.Function distance)
    {
      DistanceFunction = distance;
      ClusterAnalyze(data);
    }

    /// <summary>
    /// Updates the results of a cluster analysis using 
    /// a new linkage function.
    /// </summary>
    /// <param name="data">The new data set to cluster.</param>
    /// <param name="linkage">The linkage function to use.</param>
    /// <remarks>
    /// <para>
    /// This method updates clustering results with a new data set.
    /// This avoids allocating a new ClusterAnalysis instance and
    /// is the preferred method for updating results.
    /// </para>
    /// <para>
    /// The <paramref name="data"/> parameter should be consistent with the 
    /// parameter specified to a constructor or a previous call to 
    /// <see cref="Update(DoubleMatrix)">Update</see>.  
    /// Although they need not be identical (the actual number of rows and 
    /// columns can change), <paramref name="data"/> should have a 
    /// consistent "meaning" across calls to this method.
    /// </para>
    /// <para>
    /// The <paramref name="linkage"/> function is only applied to this
    /// particular <c>ClusterAnalysis</c> instance and overrides any
    /// default or specified linkage function.
    /// </para>
    /// </remarks>
    public void Update(DoubleMatrix data, Linkage.Function linkage)
    {
      LinkageFunction = linkage;
      ClusterAnalyze(data);
    }

    /// <summary>
    /// Updates the results of a cluster analysis using 
    /// a new distance and linkage function.
    /// </summary>
    /// <param name="data">The new data set to cluster.</param>
    /// <param name="distance">The distance function to use.</param>
    /// <param name="linkage">The linkage function to use.</param>
    /// <remarks>
    /// <para>
    /// This method updates clustering results with a new data set.
    /// This avoids allocating a new ClusterAnalysis instance and
    /// is the preferred method for updating results.
    /// </para>
    /// <para>
    /// The <paramref name="data"/> parameter should be consistent with the 
    /// parameter specified to a constructor or a previous call to 
    /// <see cref="Update(DoubleMatrix)">Update</see>.  
    /// Although they need not be identical (the actual number of rows and 
    /// columns can change), <paramref name="data"/> should have a 
    /// consistent "meaning" across calls to this method.
    /// </para>
    /// <para>
    /// The <paramref name="distance"/> and <paramref name="linkage"/> 
    /// functions are only applied to this particular <c>ClusterAnalysis</c> 
    /// instance and overrides any default or specified distance or 
    /// linkage functions.
    /// </para>
    /// </remarks>
    public void Update(DoubleMatrix data, Distance.Function distance,
      Linkage.Function linkage)
    {
      DistanceFunction = distance;
      LinkageFunction = linkage;
      ClusterAnalyze(data);
    }

    /// <summary>
    /// Cut the current cluster hierarchy to create <paramref name="k"/> clusters.
    /// </summary>
    /// <param name="k">The number of clusters to create.</param>
    /// <returns>k clusters.</returns>
    /// <remarks>Individual clusters are denoted by nonnegative integers.</remarks>
    public ClusterSet CutTree(int k)
    {
      // k must lie in [1, N]; the tree must already exist, since linkages_ is read for any k other
      // than 1 and N.
      if (k < 1 || k > observationCount)
        throw new InvalidArgumentException("Invalid cutoff in cluster analysis.");
      int[] R = new int[observationCount];
      if (k == 1)
      {
        for (int i = 0; i < observationCount; i++)
        {
          R[i] = 0;
        }
      }
      else if (k == observationCount)
      {
        for (int i = 0; i < observationCount; i++)
        {
          R[i] = i;
        }
      }
      else
      {
        int x;
        for (int i = 0; i < observationCount; i++)
        {
          x = i;
          // Applying the first N - k merges leaves exactly k distinct root nodes; each point is
          // followed to its root by the same id-replacement walk used for cophenetic distances.
          for (int j = 0; j < observationCount - k; j++)
          {
            if (linkages_[j, 0] == x || linkages_[j, 1] == x)
            {
              x = observationCount + j;
            }
          }
          R[i] = x;
        }
        // The root node ids are arbitrary, such as N + j, so they are renumbered 0..k-1 in order
        // of first appearance by observation index.
        Hashtable newIndex = new Hashtable();
        int c = 0;
        for (int i = 0; i < observationCount; i++)
        {
          if (newIndex.Contains(R[i]))
          {
            R[i] = (int)newIndex[R[i]];
          }
          else
          {
            newIndex.Add(R[i], c);
            R[i] = c;
            c++;
          }
        }
      }
      return new ClusterSet(R);
    }

    /// <summary>
    /// Cut the current cluster hierarchy to create clusters with a given node height.
    /// </summary>
    /// <param name="height">Nodes with a greater height than this will 
    /// not be cut.</param>
    /// <returns>Clusters.</returns>
    /// <remarks>
    /// Individual clusters are denoted by nonnegative integers.
    /// </remarks>
    public ClusterSet CutTree(double height)
    {
      // Row N-2 is the final merge; a height above it yields one cluster. This assumes merge
      // heights rise row by row, as single, complete and average linkage give.
      if (height > linkages_[observationCount - 2, 2])
        return CutTree(1);
      int k = 0;
      while (height > linkages_[k, 2]) k++;
      return CutTree(observationCount - k);
    }
    #endregion

    #region Protected Methods

    private static int index(int i, int j)
    {
      // This maps the unordered pair (i,j), i != j, to a packed lower-triangle index:
      // larger*(larger-1)/2 + smaller. For example, (3,1) gives 3 + 1 = 4, and (1,0) gives 0.
      return (i >= j ? i * (i - 1) / 2 + j : j * (j - 1) / 2 + i);
    }


    /// <summary>
    /// Calculates the distances between vectors using 
    /// the supplied distance function.
    /// </summary>
    /// <param name="data">The <c>m</c> by <c>n</c> data matrix.</param>
    /// <returns>A <c>m(m-1)/2</c> element vector of distances.</returns>
    protected DoubleVector GetDistances(DoubleMatrix data)
    {
      double[] distances;
      // N(N-1)/2 entries are stored row by row for i < j; N = 4 gives 6.
      distances = new double[(data.Rows - 1) * data.Rows / 2];
      int n = 0;
      for (int i = 0; i < data.Rows; i++)
      {
        for (int j = i + 1; j < data.Rows; j++)
        {
          distances[n++] = distanceFunction_(data.Row(i), data.Row(j));
        }
      }
      return new DoubleVector(distances);
    }

    /// <summary>
    /// Creates the linkages matrix using 
    /// the supplied linkage function.
    /// </summary>
    /// <returns>An <c>(n - 1)</c> x <c>3</c> matrix of linkages.</returns>
    protected DoubleMatrix GetLinkages()
    {
      DoubleMatrix linkages = new DoubleMatrix(observationCount - 1, 3);
      // Node ids run from 0 to 2N-2: N leaves plus N-1 merged nodes. m holds cluster sizes, and 0
      // marks a node that is absorbed or not yet formed.
      int nn = 2 * observationCount - 1;
      int[] m = new int[nn];
      // The packed triangle covers all 2N-1 nodes, so the distances of new nodes fit alongside the
      // original ones.
      double[] d = new double[nn * (nn - 1) / 2];
      int z = 0;
      int i, j;
      for (i = 0; i < observationCount; i++)
      {
        m[i] = 1;
        for (j = i + 1; j < observationCount; j++)
        {
          d[index(i, j)] = distances_[z++];
        }
      }

      for (int a = 0; a < linkages.Rows; a++)
      {

        int h = observationCount + a;
        int c1 = 0, c2 = 0;
        double minDist = double.MaxValue, dist;
        // The closest pair is found by exhaustive search over live nodes, O(h^2) per step and
        // O(N^3) overall. Strict < keeps the first pair found on ties, so ties break toward lower
        // indices.
        for (i = 0; i < h; i++)
        {
          if (m[i] != 0)
          {
            for (j = i + 1; j < h; j++)
            {
              if (m[j] != 0)
              {
                dist = d[index(i, j)];
                if (dist < minDist)
                {
                  c1 = i;
                  c2 = j;
                  minDist = dist;
                }
              }
            }
          }
        }
        linkages[a, 0] = c1;
        linkages[a, 1] = c2;
        linkages[a, 2] = minDist;
        // The distance from each remaining live node to the new node h is derived from the old
        // distances by the linkage function, before c1 and c2 are retired below.
        for (int k = 0; k < h; k++)
        {
          if (m[k] != 0 && k != c1 && k != c2)
          {
            d[index(k, h)] = linkageFunction_(d[index(k, c1)], d[index(k, c2)],
              d[index(c1, c2)],
              m[k], m[c1], m[c2]);
          }
        }
        // The merged size is set only after the linkage call, which needs the old sizes m[c1] and
        // m[c2].
        m[h] = m[c1] + m[c2];
        m[c1] = 0;
        m[c2] = 0;
      }
      return linkages;
    }

    private void ClusterAnalyze(DoubleMatrix data)
    {
      // With fewer than two rows, GetLinkages would build a matrix with N-1 <= 0 rows.
      observationCount = data.Rows;
      distances_ = GetDistances(data);
      linkages_ = GetLinkages();
      // The cophenetic cache from any previous data is cleared so it is rebuilt from the new
      // linkages.
      cophenetic_ = null;
    }
    #endregion
  }
}
