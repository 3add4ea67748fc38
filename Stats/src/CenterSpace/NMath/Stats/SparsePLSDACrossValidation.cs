namespace CenterSpace.NMath.Stats {
  using System;
  using System.Linq;
  using CenterSpace.NMath.Core;
  using App.Filters;

  /// <summary>
  /// Class for performing cross-validation on sparse PLS-DA models.
  /// </summary>
  /// <remarks>
  /// <para>
  /// Cross-validation is a method to estimate how well a statistical
  /// model will perform in practice, on new data. It involves splitting
  /// the data into subsets, called validation and training sets, so that
  /// the model learns on the training set before it is validated on the
  /// validation set. Repeated cross-validation performs multiple
  /// iterations over different partitions, and in aggregate averages the
  /// result across the iterations.
  /// </para>
  /// <para>
  /// This type allows you to investigate the validity of a SparsePlsDa
  /// model using cross-validation. The target Y data must be a Factor.
  /// </para>
  /// </remarks>
  [Serializable]
  public class SparsePLSDACrossValidation : ICloneable {
    /// <summary>
    /// This field is assigned by the constructor that takes a subset generator, by Clone, or by the
    /// SubsetGenerator setter, so after the parameterless constructor every member that delegates
    /// to it throws until SubsetGenerator is set.
    /// </summary>
    private PLS2CrossValidation pls2CrossValidation_;
    private SparsePls spls_;

    /// <summary>
    /// Constructor for an instance of SparsePLSDACrossValidation.
    /// </summary>
    public SparsePLSDACrossValidation() 
    { spls_ = new SparsePls(); }
 
    /// <summary>
    /// Constructor for an instance of SparsePLSDACrossValidation.
    /// </summary>
    public SparsePLSDACrossValidation(ICrossValidationSubsets subsetGenerator) {
      // The same SparsePls instance is handed to PLS2CrossValidation here and is also passed again
      // on each DoCrossValidation call.
      spls_ = new SparsePls();
      pls2CrossValidation_ = new PLS2CrossValidation(spls_, subsetGenerator);
    }

    /// <summary>
    /// Reason why cross validation was unable to terminate if it did not succeed.
    /// </summary>
    public string Message { get { return pls2CrossValidation_.Message; } }

    /// <summary>
    /// Cross-validation results from each repeat of the cross-validation.
    /// </summary>
    public PLS2CrossValidationResult[] Results { get { return pls2CrossValidation_.Results; } }

    /// <summary>
    /// Averge mean squared error of predictions over all cross-validation results.
    /// </summary>
    public DoubleVector AverageMeanSqrError 
    {   get { return pls2CrossValidation_.AverageMeanSqrError; }    }

    /// <summary>
    /// Underlying Sparse PLS-DA model used for cross validation.
    /// </summary>
    public SparsePls Calculator { get { return spls_; } set { spls_ = value; } }

    /// <summary>
    /// Gets and sets the subset-generator to be used to define the cross-validation
    /// subsets.
    /// </summary>
    public ICrossValidationSubsets SubsetGenerator { get { return pls2CrossValidation_.SubsetGenerator; }
                                                     // The setter forwards to the inner cross-validation
                                                     // object, creating it first if it does not exist.
                                                     set {
                                                       if (pls2CrossValidation_ == null) {
                                                         pls2CrossValidation_ = new PLS2CrossValidation(spls_, value);
                                                       }
                                                       else pls2CrossValidation_.SubsetGenerator = value;
                                                     } }

    /// <summary>
    /// Whether or not cross-validation terminated successfully.  If so,
    /// then results are contained within the <see cref="Results"/> property.
    /// </summary>
    public bool IsGood { get { return pls2CrossValidation_.IsGood; } }

    /// <summary>
    /// Clones a cross-validation instance.
    /// </summary>
    /// <returns>A deep copy of this instance.</returns>
    public object Clone() {
      // The clone gets its own copies of the cross-validation object and the calculator, so KeepX
      // changes on one instance do not affect the other.
      return new SparsePLSDACrossValidation() {
        pls2CrossValidation_ = (PLS2CrossValidation)pls2CrossValidation_.Clone(),
        spls_ = (SparsePls)spls_.Clone()
      };
    }

    /// <summary>
    /// Do the cross validation.
    /// </summary>
    /// <param name="X">The explanatory data.</param>
    /// <param name="yFactor">Response data.</param>
    /// <param name="keepX">Number of variables to keep per component</param>
    /// <param name="numComponents">The number of components to be calculated.</param>
    public void DoCrossValidation(DoubleMatrix X, Factor yFactor, int numComponents, int[] keepX = null) {
      // KeepX is stored on the shared calculator before the run, and it stays in effect for later
      // runs until it is replaced.
      spls_.KeepX = keepX;
      // The factor is converted to an indicator matrix with one column per level, because the PLS2
      // cross-validation works only on numeric responses.
      DoubleMatrix IndicatorMatrix = MatrixFunctions2.ToIndicatorMatrix(yFactor);
      pls2CrossValidation_.DoCrossValidation(X, IndicatorMatrix, spls_, numComponents);
    }
  }
}
