using System;
using System.Linq;
using CenterSpace.NMath.Core;
using CenterSpace.NMath.Stats;
using Xunit;

namespace Stats.Tests
{
  public class PLSTests
  {
    // Orthogonal +-1 contrasts of length 8 (columns of a Hadamard matrix), each summing to zero.
    static readonly double[] H1 = { 1, 1, 1, 1, -1, -1, -1, -1 };
    static readonly double[] H2 = { 1, 1, -1, -1, 1, 1, -1, -1 };
    static readonly double[] H3 = { 1, -1, 1, -1, 1, -1, 1, -1 };
    static readonly double[] H4 = { 1, 1, -1, -1, -1, -1, 1, 1 };
    static readonly double[] H5 = { 1, -1, 1, -1, -1, 1, -1, 1 };

    static DoubleMatrix Matrix( int rows, int cols, Func<int, int, double> f )
    {
      var a = new DoubleMatrix( rows, cols );
      for( int i = 0; i < rows; i++ )
        for( int j = 0; j < cols; j++ )
          a[i, j] = f( i, j );
      return a;
    }

    static double[] Sum( double a, double[] u, double b, double[] v )
    {
      return u.Select( ( x, i ) => a * x + b * v[i] ).ToArray();
    }

    // 12 samples of 5 predictors built from two latent variables s1, s2 plus small seeded
    // noise; y = s1 + 0.5 s2 plus noise, so the true number of components is 2.
    static DoubleMatrix LatentX()
    {
      double[] a = { 1, 0, 1, 0.5, -1 }, b = { 0, 1, 1, -0.5, 2 };
      var noise = new Random( 1 );
      return Matrix( 12, 5, ( i, j ) => a[j] * ( i - 5.5 ) + b[j] * ( ( i * 7 ) % 12 - 5.5 ) + 0.1 * ( noise.NextDouble() - 0.5 ) );
    }

    static DoubleMatrix LatentY()
    {
      var noise = new Random( 2 );
      return Matrix( 12, 1, ( i, j ) => ( i - 5.5 ) + 0.5 * ( ( i * 7 ) % 12 - 5.5 ) + 0.2 * ( noise.NextDouble() - 0.5 ) );
    }

    [Fact]
    public void NipalsAndSimplsFitLinearData()
    {
      // X has rank 2 (columns t1, t2, t1 + t2, t1 - 2 t2 plus constants) and Y is linear in t1,
      // t2, so two components reproduce Y exactly, and both fits are the one solution in the row
      // space of the centred X.
      double[] t1 = { 1, 2, 3, 4, 5, 6, 7, 8 }, t2 = { 2, -1, 0, 3, -2, 1, 4, 0 };
      DoubleMatrix X = Matrix( 8, 4, ( i, j ) => new[] { t1[i], t2[i], t1[i] + t2[i] + 1, t1[i] - 2 * t2[i] - 3 }[j] );
      DoubleMatrix Y = Matrix( 8, 2, ( i, j ) => j == 0 ? 2 * t1[i] - t2[i] + 1 : t1[i] + 3 * t2[i] );
      var nipals = new PLS2( new PLS2NipalsAlgorithm(), X, Y, 2 );
      var simpls = new PLS2( new PLS2SimplsAlgorithm(), X, Y, 2 );
      foreach( PLS2 pls in new[] { nipals, simpls } )
      {
        Assert.True( pls.Calculator.IsGood );
        DoubleMatrix fit = pls.Predict( X );
        for( int i = 0; i < 8; i++ )
          for( int j = 0; j < 2; j++ )
            Assert.Equal( Y[i, j], fit[i, j], 1e-8 );
        Assert.Equal( new[] { 8, 2 }, new[] { pls.Calculator.PredictorScores.Rows, pls.Calculator.PredictorScores.Cols } );
        Assert.Equal( new[] { 4, 2 }, new[] { pls.Calculator.PredictorLoadings.Rows, pls.Calculator.PredictorLoadings.Cols } );
        // X centred lies in the span of the two components: no Q-residual.
        Assert.All( pls.Calculator.QResiduals( X ).ToArray(), q => Assert.Equal( 0, q, 1e-8 ) );
      }
      for( int i = 0; i < 4; i++ )
        for( int j = 0; j < 2; j++ )
          Assert.Equal( nipals.Calculator.Coefficients[i, j], simpls.Calculator.Coefficients[i, j], 1e-8 );
      // NIPALS works on the centred Y, so a constant added to Y leaves the weights unchanged.
      var plain = new PLS2NipalsAlgorithm();
      var shifted = new PLS2NipalsAlgorithm();
      plain.Calculate( X, Y, 1 );
      shifted.Calculate( X, Matrix( 8, 2, ( i, j ) => Y[i, j] + 1e6 ), 1 );
      for( int i = 0; i < 4; i++ )
        Assert.Equal( plain.PredictorWeights[i, 0], shifted.PredictorWeights[i, 0], 1e-8 );
    }

