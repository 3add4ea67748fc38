using System;
using CenterSpace.NMath.Core;
using CenterSpace.NMath.Matrix;

namespace CenterSpace.NMath.Stats {
  /// <summary>
  /// Correlates input variables by rank according to a specified rank correlation matrix.
  /// </summary> 
  /// <remarks>
  /// <para>
  /// Input variables are generated via random value creation.  To reduce
  /// sample error, the same random values are used to generate each input
  /// variable, with possilbe permutations to account for standard deviation differences
  /// between the variables.  The random values are used to create Van der Waerden
  /// scores.  After each set of random values has been permuted, the values are
  /// permuted once again via a lower-upper triangular matrix transformation to
  /// insure that the resulting rank correlations are at least as close to the desired
  /// correlation matrix <m>R*</m> specified in the constructor.
  /// </para>
  /// <para>
  /// To use the correlator, call GetCorrelatedInputs with a matrix of inputs.
  /// The inputs are treated as column vectors of the matrix, while scores (as described above)
  /// are treated as row vectors.  Thus, the columns of <paramref name="inputs"/> will be correlated
  /// according to the rank correlation matrix specified in the constructor.
  /// </para>
  /// <para>
  /// For more details, see P. Dixon, et al., "Calculation and Uncertainty Analysis of CCDF and PAGs for WIPP Following the Guidance of EPA's 40 CFR 194, April 15, 1997".
  /// http://www.em.doe.gov/wipp/documents/analysis/CRA/ENG_SABooks/22_PROB_RELEASE_OPS_No1.pdf
  /// </para>
  /// </remarks>
  [Serializable]
  public class InputVariableCorrelator : ICloneable {

    #region Constructors

    /// <summary>
    /// Protected default constructor so that deserialization can access.
    /// </summary>
    protected InputVariableCorrelator() {
    }

    /// <summary>
    /// Constructs an <c>InputVariableCorrelator</c> for <paramref name="numSamples"/>
    /// according to the specified rank correlation matrix.
    /// </summary>
    /// <param name="numSamples">The number of samples that will be correlated.</param>
    /// <param name="desiredCorrelationMatrix">The rank correlation matrix.</param>
    public InputVariableCorrelator(int numSamples, DoubleSymmetricMatrix desiredCorrelationMatrix) {
      // The sample size and variable count come from the arguments, and the variable count equals
      // the matrix order.
      sampleSize_ = numSamples;
      numInputVariables_ = desiredCorrelationMatrix.Order;
      // Rstar_ must be computed before the index permutations, because the permutations read its
      // columns. ComputeR also overwrites sampleSize_ and numInputVariables_ with the same values.
      Rstar_ = ComputeRstar(numSamples, desiredCorrelationMatrix.Cols, desiredCorrelationMatrix);
      ComputeIndexPermutations(numSamples);
    }

    /// <summary>
    /// Constructs an <c>InputVariableCorrelator</c> for <paramref name="numSamples"/>
    /// according to the specified rank correlation matrix.
    /// </summary>
    /// <param name="numSamples">The number of samples that will be correlated.</param>
    /// <param name="desiredCorrelationMatrix">The rank correlation matrix.</param>
    public InputVariableCorrelator(int numSamples, DoubleMatrix desiredCorrelationMatrix)
      : this(numSamples, new DoubleSymmetricMatrix(desiredCorrelationMatrix)) {
    }

