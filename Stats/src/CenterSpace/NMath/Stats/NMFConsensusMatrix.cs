using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  #region class ConsensusMatrix<Alg>
  /// <summary>
  /// A consensus matrix is the result of running the NMF algorithm a number of times
  /// and averaging the connectivity matrices.
  /// </summary>
  /// <typeparam name="Alg">Type of NMF update algorithm</typeparam>
  [ComVisible( false )]
  public class NMFConsensusMatrix<Alg> : ConnectivityMatrix
    where Alg : INMFUpdateAlgorithm, new()
  {
    /// <summary>
    /// Only a reference to v is stored, so changes the caller makes afterwards show through; the
    /// matrix is read only during construction.
    /// </summary>
    DoubleMatrix v_;
    int k_;
    int numberOfRuns_;
    NMFClustering<Alg> nmf_;
    int numberOfConvergedRuns_;

    #region Constructors

#pragma warning disable 419

    /// <summary>Constructor</summary>
    /// <param name="v">matrix to be factorized</param>
    /// <param name="k">rank of factorization</param>
    /// <param name="numberOfRuns">run this many times</param>
    /// <param name="nmf">NMF classifier</param>
    public NMFConsensusMatrix( DoubleMatrix v, int k, int numberOfRuns,
      NMFClustering<Alg> nmf )
      : base( v.Cols )
    {
      // All fields must be set before ComputeConsensusMatrix, which runs inside the constructor.
      v_ = v;
      k_ = k;
      numberOfRuns_ = numberOfRuns;
      nmf_ = nmf;
      ComputeConsensusMatrix();
    }

    /// <summary>Constructor</summary>
    /// <param name="data">matrix to be factorized</param>
    /// <param name="k">rank of factorization</param>
    /// <param name="numberOfRuns">run this many times</param>
    /// <param name="nmf">NMF classifier</param>
    public NMFConsensusMatrix( DataFrame data, int k, int numberOfRuns,
      NMFClustering<Alg> nmf )
      : this( data.ToDoubleMatrix(), k, numberOfRuns, nmf )
    {
      // Labels are set only after the chained constructor has already computed the consensus.
      if ( data.ColumnHeaders != null && data.ColumnHeaders.Length != 0 )
        SetLabels( data.ColumnHeaders );
    }

    /// <summary>Constructor</summary>
    /// <param name="v">matirx to be factorized</param>
    /// <param name="columnLables">optional column labels</param>
    /// <param name="k">rank of factorization</param>
    /// <param name="numberOfRuns">run this many times</param>
    /// <param name="nmf">NMF classifier</param>
    public NMFConsensusMatrix( DoubleMatrix v,
      IEnumerable<string> columnLables, int k, int numberOfRuns,
      NMFClustering<Alg> nmf )
      : this( v, k, numberOfRuns, nmf )
    {
      // Replaces whatever labels the base class holds; a null sequence throws here.
      labels_ = new List<string>( columnLables );
    }

    /// <summary>Constructor</summary>
    /// <param name="data">matrix to be factorized</param>
    /// <param name="columnLables">optional column labels</param>
    /// <param name="k">rank of factorization</param>
    /// <param name="numberOfRuns">run this many times</param>
    /// <param name="nmf">NMF classifier</param>
    public NMFConsensusMatrix( DataFrame data,
      IEnumerable<string> columnLables, int k, int numberOfRuns,
      NMFClustering<Alg> nmf )
      : this( data.ToDoubleMatrix(), columnLables, k, numberOfRuns, nmf )
    {
    }

    /// <summary>Constructor</summary>
    /// <param name="v">matrix to be factorized</param>
    /// <param name="k">rank of factorization</param>
    /// <param name="numberOfRuns">run this many times</param>
    public NMFConsensusMatrix( DoubleMatrix v, int k, int numberOfRuns )
      : this( v, k, numberOfRuns, new NMFClustering<Alg>() )
    {
    }

    /// <summary>Constructor</summary>
    /// <param name="data">matrix to be factorized</param>
    /// <param name="k">rank of factorization</param>
    /// <param name="numberOfRuns">run this many times</param>
    public NMFConsensusMatrix( DataFrame data, int k, int numberOfRuns )
      : this( data.ToDoubleMatrix(), k, numberOfRuns )
    {
    }

    /// <summary>Constructor</summary>
    /// <param name="v">matrix to be factorized</param>
    /// <param name="columnLabels">optional column labels</param>
    /// <param name="k">rank of factorization</param>
    /// <param name="numberOfRuns">run this many times</param>
    public NMFConsensusMatrix( DoubleMatrix v,
      IEnumerable<string> columnLabels, int k, int numberOfRuns )
      : this( v, k, numberOfRuns, new NMFClustering<Alg>() )
    {
      labels_ = new List<string>( columnLabels );
    }

    /// <summary>Constructor</summary>
    /// <param name="data">matrix to be factorized</param>
    /// <param name="columnLabels">optional column labels</param>
    /// <param name="k">rank of factorization</param>
    /// <param name="numberOfRuns">run this many times</param>
    public NMFConsensusMatrix( DataFrame data,
      IEnumerable<string> columnLabels, int k, int numberOfRuns )
      : this( data.ToDoubleMatrix(), columnLabels, k, numberOfRuns )
    {
    }
    #endregion

    /// <summary>Number of runs that converged</summary>
    public int NumberOfConvergedRuns
    {
      get { return numberOfConvergedRuns_; }
    }

    /// <summary>NMF classifier</summary>
    public NMFClustering<Alg> Nmf
    {
      get { return nmf_; }
      set { nmf_ = value; }
    }

    /// <summary>
    /// Averages the connectivity matrices over all runs. Runs that did not converge are still
    /// included and only counted, so a consensus value of 0.5 means a pair of columns was clustered
    /// together in half of all runs.
    /// </summary>
    private void ComputeConsensusMatrix()
    {
      numberOfConvergedRuns_ = 0;

      for ( int i = 0; i < numberOfRuns_; i++ )
      {
        // Each call starts from new random factors, which is why the runs can disagree at all.
        if ( nmf_.Factor( v_, k_ ) )
          numberOfConvergedRuns_++;

        ConnectivityMatrix connMatrix = nmf_.Connectivity;
        dataVector_ += connMatrix.DataVector;
      }

      // Divides by the total number of runs, not by the number that converged. numberOfRuns of 0
      // divides by zero.
      dataVector_.Scale( 1.0 / numberOfRuns_ );
    }
  }
  #endregion // class ConsensusMatrix<Alg>
}
