using System;
using evnerel.fusion.Utils;

namespace evnerel.fusion
{
	/// <summary>
  /// Simple class for iterating over elements of an ND tensor.
	/// </summary>
	public class IndexCounter
	{
	  /// <summary>
	  /// St[k] is the running linear offset at depth k of the counter. Ii holds the current index
	  /// with Ii[0] as the fastest-moving digit. Dims and Strides are read in reverse (Dims[N-1-k],
	  /// Strides[N-1-k]), so digit 0 matches the last dimension.
	  /// </summary>
	  long             Start;
	  int[]            Dims;
	  long[]           Strides;
	  long[]           St;
	  int []          Ii;
	  int             N;

	  public IndexCounter(int[] shape)
	  {
	    N = shape.Length;
	    Ii = new int[N];
	    St = new long[N];
	    Start = 0;
	    Strides = Set.Strides(shape);

	    {
	      int[] dims = new int[shape.Length];
	      for (int i = 0; i < shape.Length; ++i) dims[i] = shape[i];
	      Dims = dims;
	    }
	  }

	  /// <summary>
	  /// Strides come from shape, not from dims_, so dims_ can describe a sub-box inside a larger
	  /// array. Start is the linear offset of the sub-box's first element. Dims keeps a reference
	  /// to the caller's dims_ array rather than a copy.
	  /// </summary>
	  public IndexCounter(long  start_,  int [] dims_,  int [] shape)
	  {
	    N = dims_.Length;
	    Ii = new int[N];
	    St = new long[N];
	    for (int i=0; i < N; ++i) St[i] = start_;

	    Strides = Set.Strides(shape);
	    Dims = dims_;
	    Start = start_;
	  }


	  /// <summary>
	  /// Same as the shape-based constructor, but with strides given directly. Both arrays are kept
	  /// by reference.
	  /// </summary>
	  public IndexCounter(long start_, int [] dims_, long[] strides_)
	  {
	    N = dims_.Length;
	    Ii = new int[N];
	    St = new long[N];
	    for (int i=0; i < N; ++i) St[i] = start_;

	    Strides = strides_;
	    Dims = dims_;
	    Start = start_;
	  }

	  /// <summary>
	  /// The counter is finished once the slowest digit, Ii[N-1], is incremented past its bound. N
	  /// must be at least 1.
	  /// </summary>
	  public virtual bool AtEnd() { return Ii[N-1] >= Dims[N-1]; }
	  public virtual int[] GetIndex() { return Ii; }
	  public virtual long  Next() { long i = Get(); Inc(); return i; }
	  public virtual long  Get() { return St[0]; }
	  /// <summary>
	  /// Works like an odometer. Step the fastest digit and its offset. Then, for each digit that
	  /// reached its bound, reset it to 0 and carry one step into the next digit's offset. After
	  /// that, all lower St entries are resynced to St[last], which is the offset of the highest
	  /// digit that changed. Example: dims {2,3} and strides {3,1}. Starting at (0,0), successive
	  /// calls give offsets 1, 2, then a carry to 3.
	  /// </summary>
	  public virtual void   Inc()
	  {
      Ii[0]++;
      St[0] += Strides[N-1];

      int last = 0;
      for (; last < N-1 && Ii[last] == Dims[N-last-1]; ++last)
      {
        Ii[last] = 0;
        Ii[last+1]++;
        St[last+1] += Strides[N-last-2];
      }

      for (int i=0,lasti=last; i < lasti; ++i) St[i] = St[last];

	  }

	  /// <summary>
	  /// The offsets are restored and Ii is cleared, so AtEnd and GetIndex reflect the first
	  /// position.
	  /// </summary>
	  public virtual void Reset() { St=new long[N]; Ii=new int[N]; for (int i=0; i < N; ++i) St[i] = Start; }
	}

