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
    /// blocks. The RBD linear model with no interaction is given by
    /// </para>
    /// <para><latex> \[ Y_{st} =\mu + \tau_s + \beta_t + e_{st} 
    /// \qquad  \begin{array}{rcl} 1 \le s &\le& \#\ blocks \\
    /// 1 \le t &\le& \#\ trts
    /// \end{array} \] </latex></para>
    /// <para>where <latex>\( \textstyle Y_{st} \)</latex> denotes the observation in the <latex>\(\textstyle s
    /// \)</latex><superscript>th</superscript> block for the <latex>\(\textstyle
    /// t\)</latex><superscript>th</superscript> treatment, <latex>\(\textstyle \tau_s \)</latex> and <latex>\( \textstyle
    /// \beta_t \)</latex> are the block and treatment factors (represented as
    /// dummy variables), and <latex>\(\textstyle e_{st} \)</latex> is a Normally
    /// distributed, mean-zero treatment error.
    /// </para>               
    /// <para> The treatment factor can be specified by calling one of the constructors.
    /// Parameters are not available until after calling <see cref="ComputeAnova()"/>, or 
    /// calling a constructor without a treatment factor.</para>
    /// </remarks>
    [Serializable]
    public class TwoWayRanova : TwoWayAnova, ICloneable
    {
        #region Construction

        /// <summary>
        /// Constructs an instance using the specified data frame containing
        /// <tt>float</tt> repeated factor levels, double nonrepeated factor
        /// levels, and double data.
        /// </summary> 
        /// <remarks>
        /// This constructor requires that you enumerate the factor columns in your
        /// data frame.  If you wish to identify groups within your treatment
        /// levels by name (if, for example, you wish to compare all levels
        /// correspond to a particular factor), you may use the more constructor
        /// taking the factor names (factorA and factorB) as strings.  
        /// </remarks>
        /// <param name="data">The data frame containing the factor and data.</param>
        /// <param name="repeatedFactorColIndex">Index of the factor column
        /// containing the levels of the repeated factor (trts).</param>
        /// <param name="nonRepeatedFactorColIndex">Index of the factor column
        /// containing the levels of the non-repeated factor (subjs).</param>
        /// <param name="dataColIndex">Index of the data column containing the
        /// values of the dependent variable.</param>
        public TwoWayRanova( DataFrame data, int repeatedFactorColIndex, 
        int nonRepeatedFactorColIndex, int dataColIndex )
        : base( data, repeatedFactorColIndex, nonRepeatedFactorColIndex, 
          dataColIndex )
        {
        }


        protected TwoWayRanova()
        {
        }

        #endregion // Construction

        public TwoWayRanovaTable RanovaTable
        {
            // The cast assumes CreateAnovaTable has already run. Before that, anovaTable_ may be
            // null.
            get { return (TwoWayRanovaTable)anovaTable_; }
        }

        public AnovaRegressionSubjectParam[] RegressionSubjectParameters
        {
        get 
        {
            // The result is built lazily and cached. It is not serialized, so a deserialized
            // instance rebuilds it on first access.
            if ( subjectParameters_ == null )
            {
            subjectParameters_ = new AnovaRegressionSubjectParam[
              numSubjectDummyVars_];

            object ignore;
            // Parameter 0 is the intercept, so subject parameters start at index 1, matching
            // blockParams in CreateAnovaTable.
            int paramIndex = 1, elem = 0;

            // Levels of factor B are walked from first to last, while nonRepeatedSubjectCounts_ is
            // indexed by the same j. Each level contributes count-1 dummy variables.
            for ( int j = 0; j < factorB_.NumberOfLevels; j++ )
            {
                ignore = factorB_.Levels[j];
                for ( int i = 0; i < nonRepeatedSubjectCounts_[j] - 1; i++ )
                {
                subjectParameters_[elem++] = 
                    new AnovaRegressionSubjectParam( lr_, paramIndex,
                        parameterSumsOfSquares_[paramIndex], i, factorB_.Name, ignore,
                        1d );
                paramIndex++;
                }
            }
            }
            return subjectParameters_;
        }
        }

        #region ICloneable Members

        public override object Clone()
        {
            TwoWayRanova clone = new TwoWayRanova();

            clone.regressionMatrix_ = (DoubleMatrix)regressionMatrix_.Clone();
            // Observations and parameterSumsOfSquares_ are shared with the clone, not copied. The
            // cells array is new but its columns are shared too.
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
            clone.nonRepeatedSubjectCounts_ = (int[])nonRepeatedSubjectCounts_.Clone();
            clone.numSubjectDummyVars_ = numSubjectDummyVars_;
            clone.CreateAnovaTable();
            // This clears the cache on this instance, not on the clone. The clone's cache starts
            // null anyway.
            subjectParameters_ = null;

            return clone;
        }

        #endregion

        /// <summary>
        /// The base design matrix is kept intact and shifted right. The subject dummy columns are
        /// placed first, ahead of it.
        /// </summary>
        protected override void FillInRegressionMatrix(DataFrame data, 
        int repeatedFactorColIndex, int nonRepeatedFactorColIndex,
        int dataColIndex)
        {
            // use base class to generate the initial design matrix X,
            // this matrix corresponds to coding of factors for two-way anova.
        base.FillInRegressionMatrix( data, repeatedFactorColIndex,
            nonRepeatedFactorColIndex, dataColIndex );

        // Now modify using sums of squares codings 
            #region Encode Subject Dummy Variables
        int levelsB = factorB_.NumberOfLevels;
        int levelsA = factorA_.NumberOfLevels;

        // count the group sizes for each level of factor B (treatments)
        nonRepeatedSubjectCounts_ = new int[levelsB];
        numSubjectDummyVars_ = 0;
        for ( int j = 0; j < factorB_.NumberOfLevels; j++ )
        {
            // Only factor A's first level is used to count subjects for each level of B. This
            // assumes every level of A has the same cell sizes for a given B.
            nonRepeatedSubjectCounts_[j] = (int)cells_[0, j].Count;
            numSubjectDummyVars_ += cells_[0, j].Count - 1;
        }

        DoubleMatrix designWithSubj = new DoubleMatrix( regressionMatrix_.Rows,
            regressionMatrix_.Cols + numSubjectDummyVars_ );

        // set up slices on new matrix.
        Slice colSlice = new Slice( designWithSubj.Cols-regressionMatrix_.Cols, 
                                      regressionMatrix_.Cols );

        // copy existing design matrix to end of latter matrix 
        designWithSubj[Slice.All, colSlice] = regressionMatrix_;
        // The subject blocks tile down the rows in A-then-B cell order, so the order must match
        // how the base class laid out the observation rows.
        Slice newRows = new Slice( 1, 1, 1 );

        int row = 0;
        int column = 0;

        // compute the interaction and dummy variable regression 
        // parameters for our random block effect. For each level of factor A (bottom loop)
        // we remove the effect of each subject as described by Graybill. This fills in
        // the remaining regression parameters of factor interactions and subject effects
        // where the design matrix's lower left corner is the subject effect.
        for ( int j = 0; j < levelsA; j++ )
        {
        for ( int k = 0; k < levelsB; k++ )
        {
        // Set regions required for this subject matrix. Blocks are the rows.
        // The second slice is weird because it is run continously across the 
        // columns rather than discretely located.
        newRows.Set( row, nonRepeatedSubjectCounts_[k], 1 );
        // Columns restart at 0 for each level of A. The same subject columns therefore repeat for
        // every A level, which encodes a subject measured under all treatments.
        colSlice.Set( column, nonRepeatedSubjectCounts_[k] - 1, 1 );

        // fill the subject matrix
        FillInSubjectMatrix( designWithSubj[newRows, colSlice] );

        // increment indices for next row.
        row += nonRepeatedSubjectCounts_[k];
        column += nonRepeatedSubjectCounts_[k] - 1;
        }

        // Rows keep advancing across A levels, but the column position resets.
        column = 0;
        }

        regressionMatrix_ = designWithSubj;
        #endregion
    }


    /// <summary>
    /// The offset is 1 for the intercept plus the subject dummy columns placed before the base
    /// design.
    /// </summary>
    protected override void GetRegressionFactorParameters()
    {
        // Get the factor A parameters ie just after the new subject dummy variables
        // The new dummy variables represent effect of subject as removed from model 
        factorParameters_ = MakeFactorParameters( 
        1 +
        numSubjectDummyVars_ );
    }

    /// <summary>
    /// Effect coding with n rows and n-1 columns: the identity in the first n-1 rows and all -1 in
    /// the last row. With n=3, the rows are (1,0), (0,1), (-1,-1). This writes through the view
    /// into the design matrix.
    /// </summary>
    protected void FillInSubjectMatrix( DoubleMatrix subjectMatrix )
    {
        // A subject matrix corresponds to each of the independent groups measured
        // after treatment A is applied. 

        DoubleMatrix ns1 = subjectMatrix.Set( Slice.All, Slice.All, 0d );
        Slice allButLast = new Slice(0, subjectMatrix.Rows - 1);

        DoubleVector diag = subjectMatrix.Diagonal().Set( allButLast, 1d );

        // get the last row of the subject matrix
        DoubleVector lastRow = subjectMatrix.Row(subjectMatrix.Rows - 1).Set( Slice.All, -1d );
    }

    protected override void CreateAnovaTable()
    {
        // Slices containing the factor parameters blocks and factor treatments
        Range blockParams = new Range( 1, numSubjectDummyVars_ );
        // Everything after the subject parameters is passed as factor sums of squares, so the
        // table slices A, B and interaction from index 0.
        Range trtParams = new Range( numSubjectDummyVars_ + 1, 
                                   parameterSumsOfSquares_.Length - 1 );

        anovaTable_ = new TwoWayRanovaTable( factorA_, factorB_, 
            parameterSumsOfSquares_[blockParams], 
            parameterSumsOfSquares_[trtParams], 
            lrAnova_ );
    }

    protected override void GetRegressionInteractionParameters()
    {
        // After the subject columns and the intercept, A has a-1 and B has b-1 columns. That gives
        // numSubjectDummyVars_ + a + b - 1 as the first interaction index.
        int interactionStart = numSubjectDummyVars_ + 
        factorA_.NumberOfLevels + 
        factorB_.NumberOfLevels - 1;

        interactionParameters_ = MakeInteractionParameters(interactionStart);
    }

    int[] nonRepeatedSubjectCounts_;
    int numSubjectDummyVars_;
    [NonSerialized]
    AnovaRegressionSubjectParam[] subjectParameters_;
    }
}
