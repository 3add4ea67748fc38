using System;

using CenterSpace.NMath.Core;
using App.Filters;

namespace CenterSpace.NMath.Stats
{
    /// <summary>
    /// Creates a NMF approximation to a matrix then performs clustering based on a consensus
    /// matrix for the approximation.
    /// </summary>
    /// <typeparam name="Alg">Update algorithm the class uses.</typeparam>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class NMFClustering<Alg> where Alg : INMFUpdateAlgorithm, new()
	{
        public static int DEFAULT_MAX_FACTORIZATION_ITERATIONS = 2000;
        public static int DEFAULT_STOPPING_ADJACENCY = 40;
        public static int DEFAULT_CONV_CHECK_PEROID = 10;

        public NMFClustering(int maximumIterations, int stoppingAdjacency, int convergenceCheckPeriod,
            Alg updater)
        {
            maxFactorizationIterations = maximumIterations;
            stoppingAdjacency_ = stoppingAdjacency;
            convergenceCheckPeriod_ = convergenceCheckPeriod;

            // Each call to the underlying factorization runs at most this many iterations, so a
            // check period larger than the maximum total is clamped to that maximum.
            int checkPeriod = Math.Min(convergenceCheckPeriod_, maxFactorizationIterations);
            nmf_ = new NMFact(false, checkPeriod, updater);
        }

        public NMFClustering(int maximumIterations, int stoppingAdjacency, int convergenceCheckPeriod) :
            this(maximumIterations, stoppingAdjacency, convergenceCheckPeriod, new Alg())
        {
        }

        public NMFClustering(int maximumIterations, int stoppingAdjacency) : 
            this(maximumIterations, stoppingAdjacency, DEFAULT_CONV_CHECK_PEROID, new Alg())
        {
        }

        public NMFClustering(Alg updater) :
            this(DEFAULT_MAX_FACTORIZATION_ITERATIONS, 
            DEFAULT_STOPPING_ADJACENCY, 
            DEFAULT_CONV_CHECK_PEROID, 
            updater)
        {
        }

        public NMFClustering() :
            this(DEFAULT_MAX_FACTORIZATION_ITERATIONS,
            DEFAULT_STOPPING_ADJACENCY,
            DEFAULT_CONV_CHECK_PEROID,
            new Alg())
        {
        }

        /// <summary>
        /// Gets the total number of factorization iterations.
        /// </summary>
        public int Iterations 
        {
            get { return iterations_;  }
        }
        /// <summary>
        /// Gets whether the factorization converged.
        /// </summary>
        public bool Converged
        {
            get
            {
                return converged_;
            }
        }

        /// <summary>
        /// Gets and sets the period with which to check for convergence
        /// of the factorization during non-negative matrix factorization.
        /// </summary>
        public int ConvergenceCheckPeriod
        {
            get
            {
                return convergenceCheckPeriod_;
            }
            set
            {
                convergenceCheckPeriod_ = value;
                // The per-call iteration count must be recomputed whenever either the check period
                // or the maximum changes; the MaxFactorizationIterations setter does the same.
                nmf_.NumIterations = Math.Min(convergenceCheckPeriod_, maxFactorizationIterations);
            }
        }

        /// <summary>
        /// Gets and sets the update algorithm. 
        /// </summary>
        /// <remarks>
        /// Values already set are preserved on an update assignment.
        /// For example, changing the distance metric in the middle of an NMFact is
        /// supported.
        /// </remarks>
        public Alg Updater
        {
            get { return (Alg)nmf_.UpdateAlgorithm; }
            set
            {
                nmf_.UpdateAlgorithm = value;
            }
        }

        /// <summary>
        /// Gets and sets the stopping adjacency.
        /// </summary>
        public int StoppingAdjacency
        {
            get { return stoppingAdjacency_; }
            set { stoppingAdjacency_ = value; }
        }

        /// <summary>
        /// Gets the computed connectivity matrix.
        /// </summary>
        public ConnectivityMatrix Connectivity 
        { 
            get { return connectivity_;  } 
        }
        /// <summary>
        /// Gets and sets the maximum allowed consensus clustering iterations.
        /// </summary>
        /// <remarks>
        /// This number is in addition to what is set for
        /// the underlying matrix factorization.
        /// </remarks>
        public int MaxFactorizationIterations
        {
            get { return maxFactorizationIterations;  }
            set
            {
                maxFactorizationIterations = value;
                nmf_.NumIterations = Math.Min(convergenceCheckPeriod_, maxFactorizationIterations);
            }
        }

        /// <summary>
        /// Returns the W factorization matrix for clustering.
        /// </summary>
        public DoubleMatrix W
        {
            get { return nmf_.W; }
        }

        /// <summary>
        /// Returns the H factorization matrix for use in clustering.
        /// </summary>
        public DoubleMatrix H { get { return nmf_.H; } }
        /// <summary>
        /// Returns the cost (i.e. distance) between factorized W*H and the original input
        /// matrix data.
        /// </summary>
        public double Cost { get { return nmf_.Cost; } }

        /// <summary>
        /// Returns the obtained cluster set
        /// </summary>
        public ClusterSet ClusterSet
        {
            get
            {
                return clusterSet_;
            }
        }

        /// <summary>
        /// Factor an input matrix of a given rank, converging on a matrix of
        /// exposures.
        /// </summary>
        /// <remarks>
        /// This overload generates random base factor and exposure
        /// matrices (W and H, respectively) and continues running until one of 
        /// the following conditions is reached:
        /// 
        /// <list type="bullet">
        /// <item>
        /// <term>The exposure matrix converges on a consensus.</term>
        /// </item>
        /// <item>
        /// <term>The distance metric shows no improvement for 
        /// a specified number of iterations.</term>
        /// </item>
        /// </list>
        /// </remarks>
        /// <param name="v">Input factorization matrix.</param>
        /// <param name="k">Factorization rank.</param>
        public bool Factor(DoubleMatrix v, int k)
        {
            // This check is strict (k must be less than v.Cols), while Detail_ValidateWandH
            // accepts k equal to v.Cols.
            if (k >= v.Cols)
            {
                throw new InvalidArgumentException(
                    string.Format(
                        "The rank k={0} must be less than the number of columns, {1}, in v",
                        k,
                    v.Cols));
            }
            // The iteration count restarts at 0 for each Factor call. It counts the initial
            // factorization plus every refinement pass in Detail_Factor.
            iterations_ = 0;
            nmf_.Factor(v, k);
            iterations_ += nmf_.NumIterations;
            return this.Detail_Factor(v, k);
        }

        /// <summary>
        /// Factor an input matrix of a given rank, converging on a matrix of
        /// exposures.
        /// </summary>
        /// <remarks>
        /// This overload uses input factor and exposure matrices supplied
        /// by the user and continues running until one of the following
        /// conditions is reached:
        /// <list type="bullet">
        /// <item>
        /// <term>The exposure matrix converges on a consensus.</term>
        /// </item>
        /// <item>
        /// <term>The distance metric shows no improvement for 
        /// a specified number of iterations.</term>
        /// </item>
        /// </list>
        /// <para>
        /// This method is useful when continuing convergence of an existing data fit.
        /// </para>
        /// <para>
        /// Also, note that setting a random seed before calling creates a strong seed 
        /// for reproducability. 
        /// </para>
        /// </remarks>
        /// <param name="v">Input factorization matrix</param>
        /// <param name="k">Factorization rank</param>
        /// <param name="w">Input base factor matrix</param>
        /// <param name="h">Input exposure matrix</param>
        public bool Factor(DoubleMatrix v, int k, DoubleMatrix w, DoubleMatrix h)
        {
            Detail_ValidateWandH(v, k, w, h);
            iterations_ = 0;
            nmf_.Factor(v, k, w, h);
            iterations_ += nmf_.NumIterations;
            return this.Detail_Factor(v, k);
        }


        /// <summary>
        /// Factor an input data matrix of a given rank, converging on a matrix of
        /// exposures.
        /// </summary>
        /// <remarks>
        /// This overload uses input factor and exposure matrices supplied
        /// by the user and continues running until one of the following
        /// conditions is reached:
        /// <list type="bullet">
        /// <item>
        /// <term>The exposure matrix converges on a consensus.</term>
        /// </item>
        /// <item>
        /// <term>The distance metric shows no improvement for 
        /// a specified number of iterations.</term>
        /// </item>
        /// </list>
        /// <para>
        /// This method is useful when continuing convergence of an existing data fit.
        /// </para>
        /// <para>
        /// Also, note that setting a random seed before calling creates a strong seed 
        /// for reproducability. 
        /// </para>
        /// </remarks>
        public bool Factor(DataFrame data, int k, DoubleMatrix w, DoubleMatrix h)
        {
            // Column headers are applied after factoring, because Detail_Factor replaces
            // connectivity_ with a new object that would drop any labels set earlier.
            bool conv = this.Factor(data.ToDoubleMatrix(), k, w, h);
            if (data.ColumnHeaders != null && data.ColumnHeaders.Length != 0)
            {
                connectivity_.Labels = data.ColumnHeaders;
            }
            return conv;
        }

        /// <summary>
        /// Factor an input data matrix of a given rank, converging on a matrix of
        /// exposures.
        /// </summary>
        /// <remarks>
        /// This overload generates random base factor and exposure
        /// matrices (W and H, respectively) and continues running until one of 
        /// the following conditions is reached:
        /// 
        /// <list type="bullet">
        /// <item>
        /// <term>The exposure matrix converges on a consensus.</term>
        /// </item>
        /// <item>
        /// <term>The distance metric shows no improvement for 
        /// a specified number of iterations.</term>
        /// </item>
        /// </list>
        /// </remarks>
        public bool Factor(DataFrame data, int k)
        {
            bool conv = this.Factor(data.ToDoubleMatrix(), k);
            if (data.ColumnHeaders != null && data.ColumnHeaders.Length != 0)
            {
                connectivity_.Labels = data.ColumnHeaders;
            }
            return conv;
        }

        private static void Detail_ValidateWandH(DoubleMatrix v,
            int k,
          DoubleMatrix w, DoubleMatrix h)
        {
            if (k > v.Cols)
            {
                throw new InvalidArgumentException(
                    string.Format("The rank k={0} must be less than the number of columns, {1}, in v",
                        k,
                        v.Cols));
            }
            int rowSize = v.Rows;
            int colSize = v.Cols;
            if (w.Rows != rowSize || w.Cols != k)
            {
                throw new InvalidArgumentException(
                    string.Format("Expected w size to be {0} x {1}, found {2} x {3}",
                    rowSize, k, w.Rows, w.Cols));
            }
            if (h.Rows != k || h.Cols != colSize)
            {
                throw new InvalidArgumentException(
                    string.Format("Expected h size to be {0} x {1}, found {2} x {3}",
                    k, colSize, h.Rows, h.Cols));
            }
        }


        /// <summary>
        /// Repeats the factorization from the current W and H until the column connectivity has
        /// stayed the same for stoppingAdjacency_ consecutive checks, or until the iteration budget
        /// is used up. Convergence is reported only when the loop stops on stability.
        /// </summary>
        private bool Detail_Factor(DoubleMatrix v, int k)
        {
            // stop check
            int adjacency = 0;
            // The first comparison is made against a new ConnectivityMatrix(v.Cols), so on the
            // first pass adjacency either starts counting or resets depending on how that compares
            // to the first result.
            ConnectivityMatrix prevConsensus = new ConnectivityMatrix(v.Cols);

            while (true)
            {
                // compute clusters
                connectivity_ = ReplicationHelpers.BuildColumnConnectivity(nmf_.H);
                // The comparison uses ==. That tests content only if ConnectivityMatrix overloads
                // the operator; otherwise it tests reference identity.
                if (prevConsensus == connectivity_)
                {
                    adjacency += 1;
                }
                else
                {
                    adjacency = 0;
                }

                // The check runs before any further factoring, so a starting iteration count
                // already at or above the maximum produces clusters from the initial factorization
                // alone.
                if ((adjacency >= stoppingAdjacency_) || (iterations_ >= maxFactorizationIterations))
                {
                    break;
                }

                nmf_.Factor(v, k, nmf_.W, nmf_.H);
                iterations_ += nmf_.NumIterations;

                // The values are copied into prevConsensus instead of assigning the reference, so
                // the next connectivity_ is compared with a snapshot of this pass.
                prevConsensus.DataVector[Slice.All] = connectivity_.DataVector;
            }
            // Converged when the clusters stayed the same for the stopping adjacency, even if that
            // happened on the last allowed iteration.
            converged_ = adjacency >= stoppingAdjacency_;
            
            Detail_ComputeClusterSet();
            
            return converged_;
        }

        /// <summary>
        /// Assigns cluster ids in order of the first unseen column. Every later column connected to
        /// it joins that cluster. Example: links 0-2 and 1-3 give memberships 0, 1, 0, 1.
        /// </summary>
        private void Detail_ComputeClusterSet()
        {
            // best memberships
            int itemCount = nmf_.V.Cols;
            var seen = new System.Collections.Generic.List<int>(itemCount);
            int[] memberships = new int[itemCount];

            int cluster = 0; // cluster 0 based and very important for membership array

            for (int i = 0; i < nmf_.V.Cols; i++)
            {
                // Stops early once every column has been assigned. Column 0 itself is never added
                // to seen, so this only fires when the list has grown through connections.
                if (seen.Count == nmf_.V.Cols)
                    break;
                if (!seen.Contains(i))
                {
                    memberships[i] = cluster;

                    // Only columns to the right of i are checked, because any connection to an
                    // earlier column would already have put i into seen.
                    for (int j = i + 1; j < connectivity_.Order; j++)
                    {
                        if (connectivity_[i, j] == 1.0)
                        {
                            memberships[j] = cluster;
                            seen.Add(j);
                        }
                    }
                    cluster += 1;
                }
            }
            clusterSet_ = new ClusterSet(memberships);
        }

        private int maxFactorizationIterations = DEFAULT_MAX_FACTORIZATION_ITERATIONS;
        private int stoppingAdjacency_ = DEFAULT_STOPPING_ADJACENCY;
        private int convergenceCheckPeriod_ = DEFAULT_CONV_CHECK_PEROID;
        private ConnectivityMatrix connectivity_;

        // holds whether the factorization converged or not
        private bool converged_;
        private NMFact nmf_;
        private int iterations_;

        private ClusterSet clusterSet_;

    }
}
