using System;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
    /// <summary>
    /// Computes the analysis of variance (ANOVA) for a randomized block
    /// design (RBD) with one random block factor and one 
    /// fixed treatment factor.
    /// </summary> 
    /// <remarks><para>Treatment factor levels are fully crossed with random block 
    /// factor levels such that the experiment includes each treatment level for all
    /// blocks.</para>
    ///         
    /// <para>
    /// Unlike the <see cref="TwoWayRanova" /> class, this class does not assume that
    /// there is no interaction between the block and treatment factors. </para>
    /// <para> The treatment factor can be specified by calling one of the constructors.
    /// Parameters are not available until after calling <see cref="ComputeAnova()"/>, or 
    /// calling a constructor without a treatment factor.</para>
    /// </remarks>
    [Serializable]
    public class TwoWayRanovaTwo : TwoWayAnova, ICloneable
    {
        #region Construction

        /// <summary>
        /// Constructs an instance using the specified data frame containing
        /// <tt>float</tt> repeated factor levels, double nonrepeated factor
        /// levels, and double data.
        /// </summary> 
        /// <param name="data">The data frame containing the factor and data.</param>
        /// <param name="factorAcolIndex">Index of the factor column
        /// containing the levels of the first factor </param>
        /// <param name="factorBcolIndex">Index of the factor column
        /// containing the levels of the second factor.</param>
        /// <param name="dataColIndex">Index of the data column containing the
        /// values of the dependent variable.</param>
        public TwoWayRanovaTwo( DataFrame data, int factorAcolIndex,
        int factorBcolIndex, int dataColIndex )
        : base( data, factorAcolIndex, factorBcolIndex, dataColIndex )
        {
        }

        protected TwoWayRanovaTwo()
        {
        }

        #endregion // Construction

        public TwoWayRanovaTwoTable RanovaTable
        {
        get { return (TwoWayRanovaTwoTable)anovaTable_; }
        }

        public AnovaRegressionSubjectParam[] RegressionSubjectParameters
        {
        get
        {      
            if ( subjectParameters_ == null)
            {
            // levels of subject dummy variable is the number of subjects ( = same as
            // number of nonrepeated factors.
            int numParameters = numSubjectDummyVars_ * 
            (factorA_.NumberOfLevels + // interaction
             factorB_.NumberOfLevels  - 2); // minus two as levels -k accounts for

            subjectParameters_ = new AnovaRegressionSubjectParam[numParameters];
            object ignore;
            // The +1 skips the intercept column that the regression adds ahead of the design
            // matrix columns.
            int colIndex = factorASubjSScol_+1, elem=0;

            for ( int j = 0; j < factorA_.NumberOfLevels-1; j++ )
            {
            ignore = factorA_.Levels[j];
            for (int i = 0; i < numSubjectDummyVars_; i++)
            {
                subjectParameters_[elem++] = 
                    new AnovaRegressionSubjectParam( lr_, colIndex,
                        parameterSumsOfSquares_[colIndex], i, 
                        factorA_.Name, ignore,
                        1.0 );
                colIndex++;
            }
            }

            colIndex = factorBSubjSScol_ + 1;

            for (int j = 0; j < factorB_.NumberOfLevels-1; j++ )
            {
            ignore = factorB_.Levels[j];
            for (int i = 0; i < numSubjectDummyVars_; i++)
            {
                subjectParameters_[elem++] = 
                    new AnovaRegressionSubjectParam( lr_, colIndex,
                        parameterSumsOfSquares_[colIndex], i, 
                        factorB_.Name, ignore,
                        1.0 );
                colIndex++;
            }
            }
            }
            return subjectParameters_;
        }
        }

        #region ICloneable Members

        public override object Clone()
        {
            TwoWayRanovaTwo clone = new TwoWayRanovaTwo();

            clone.regressionMatrix_ = (DoubleMatrix)regressionMatrix_.Clone();
            // Observations and parameterSumsOfSquares_ are shared references, as in
            // TwoWayRanova.Clone.
            clone.observations_ = this.observations_;
            clone.lr_ = (LinearRegression)lr_.Clone();
            clone.cells_ = new DFNumericColumn[cells_.GetLength(0), cells_.GetLength(1)];
            for ( int i = 0; i < cells_.GetLength(0); i++ ) 
            for ( int j = 0; j < cells_.GetLength(1); j++ ) 
                clone.cells_[i, j] = cells_[i, j];

            clone.factorA_ = (Factor)factorA_.Clone();
            clone.factorB_ = (Factor)factorB_.Clone();
            clone.lrAnova_ = (LinearRegressionAnova)lrAnova_.Clone();
            clone.parameterSumsOfSquares_ = parameterSumsOfSquares_;
            clone.numSubjectDummyVars_ = numSubjectDummyVars_;
            clone.subjectCol_ = subjectCol_;
            clone.factorAssCol_ = factorAssCol_;
            clone.factorASubjSScol_ = factorASubjSScol_;
            clone.factorBssCol_ = factorBssCol_;
            clone.factorBSubjSScol_ = factorBSubjSScol_;
            clone.factorInteractionCol_ = factorInteractionCol_;
            clone.CreateAnovaTable();
            subjectParameters_ = null;

            return clone;
        }

        #endregion

      /// <summary>
      /// Column layout is: k-1 subject variables, a-1 A variables, (a-1)(k-1) A×subject, b-1 B
      /// variables, (b-1)(k-1) B×subject, then (a-1)(b-1) A×B. With k=4, a=3, b=2 that is
      /// 3+2+6+1+3+2 = 17 columns.
      /// </summary>
      protected override void FillInRegressionMatrix( DataFrame data, 
        int factorAColIndex, int factorBColIndex, int dataColIndex )
      {
        // for now adopt the following naming convention for fixed effects. Let there
        // be k subjects. A subject dummy variables ""x" go from 1...k-1
        // Let there be a levels of factor A, b levels of factor B.
        // A dummy variables "y" go from 1...a-1
        // B dummy variables "z" go from 1...b-1
        // Interactions "w" exist among all y's,z's representing (a-1)*(b-1) new
        // columns.
        // In this first design, we merely use the subject dummy variables to calculate 
        // sums of squares. 

        int k = cells_[0,0].Count;
        numSubjectDummyVars_ = k-1;

        int a = factorA_.Levels.Length-1;
        int b = factorB_.Levels.Length-1;

        // Allocate enough rows and columns
        // specify colums of parameters for slices in later anova.
        int rows = data.Rows;
        int cols = (k-1 + // num subject dummy vars 
                  a*(1 + k-1) + // num A parameters + subject params
                  b*(1 + k-1) + // num B parameters + subject params
                  a*b ); // num interactions.

        regressionMatrix_ = new DoubleMatrix( rows, cols );
        observations_ = new DoubleVector( rows );

        Slice newRow = new Slice( 0, 1 );
        int row = 0;
        int column = 0;

        // compute the regression parameters based on the data in our own way.
        // unlike the two way anova, we specify the factor interactions and block
        // effects ourselves.

        int column2=0;
        for (int aLevel = 0; aLevel < factorA_.NumberOfLevels; aLevel++ )
        {
            for (int bLevel = 0; bLevel < factorB_.NumberOfLevels; bLevel++ )
            {
                // column2 is the subject index within a cell. The m-th observation of each cell is
                // taken to be subject m.
                column2 = 0;
                for ( int m = 0; m < cells_[aLevel,bLevel].Count; m++ )
            {
              // fill rows for subject dummy variables
              // if in last block, subject dummy variables are -1
              column = 0;
              // These column markers are overwritten on every row with the same values. They are
              // valid after the loop because the layout is identical for each row.
              subjectCol_ = column;
              for ( int j = 0; j < numSubjectDummyVars_; j++ )
              {
                // The last subject gets -1 in every subject column, which gives effect coding with
                // no separate k-th column.
                if ( column2 == k-1 ) regressionMatrix_[row,column] = -1.0;
                // diagonal is one
                else if ( column2 == j ) regressionMatrix_[row,column] = 1.0;
                // else zero
                else regressionMatrix_[row,column] = 0.0;
                column++;
              }

              // fill columns for factor A dummy variables..this corresponds to
              // model Y_ijk = mu + tau_i (A) + xi _j (subject) + (tau x xi) ij + error
              factorAssCol_ = column;
              for (int c2 = 0; c2 < a; c2++ )
              {
                // dummy variables are -1 if at last factor A level
                if ( aLevel == c2 ) regressionMatrix_[row, column] = 1.0;
                else if ( aLevel == factorA_.NumberOfLevels -1 ) regressionMatrix_[row, column] = -1.0;
                else regressionMatrix_[row, column] = 0.0;
                column++;
              }

              // set columns for factor A * subject interaction 
              factorASubjSScol_ = column;
              for (int c2 = 0; c2 < a; c2++ )
              {
                for (int c3 = 0; c3 < numSubjectDummyVars_; c3++ )
                {
                // Each interaction column is the product of already-filled columns in this row, so
                // the factor and subject columns must be written first.
                regressionMatrix_[row,column] = regressionMatrix_[row,factorAssCol_+c2] *
                    regressionMatrix_[row,c3];
                column++;
                }
              }

              // set regression matrix for factor B dummy variables
              factorBssCol_ = column;
              for (int c2 = 0; c2 < b; c2++ )
              {
                // dummy variables are -1 if at last two-way level
                if ( bLevel == c2 ) regressionMatrix_[row, column] = 1.0;
                else if ( bLevel == factorB_.NumberOfLevels -1 ) regressionMatrix_[row, column] = -1.0;
                else regressionMatrix_[row, column] = 0.0;
                column++;
              }

              // set columns for factor B * subject interactions
              factorBSubjSScol_ = column;
              for (int c2 = 0; c2 < b; c2++ )
              {
                for (int c3 = 0; c3 < numSubjectDummyVars_; c3++ )
                {
                regressionMatrix_[row,column] = regressionMatrix_[row, factorBssCol_+c2] *
                     regressionMatrix_[row,c3];
                column++;
                }
              }

              // set columns for factor A*B interactions.
              factorInteractionCol_ = column;
              for ( int c2 = 0; c2 < a; c2++ )
              {
                for ( int c3 = 0; c3 < b; c3++ )
                {
                regressionMatrix_[row, column] = 
                  regressionMatrix_[row, factorBssCol_ + c3] * 
                  regressionMatrix_[row, factorAssCol_ + c2];
                column++;
                }
              }

              // set rows for observations
              observations_[row] = cells_[aLevel,bLevel][m];
              column2++;
              row++;
            }
        }
        }
      }


      protected override void GetRegressionFactorParameters()
      {
        // factor a  started one after subjects, there are a-1
        // factor b started one after a, there are b-1;
        factorParameters_ = new AnovaRegressionFactorParam[
        factorA_.NumberOfLevels +
        factorB_.NumberOfLevels -
        2];

        int index = 0, paramIndex;
        // The +1 converts a design column to a parameter index, because the intercept is parameter
        // 0.
        paramIndex = factorAssCol_ + 1;
        for (int i = 0; i < factorA_.NumberOfLevels -1; i++ )
        {
        factorParameters_[index++] = 
        new AnovaRegressionFactorParam( lr_, paramIndex, 
                      parameterSumsOfSquares_[paramIndex],
                      factorA_.Name,
                      factorA_.Levels[i],
                      1.0 );
        paramIndex++;
        }
        paramIndex =  factorBssCol_ + 1;
        for (int i = 0; i < factorB_.Levels.Length -1; i++ )
        {
        factorParameters_[index++] = 
        new AnovaRegressionFactorParam( lr_, paramIndex, 
                      parameterSumsOfSquares_[paramIndex],
                      factorB_.Name,
                      factorB_.Levels[i],
                      1.0 );
        paramIndex++;
        }

      }

      protected override void CreateAnovaTable()
      {
        // slices are needed since full matrix is used to obtain anova table.
        Slice trtSlice = new Slice( factorAssCol_ +1,
                                       factorA_.NumberOfLevels -1 );
        Slice blockSlice = new Slice( factorBssCol_ + 1,
                                        factorB_.NumberOfLevels -1 );
        Slice subjectSlice1 = new Slice( factorASubjSScol_ + 1,
                    (factorA_.NumberOfLevels-1)* numSubjectDummyVars_ );
        Slice subjectSlice2 = new Slice( factorBSubjSScol_ + 1,
                    (factorB_.NumberOfLevels-1)* numSubjectDummyVars_ );
        Slice interactionSlice = new Slice( factorInteractionCol_ +1, 
          (factorA_.NumberOfLevels-1)*(factorB_.NumberOfLevels-1) );

        anovaTable_ = new TwoWayRanovaTwoTable( factorA_, 
        factorB_, parameterSumsOfSquares_[trtSlice],
        parameterSumsOfSquares_[blockSlice],
        parameterSumsOfSquares_[interactionSlice],
        parameterSumsOfSquares_[subjectSlice1],
        parameterSumsOfSquares_[subjectSlice2], lrAnova_ );
      }

      protected override void GetRegressionInteractionParameters()
      {
        // for this linear model, the interaction regression parameters come directly
        // after the factor A, factor B, and subject variation parameters.

        interactionParameters_ = MakeInteractionParameters( factorInteractionCol_+1 );
      }


      int  numSubjectDummyVars_;
      [NonSerialized]
        AnovaRegressionSubjectParam[] subjectParameters_;

      int subjectCol_;
      int factorAssCol_, factorASubjSScol_;
      int factorBssCol_, factorBSubjSScol_;
      int factorInteractionCol_;
    }
}
