/*
 * Holds a DoubleMatrix of input data built from a matrix or from a DataFrame, and the class is
 * marked Obsolete. It saves and restores the matrix through ISerializable under the single key in
 * dataName_. Clone duplicates the data through the matrix's own Clone. The indexers cut out
 * submatrices by any mix of Slice and Subset, copying the chosen rows or columns into a new
 * matrix.
 */
using System;
using System.Runtime.Serialization;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  #region Serializable NNMFData Class
  /// <summary>
  /// A serializable class for holding data to perform an NNMF.
  /// </summary>
  [Obsolete("Deprecated.")]
  [Serializable]
  public class NNMFData : ICloneable, ISerializable
  {
    /// <summary>
    /// The input data to be factored by NNMF.
    /// </summary>
    public NNMFData(DoubleMatrix data)
    {
      data_ = data;
    }

    public NNMFData(DataFrame data)
      : this(data.ToDoubleMatrix())
    {}


    #region Serializable Methods
    /// <summary>
    /// Deserializes a NNMFData.
    /// </summary>
    /// <param name="si">Serialization info.</param>
    /// <param name="ctx">Streaming context.</param>
    public NNMFData(SerializationInfo si, StreamingContext ctx)
    {
      // Reads the matrix under the same key that GetObjectData writes, so both must keep using
      // dataName_.
      data_ = (DoubleMatrix)si.GetValue(dataName_, typeof(DoubleMatrix));    
    }
    /// <summary>
    /// Don't use. Required for cloning.
    /// </summary>
    private NNMFData()
    {
    }

    #endregion


    #region Properties

    public DoubleMatrix Data
    {
      get { return data_; } 
      set { data_ = value; }
    }

    /// <summary>
    /// This property is write-only: assigning a DataFrame replaces the held matrix with the frame's
    /// conversion.
    /// </summary>
    public DataFrame DataFrame
    {
      set { data_ = value.ToDoubleMatrix(); }
    }
    #endregion

    #region Subsetting Methods

    public DoubleMatrix this[Slice rowSlice, Slice colSlice]
    {
      get { return data_[rowSlice, colSlice]; }
    }
    
    public DoubleMatrix this[Subset rowSubset, Slice colSlice]
    {
      get
      {
        // The result has one row per subset index and as many columns as colSlice picks from the
        // data. For example, subset {4,1} with Slice.All on three columns gives a 2x3 matrix
        // holding row 4 and then row 1.
        DoubleMatrix mask = new DoubleMatrix(rowSubset.Length, 
          colSlice.Length(data_.Cols));
        
        Slice slice = Slice.All;
        for (int i=0; i<rowSubset.Length; i++)
        {
          mask.Row(i)[slice] = data_.Row(rowSubset[i])[colSlice];
        }

        return mask;
      }
    }

    public DoubleMatrix this[Slice rowSlice, Subset colSubset]
    {
      get
      {
        DoubleMatrix mask = new DoubleMatrix(rowSlice.Length(data_.Rows), 
          colSubset.Length);
        
        Slice slice = Slice.All;
        for (int i = 0; i < colSubset.Length; i++)
        {
          // Uses the same scheme by columns: each chosen column, cut by rowSlice, fills one column
          // of the result.
          mask.Col(i)[slice] = data_.Col(colSubset[i])[rowSlice];
        }

        return mask;
      }
    }
    
    public DoubleMatrix this[Subset rowSubset, Subset colSubset]
    {
      get
      {
        DoubleMatrix mask = new DoubleMatrix(rowSubset.Length, 
          colSubset.Length);
        
        for (int i = 0; i < mask.Rows; i++)
        {
          for (int j=0; j < mask.Cols; j++)
          {
            // Element (i,j) is taken from row rowSubset[i] and column colSubset[j], so repeated or
            // unsorted indices are kept as given.
            mask[i,j] = data_[rowSubset[i], colSubset[j]];
          }
        }

        return mask;
      }
    }
    #endregion
    
    #region ICloneable Members
    public object Clone()
    {
      NNMFData result = new NNMFData();
      // The private constructor leaves data_ unset, and the clone then receives a matrix cloned
      // from this one.
      result.data_ = (DoubleMatrix)data_.Clone();
      return result;
    }
    #endregion

    #region ISerializable Members
    /// <summary>
    /// Serialize this NNMFData object.
    /// </summary>
    /// <param name="si">Serialization info.</param>
    /// <param name="ctx">Streaming context.</param>
    public virtual void GetObjectData(SerializationInfo si, 
      StreamingContext ctx)
    {
      si.AddValue(dataName_, data_, typeof(DoubleMatrix));
    }
    #endregion


    #region Supporting Methods
    private static bool HasConstantStride(int[] indices) 
    {
      if (indices.Length <= 1) 
        return true;

      // Each later gap is checked against the first gap, so {2,5,8} has stride 3 and returns true,
      // while {2,5,9} returns false; zero or one index counts as constant.
      int slicestride = (indices[1] - indices[0]);

      for (int i = 1; i < indices.Length - 1; i++) 
      {
        if ((indices[i+1] - indices[i]) != slicestride) 
        {
          return false;
        }
      }
      return true;
    }
    #endregion

    #region Class Data
    private const string dataName_ = "data";

    private DoubleMatrix data_;
    #endregion
  }
  #endregion
}