    /// <summary>
    /// Protected non-public copy constructor not accessible except via <see cref="Clone"/>.
    /// </summary>
    /// <param name="other">The <c>InputVariableCorrelator</c> to copy from.</param>
    protected InputVariableCorrelator(InputVariableCorrelator other) {
      sampleSize_ = other.sampleSize_;
      numInputVariables_ = other.numInputVariables_;
      // The null checks cover instances built through the protected parameterless constructor,
      // whose arrays are never filled.
      if (other.Rstar_ != null) {
	Rstar_ = (DoubleMatrix)other.Rstar_.Clone();
      }
      if (other.indexPermutations_ != null) {
	// Each permutation row is copied element by element, so the clone shares no arrays with the
	// source. The copy assumes the source rows have exactly sampleSize_ entries.
	indexPermutations_ = new int[numInputVariables_][];
        for (int ip = 0; ip < numInputVariables_; ip++) {
  	  indexPermutations_[ip] = new int[sampleSize_];
	  for (int i = 0; i < sampleSize_; i++) {
	    indexPermutations_[ip][i] = other.indexPermutations_[ip][i];
	  }
        }
      }
    }

    #endregion

    #region Properties

    /// <summary>
    /// Rank Correlation Matrix, R*.
    /// </summary>
    public DoubleMatrix Rstar => Rstar_;

    /// <summary>
    /// Number of input variables/columns of R.
    /// </summary>
    public int NumInputVariables => numInputVariables_;

    /// <summary>
    /// Number of rows of R.
    /// </summary>;
    public int SampleSize => sampleSize_;

    #endregion

    #region Methods

    /// <summary>
    /// Returns the inputs that are correlated according to the rank correlation matrix.
    /// </summary>
    /// <param name="inputs">The input variables that to correlate.</param>
    /// <returns>The correlated input variables.</returns>
    /// <remarks>
    /// The number of columns of <paramref name="inputs"/> must be equal to <see cref="NumInputVariables"/>.
    /// </remarks>
    public DoubleMatrix GetCorrelatedInputs(DoubleMatrix inputs) {
      // Only the column count is checked. The row count must equal SampleSize, because Shuffle
      // indexes rows through permutations of that length.
      if (inputs.Cols != Rstar_.Cols) {
	throw new InvalidArgumentException(
	  String.Format("Number of input variables: {0}, does not match the number of variables: {1}, in the specified correlation matrix.",
	    inputs.Cols, Rstar_.Cols));
      }
      DoubleMatrix correlatedInputs = Shuffle(inputs);
      return correlatedInputs;
    }

    /// <summary>
    /// Create a deep copy of the <c>InputVariableCorrelator</c>.
    /// </summary>
    /// <returns>A copy of this <c>InputVariableCorrelator</c>.</returns>
    public virtual object Clone() {
      return new InputVariableCorrelator(this);
    }

    #endregion

    #region Protected Methods

    /// <summary>
    /// Given a rank correlation matrix, R*, and corresponding C matrix, returns
    /// R* = R x C, where R is the Van der Waerden matrix.
    /// </summary>
    /// <param name="numSamples"></param>
    /// <param name="numVariables"></param>
    /// <param name="desiredCorrelationMatrix"></param>
    /// <returns></returns>
    protected virtual DoubleMatrix ComputeRstar(int numSamples, int numVariables, DoubleSymmetricMatrix desiredCorrelationMatrix) {
      // The Cholesky factorization fails unless the desired matrix is symmetric positive definite.
      // In that case construction throws instead of producing a transform.
      DoubleSymPDFact eig = new DoubleSymPDFact(desiredCorrelationMatrix);
      if (!eig.IsGood) {
        throw new InvalidArgumentException("Rank correlation matrix is not positive definite.");
      }
      DoubleUpperTriMatrix C = eig.CholeskyFactor;
      // Each row of R times the upper-triangular factor gives rows of Rstar with approximately the
      // desired correlation. Only the column ranks of this product are used later.
      return NMathFunctions.Product(ComputeR(numSamples, numVariables),
                                    MatrixFunctions.ToGeneralMatrix(C));
    }