    [Fact]
    public void AnovaOfOneComponentFit()
    {
      // x2 is orthogonal to y - mean(y), so the one weight vector is x1 and the fit is the simple
      // regression on x1: slope 14/20, residuals (0.1, -0.3, 0.3, -0.1), RSS 0.2, TSS 10.
      DoubleMatrix X = Matrix( 4, 2, ( i, j ) => j == 0 ? 2 * i - 3 : new double[] { 1, -1, -1, 1 }[i] );
      DoubleMatrix Y = Matrix( 4, 1, ( i, j ) => new double[] { 0, 1, 3, 4 }[i] );
      foreach( IPLS2Calc calc in new IPLS2Calc[] { new PLS2NipalsAlgorithm(), new PLS2SimplsAlgorithm() } )
      {
        var anova = new PLS2Anova( new PLS2( calc, X, Y, 1 ) );
        for( int i = 0; i < 4; i++ )
          Assert.Equal( new[] { 0.1, -0.3, 0.3, -0.1 }[i], anova.Residuals[i, 0], 1e-10 );
        Assert.Equal( 10, anova.SumOfSquaresTotal[0], 1e-10 );
        Assert.Equal( 0.2, anova.SumOfSquaresResiduals[0], 1e-10 );
        Assert.Equal( 0.05, anova.MeanSqrErrorPrediction[0], 1e-10 );
        Assert.Equal( Math.Sqrt( 0.05 ), anova.RootMeanSqrErrorPrediction[0], 1e-10 );
        Assert.Equal( 2, anova.DegreesOfFreedom );
        Assert.Equal( Math.Sqrt( 0.1 ), anova.StandardError[0], 1e-10 );
        Assert.Equal( 0.98, anova.CoefficientOfDetermination[0], 1e-10 );
      }
    }

    [Fact]
    public void CrossValidationErrorIsLowestAtTrueNumberOfComponents()
    {
      DoubleMatrix X = LatentX(), Y = LatentY();
      foreach( ICrossValidationSubsets subsets in new ICrossValidationSubsets[] { new LeaveOneOutSubsets(), new KFoldsSubsets( 4 ) } )
      {
        var mse = new double[4];
        for( int a = 1; a <= 4; a++ )
        {
          var cv = new PLS2CrossValidation( subsets );
          cv.DoCrossValidation( X, Y, a );
          Assert.True( cv.IsGood );
          Assert.Equal( subsets is LeaveOneOutSubsets ? 12 : 4, cv.Results.Length );
          mse[a - 1] = cv.AverageMeanSqrError[0];
        }
        Assert.Equal( mse[1], mse.Min() );
      }
    }

    [Theory]
    [InlineData( false )]
    [InlineData( true )]
    public void EachCrossValidationResultKeepsItsOwnSubset( bool jackknife )
    {
      // Leave-one-out: result i holds out row i and trains on the other 11 rows.
      DoubleMatrix X = LatentX();
      PLS2CrossValidationResult[] results;
      if( jackknife )
      {
        var jk = new PLS2CrossValidationWithJackknife( new PLS2NipalsAlgorithm(), new LeaveOneOutSubsets() );
        jk.DoCrossValidation( X, LatentY(), 2 );
        results = jk.Results;
      }
      else
      {
        var cv = new PLS2CrossValidation( new LeaveOneOutSubsets() );
        cv.DoCrossValidation( X, LatentY(), 2 );
        results = cv.Results;
      }
      for( int i = 0; i < 12; i++ )
      {
        PLS2CrossValidationData data = results[i].CrossValidationData;
        Assert.Equal( X.Row( i ).ToArray(), data.PredictorTestingSet.Row( 0 ).ToArray() );
        Assert.Equal( X.Row( i == 0 ? 1 : 0 ).ToArray(), data.PredictorTrainingSet.Row( 0 ).ToArray() );
      }
    }

