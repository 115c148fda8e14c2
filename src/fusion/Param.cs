using evnerel.fusion.Utils;
namespace evnerel.fusion
{
using System.Collections.Generic;

/// <summary>
/// The Param class defines methods for stacking parameters.
/// </summary>
public class Param
{

  /// <summary>
  /// Make n copies of a parameter, concatenated along a specified dimension.
  /// </summary>
  /// <param name="p">Parameter to replicate</param>
  /// <param name="n">Number of copies</param>
  /// <param name="dim">Dimension to stack copies along</param>
  /// <returns>Stacked copies of the input</returns>
  public static Parameter Repeat(Parameter p, int n, int dim)
  {
    // A non-positive n yields an empty array; Dstack reads p[0] and so throws for it.
    Parameter[] ps = new Parameter[n > 0 ? n : 0];
    for (int i = 0; i < ps.Length; ++i) ps[i] = p;
    return Param.Stack(dim,ps);
  }

  /// <summary>
  /// Stack 3 parameters along the specified dimension.
  /// </summary>
  /// <param name="dim"></param>
  /// <param name="p1">1st parameter to stack</param>
  /// <param name="p2">2nd parameter to stack</param>
  /// <param name="p3">3rd parameter to stack</param>
  /// <returns></returns>
  public static Parameter Stack(int dim,Parameter p1,Parameter p2, Parameter p3)
  {
      return Dstack(new Parameter[]{p1,p2,p3},dim);
  }

  /// <summary>
  /// Stack 2 parameters along the specified dimension.
  /// </summary>
  /// <param name="dim"></param>
  /// <param name="p1">1st parameter to stack</param>
  /// <param name="p2">2nd parameter to stack</param>
  /// <returns></returns>
  public static Parameter Stack(int dim,Parameter p1,Parameter p2)
  {
    return Dstack(new Parameter[]{p1,p2},dim);
  }
  /// <summary>
  /// Stack list of parameters along the specified dimension.
  /// </summary>
  /// <param name="dim"></param>
  /// <param name="p"></param>
  /// <returns></returns>
  public static Parameter Stack(int dim,Parameter[] p)
  {
    return Dstack(p,dim);
  }

  /// <summary>
  /// Vertical and horizontal stacking for parameters.
  /// </summary>
  /// <param name="p"></param>
  /// <returns></returns>
  public static Parameter Stack(Parameter[][] p)
  {
    Parameter[] hp = new Parameter[p.Length];
    for (int i = 0; i < p.Length; ++i) hp[i] = Param.Hstack(p[i]);
    return Param.Vstack(hp);
  }
  /// <summary>
  /// Stack 3 parameters horizontally.
  /// This is a shorthand for stacking in the second dimension.
  /// </summary>
  /// <param name="p1">1st parameter to stack</param>
  /// <param name="p2">2nd parameter to stack</param>
  /// <param name="p3">3rd parameter to stack</param>
  /// <returns></returns>
  public static Parameter Hstack(Parameter p1,Parameter p2, Parameter p3)
  {
    return Dstack(new Parameter[]{p1,p2,p3},1);
  }

  /// <summary>
  /// Stack 2 parameters horizontally.
  /// This is a shorthand for stacking in the second dimension.
  /// </summary>
  /// <param name="p1">1st parameter to stack</param>
  /// <param name="p2">2nd parameter to stack</param>
  /// <returns></returns>
  public static Parameter Hstack(Parameter p1,Parameter p2)
  {
    return Dstack(new Parameter[]{p1,p2},1);
  }

  /// <summary>
  /// Stack parameters horizontally.
  /// This is a shorthand for stacking in the second dimension.
  /// </summary>
  /// <param name="p"></param>
  /// <returns></returns>
  public static Parameter Hstack(Parameter[] p)
  {
    return Dstack(p,1);
  }
  /// <summary>
  /// Stack 3 parameters vertically.
  /// This is a shorthand for stacking along the first dimension.
  /// </summary>
  /// <param name="p1">1st parameter to stack</param>
  /// <param name="p2">2nd parameter to stack</param>
  /// <param name="p3">3rd parameter to stack</param>
  /// <returns></returns>
  public static Parameter Vstack(Parameter p1,Parameter p2, Parameter p3)
  {
    return Dstack(new Parameter[]{p1,p2,p3},0);
  }

