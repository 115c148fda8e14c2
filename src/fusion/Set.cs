using evnerel.fusion.Utils;

namespace evnerel.fusion
{
  /// <summary>
  /// Auxiliary functions to compute block shape properties,
  /// such as a number of element and linear index from a multidimensional
  /// key.
  /// </summary>
  public class Set
  {
    /// <summary>
    /// Computes the number of elements in a n-dimensional block of given
    /// shape: prod(shape)
    /// </summary>
    /// <param name="shape">Block shape</param>
    /// <returns>Number of elements in a n-dimensional block</returns>
    public static long Size(int[] shape)
    {
      long s = 1L;
      for (int i = 0, _g = shape.Length; i < _g; ++i)
      {
        s *= shape[i];
      }
      return s;
    }
    
    /// <summary>
    /// Check if two shaps set are equar.
    /// </summary>
    /// <param name="s1">First shape set.</param>
    /// <param name="s2">Second shape set.</param>
    /// <returns>True if shape s1 matches s2</returns>
    public static bool Match(int[] s1, int[] s2)
    {
      if (!(s1.Length == s2.Length))
      {
        return false;
      }
      else
      {
        for (int k = 0, _g = s1.Length; k < _g; ++k)
        {
          if (!(s1[k] == s2[k]))
          {
            return false;
          }
        }
        return true;
      }
    }
    
    /// <summary>
    /// Computes a linear index into a n-dimensional block from
    /// an n-dimensional key. 
    /// </summary>
    /// <param name="shape">Block shape.</param>
    /// <param name="key">Index of a block element.</param>
    /// <returns>Linear index of the elements key in a block of given shape.</returns>
    public static long Linearidx(int[] shape, int[] key)
    {
      // Row-major linear index (Horner form); for shape (2,3,4) and key (1,2,3), ((1*3)+2)*4+3=23.
      // key must hold at least one entry.
      long i = key[0];
      for (int k = 1, _g = key.Length; k < _g; ++k)
      {
        i = i * shape[k] + key[k];
      }
      return i;
    }
    
    /// <summary>
    /// Computes a n-dimensional key corresponding to an element with given
    /// linear index into a n-dimensional block.
    /// </summary>
    /// <param name="shape">Block shape.</param>
    /// <param name="idx">Linear index of an element of a block of this given shape.</param>
    /// <returns>An n-dimensional key referencing the same element of an
    /// n-dimensional block.</returns>
    public static int[] Idxtokey(int[] shape, long idx)
    {
      int[] key = new int[shape.Length];
      Idxtokey(shape, idx, key);
      return key;
    }
    
    /// <summary>
    /// The inverse of Linearidx; with shape (2,3,4) and idx 23, dest is (1,2,3). The first index is
    /// not reduced modulo shape[0]. A scalar shape leaves dest untouched.
    /// </summary>
    public static void Idxtokey(int[] shape, long idx, int[] dest)
    {
      int nd = shape.Length;
      if (nd <= 0)
      {
      }
      else
      {
        long reml0 = idx;
        for (int k = 0, _g = nd - 1; k < _g; ++k)
        {
          dest[nd - k - 1] = (int) (reml0 % shape[nd - k - 1]);
          reml0 /= shape[nd - k - 1];
        }
        dest[0] = (int) reml0;
      }
    }
    
    public static string IndexToString(int[] shape, long key)
    {
      int nd = shape.Length;
      StringBuffer sb = new StringBuffer();
      if (nd == 0)
      {
        return "0";
      }
      else if (nd == 1)
      {
        // A 1-d index is appended as a double value.
        return sb.A(key).ToString();
      }
      else
      {
        long reml = key;
        int[] tmp1 = new int[nd];
        for (int k = 1, _g = nd; k < _g; ++k)
        {
          tmp1[nd - k] = (int) (reml % shape[nd - k]);
          reml /= shape[nd - k];
        }
        tmp1[0] = (int) reml;
        sb.A(tmp1[0]);
        for (int k = 1, _g = nd; k < _g; ++k)
        {
          sb.A(",").A(tmp1[k]);
        }
        return sb.ToString();
      }
    }
    
    public static string KeyToString(int[] key)
    {
      StringBuffer sb = new StringBuffer();
      // key must be non-empty, because key[0] is read unconditionally.
      sb.A(key[0]);
      for (int k = 1, _g = key.Length; k < _g; ++k)
      {
        sb.A(",").A(key[k]);
      }
      return sb.ToString();
    }
    
    public static void IndexToKey(int[] shape, long key, int[] res)
    {
      int nd = shape.Length;
      if (nd == 1)
      {
        res[0] = (int) key;
      }
      else
      {
        long reml = key;
        for (int k = 1, _g = nd; k < _g; ++k)
        {
          res[nd - k] = (int) (reml % shape[nd - k]);
          reml /= shape[nd - k];
        }
        res[0] = (int) reml;
      }
    }
    
    public static long[] Strides(int[] shape)
    {
      int nd_1 = shape.Length;
      long[] strides_1 = new long[nd_1];
      // A scalar shape fails here because the array is empty.
      strides_1[nd_1 - 1] = 1L;
      for (int k = 1, _g = nd_1; k < _g; ++k)
      {
        strides_1[nd_1 - k - 1] = strides_1[nd_1 - k] * shape[nd_1 - k];
      }
      
      return strides_1;
    }
    
    /// <summary>
    /// Concatenates two shapes, for example (2,3) and (4) to (2,3,4).
    /// </summary>
    public static int[] Make(int[] set1, int[] set2)
    {
      int[] both = new int[set1.Length + set2.Length];
      for (int i = 0, _g = set1.Length; i < _g; ++i)
      {
        both[i] = set1[i];
      }
      
      for (int i = 0, _g = set2.Length; i < _g; ++i)
      {
        both[set1.Length + i] = set2[i];
      }
      return both;
    }
    
    public static int[] Make(int[] sizes)
    {
      int _g = 0;
      int _g1 = 0;
      int _g2 = sizes.Length;
      int[] tmp2 = new int[_g2 > _g1 ? _g2 - _g1 : 0];
      while (_g1 < _g2)
      {
        tmp2[_g++] = sizes[_g1++];
      }
      return tmp2;
    }
    
    public static int[] Make(int s1, int s2, int s3)
    {
      return new int[]{s1, s2, s3};
    }
    
    public static int[] Make(int s1, int s2)
    {
      return new int[]{s1, s2};
    }
    
    public static int[] Make(int sz)
    {
      return new int[]{sz};
    }
    
    public static int[] Scalar()
    {
      return new int[0];
    }
    
    /// <summary>
    /// The shape of a 1-d block with one element per name.
    /// </summary>
    public static int[] Make(string[] names)
    {
      return new int[]{names.Length};
    }
  }
}