	/// <summary>
	/// Utility routines for resizing, searching and sorting arrays.
	/// </summary>
	public class CommonTools
	{
    /// <summary>
    /// Resize an array
    /// <para>
    /// Resize values to given size
    /// </para>
    /// </summary>
	  /// <param name="values">
    /// input array
    /// </param>
	  /// <param name="newsize">
    /// new size of array
    /// </param>
	  /// <return>
    /// Resized array
    /// </return>
	  public static long[] Resize(long[] values,int newsize)
	  {
	    // When the size is unchanged, the same array is returned rather than a copy. Callers must
	    // not assume the result is a new array.
	    if (newsize == values.Length) return values;
	    else
	    {
	      long[] newvalues = new long[newsize];

	      if (newsize > values.Length)
	        Tools.Arraycopy(values,0,newvalues,0,values.Length);
	      else
	        Tools.Arraycopy(values,0,newvalues,0,newsize);
	      return newvalues;
	    } // if/else
	  } // Resize

    /// <summary>
    /// Resize an array
    /// <para>
    /// Resize array to a new size
    /// </para>
    /// </summary>
	  /// <param name="values">
    /// input array
    /// </param>
	  /// <param name="newsize">
    /// new array size
    /// </param>
	  /// <return>
    /// Resized array
    /// </return>
	  public static int[] Resize(int[] values,int newsize)
	  {
	    if (newsize == values.Length) return values;
	    else
	    {
	      int[] newvalues = new int[newsize];

	      if (newsize > values.Length)
	        Tools.Arraycopy(values,0,newvalues,0,values.Length);
	      else
	        Tools.Arraycopy(values,0,newvalues,0,newsize);
	      return newvalues;
	    } // if/else
	  } // Resize

    /// <summary>
    /// Resize an array
    /// <para>
    /// Resize double array to a new size
    /// </para>
    /// </summary>
	  /// <param name="values">
    /// input array
    /// </param>
	  /// <param name="newsize">
    /// new array size
    /// </param>
	  /// <return>
    /// Resized array
    /// </return>
	  public static double[] Resize(double[] values,int newsize)
	  {
	    if (newsize == values.Length) return values;
	    else
	    {
	      double[] newvalues = new double[newsize];

	      if (newsize > values.Length)
	        Tools.Arraycopy(values,0,newvalues,0,values.Length);
	      else
	        Tools.Arraycopy(values,0,newvalues,0,newsize);
	      return newvalues;
	    } // if/else
	  } // Resize


    /// <summary>
    /// Binary search in set
    /// <para>
    /// Binary search in a set of integers. values is assumed to be sorted in nondecreasing order.
    /// </para>
    /// </summary>
	  /// <param name="values">
    /// sorted integer array
    /// </param>
	  /// <param name="target">
    /// value to search for
    /// </param>
	  /// <return>
    /// Index of an occurrence of target, or -1 if it is not found
    /// </return>
	  public static int BinarySearch(int[] values,int target)
	  {

	    // Index of first candidate
	    int first = 0;
	    // Index one past last candidate
	    int last = values.Length;
	    // Most common cases
	    if (values[first] == target)
	    {
	      return first;
	    }
	    else if (values[last - 1] == target)
	    {
	      return last - 1;
	    }

	    while (first < last)
	    {
	      int mid = first + (last - first) / 2;
	      if (target < values[mid])
	      {
	        last = mid;
	      }
	      else if (target > values[mid])
	      {
	        first = mid + 1;
	      }
	      else
	      {
	        return mid;
	      }
	    }

	    return -1;
	  } // binarySearch

    /// <summary>
    /// Binary search in set
    /// <para>
    /// Binary search in a set of integers. values is assumed to be sorted in nondecreasing order.
    /// </para>
    /// </summary>
	  /// <param name="values">
    /// sorted long integer array
    /// </param>
	  /// <param name="target">
    /// value to search for
    /// </param>
	  /// <return>
    /// Index of first occurrence of target
    /// </return>
	  public static int BinarySearch(long[] values,long target)
	  {
	    // BinarySearchL gives the first position >= target, so a hit there is the first
	    // occurrence.
	    int first = BinarySearchL(values,target);
	    if (first < values.Length && values[first] == target)
	      return first;
	    else
	      return -1;
	  }