    [Theory]
    [InlineData( false, false )]
    [InlineData( true, true )]
    public void JackknifeCoefficientVariance( bool useMean, bool simpls )
    {
      DoubleMatrix X = LatentX(), Y = LatentY();
      Func<IPLS2Calc> calc = () => simpls ? new PLS2SimplsAlgorithm() : (IPLS2Calc)new PLS2NipalsAlgorithm();
      var jk = new PLS2CrossValidationWithJackknife( calc(), new LeaveOneOutSubsets(), false, useMean );
      jk.DoCrossValidation( X, Y, 2 );

      // Definition: the fit without row k gives B_k; variance = (n-1)/n sum (B_k - centre)^2,
      // the centre being the full fit's coefficients or the mean of the B_k.
      var full = new PLS2( calc(), X, Y, 2 ).Calculator.Coefficients;
      var b = Enumerable.Range( 0, 12 ).Select( k =>
      {
        var rows = Enumerable.Range( 0, 12 ).Where( r => r != k ).ToArray();
        return new PLS2( calc(), Matrix( 11, 5, ( i, j ) => X[rows[i], j] ), Matrix( 11, 1, ( i, j ) => Y[rows[i], j] ), 2 ).Calculator.Coefficients;
      } ).ToArray();
      for( int i = 0; i < 5; i++ )
      {
        double centre = useMean ? b.Average( m => m[i, 0] ) : full[i, 0];
        double v = 11.0 / 12 * b.Sum( m => ( m[i, 0] - centre ) * ( m[i, 0] - centre ) );
        Assert.Equal( full[i, 0], jk.Coefficients[i, 0], 1e-10 );
        Assert.Equal( v, jk.CoefficientVariance[i, 0], 1e-12 );
      }
    }

    [Fact]
    public void ScaledJackknifeScalesEachTestSetLikeItsTrainingSet()
    {
      // Definition: Y is divided by its standard deviations; each fold's model is fitted on its
      // training rows of X standardized with their own means and deviations, and the held-out
      // rows are standardized with those same means and deviations.
      DoubleMatrix X = LatentX(), Y = LatentY();
      var jk = new PLS2CrossValidationWithJackknife( new PLS2NipalsAlgorithm(), new KFoldsSubsets( 4 ), true );
      jk.DoCrossValidation( X, Y, 2 );
      double sdY = Math.Sqrt( StatsFunctions.Variance( Y.Col( 0 ), BiasType.Unbiased ) ), mse = 0;
      Subset[] folds = new KFoldsSubsets( 4 ).GetTestingSubsets( X, Y );
      foreach( Subset fold in folds )
      {
        int[] test = Enumerable.Range( 0, fold.Length ).Select( k => fold[k] ).ToArray();
        int[] train = Enumerable.Range( 0, 12 ).Except( test ).ToArray();
        double[] m = Enumerable.Range( 0, 5 ).Select( j => train.Average( r => X[r, j] ) ).ToArray();
        double[] s = Enumerable.Range( 0, 5 ).Select( j => Math.Sqrt( train.Sum( r => Math.Pow( X[r, j] - m[j], 2 ) ) / ( train.Length - 1 ) ) ).ToArray();
        var pls = new PLS2( new PLS2NipalsAlgorithm(), Matrix( train.Length, 5, ( i, j ) => ( X[train[i], j] - m[j] ) / s[j] ),
          Matrix( train.Length, 1, ( i, j ) => Y[train[i], 0] / sdY ), 2 );
        DoubleMatrix p = pls.Predict( Matrix( test.Length, 5, ( i, j ) => ( X[test[i], j] - m[j] ) / s[j] ) );
        mse += Enumerable.Range( 0, test.Length ).Average( i => Math.Pow( Y[test[i], 0] / sdY - p[i, 0], 2 ) ) / folds.Length;
      }
      Assert.Equal( mse, jk.AverageMeanSqrError[0], 1e-10 );
    }

    [Theory]
    [InlineData( new[] { 0, 1, 2, 3 } )]
    [InlineData( new[] { 5 } )]
    public void SetDataScalesTestingRowsWithTrainingDeviations( int[] test )
    {
      // Definition: every predictor column, in both sets, is divided by the unbiased standard
      // deviation of the training rows, the scale that the model is fitted on.
      DoubleMatrix X = LatentX(), Y = LatentY();
      int[] train = Enumerable.Range( 0, 12 ).Except( test ).ToArray();
      var data = new PLS2CrossValidationData();
      data.SetData( X, Y, new Subset( test ), true );
      for( int j = 0; j < 5; j++ )
      {
        double m = train.Average( r => X[r, j] );
        double s = Math.Sqrt( train.Sum( r => Math.Pow( X[r, j] - m, 2 ) ) / ( train.Length - 1 ) );
        for( int i = 0; i < train.Length; i++ )
          Assert.Equal( X[train[i], j] / s, data.PredictorTrainingSet[i, j], 1e-12 );
        for( int i = 0; i < test.Length; i++ )
          Assert.Equal( X[test[i], j] / s, data.PredictorTestingSet[i, j], 1e-12 );
      }
    }