  /// <summary>
  /// Stack 2 parameters vertically.
  /// This is a shorthand for stacking along the first dimension.
  /// </summary>
  /// <param name="p1">1st parameter to stack</param>
  /// <param name="p2">2nd parameter to stack</param>
  /// <returns></returns>
  public static Parameter Vstack(Parameter p1,Parameter p2)
  {
    return Dstack(new Parameter[]{p1,p2},0);
  }

  /// <summary>
  /// Stack parameters vertically.
  /// This is a shorthand for stacking along the first dimension.
  /// </summary>
  /// <param name="p"></param>
  /// <returns></returns>
  public static Parameter Vstack(Parameter[] p)
  {
    return Dstack(p,0);
  }



  /// <summary>
  /// Concatenates the parameters along dim and returns their combined sparsity pattern in row-major
  /// order. p must not be empty and its ranks may differ, with missing trailing dimensions taken as
  /// 1.
  /// </summary>
  protected internal static Parameter Dstack(Parameter[] p,int dim)
  {
    if (dim < 0)
      throw new IndexError("Invalid stacking dimension");

    int     [] dimlen   = new int [p.Length];
    long    [] tsh = new long[p.Length];
    int[] shape;

    // The result rank comes from the highest-rank operand, and that operand's shape is the
    // reference the others must match outside dim.
    var maxdim = p[0].GetND();
    for (int i=1;i<p.Length;++i)
      if (maxdim < p[i].GetND()) maxdim = p[i].GetND();

    // Stacking at or past every operand's rank adds trailing unit dimensions, e.g. two shape-(3)
    // parameters with dim=1 give shape (3,2).
    if (dim >= maxdim)
    {
      shape = new int[dim+1];
      for (int i=0;i<shape.Length;++i) shape[i] = 1;
      int k = 0;
      while (k < p.Length && maxdim != p[k].GetND()) ++k;
      int d = p[k].GetND();
      int[] pshape = p[k].GetShape();
      for (int i=0;i<d;++i) shape[i] = pshape[i];
    }
    else
    {
      int k = 0;
      while (k < p.Length && maxdim != p[k].GetND()) ++k;
      int d = p[k].GetND();
      int[] pshape = p[k].GetShape();
      shape = new int[d];
      for (int i=0;i<d;++i) shape[i] = pshape[i];
    }
    maxdim = shape.Length;

    int  tshdim = 0;
    bool mismatch = false;
    // Every dimension other than dim must equal the reference; dimensions absent from a lower-rank
    // operand must be 1 in the reference.
    for (int i = 0; i < p.Length; ++i)
    {
      int[] shapei = p[i].GetShape();
      tsh[i] = Set.Size(shapei);
      for (int j_=0;j_<shapei.Length;++j_)
        mismatch = mismatch || (j_!=dim && shapei[j_]!=shape[j_]);

      if (dim < shapei.Length)
      {
        dimlen[i] = shapei[dim];
        tshdim += shapei[dim];
        for (int j_=shapei.Length;j_<maxdim;++j_)
          mismatch = mismatch || (j_!=dim && shape[j_]!=1);
      }
      else // stacking on a new dim
      {
        tshdim += 1;
        dimlen[i] = 1;
      }
    }
    if (mismatch) { throw new DimensionError("Mismatching dimensions for stacking"); }

    // The stacked dimension becomes the sum of the operand widths, e.g. widths 2 and 3 give 5.
    shape[dim] = tshdim;

    // The number of non-zeros in each operand
    int numop = p.Length;
    int[] op_nz = new int[numop];
    for (int i = 0; i < p.Length; ++i)
      op_nz[i] = p[i].GetNumNonzero();

    long[] colsp;
    int nnz = 0;
    for (int i = 0; i < numop; ++i)
      nnz += op_nz[i];

    long[] sp = new long[nnz];
    int[]  sub  = new int[nnz];



    // Compute stride values
    long xsz = 1;
    // A flat index splits as (x, j, z), where xsz is the product of the dimensions before dim and
    // zsz the product of those after it.
    for (int _i = 0; _i < dim; ++_i) xsz *= shape[_i];
    long ysz = tshdim;
    long zsz = 1;
    for (int _i = dim+1; _i < maxdim; ++_i) zsz *= shape[_i];

    // Need to compute offsets by looking at the locations of the parts it consists of.
    // (xyz_indexes) = (x,j_,z)/; 0<=x<xsz; offsets[ip-1]<=j_<offsets[ip]; 0<=z<zsz
    // k = ((x*ysize + offesets[ip-1] + j_)*zsize+z)
    // nonzero and sparsity pattern.
    int p_sub = 0;
    long tsh_offset = 0;
    for (int ip = 0; ip < p.Length; ++ip)
    {
      int pnz = p[ip].GetNumNonzero();
      p[ip].GetSp(sp,p_sub);
      p[ip].GetAllIndexes(sub,p_sub);

      // With dim 0 the operands occupy consecutive blocks of the flat index, so shifting by the
      // preceding operands' total sizes is enough.
      if (dim==0)
      {
        // special case for stacking in the first dim
        for (int i=p_sub;i<p_sub+pnz;++i)
          sp[i] += tsh_offset;
        tsh_offset += tsh[ip];
      }
      else {
        // generic case for arbitrary dim
        for (int i=p_sub;i<p_sub+pnz;++i)
        {
          // from: (x,j_,z) where 0<=j_<s=indims[ip]
          // to:   (x,a+j_,z) where 0<=a+j_<s'=outdim
          long x=sp[i]/(dimlen[ip]*zsz);
          long j_=(sp[i]/zsz)%dimlen[ip] + tsh_offset;
          long z=sp[i]%zsz;

          // new index = (x,a+j_,z)
          sp[i] = x*(tshdim*zsz)+j_*zsz+z;
        }
        tsh_offset += dimlen[ip];
      }
      p_sub += pnz;
    }

    // Sort the nonzeros by their position
    int ptr_maxlen = shape[0];
    for (int i = 1; i < maxdim; ++i)
      if (ptr_maxlen < shape[i]) ptr_maxlen = shape[i];

    int[] cntsort   = new int[ptr_maxlen+1];
    int[] perm      = new int[nnz];
    int[] tempp     = new int[nnz];

    // jj holds row-major strides; the radix sort runs from the last dimension to the first, and
    // because each pass is stable the result is ordered by flat index.
    var jj = new long[maxdim];
    jj[maxdim-1]=1;
    for (int i = 1; i < maxdim; ++i)
      jj[maxdim-i-1] = jj[maxdim-i]*shape[maxdim-i];
    for (int i=0;i<nnz;++i) perm[i] = i;

    for (int _i = 0; _i < maxdim; ++_i)
    {
      int ii = maxdim-_i-1;

      // initialize radix sort
      for (int i=0;i<=ptr_maxlen;++i) cntsort[i] = 0;
      // Counts are stored one slot ahead so the prefix sum gives each digit's starting position.
      for (int i=0;i<nnz;++i) cntsort[(int)(1+sp[i]/jj[ii]%shape[ii])]++;
      for (int i=0;i<ptr_maxlen;++i) cntsort[i+1]+=cntsort[i];
      for (int i=0;i<nnz;++i)
      {
        long j_ = sp[perm[i]]/jj[ii]%shape[ii];
        tempp[cntsort[(int)j_]] = perm[i];
        cntsort[(int)j_]++;
      }
      // The arrays are swapped rather than copied; after the loop perm holds the latest ordering.
      int[] swp = perm;
      perm=tempp;
      tempp=swp;
    }

    long[] colsptmp = new long[nnz];
    int[]  subtmp   = new int[nnz];
    // Positions and parameter indexes are permuted together so each position stays paired with its
    // own index.
    for (int i=0;i<nnz;++i) colsptmp[i] = sp[perm[i]];
    for (int i=0;i<nnz;++i) subtmp[i]   = sub[perm[i]];
    sub = subtmp; colsp = colsptmp;

    return new ParameterImpl(p[0].GetModel(),
             shape,
             colsp, sub);
  }
}
} // end of namespace evnerel.fusion