    /// <summary>
    /// Search right
    /// <para>
    /// Returns smallest index such that values[index] &gt; target.
    /// values are assumed to be in increasing order.
    /// </para>
    /// </summary>
	  /// <param name="values">
    /// Values to search through
    /// </param>
	  /// <param name="target">
    /// Target value
    /// </param>
	  /// <return>
    /// Index of the first value above target.
    /// </return>
	  public static int BinarySearchR(long[] values,long target)
	  {
	    // The invariant is values[f] <= target < values[l], where l = Length acts as a sentinel.
	    // If every value is <= target, Length is returned. An empty array throws.
	    int f = 0, l = values.Length;

	    if (values[f] > target)
	      return f;

	    while (f < l - 1)
	    {
	      int m = (f + l) / 2;
	      if (target >= values[m])
	        f = m;
	      else
	        l = m;
	    }
	    return l;
	  }

    /// <summary>
    /// Search left
    /// <para>
    /// Returns smallest index such that values[index] &gt;= target.
    /// Values are assumed to be in increasing order.
    /// </para>
    /// </summary>
	  /// <param name="values">
    /// Values to search through
    /// </param>
	  /// <param name="target">
    /// Target value
    /// </param>
	  /// <return>
    /// index of first value >= target
    /// </return>
	  public static int BinarySearchL(long[] values,long target)
	  {
	    // The invariant is values[first] < target <= values[last], where last = Length acts as a
	    // sentinel. Returns Length when every value is below target. An empty array throws.
	    int first = 0, last = values.Length;

	    if (target <= values[first])
	      return first;

	    while (first < last - 1)
	    {
	      int mid = (last + first) / 2;

	      if (values[mid] < target)
	        first = mid;
	      else
	        last = mid;
	    }

	    return last;
	  }


    /// <summary>
    /// Incremenent ND indices
    /// </summary>
	  /// <param name="ndidx">
    /// Index
    /// </param>
	  /// <param name="first">
    /// First coordinate
    /// </param>
	  /// <param name="last">
    /// Last coordinate
    /// </param>
	  public static void NdIncr(int[] ndidx,int[] first,int[] last)
	  {
	    // Steps the last coordinate fastest and carries leftwards, resetting each coordinate to
	    // first[i]. Coordinate 0 is never wrapped, so ndidx[0] reaching last[0] marks the end.
	    int i = ndidx.Length - 1;
	    ndidx[i]++;

	    for (; i > 0 && ndidx[i] >= last[i]; --i)
	    {
	      ndidx[i] = first[i];
	      ndidx[i - 1]++;
	    }
	  } // NdIncr


    /// <summary>
    /// Sort triplets of form i,j,val
    /// <para>
    /// Sort triplets (subi[t],subj[t],val[t]) after subi[t], and compute transpose in the same go
    /// </para>
    /// </summary>
	  /// <param name="subi">
    /// Subscript array
    /// </param>
	  /// <param name="subj">
    /// Subscript array
    /// </param>
	  /// <param name="val">
    /// Triplet values
    /// </param>
	  /// <param name="tsubi_">
    /// Sorted version of subi
    /// </param>
	  /// <param name="tsubj_">
    /// Sorted version of subj
    /// </param>
	  /// <param name="tval_">
    /// Sorted version of val
    /// </param>
	  /// <param name="nelm">
    /// Number of elements
    /// </param>
	  /// <param name="dimi">
    ///  First dimension
    /// </param>
	  /// <param name="dimj">
    /// Second dimension
    /// </param>
	  public static void TransposeTriplets(int[] subi,int[] subj,double[] val,long[][] tsubi_,long[][] tsubj_,double[][] tval_,long nelm,int dimi,int dimj)
	  {
	    // The counts are stored at subscript+2. After the prefix sums, slot k+1 is the start of
	    // row k. The placement loop reads slot j+1 as the start of bucket j, and advancing it turns
	    // it into the start of bucket j+1 on the next use. The val, subi and subj arrays are read
	    // at positions taken from the rowptr row ranges, so the input must already be grouped
	    // by subi in ascending order.
	    long[] rowptr = new long[dimi + 2];
	    long[] colptr = new long[dimj + 2];

	    for (long i = 0; i < nelm; i++)
	    {
	      colptr[subj[i] + 2]++;
	      rowptr[subi[i] + 2]++;
	    } // for

	    for (int j = 1; j < dimi; j++)
	      rowptr[j + 1] += rowptr[j];

	    for (int j = 1; j < dimj; j++)
	      colptr[j + 1] += colptr[j];

	    long[] tsubi = new long[nelm];
	    long[] tsubj = new long[nelm];
	    double[] tval = new double[nelm];

	    int row = 0, lasti = dimi;
	    for (; row < lasti; row++)
	    {
	      long count_p = rowptr[row + 1], end = (row + 1 < lasti) ? rowptr[row + 2] : nelm;
	      for (; count_p < end; count_p++)
	      {
	        int j = subj[count_p];
	        long next = colptr[j + 1];
	        tsubi[(int)next] = row;
	        tsubj[(int)next] = j;
	        tval[(int)next] = val[count_p];
	        colptr[j + 1] = next + 1;
	      } // for
	    } // for

	    // The outputs are swapped on purpose. The arrays were filled in column order, so the
	    // result is the transpose, sorted by the old j. tsubi_ gets the old j and tsubj_ gets the
	    // old i.
	    tsubi_[0] = tsubj;
	    tsubj_[0] = tsubi;
	    tval_[0] = tval;
	  } // TransposeTriplets


