namespace CenterSpace.NMath.Stats {
  using System;
  using CenterSpace.NMath.Core;
  using App.Filters;

  /// <summary>
  /// Class for calculating multivariate SparsePlsDa models using the PLS2 and sPLS
  /// classes. Operates similarly to the Discriminant PLS analysis supported by the
  /// <see cref="CenterSpace.NMath.Stats.PLSDA"/> class.
  /// </summary>
  public class SparsePlsDa : PLS2 {
    /// <summary>
    /// Constructor for a <see cref="CenterSpace.NMath.Stats.SparsePlsDa"/>
    /// </summary>
    public SparsePlsDa() : base(new SparsePls()) {
    }

    /// <summary>
    /// Constructor for a <see cref="CenterSpace.NMath.Stats.SparsePlsDa"/> with
    /// parameters to specify the convergence criteria for the underlying NIPALS
    /// algorithm: <paramref name="maxIterations"/> and <paramref
    /// name="tolerance"/>.
    /// </summary>
    /// <param name="maxIterations">
    /// The maximum number of iterations in the iterative algorithm.
    /// </param>
    /// <param name="tolerance">
    /// The tolerance to determine convergence.
    /// </param>
    public SparsePlsDa(int maxIterations, double tolerance)
      : base(new SparsePls(SparsePLSMode.Regression, null, null, maxIterations, tolerance)) {
    }
   /// <summary>
    /// Constructor for a <see cref="CenterSpace.NMath.Stats.SparsePlsDa"/> using explanatory
    /// variables <paramref name="X"/> and discriminant factor <paramref name="yFactor"/> and
    /// optional parameters to specify the number of discriminant components <paramref
    /// name="numComponents"/>, maximum number of iterations <paramref
    /// name="maxIterations"/>, tolerance <paramref name="tolerance"/> to determine
    /// convergence and <paramref name="keepX"/> which specifies the number of variables
    /// to keep in the model.
    /// </summary>
    /// <param name="X">The data whose discriminant features will be modeled.</param>
    /// <param name="yFactor">Response factor.</param>
    /// <param name="numComponents">Number of discriminant components required.</param>
    /// <param name="keepX">The number of variables per component to keep in the model.</param>
    /// <param name="maxIterations">
    /// The maximum number of iterations in the iterative algorithm.
    /// </param>
    /// <param name="tolerance">
    /// The tolerance to determine convergence.
    /// </param>
    public SparsePlsDa(DoubleMatrix X, Factor yFactor, int numComponents, int[] keepX = null,
      int maxIterations = 500, double tolerance = 1.0e-6) 
      : base(new SparsePls(SparsePLSMode.Regression, null, null, 500, 1.0e-6) 
         { Tolerance = tolerance, MaxIterations = maxIterations, KeepX = keepX }, 
           X, MatrixFunctions2.ToIndicatorMatrix(yFactor), numComponents) {
      // Both the base call and this line build an indicator matrix from the same factor, so the
      // model is fitted against one instance while IndicatorMatrix exposes a second one with equal
      // contents.
      YFactor = yFactor;
      // IndicatorMatrix is set only after the base constructor has already run the fit, so it is
      // not available to anything the base constructor calls.
      IndicatorMatrix = MatrixFunctions2.ToIndicatorMatrix(yFactor);
    }

    /// <summary>
    /// Gets the Y-factor to be analysed.
    /// </summary>
    /// <value>
    /// A <see cref="Factor"/> object representing
    /// the Y-factor analysed by the model.
    /// </value>
    public Factor YFactor { get; private set; }

    /// <summary>
    /// Gets the indicator matrix for the Y-Factor Analysed.
    /// </summary>
    /// <value>
    /// A <see cref="DoubleMatrix"/> object representing
    /// the Indicator Matrix of the Y-Factor analysed by the model.
    /// </value>
    public DoubleMatrix IndicatorMatrix { get; private set; }

    /// <summary>
    /// Gets the KeepX parameter which is the number of variables to keep
    /// per component in the sPLS model.
    /// </summary>
    public int[] KeepX
    {
      // Calculator is always a SparsePls here because every constructor passes one to the base
      // class, so this cast never yields null unless Calculator is replaced afterwards.
      get { return (Calculator as SparsePls).KeepX; }
      // Writing KeepX changes the calculator's state for the next fit only; it does not refit a
      // model that has already been computed.
      private set { (Calculator as SparsePls).KeepX = value; }
    }

    /// <summary>
    /// The loadings matrix for the explanatory variables.  Rows of the
    /// matrix correspond to explanatory variables, columns correspond to
    /// the loadings for each component of the model.
    /// </summary>
    public DoubleMatrix XLoadings { get { return (Calculator as SparsePls).XLoadings; } }

    /// <summary>
    /// The loading matrix for the response variables.  Rows of the matrix
    /// correspond to response variables, columns correspond to the
    /// loadings for each component of the model.
    /// </summary>
    public DoubleMatrix YLoadings { get { return (Calculator as SparsePls).YLoadings; } }

    /// <summary>
    /// The X-variates matrix.  Rows correspond to observations and columns
    /// correspond to the X-variate for each component of the model.
    /// </summary>
    public DoubleMatrix XVariates { get { return (Calculator as SparsePls).XVariates; } }

    /// <summary>
    /// The Y-variates matrix.  Rows correspond to observations and columns
    /// correspond to the Y-variate for each component of the model.
    /// </summary>
    public DoubleMatrix YVariates { get { return (Calculator as SparsePls).YVariates; } }

    /// <summary>
    /// The regression coefficients matrix.
    /// </summary>
    public DoubleMatrix CMatrix { get { return (Calculator as SparsePls).CMatrix; } }

    /// <summary>
    /// The centered-scaled explanatory variables.
    /// </summary>
    public DoubleMatrix CenteredScaledX
    {
      // The centered-scaled data reflects the most recent call to Calculate, so it changes when
      // the model is refitted.
      get { return (Calculator as SparsePls).CenteredScaledX; }
    }

    /// <summary>
    /// The centered-scaled response variables.
    /// </summary>
    public DoubleMatrix CenteredScaledY
    {
      get { return (Calculator as SparsePls).CenteredScaledY; }
    }

    /// <summary>
    /// Calculates the <see cref="CenterSpace.NMath.Stats.SparsePlsDa"/> model given
    /// explanatory variables <paramref name="X"/> and discriminant factor <paramref name="yFactor"/>.
    /// </summary>
    /// <param name="X">The data whose discriminant features will be modeled.</param>
    /// <param name="yFactor">Response factors.</param>
    /// <param name="numComponents">Number of discriminant components required.</param>
    /// <param name="keepX">The number of variables per component to keep in the model.</param>
    public void Calculate(DoubleMatrix X, Factor yFactor, int numComponents = 2, int[] keepX = null) {
      // YFactor and IndicatorMatrix are assigned before the fit, so they hold the new factor even
      // if base.Calculate throws.
      YFactor = yFactor;
      IndicatorMatrix = MatrixFunctions2.ToIndicatorMatrix(yFactor);
      // KeepX must be set before base.Calculate, because the sparse calculator reads it during the
      // fit; passing null here also clears any earlier setting.
      KeepX = keepX;
      // The factor is turned into an indicator matrix with one column per level, and the PLS2
      // regression is fitted against that matrix, which is what makes this a discriminant model.
      base.Calculate(X, IndicatorMatrix, numComponents);
    }
  }
}