    [Fact]
    public void JackknifeRejectsOtherCalculators()
    {
      var jk = new PLS2CrossValidationWithJackknife( new SparsePls(), new LeaveOneOutSubsets() );
      Assert.Throws<NMathException>( () => jk.DoCrossValidation( LatentX(), LatentY(), 2 ) );
    }

    [Fact]
    public void SparsePlsSelectsStrongestVariables()
    {
      // y = 2 h1 + h2; columns 2-4 carry only small parts of h1, h2, so after scaling their
      // covariances with y are the three smallest and keepX = 2 zeroes their weights.
      DoubleMatrix X = Matrix( 8, 5, ( i, j ) => new[] { H1, H2, Sum( 1, H3, 0.2, H1 ), Sum( 1, H4, 0.1, H2 ), Sum( 1, H5, -0.1, H1 ) }[j][i] );
      DoubleMatrix Y = Matrix( 8, 1, ( i, j ) => 2 * H1[i] + H2[i] );
      var spls = new SparsePls( X, Y, 1, new[] { 2 } );
      Assert.True( spls.IsGood );
      Assert.Equal( new[] { true, true, false, false, false }, spls.XLoadings.Col( 0 ).ToArray().Select( w => w != 0 ).ToArray() );
      // Without a keep count every variable takes part.
      Assert.All( new SparsePls( X, Y, 1 ).XLoadings.Col( 0 ).ToArray(), w => Assert.NotEqual( 0, w ) );
    }

    // Two classes split by the sign of h1; variables 0 and 1 follow h1, variables 2 and 3 do not.
    static DoubleMatrix TwoClassX()
    {
      return Matrix( 8, 4, ( i, j ) => new[] { Sum( 1, H1, 0.3, H3 ), Sum( 1, H1, -0.2, H2 ), Sum( 1, H2, 0.1, H1 ), H3 }[j][i] );
    }

    static Factor TwoClassLabels()
    {
      return new Factor( "class", H1.Select( h => (object)( h > 0 ? "a" : "b" ) ).ToArray() );
    }

    [Fact]
    public void SparsePlsDaSelectsVariablesAndPredictsClasses()
    {
      var da = new SparsePlsDa( TwoClassX(), TwoClassLabels(), 1, new[] { 2 } );
      Assert.Equal( new[] { true, true, false, false }, da.XLoadings.Col( 0 ).ToArray().Select( w => w != 0 ).ToArray() );
      // The predicted class is the indicator column with the largest prediction.
      DoubleMatrix p = da.Predict( TwoClassX() );
      for( int i = 0; i < 8; i++ )
        Assert.Equal( TwoClassLabels().Data[i], p[i, 0] > p[i, 1] ? 0 : 1 );
    }

    [Fact]
    public void SparsePlsDaCrossValidationOverComponents()
    {
      // Three classes at the corners of a triangle in the plane of variables 0 and 1 (variables 2
      // and 3 are noise): one direction cannot separate them, two bring the error down to the
      // noise level.
      var noise = new Random( 3 );
      DoubleMatrix X = Matrix( 15, 4, ( i, j ) => ( j < 2 ? new[] { 1, 0, -0.5, 0.87, -0.5, -0.87 }[2 * ( i % 3 ) + j] : 0 ) + 0.4 * ( noise.NextDouble() - 0.5 ) );
      var y = new Factor( "class", Enumerable.Range( 0, 15 ).Select( i => (object)( i % 3 ) ).ToArray() );
      var cv = new SparsePLSDACrossValidation( new LeaveOneOutSubsets() );
      var mse = new double[3];
      for( int a = 1; a <= 3; a++ )
      {
        cv.DoCrossValidation( X, y, a, Enumerable.Repeat( 1, a ).ToArray() );
        Assert.True( cv.IsGood );
        mse[a - 1] = cv.AverageMeanSqrError.ToArray().Sum();
      }
      Assert.All( mse.Skip( 1 ), m => Assert.True( m < mse[0] / 10 ) );
      // The parameterless constructor, with the subset generator set afterwards, gives the same.
      var set = new SparsePLSDACrossValidation() { SubsetGenerator = new LeaveOneOutSubsets() };
      set.DoCrossValidation( X, y, 2, new[] { 1, 1 } );
      Assert.Equal( mse[1], set.AverageMeanSqrError.ToArray().Sum(), 12 );
    }

