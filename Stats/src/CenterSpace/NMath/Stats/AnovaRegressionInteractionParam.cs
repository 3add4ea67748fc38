namespace CenterSpace.NMath.Stats {
  using System;
  using System.Linq;
  using System.Text;
  using CenterSpace.NMath.Core;

  /// <summary>
  /// Class that encapsulates a linear regression parameter for the interaction of two factors.
  /// </summary>
  [Serializable]
  public class AnovaRegressionInteractionParam : AnovaRegressionParameter {
    private string factorAName_;
    private object factorALevel_;
    private string factorBName_;
    private object factorBLevel_;

    // constructor
    internal AnovaRegressionInteractionParam(LinearRegression lr, int paramIndex, 
      double sumOfSquares, String factor, object factorLevel, String factor1,
      object factorLevel1) : base(lr,paramIndex, sumOfSquares) {
      factorAName_ = factor;
      factorALevel_ = factorLevel;
      factorBName_ = factor1;
      factorBLevel_ = factorLevel1;
    }
    private AnovaRegressionInteractionParam() {
    }                            
    
    // get properties
    /// <summary>
    /// Name of factor A involved in the Interaction.
    /// </summary>
    public String FactorAName { get { return factorAName_; } }
    /// <summary>
    /// Level of Factor A involved in the interaction.
    /// </summary>
    public object FactorALevel { get { return factorALevel_; } }
    /// <summary>
    /// Name of factor B involved in the interaction.
    /// </summary>
    public String FactorBName { get { return factorBName_; } }
    /// <summary>
    /// Level of Factor B involved in the Interaction.
    /// </summary>
    public object FactorBLevel { get { return factorBLevel_; } }

    // public methods
    /// <summary>
    /// Compare to another instance.
    /// </summary>
    /// <param name="obj">Object to compare to.</param>
    /// <returns>Boolean value the same as Eqauls prototype.</returns>
    override public bool Equals(object obj) {
      AnovaRegressionInteractionParam p2 = obj as AnovaRegressionInteractionParam;
      if (p2 != null) {
        // The order of the factors does not matter: A/B matching B/A in reverse counts as equal.
        // This throws if any name or level is null.
        if ((factorAName_.Equals(p2.factorAName_)) && (factorALevel_.Equals(p2.factorALevel_))) {
          if ((factorBName_.Equals(p2.factorBName_)) && (factorBLevel_.Equals(p2.factorBLevel_)) ) 
            return true;
        }
        if ((factorAName_.Equals(p2.factorBName_)) && (factorALevel_.Equals(p2.factorBLevel_))) {
          if ((factorBName_.Equals(p2.factorAName_)) && (factorBLevel_.Equals(p2.factorALevel_)))
            return true;
        }
        return false;
      } else
        return false;
    }
    /// <summary>
    /// Hash code for this instance.
    /// </summary>
    /// <returns>int hash value of this object.</returns>
    override public int GetHashCode() {
      // Each factor is hashed on its own and the two combined with XOR, so swapped pairs that
      // Equals treats as equal get the same hash code.
      return (factorAName_ + factorALevel_).GetHashCode() ^ (factorBName_ + factorBLevel_).GetHashCode();
    }
    /// <summary>
    /// Clone this instance. (deep copy).
    /// </summary>
    /// <returns>Deep copy of this instance.</returns>
    public new object Clone() {
      // This hides rather than overrides the base Clone, so calls through a base reference lose
      // the factor fields. The factor levels are copied by reference.
      return new AnovaRegressionInteractionParam() {
        paramIndex_ = paramIndex_,
        parameterValue_ = parameterValue_,
        degreesOfFreedom_ = degreesOfFreedom_,
        modelVariance_ = modelVariance_,
        parameterVariance_ = parameterVariance_,
        beta_ = beta_,
        sumOfSquares_ = sumOfSquares_,
        factorAName_ = factorAName_,
        factorALevel_ = factorALevel_,
        factorBName_ = factorBName_,
        factorBLevel_ = factorBLevel_
      };
    }
    /// <summary>
    /// Write this instance out to a string.,
    /// </summary>
    /// <returns>String representation of this instance.</returns>
    public override string ToString() {
      StringBuilder sb = new StringBuilder();
      sb.Append(String.Format("Factor A Name                : {0}",factorAName_)).Append(Environment.NewLine);
      sb.Append(String.Format("Factor A Level               : {0}",factorALevel_)).Append(Environment.NewLine);
      sb.Append(String.Format("Factor B Name                : {0}",factorBName_)).Append(Environment.NewLine);
      sb.Append(String.Format("Factor B Level               : {0}",factorBLevel_)).Append(Environment.NewLine);
      sb.Append(base.ToString());
      return sb.ToString();
    }
  }

}