    /// <summary>
    /// Computes the <c>sampleSize</c> x <c>numberOfInputVariables</c> matrix R, as described in
    /// P. Dixon, et al., "Calculation and Uncertainty Analysis of CCDF and PAGs
    /// for WIPP Following the Guidance of EPA's 40 CFR 194, April 15, 1997".
    /// http://www.em.doe.gov/wipp/documents/analysis/CRA/ENG_SABooks/22_PROB_RELEASE_OPS_No1.pdf
    /// Each column of the returned matrix will contain the same set of 
    /// Van der Waerden scores, "shuffled" via <see cref="Shuffle(DoubleVector)"/>.
    /// </summary>
    /// <param name="sampleSize">The number of rows of the matrix R to be returned.</param>
    /// <param name="numberOfInputVariables">The number of columns of the matrix R to be returned.</param>
    /// <returns>The matrix R.</returns>
    /// <remarks>
    /// The matrix returned by this method will be multiplied by a matrix C, where C Trans(C) = R*. 
    /// To derive C, any Cholesky decomposition algorithm may be applied to R*, resulting in a lower
    /// triangular matrix C, where C Trans(C) = R*.
    /// </remarks>
    protected virtual DoubleMatrix ComputeR(int sampleSize, int numberOfInputVariables) {
      numInputVariables_ = numberOfInputVariables;
      sampleSize_ = sampleSize;
      DoubleMatrix R = new DoubleMatrix(sampleSize_,numInputVariables_);
      // Every column starts from the same score vector and is then permuted independently. The
      // columns therefore share a distribution and differ only in order.
      DoubleVector sR = GetScores(sampleSize_);
      for (int col = 0; col < R.Cols; col++) {
	// The scores are copied into the column before shuffling, and the shuffle permutes that column
	// in place. sR itself is left unchanged.
	R.Col(col)[Slice.All] = sR;
	Shuffle(R.Col(col));
      }
      return R;
    }
    
    /// <summary>
    /// Returns the Van der Waerden scores.
    /// </summary>
    /// <param name="sampleSize"></param>
    /// <returns></returns>
    /// <list type="number">
    ///  <listheader>
    ///    <description>The Van der Waerden scores <m>x_1, x_2,..., x_n</m>.</description>
    ///  </listheader>
    ///  <item>
    ///    <description>Generate, using a good random number generator, the first <m>m</m> random numbers 
    ///    <m>R_1, R_2,..., R_1001</m> from the standard normal distribution, where <m>m</m> is the number of LHS intervals (the sample size).</description>
    ///  </item>
    ///  <item>
    ///    <description>Effectively make a LHS over the standard normal distribution by partitioning the cumulative distribution 
    ///    function (0 to 1) into <m>m</m> equal length intervals.  Permute the random numbers into a column vector of 
    ///    Van der Waerden scores <m>x_1,x_2,.., x_1001</m> such that <m>x_1 < x_2 < ...< x_n</m>, and sample <m>x_i</m> 
    ///    from each interval <m>i = 1,...,m</m>.  The permutation procedure is as follows:</description>
    ///    <list type="bullet">
    ///      <item>
    ///        <description>Initialize: <m>Rank_i = 0;  i = 1, 2,.., m</m>.</description>
    ///      </item>
    ///      <item>
    ///        <description>Compute: <m>Rank_i = \sum_{j=1}^m \theta_{ij}; i = 1, 2,.., m</m>,
    ///        where <m>\theta_{ij}= 1</m> if <m>R_i>R_j</m>. The values of <m>Rank_i</m> are the ranks of <m>R_i</m>.</description>
    ///      </item>
    ///      <item>
    ///        <description>Compute: <m>x_i = \Phi^{-1}((Rank_i-Zeta_i)/(m+1-2Zeta))</m>, where <m>\Phi</m> is the cumulative distribution function
    ///        for the standard normal distribution, and <m>\Zeta_i</m> is a random sample from a uniform
    ///        distribution U(0, 1).</description>
    ///      </item>
    ///    </list>
    ///    <description>Note: We use <m>Zeta = 0.5</m>, 
    ///    the midpoint of each interval to sample the <m>x_i</m> values as follows:
    ///    <m>x_i = \Phi^(-1)((i-0.5)/m); i = 1, 2, .., m</m>.</description>
    ///  </item>
    /// </list>
    protected virtual DoubleVector GetScores(int sampleSize) {
      return StatsFunctions.VanDerWaerdenScores(sampleSize);
    }