    /// <summary>
    /// Transpose triplets
    /// <para>
    /// Compute transpose of triplets (subi,subj,val) as (subi_, subj_, val)
    /// </para>
    /// </summary>
	  /// <param name="subi">
    /// Subscript array
    /// </param>
	  /// <param name="subj">
    /// Subscript array
    /// </param>
	  /// <param name="val">
    /// Values
    /// </param>
	  /// <param name="tsubi_">
    /// Transposed subscript array
    /// </param>
	  /// <param name="tsubj_">
    /// Transposed subscript array
    /// </param>
	  /// <param name="tval_">
    /// Transposed value array
    /// </param>
	  /// <param name="nelm">
    ///  Number of elements
    /// </param>
	  /// <param name="dimi">
    /// First dimension
    /// </param>
	  /// <param name="dimj">
    ///  Second dimension
    /// </param>
	  public static void TransposeTriplets(int[] subi,int[] subj,double[] val,int[][] tsubi_,int[][] tsubj_,double[][] tval_,long nelm,int dimi,int dimj)
	  {
	    long[] rowptr = new long[dimi + 2];
	    long[] colptr = new long[dimj + 2];

	    for (long i = 0; i < nelm; i++)
	    {
	      colptr[subj[i] + 2]++;
	      rowptr[subi[i] + 2]++;
	    } // for

	    for (int j = 1; j < dimi; j++)
	      rowptr[j + 1] += rowptr[j];

	    for (int j = 1; j < dimj; j++)
	      colptr[j + 1] += colptr[j];

	    int[] tsubi = new int[nelm];
	    int[] tsubj = new int[nelm];
	    double[] tval = new double[nelm];

	    for (int i = 0; i < dimi; i++)
	    {
	      long count_p = rowptr[i + 1], end = (i + 1 < dimi) ? rowptr[i + 2] : nelm;
	      for (; count_p < end; count_p++)
	      {
	        int j = subj[count_p];
	        long next = colptr[j + 1];
	        tsubi[(int)next] = i;
	        tsubj[(int)next] = j;
	        tval[(int)next] = val[count_p];
	        colptr[j + 1] = next + 1;
	      } // for
	    } // for

	    tsubi_[0] = tsubj;
	    tsubj_[0] = tsubi;
	    tval_[0] = tval;
	  } // TransposeTriplets


