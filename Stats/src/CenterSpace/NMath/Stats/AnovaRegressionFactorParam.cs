namespace CenterSpace.NMath.Stats {
  using System;
  using System.Linq;
  using System.Text;
  using CenterSpace.NMath.Core;

  /// <summary>
  /// Class that encapsulates a linear regression parameters for a factor.
  /// </summary>
  [Serializable]
  public class AnovaRegressionFactorParam : AnovaRegressionParameter {
    /// <summary>
    /// Name of the factor.
    /// </summary>
    protected string factorName_;
    /// <summary>
    /// Level of the factor.
    /// </summary>
    protected object factorLevel_;
    /// <summary>
    /// Encoded value for the factor level.
    /// </summary>
    protected double encoding_;

    /// <summary>
    /// Constructor for an instance of a factor linear regression parameter.
    /// </summary>
    protected AnovaRegressionFactorParam() {
    }
    /// <summary>
    /// Constructor for an instance of a factor linear regression parameter.
    /// </summary>
    /// <param name="lr"><see cref="LinearRegression"/> instance that this paramter is to be 
    /// associated with.</param>
    /// <param name="paramIndex">Index of the parameter in the parameter list.</param>
    /// <param name="sumOfSquares">Sum of squares for this parameter</param>
    /// <param name="factor">Factor name.</param>
    /// <param name="factorLevel">The level of the factor this parameter is associated with.</param>
    /// <param name="encoding">The encoded value for a level of the factor this parameter is associated
    /// with.</param>
    public AnovaRegressionFactorParam(LinearRegression lr, int paramIndex, double sumOfSquares, String factor, object factorLevel, double encoding)
      : base(lr, paramIndex, sumOfSquares) {
      factorName_ = factor;
      factorLevel_ = factorLevel;
      encoding_ = encoding;
    }
    /// <summary>
    /// Constructor for an instance of a factor linear regression parameter.
    /// </summary>
    /// <param name="paramIndex">Index of the parameter in the parameter list.</param>
    /// <param name="factor">Factor name.</param>
    /// <param name="factorLevel">The level of the factor this parameter is associated with.</param>
    /// <param name="encoding">The encoded value for a level of the factor this parameter is associated
    /// with.</param>
    public AnovaRegressionFactorParam(int paramIndex, String factor, object factorLevel,
                                      double encoding) {
      paramIndex_ = paramIndex;
      factorName_ = factor;
      factorLevel_ = factorLevel;
      encoding_ = encoding;
    }

    /// <summary>
    /// Constructor for an instance of a factor linear regression parameter from precomputed values.
    /// </summary>
    /// <param name="factor">Factor name.</param>
    /// <param name="factorLevel">The level of the factor this parameter is associated with.</param>
    /// <param name="parameterIndex">Index of the parameter in the parameter list.</param>
    /// <param name="parameterValue">Regression parameter value.</param>
    /// <param name="parameterVariance">Variance of the parameter.</param>
    /// <param name="modelVariance">Variance of the model.</param>
    /// <param name="degreesOfFreedom">Degrees of freedom.</param>
    /// <param name="beta">Aka Type II error.</param>
    public AnovaRegressionFactorParam(string factor, object factorLevel,
     int parameterIndex, double parameterValue, double parameterVariance, double modelVariance, 
     int degreesOfFreedom, double beta)
     : base(parameterIndex, parameterValue, parameterVariance, modelVariance, degreesOfFreedom, beta) {
       factorName_ = factor;
       factorLevel_ = factorLevel;
       // When the parameter comes from precomputed values the encoding is fixed at 1.0 rather than
       // being passed in.
       encoding_ = 1.0;
     }

    /// <summary>
    /// Name of the factor into which this parameter maps data.
    /// </summary>
    public String FactorName { get { return factorName_; } }
    /// <summary>
    /// The level of the factor for which this parameter is valid.
    /// </summary>
    public object FactorLevel { get { return factorLevel_; } }
    /// <summary>
    /// Encoded value to use in the regression when this parameter is selected.
    /// </summary>
    public double Encoding { get { return encoding_; } }

    /// <summary>
    /// Override of the Equal operator.
    /// </summary>
    /// <param name="other">Other parameter to compare to.</param>
    /// <returns>True if equal.</returns>
    public override bool Equals(object other){
      AnovaRegressionFactorParam p2 = other as AnovaRegressionFactorParam;
      if (p2 != null) { 
        // Equality compares only the factor name and level, ignoring the index, value and
        // encoding. This method throws if FactorName or FactorLevel on this instance is null.
        if (FactorName.Equals(p2.FactorName))
          return FactorLevel.Equals(p2.FactorLevel);
        else
          return false;
      }
      else
        return false;
    }

    /// <summary>
    /// Override for GetHashCode method.
    /// </summary>
    /// <returns>int hash value of this object.</returns>
    public override int GetHashCode(){
      // The hash concatenates the name and the level's string form, so objects that are equal
      // always hash the same; unequal pairs such as "ab"+"c" and "a"+"bc" can also collide.
      return (factorName_ + this.FactorLevel).GetHashCode();
    }

    /// <summary>
    /// Clone this instance using deep copy.
    /// </summary>
    /// <returns>Deep copy of this instance.</returns>
    public new object Clone() {
      // This hides the base Clone rather than overriding it, so a call through a base-typed
      // reference runs the base version and loses the factor fields. factorLevel_ is copied by
      // reference.
      return new AnovaRegressionFactorParam() {
        paramIndex_ = paramIndex_,
        parameterValue_ = parameterValue_,
        degreesOfFreedom_ = degreesOfFreedom_,
        modelVariance_ = modelVariance_,
        parameterVariance_ = parameterVariance_,
        beta_ = beta_,
        sumOfSquares_ = sumOfSquares_,
        factorName_ = factorName_,
        factorLevel_ = factorLevel_,
        encoding_ = encoding_
      };
    }
    /// <summary>
    /// Write this instance out to a string.
    /// </summary>
    /// <returns>A string represenation of this instance.</returns>
    override public string ToString() {
      StringBuilder sb = new StringBuilder();
      sb.Append(String.Format("Factor Name                  : {0}", factorName_)).Append(Environment.NewLine);
      sb.Append(String.Format("Factor Level                 : {0}", factorLevel_)).Append(Environment.NewLine);
      // The factor lines come first, followed by the base parameter text.
      sb.Append(base.ToString());
      return sb.ToString();
    }
  }
}