    #endregion

    #region Protected Data Members

    protected DoubleMatrix Rstar_ = null;
    protected int numInputVariables_;
    protected int sampleSize_;
    protected int[][] indexPermutations_ = null;
    /// <summary>
    /// The fixed seed makes the permutations, and hence the output row order, reproducible across
    /// runs and instances. A clone gets a fresh generator with the same seed.
    /// </summary>
    protected Random intRng_ = new Random(6488);

    #endregion

    #region Private Methods

    /// <summary>
    /// Algorithm L0, for generating a random permutation, as in Knuth Vol. II, page 125.
    /// </summary>
    private void Shuffle(DoubleVector a) {
      for (int i = a.Length-1; i >= 1; --i) {
	int j = UniformInteger(0, i + 1);
	double temp = a[j];
        a[j] = a[i];
	a[i] = temp;
      }
    }

    /// <summary>
    /// Pseudorandom integer uniformly distributed over the half-open
    /// interval [a, b).
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <returns></returns>
    private int UniformInteger(int a, int b) {
      int low;
      int high;
      // The bounds are reordered so that the Next argument is non-negative.
      if (a < b) {
        low = a; high = b;
      } else {
        low = b; high = a; // Default (a = b): arbitrarily return b.
      }
      // Next(n) returns a value in [0, n), so the result lies in [low, high) and high is never
      // returned.
      return intRng_.Next(high - low) + low;
    }

    /// <summary>
    /// After computing the rank correlation matrix, the sorted RankCorMat
    /// is not simply the Van der Waerden scores. Thus, the correct correlation
    /// matrix is computed via CorMat = RR_Trans. The variables that are then
    /// correlated are the results of CorMat*X_Trans.
    /// </summary>
    /// <returns></returns>
    private DoubleMatrix Shuffle(DoubleMatrix inputs) {
      // Each output column receives the sorted values of the matching input column. The j-th
      // smallest value is placed at the row where Rstar's column holds its j-th smallest entry, so
      // output ranks follow Rstar's ranks while each column keeps the original set of values.
      DoubleMatrix correlatedInputs_ = new DoubleMatrix(inputs.Rows,inputs.Cols);
      for (int i = 0; i < correlatedInputs_.Cols; i++) {
	// Sorting a copy leaves the caller's matrix untouched.
	double[] sortedInput = inputs.Col(i).ToArray();
	Array.Sort(sortedInput);
        DoubleVector corInput = correlatedInputs_.Col(i);
	for (int j = 0; j < sortedInput.Length; j++) {
          corInput[indexPermutations_[i][j]] = sortedInput[j];
	}
      }
      return correlatedInputs_;
    }

    /// <summary>
    /// Compute an array of index permutations.  We will index into the randomly-sampled
    /// inverse cdf scores to permute them and make them have special properties
    /// of rank (from the Iman and Conover procedure, as above).
    /// </summary>
    /// <param name="sampleSize">The sample size (number of variables to randomize).</param>
    private void ComputeIndexPermutations(int sampleSize) {
      // Each permutation array lists, for one column of Rstar_, the row indices in ascending order
      // of that column's values. For example, values (0.3, -1.2, 0.8) give (1, 0, 2).
      indexPermutations_ = new int[Rstar_.Cols][];
      for (int i = 0; i < Rstar_.Cols; i++) {
	indexPermutations_[i] = new int[sampleSize];
        for (int j = 0; j < indexPermutations_[i].Length; j++) {
	  indexPermutations_[i][j] = j;
	}
	// The values array is a throwaway copy used only as sort keys. Sorting it carries the index
	// array into rank order. Ties keep no guaranteed order because the sort is unstable.
	Array.Sort(Rstar_.Col(i).ToArray(), indexPermutations_[i]);
      }
    }

    #endregion
  }
}