    /// <summary>
    /// triplet sort
    /// <para>
    /// From SPAR
    /// Sort triplets of form i,j,val where i e [0:dimi>, j e [0:dimj> and d e [0:nelm>
    /// Entries are lexsorted by (i,j)
    /// </para>
    /// </summary>
	  public static void TripletSort(int[] subi,int[] subj,double[] val,int[][] tsubi_,int[][] tsubj_,double[][] tval_,long nelm,int dimi,int dimj)
	  {
	    // This is a two-pass stable counting sort. Pass one orders by subj, pass two orders by
	    // subi, which gives (i, j) lexicographic order. Duplicate (i, j) pairs are then merged by
	    // summing their values, so the output may be shorter than nelm. nelm must be at least 1,
	    // because tidx[0] is read.
	    int[] idx = new int[nelm];
	    long[] cumcount = new long[dimj + 2];

	    for (long i = 0; i < nelm; i++)
	      cumcount[subj[(int)i] + 2]++;
	    for (int j = 1; j < dimj; ++j)
	      cumcount[j + 1] += cumcount[j];

	    //Computing transpose
	    for (int i = 0; i < nelm; ++i)
	    {
	      int next = subj[i];
	      // Offsets are read from slot next+1, which holds the start of bucket next after the
	      // prefix sums over +2-shifted counts.
	      idx[(int)cumcount[next + 1]] = i;
	      ++cumcount[next + 1];
	    }

	    long[] cumcount2 = new long[dimi + 2];
	    int[] tidx = new int[nelm];

	    for (int i = 0; i < nelm; i++)
	      cumcount2[subi[i] + 2]++;
	    for (int i = 1; i < dimi; ++i)
	      cumcount2[i + 1] += cumcount2[i];

	    // sort by i
	    for (int j = 0; j < dimj; ++j)
	    {
	      long count_p = cumcount[j], end = cumcount[j + 1];
	      for (; count_p < end; count_p++)
	      {
	        int vv = idx[(int)count_p];
	        int ii = subi[vv];
	        tidx[(int)cumcount2[ii + 1]] = idx[(int)count_p];
	        cumcount2[ii + 1]++;
	      } // for
	    } // for

	    // The number of distinct (i, j) pairs is counted first so the result arrays can be
	    // allocated at their exact size.
	    int numnz = 1;
	    {
	      int i = subi[tidx[0]], j = subj[tidx[0]];
	      for (long k = 1; k < nelm; ++k)
	      {
	        int ti = tidx[(int)k];
	        if (i != subi[ti] || j != subj[ti])
	        {
	          i = subi[ti]; j = subj[ti];
	          ++numnz;
	        } // if
	      } // for
	    }// anonymous block

	    int[] rsubi = new int[numnz];
	    int[] rsubj = new int[numnz];
	    double[] rval = new double[numnz];

	    {
	      int t = tidx[0];
	      rsubi[0] = subi[t]; rsubj[0] = subj[t]; rval[0] = val[t];
	      int diff = 1;
	      for (long cnt = 1, end = nelm; cnt < end; ++cnt)
	      {
	        int ti = tidx[(int)cnt];
	        if (rsubi[diff - 1] == subi[ti] && rsubj[diff - 1] == subj[ti])
	          rval[diff - 1] += val[ti];
	        else
	        {
	          rsubi[diff] = subi[ti];
	          rsubj[diff] = subj[ti];
	          rval[diff] = val[ti];
	          ++diff;
	        } // if/else
	      } // for
	    }// anonymous block

	    tsubi_[0] = rsubi;
	    tsubj_[0] = rsubj;
	    tval_[0] = rval;
	  } // triplet_sort

    /// <summary>
    ///Merge(ish) sort.
    ///<para>
    ///Computes (an approximation of) the ordering of idx entries such that vals[idx[j]] is sorted in ascending order.
    ///Values of idx may be integers in some arbitrary range, not necessarily in [0:length>.
    ///</para>
    /// </summary>
    /// <param name="idx">Index array</param>
    /// <param name="vals">Values</param>
	  public static void ArgMSort(int[] idx,int[] vals)
	  {
	    // This is a bottom-up merge with run widths 1, 2, 4, and so on. It ping-pongs between idx
	    // and t1. result_in_t1 records which buffer was last written, and t1 is copied back only when
	    // it holds the final pass. On ties, MergeInto takes from the second run, so the result is
	    // not stable.
	    int[] t1 = new int[idx.Length];
	    bool result_in_t1 = false;

	    for (int i = 1; i < idx.Length; i *= 2)
	    {
	      result_in_t1 = !result_in_t1;
	      for (int j = 0, _end = idx.Length, _step = i * 2; j < _end; j += _step)
	      {
	        if (result_in_t1)
	          MergeInto(idx,t1,vals,j,j + i,j + 2 * i);
	        else
	          MergeInto(t1,idx,vals,j,j + i,j + 2 * i);
	      } // for
	    } // for

	    if (result_in_t1)
	    {
	      Tools.Arraycopy(t1,0,idx,0,idx.Length);
	    } // if
	  } // argMSort