    [Theory]
    [InlineData( "nipals", 3, 8, typeof( InvalidArgumentException ) )]
    [InlineData( "nipals", 2, 7, typeof( MismatchedSizeException ) )]
    [InlineData( "simpls", 4, 8, typeof( InvalidArgumentException ) )]
    [InlineData( "simpls", 2, 7, typeof( MismatchedSizeException ) )]
    [InlineData( "sparse", 4, 8, typeof( InvalidArgumentException ) )]
    [InlineData( "sparse", 2, 7, typeof( InvalidArgumentException ) )]
    public void TooManyComponentsOrMismatchedRows( string algorithm, int numComponents, int yRows, Type expected )
    {
      // X has 8 rows and 3 columns; NIPALS needs fewer components than columns, the others at
      // most as many.
      DoubleMatrix X = Matrix( 8, 3, ( i, j ) => new[] { H1, H2, H3 }[j][i] );
      DoubleMatrix Y = Matrix( yRows, 1, ( i, j ) => H1[i] );
      IPLS2Calc calc = algorithm == "nipals" ? new PLS2NipalsAlgorithm() : algorithm == "simpls" ? new PLS2SimplsAlgorithm() : (IPLS2Calc)new SparsePls();
      Assert.Throws( expected, () => new PLS2( calc, X, Y, numComponents ) );
    }

    [Fact]
    public void KFoldSubsetsPartitionTheRows()
    {
      // Every row is in exactly one testing subset. KFoldsSubsets deals 10 rows into 3 folds
      // (4, 3, 3); the obsolete KFoldSubsets makes subsets of k = 3 rows and one of the rest
      // (3, 3, 3, 1), whatever its clock-seeded generator draws.
      var x = new DoubleMatrix( 10, 2 );
      foreach( var (subsets, sizes) in new (ICrossValidationSubsets, int[])[] { ( new KFoldsSubsets( 3 ), new[] { 4, 3, 3 } ), ( new KFoldSubsets( 3 ), new[] { 3, 3, 3, 1 } ) } )
      {
        Subset[] folds = subsets.GetTestingSubsets( x, x );
        Assert.Equal( sizes, folds.Select( f => f.Length ).ToArray() );
        Assert.Equal( Enumerable.Range( 0, 10 ), folds.SelectMany( f => Enumerable.Range( 0, f.Length ).Select( i => f[i] ) ).OrderBy( i => i ) );
      }
      // A deserialized KFoldsSubsets deals the rows as a new one does.
      var serializer = new System.Runtime.Serialization.DataContractSerializer( typeof( KFoldsSubsets ) );
      var stream = new System.IO.MemoryStream();
      serializer.WriteObject( stream, new KFoldsSubsets( 3 ) );
      stream.Position = 0;
      Subset[] copied = ( (KFoldsSubsets)serializer.ReadObject( stream ) ).GetTestingSubsets( x, x );
      Assert.Equal( new[] { 4, 3, 3 }, copied.Select( f => f.Length ).ToArray() );
      Assert.Throws<ArgumentException>( () => new KFoldsSubsets( 1 ) );
      Assert.Throws<InvalidArgumentException>( () => new KFoldsSubsets( 3, new NiederreiterQuasiRandomGenerator( 2 ) ) );
      Assert.Throws<InvalidArgumentException>( () => new LeaveOneOutSubsets().GetTestingSubsets( x, new DoubleMatrix( 9, 1 ) ) );
    }

    [Fact]
    public void CloneOfAnUnfittedNipalsKeepsItsIterationLimit()
    {
      // Unfitted, there is no fit state to copy, but the iteration limit is a setting and goes along.
      var clone = (PLS2NipalsAlgorithm)new PLS2NipalsAlgorithm() { MaxIterations = 1000 }.Clone();
      Assert.Equal( 1000, clone.MaxIterations );
    }

    [Fact]
    public void CrossValidationReportsSubsetsThatFail()
    {
      // With one pass the power method stops at its first test, where the start vector (the first
      // column of the centred Y, here X itself with five columns) still differs from the first
      // iterate: each subset fails, and the messages are joined with commas.
      var cv = new PLS2CrossValidation( new PLS2NipalsAlgorithm() { MaxIterations = 1 }, new KFoldsSubsets( 2 ) );
      cv.DoCrossValidation( LatentX(), LatentX(), 1 );
      Assert.False( cv.IsGood );
      Assert.Equal( 2, cv.Message.Split( ", " ).Length );
      Assert.StartsWith( "Power method", cv.Message );
    }
  }
}
