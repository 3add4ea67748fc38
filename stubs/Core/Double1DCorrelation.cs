// Stand-in for the base numeric library: the correlation of a kernel with data, by FFT.
using System;
using System.Numerics;
using MathNet.Numerics.IntegralTransforms;

namespace CenterSpace.NMath.Core
{
  /// <summary>
  /// Correlates a kernel c of length nc with data x of a fixed length nx. The result y has
  /// nc + nx - 1 elements, y[m] = sum over i of c[i] x[m - nc + 1 + i], with x zero outside its
  /// range; it is computed with the fast Fourier transform of MathNet.Numerics.
  /// </summary>
  [Serializable]
  public class Double1DCorrelation
  {
    private int dataLength_;
    private int length_;
    private Complex[] kernelTransform_;

    public Double1DCorrelation( DoubleVector kernel, int dataLength )
    {
      dataLength_ = dataLength;
      length_ = kernel.Length + dataLength - 1;
      // Correlating with c is convolving with c reversed; its transform is kept for each call.
      kernelTransform_ = new Complex[length_];
      for ( int i = 0; i < kernel.Length; i++ )
      {
        kernelTransform_[i] = kernel[kernel.Length - 1 - i];
      }
      Fourier.Forward( kernelTransform_, FourierOptions.Matlab );
    }

    /// <summary>Writes the correlation of the kernel with data into result.</summary>
    public void Correlate( DoubleVector data, ref DoubleVector result )
    {
      if ( data.Length != dataLength_ )
      {
        throw new MismatchedSizeException( "Correlation data", dataLength_, data.Length );
      }
      if ( result == null || result.Length != length_ )
      {
        result = new DoubleVector( length_ );
      }
      Complex[] work = new Complex[length_];
      for ( int i = 0; i < dataLength_; i++ )
      {
        work[i] = data[i];
      }
      Fourier.Forward( work, FourierOptions.Matlab );
      for ( int i = 0; i < length_; i++ )
      {
        work[i] *= kernelTransform_[i];
      }
      Fourier.Inverse( work, FourierOptions.Matlab );
      for ( int i = 0; i < length_; i++ )
      {
        result[i] = work[i].Real;
      }
    }
  }
}