    /// <summary>
    /// Merge after argmsort
    /// <para>
    /// Merges the memory regions src[si0, si1) and src[si1, si2) (referenced by indexes)
    /// into the region tgt[si0, si2).
    /// </para>
    /// </summary>
	  /// <param name="src">
    /// Source memory block
    /// </param>
	  /// <param name="tgt">
    /// Target memory block (must be of at least the same size as src)
    /// </param>
	  /// <param name="vals">
    /// Values
    /// </param>
	  /// <param name="si0">
    /// Lower index in source block
    /// </param>
	  /// <param name="si1_">
    /// Split index in source block
    /// </param>
	  /// <param name="si2_">
    /// Upper index in source block
    /// </param>
	  private static void MergeInto(int[] src,int[] tgt,int[] vals,int si0,int si1_,int si2_)
	  {
	    // The upper and split bounds are clamped to the array length, so the last chunk of an
	    // odd-sized pass can be short or have only one run. In that case it is copied over
	    // unchanged.
	    int si2 = (si2_ > src.Length) ? src.Length : si2_;
	    int si1 = (si1_ > si2) ? si2 : si1_;
	    if (si1 == si2)
	    { // No second block
	      Tools.Arraycopy(src,si0,tgt,si0,si1 - si0);
	    }
	    else
	    {
	      int i0 = si0, i1 = si1, i2 = si0;
	      for (; i0 < si1 && i1 < si2; ++i2)
	      {
	        if (vals[src[i0]] < vals[src[i1]])
	        {
	          tgt[i2] = src[i0];
	          ++i0;
	        }
	        else
	        {
	          tgt[i2] = src[i1];
	          ++i1;
	        }
	      } // for
	      while (i0 < si1)
	      {
	        tgt[i2] = src[i0]; ++i0; ++i2;
	      }
	      while (i1 < si2)
	      {
	        tgt[i2] = src[i1]; ++i1; ++i2;
	      }
	    } // if/else
	  } // mergeInto

    /// <summary>
    /// Sort indexes by one or two keys
    /// <para>
    /// Sorts idx[first:last) so that vals1 (and then vals2, if given) are in ascending order.
    /// </para>
    /// </summary>
	  /// <param name="idx">
    /// Indexes to sort
    /// </param>
	  /// <param name="vals1">
    /// Primary key
    /// </param>
	  /// <param name="vals2">
    /// Secondary key, or null
    /// </param>
	  /// <param name="first">
    /// First position to sort
    /// </param>
	  /// <param name="last">
    /// One past the last position to sort
    /// </param>
	  public static void ArgQsort(long[] idx,long[] vals1,long[] vals2,long first,long last)
	  {
	    if (vals2 == null)
	      Tools.Argsort(idx,vals1,first,last);
	    else
	      Tools.Argsort(idx,vals1,vals2,first,last);
	  } // ArgQsort

    /// <summary>
    /// Sort indexes by one or two keys
    /// <para>
    /// Sorts idx[first:last) so that vals1 (and then vals2, if given) are in ascending order.
    /// </para>
    /// </summary>
	  /// <param name="idx">
    /// Indexes to sort
    /// </param>
	  /// <param name="vals1">
    /// Primary key
    /// </param>
	  /// <param name="vals2">
    /// Secondary key, or null
    /// </param>
	  /// <param name="first">
    /// First position to sort
    /// </param>
	  /// <param name="last">
    /// One past the last position to sort
    /// </param>
	  public static void ArgQsort(long[] idx,int[] vals1,int[] vals2,long first,long last)
	  {
	    if (vals2 == null)
	      Tools.Argsort(idx,vals1,first,last);
	    else
	      Tools.Argsort(idx,vals1,vals2,first,last);
	  } // ArgQsort
	} // class CommonTools
}
