/*
 * Three expression nodes rearrange or duplicate an operand's elements without changing their
 * terms: a general dimension permutation, a 2-D transpose, and a repeat along one dimension. Each
 * Eval evaluates its operand onto ws and pops it. It then allocates a result of the new shape on
 * rs and copies each element's terms (variable indexes, coefficients, and any code atoms with
 * their constants) in the order of the new layout. An element's terms lie between consecutive ptr
 * entries, and a term's code atoms between consecutive codeptr entries, so both pointer arrays are
 * rebuilt as terms are copied. Sparse operands carry one row-major linear index per element in sp,
 * which is remapped to the new shape; dense operands are walked in result order instead.
 */
using System;

namespace evnerel
{
namespace fusion
{
// Permute the dimensions of an expression
public sealed class ExprPermuteDims : BaseExpression
{
  /// <summary>
  /// Dperm[k] is the operand dimension that becomes result dimension k, as Computeshape uses it;
  /// Eval maps indexes both ways with it.
  /// </summary>
  readonly private int[] Dperm;
  readonly private Expression Expr;

  /// <summary>
  /// Argument perm is a permutation of the indexes {0,...,expr.numdim()-1}
  /// </summary>
  public ExprPermuteDims(int[] perm,Expression expr)
    : this(perm,expr,1)
  {
    // Runs after the chained constructor has stored the operand and perm, then rejects a perm
    // whose length differs from the operand's dimension count.
    int[] shape_x = expr.GetShape();
    if (perm.Length != shape_x.Length) throw new LengthError("Invalid dimension permutation");

    {
      int j=0; 
      int begin = 0; 
      int end = perm.Length; 
      // indarr counts how often each dimension index occurs in perm; a permutation hits every
      // index exactly once, so duplicates and gaps are both caught below. For example perm {0,0,2}
      // gives counts {2,0,1} and is rejected.
      int[] indarr = new int[( (end > (begin)) ? end-(begin) : 0  )];
      for (int i = begin;i < end; ++(j) ,++(i)) indarr[j] = 0; 
      foreach (int el in perm)
      {
        if ( el < 0 || el >= shape_x.Length )
          throw new LengthError("Invalid dimension permutation");
        indarr[el]++;
      }
      foreach (int el in indarr)
        if ( el < 1 || el > 1)
          throw new LengthError("Invalid dimension permutation");
    }
  }

  /// <summary>
  /// Argument perm is assumed to be a valid permutation of the dimension indexes.
  /// </summary>
  protected internal ExprPermuteDims(int[] perm,Expression expr, int validated)
    : base(Computeshape(perm,expr.GetShape(  )))
  {
    this.Expr = expr;

    this.Dperm = Utils.Tools.Arraycopy(perm);
  }

 /// <summary>
 /// Element, term and code atom counts are unchanged; only their order and sparsity indexes move.
 /// </summary>
 public override void Eval(WorkStack rs,WorkStack ws,WorkStack xs)
  {
    // rs and ws are passed swapped so the operand lands on ws, which Pop_expr then exposes through
    // the ws fields read below.
    Expr.Eval(ws,rs,xs); 
    ws.Pop_expr()
;
    int nd = ws.Nd;
    int nelem = ws.Nelem;
    int nnz = ws.Nnz;
    int numcodeatom = ws.Ncodeatom;
    bool hassp = ws.Hassp;
    int shape_base = ws.Shape_base;

    // offsp holds the row-major strides of the operand shape, offsp[k] being the product of the
    // sizes after k; shape (2,3,4) gives (12,4,1).
    long[] offsp = new long[nd];
    offsp[(nd)-(1)] = 1;
    { int _end = nd; for(int i = (1) ; i< _end ; ++ i) { offsp[(nd)-(i)-(1)] = offsp[(nd)-(i)]*ws.I32[shape_base+(nd)-(i)]; } }
    // offarr holds the strides of the result shape, whose dimension k has the size of operand
    // dimension Dperm[k]; with Dperm (2,0,1) the result shape is (4,2,3) and offarr is (6,3,1).
    int[] offarr = new int[nd];
    offarr[(nd)-(1)] = 1;
    { int _end = nd; for(int i = (1) ; i< _end ; ++ i) { offarr[(nd)-(i)-(1)] = offarr[(nd)-(i)]*ws.I32[shape_base+this.Dperm[(nd)-(i)]]; } }

    {
      int ptr_base = ws.Ptr_base;
      int sp_base = ws.Sp_base;
      int nidxs_base = ws.Nidxs_base;
      int cof_base = ws.Cof_base;

      int code_base = ws.Code_base;
      int codeptr_base = ws.Codeptr_base;
      int cconst_base = ws.Cconst_base;

      int[] i32T = ws.I32;
      long[] i64T = ws.I64;
      double[] f64T = ws.F64;

      rs.Alloc_expr(nd,nelem,nnz,hassp,numcodeatom);

      int ptr_baseT = rs.Ptr_base;
      int shape_baseT = rs.Shape_base;
      int nidxs_baseT = rs.Nidxs_base;
      int sp_baseT = rs.Sp_base;
      int cof_baseT = rs.Cof_base;

      int code_baseT = rs.Code_base;
      int codeptr_baseT = rs.Codeptr_base;
      int cconst_baseT = rs.Cconst_base;

      int[] i32TN = rs.I32;
      long[] i64TN = rs.I64;
      double[] f64TN = rs.F64;

      {
        int _end = nd; for(int i = 0 ; i< _end ; ++ i) { i32TN[shape_baseT+i] = i32T[shape_base+this.Dperm[i]]; } }

      if (hassp)
      {
        {
          // idr[i] is the result index of sparse element i: the operand coordinate along Dperm[j]
          // is extracted with offsp and placed at result position j with offarr. With the shapes
          // above, operand index 6, coordinates (0,1,2), becomes (2,0,1), that is 2*6+0*3+1 = 13.
          long[] idr = new long[(nelem)];
          { int _end = nelem; for(int i = 0 ; i< _end ; ++ i) { long ia = 0; { int _end2 = nd; for(int j = 0 ; j< _end2 ; ++ j) { ia += ((i64T[sp_base+i])/(offsp[this.Dperm[j]]) % i32T[shape_base+this.Dperm[j]])*offarr[j] ; } } ; idr[i] = ia; } }
          // tmp starts as the identity order 0..nelem-1 and is passed with the keys idr to
          // ArgQsort; the copy loop emits elements in the order tmp holds afterwards.
          long[] tmp;
          {
            int begin_ = 0;
            int end_ = nelem;
            tmp = new long[( (end_ > (begin_)) ? end_-(begin_) : 0  )];
            for (int i_ = begin_; i_ < end_; ++i_) tmp[i_-(begin_)] = i_;
          }
          CommonTools.ArgQsort(tmp,idr,null,0,nelem);

          
          i32TN[ptr_baseT] = 0 ;

          if(numcodeatom>0) i32TN[codeptr_baseT] = 0 ;

          int newnnz = 0;
          int newncodeatom = 0;
          for (int i = 0 ; i < nelem ; ++i)
          {
            // inznz is the operand element placed at result position i; its terms are copied in
            // their existing order.
            long inznz = tmp[i];
            
            for (int j = i32T[ptr_base+inznz],  ej = i32T[ptr_base+inznz+1] ; j < ej ; ++j)
            {
              i64TN[nidxs_baseT+newnnz] = i64T[nidxs_base+j];
              f64TN[cof_baseT+newnnz] = f64T[cof_base+j];

              if(numcodeatom>0)
              {
                /// Add code atoms
                for (int k = i32T[codeptr_base+j],  ek = i32T[codeptr_base+j+1] ; k < ek ; ++k)
                {
                  i32TN[code_baseT+newncodeatom] = i32T[code_base+k];
                  f64TN[cconst_baseT+newncodeatom] = f64T[cconst_base+k];
                  ++newncodeatom;
                }
                // codeptr gets one entry per copied term, marking where that term's code atoms end
                // in the result.
                i32TN[codeptr_baseT+newnnz+1] = newncodeatom;
              }

              ++newnnz;
            }
            i64TN[sp_baseT+i] = idr[(int)inznz];
            i32TN[ptr_baseT+i+1] = (newnnz);
          }
        }
      }
      else 
      {
        i32TN[ptr_baseT] = 0;
        if(numcodeatom>0)i32TN[codeptr_baseT] = 0 ;

        {
          int newnnz = 0;
          int newncodeatom = 0;
          for(int i = 0 ; i < nelem ; ++ i)
          {
            // Result element i is decoded with offarr, and each coordinate is re-encoded with the
            // stride of operand dimension Dperm[j]. With the shapes above, i = 13 decodes to
            // (2,0,1) and maps back to 2*1+0*12+1*4 = 6.
            long idn = 0;
            for(int j = 0 ; j < nd ; ++j)
              idn += (i/offarr[j])%i32T[shape_base+this.Dperm[j]] * offsp[this.Dperm[j]];
            for(int j = i32T[ptr_base+idn],ie=i32T[ptr_base+idn+1] ; j < ie ; ++j)
            {
              
              i64TN[nidxs_baseT+newnnz] = i64T[nidxs_base+j];
              f64TN[cof_baseT+newnnz]   = f64T[cof_base+j];

              if(numcodeatom>0)
              {
                /// Add code atoms
                for(int k = i32T[codeptr_base+j] ; k < i32T[codeptr_base+j+1] ;++k)
                {
                  i32TN[code_baseT+newncodeatom] = i32T[code_base+k];
                  f64TN[cconst_baseT+newncodeatom] = f64T[cconst_base+k];
                  ++newncodeatom;
                }
                i32TN[codeptr_baseT+newnnz+1] = newncodeatom;
              }

              ++newnnz;
            }
            i32TN[ptr_baseT+i+1] = newnnz;
          }
        }
      }
    }
  }

  /// <summary>
  /// For each result position i, the operand dimension perm[i] is taken; shape (2,3,4) with perm
  /// (2,0,1) gives (4,2,3).
  /// </summary>
  private static int[] Computeshape(int[] perm, int[] shape)
  {
    int i=0;
    int begi = 0;
    int endi = perm.Length; int[] nshape = new int[( (endi > (begi)) ? endi-(begi) : 0  )];
    for (i = begi; i < endi; ++i) nshape[i-(begi)] = shape[perm[i]]; ;

    return nshape;
  }


}

// Transpose a 2D array
public sealed class ExprTranspose : BaseExpression
{
  readonly private Expression Expr;

  /// <summary>
  /// TransposeShape rejects a non-2-D operand and swaps its two sizes for the declared shape.
  /// </summary>
  public ExprTranspose(Expression expr)
    : base(TransposeShape(expr.GetShape()))
  {
    this.Expr = expr;
  }

    /// <summary>
    /// xs holds only temporary sort buffers, which are cleared before returning.
    /// </summary>
    public override void Eval(WorkStack rs,WorkStack ws,WorkStack xs)
  {
    this.Expr.Eval(ws,rs,xs);
    ws.Pop_expr();

    // The evaluated operand is checked again, since Eval reads its shape from the work stack
    // rather than the declared shape.
    if (ws.Nd != 2)
      throw new DimensionError("Invalid operand dimensions");
    int shape_base = ws.Shape_base;
    int nelem = ws.Nelem;
    int nnz = ws.Nnz;
    bool hassp = ws.Hassp;
    int numcodeatom = ws.Ncodeatom;

    int ptr_base = ws.Ptr_base;
    int sp_base = ws.Sp_base;
    int nidxs_base = ws.Nidxs_base;
    int cof_base = ws.Cof_base;

    int code_base = ws.Code_base;
    int codeptr_base = ws.Codeptr_base;
    int cconst_base = ws.Cconst_base;

    // The operand is m by n and the result n by m, so row-major index r*n+c becomes c*m+r.
    int m = ws.I32[shape_base];
    int n = ws.I32[shape_base+1];

    int[] i32T = ws.I32;
    long[] i64T = ws.I64;
    double[] f64T = ws.F64;

    rs.Alloc_expr(2,nelem,nnz,hassp,numcodeatom);

    int ptr_baseT = rs.Ptr_base;
    int nidxs_baseT = rs.Nidxs_base;
    int sp_baseT = rs.Sp_base;
    int cof_baseT = rs.Cof_base;

    int shape_baseT = rs.Shape_base;
    int code_baseT = rs.Code_base;
    int codeptr_baseT = rs.Codeptr_base;
    int cconst_baseT = rs.Cconst_base;

    int[] i32TN = rs.I32;
    long[] i64TN = rs.I64;
    double[] f64TN = rs.F64;

    i32TN[shape_baseT]   = n;
    i32TN[shape_baseT+1] = m;
    i32TN[ptr_baseT] = 0;
    if (numcodeatom > 0) i32TN[codeptr_baseT] = 0;

    if (hassp)
    {        
      /// Create column count and column pointer
      {
        // work receives operand elements in result order; work2 holds n+1 counters for a counting
        // sort on the column index.
        int work = xs.Alloci32(nelem);
        int work2  = xs.Alloci32(1+n);

        int[] i32W = xs.I32;
        {
          int _end = 1+n; for(int i = 0 ; i< _end ; ++ i) { i32W[work2+i] = 0; } }
        {
          // Each element's column, index mod n, is counted one slot to the right, so the prefix
          // sum that follows turns work2[c] into the first work position of column c.
          int _end = nelem; for(int i = 0 ; i< _end ; ++ i) { i32W[work2+(int)((i64T[sp_base+i] % n) + 1)]++; } }
        { int _end = n; for(int i = 0 ; i< _end ; ++ i) { i32W[work2+i+1] += i32W[work2+i]; } }
        {
          // Elements are placed by column, advancing work2[c] each time, and keep their operand
          // order within a column. For a 2 by 3 operand with elements at indexes 1 and 3 (columns
          // 1 and 0), work becomes (1,0).
          int _end = nelem; for(int i = 0 ; i< _end ; ++ i)
          {
            long inz = i64T[sp_base+i] % n;

            i32W[work + i32W[work2+(int)inz]] = i;

            i32W[work2+(int)inz]++;
          }
        }

        i32TN[ptr_baseT] = 0;

        int newncodeatom = 0;
        int newnnz   = 0;
        {
          int _end = nelem; for(int i = 0 ; i< _end ; ++ i)
          {
            int elem = i32W[work+i];

            int kb = i32T[ptr_base+elem];
            int ke = i32T[ptr_base+elem+1];

            for (int k = kb ; k < ke ;++k)
            {
              i64TN[nidxs_baseT+newnnz] = i64T[nidxs_base+k];
              f64TN[cof_baseT+newnnz]   = f64T[cof_base+k];
              
              if (numcodeatom > 0)
              {
                int jb = i32T[codeptr_base + k];
                int je = i32T[codeptr_base + k +1];
                for (int j = jb ; j < je ; ++j)
                {
                  i32TN[code_baseT + newncodeatom] = i32T[code_base+j];
                  f64TN[cconst_baseT + newncodeatom] = f64T[cconst_base+j];
                  
                  ++newncodeatom;
                }
                i32TN[codeptr_baseT+newnnz+1] = newncodeatom;
              }

              ++newnnz;
            }

            // ei and ej are the operand row and column; with m = 2 and n = 3, operand index 3 (row
            // 1, column 0) becomes 0*2+1 = 1, and index 1 becomes 2.
            long ei = i64T[sp_base+elem]/n;
            long ej = i64T[sp_base+elem]%n;

            i32TN[ptr_baseT+i+1] = newnnz;
            i64TN[sp_baseT+i] = ej*m + ei;            
          }
        }
      }
    }
    else
    {
      i32TN[ptr_baseT] = 0;

      int newncodeatom = 0;
      int newnnz = 0;
      // Columns outside and rows inside visit operand element i*n+j in the row-major order of the
      // n by m result, so ptr entry j*m+i+1 is written right after that element's terms.
      for (int j = 0 ; j < n ; ++j)
      {
        for (int i = 0 ; i < m ; ++i)
        {
          int inz = i*n+j;
          int kb = i32T[ptr_base+inz]; 
          int ke = i32T[ptr_base+inz+1];

          for (int k = kb ; k < ke ;++k)
          {
            i64TN[nidxs_baseT+newnnz] = i64T[nidxs_base+k];
            f64TN[cof_baseT+newnnz] = f64T[cof_base+k];
            
            if (numcodeatom > 0)
            {
              int jb = i32T[codeptr_base + k];
              int je = i32T[codeptr_base + k +1];
              for (int l = jb ; l < je ; ++l)
              {
                i32TN[code_baseT + newncodeatom] = i32T[code_base+l];
                f64TN[cconst_baseT + newncodeatom] = f64T[cconst_base+l];
                ++newncodeatom;
              }
              i32TN[codeptr_baseT+newnnz+1] = (numcodeatom > 0 ? newncodeatom : 0) ;
            }

            ++newnnz;
          }
          i32TN[ptr_baseT+(j*m+i+1)] = newnnz;
        }
      }
    }

    xs.Clear();
  }

  /// <summary>
  /// Only two-dimensional shapes are accepted; the result swaps the two sizes.
  /// </summary>
  static private int[] TransposeShape(int[] shape)
  {
    if (shape.Length != 2) throw new DimensionError("Invalid operand dimensions");
    return new int[] { shape[1], shape[0] }     ;  
  }

  public override System.String ToString()
  {
    return new evnerel.fusion.Utils.StringBuffer().A("ExprTranspose(").A(Expr.ToString()).A(")").ToString();
  }


}

// Repeat an expression n times along a dimension
public sealed class ExprRepeat : BaseExpression
{

  /// <summary>
  /// N is the repeat count; Dim is the dimension it multiplies, or, when equal to the operand's
  /// dimension count, a new trailing dimension of size N.
  /// </summary>
  readonly private int N;
  readonly private int Dim;
  readonly private Expression Expr;

  public ExprRepeat(Expression expr,int dim, int n)
    : base(Getshape(expr,dim,n))
  {
    this.Expr = expr;
    this.Dim = dim;
    this.N = n;
  }

  public override void Eval(WorkStack rs,WorkStack ws,WorkStack xs)
  {
    this.Expr.Eval(ws,rs,xs);
    ws.Pop_expr();

    int nd = ws.Nd;
    int shape_base = ws.Shape_base;
    int nelem = ws.Nelem;
    int nnz = ws.Nnz;
    int numcodeatom = ws.Ncodeatom;
    bool hassp = ws.Hassp;
    int ptr_base = ws.Ptr_base;
    int sp_base = ws.Sp_base;
    int nidxs_base = ws.Nidxs_base;
    int cof_base = ws.Cof_base;

    int code_base = ws.Code_base;
    int codeptr_base = ws.Codeptr_base;
    int cconst_base = ws.Cconst_base;

    int[] i32T = ws.I32;
    long[] i64T = ws.I64;
    double[] f64T = ws.F64;

    // Dim equal to nd adds one trailing dimension; otherwise the dimension count stays.
    int ndN = Dim < nd ? nd : nd+1;
    int nelemN = nelem*this.N;
    int nnzN   = nnz*this.N;
    int numcodeatomN = numcodeatom*this.N;

    rs.Alloc_expr(ndN,nelemN,nnzN,hassp,numcodeatomN);

    int[] i32TN = rs.I32;
    long[] i64TN = rs.I64;
    double[] f64TN = rs.F64;

    int shape_baseN = rs.Shape_base;
    int ptr_baseN = rs.Ptr_base;
    int nidxs_baseN = rs.Nidxs_base;
    int sp_baseN = rs.Sp_base;
    int cof_baseN = rs.Cof_base;

    int code_baseN = rs.Code_base;
    int codeptr_baseN = rs.Codeptr_base;
    int cconst_baseN = rs.Cconst_base;

    // preshape, dimshape and inshape split the operand shape into the sizes before Dim, at Dim (1
    // for a new dimension) and after it, so a row-major index is (a*dimshape+b)*inshape+c.
    int preshape = 1;
    {
      int _end = Dim;for(int i = 0 ; i< _end ; ++ i) { preshape *= i32T[shape_base+i]; } }
    int dimshape = Dim < nd ? i32T[shape_base+Dim] : 1;
    int newshape  = this.N*dimshape;

    int inshape = 1;
    {
      int _beg = Dim+1;
      int _end = nd;
      for(int i = _beg ; i< _end ; ++ i) { inshape *= i32T[shape_base+i]; } 
    }

    { 
      int _beg = 0;
      int _end = nd;
      // Only the operand's nd sizes are copied; entry Dim is then overwritten, which for a new
      // trailing dimension writes N*1 into the added slot.
      for(int i = _beg ; i< _end ; ++ i) { i32TN[shape_baseN+i]=i32T[shape_base+i]; } 
    }
    i32TN[shape_baseN+Dim] = newshape; 
    i32TN[ptr_baseN] = 0;
    if(numcodeatomN != 0) i32TN[codeptr_baseN] = 0;

    if (hassp)
    {
      int nnzc = 0;
      int ncodeatomc = 0;

      int n = 0;
      int jn = 0;
      while (n < nelem)
      {
        long pp = i64T[sp_base+n];

        // pddin is the first index past the block of dimshape*inshape indexes that holds pp; for
        // pp = 4 and block size 3 it is 6.
        long pddin = pp - pp % (dimshape*inshape) + dimshape*inshape;

        int jj = n;
        {
          n++;
          // The run of following elements below pddin shares pp's prefix; this relies on sparsity
          // indexes increasing so that such elements are contiguous.
          int _end = nelem; for( ; n < _end && i64T[sp_base+n] < pddin ; ++ n) {}  
        }
        int enz = n;

        // The run is emitted N times, copy j shifted by j*dimshape along Dim, so result indexes
        // keep increasing across copies.
        for (int j = 0 ; j < this.N ; ++j)
        {
          for (int k = jj ; k < enz ;++k)
          {
            long idxa = i64T[sp_base+k]/(dimshape*inshape);
            long idxb = i64T[sp_base+k]/inshape % dimshape;
            long idxc = i64T[sp_base+k]%inshape ;

            {
              int i = i32T[ptr_base+k];
              int _end = i32T[ptr_base+k+1];           
              for(;i < _end ; ++i)
              {
                i64TN[nidxs_baseN+nnzc] = i64T[nidxs_base+i];
                f64TN[cof_baseN+nnzc] = f64T[cof_base+i];

                if (numcodeatom > 0)
                {
                  /// Add code atoms
                  for(int a = i32T[codeptr_base+i] ; a < i32T[codeptr_base+i+1 ] ;++a)
                  {
                    i32TN[code_baseN+ncodeatomc] = i32T[code_base+a];
                    f64TN[cconst_baseN+ncodeatomc] = f64T[cconst_base+a];
                    ++ncodeatomc;
                  }
                  i32TN[codeptr_baseN+nnzc+1] = ncodeatomc;
                }

                ++nnzc;
              }
            }

            i32TN[ptr_baseN+jn+1] = nnzc;

            // For shape (2,3), Dim 1, N 2: index 4 has idxa 1, idxb 1, idxc 0 and maps to 7 for j
            // = 0 and 10 for j = 1, positions (1,1) and (1,4) of the 2 by 6 result.
            i64TN[sp_baseN+jn] = (idxa*newshape + j*dimshape + idxb)*inshape + idxc;
            ++jn;
          }
        }

      }
    }
    else 
    {
      // For each prefix i, the block of dimshape*inshape operand elements starting at
      // i*dimshape*inshape is copied N times in a row, matching the result's row-major order.
      int nnzc = 0;
      int ncodeatomc = 0;
      int jj = 0;
      for (int i = 0 ; i < preshape ; ++i)
      {
        for (int j = 0 ; j < N ; ++j)
        {
          int ip = i*dimshape*inshape;
          for (int k =0 ; k < dimshape*inshape ; ++k)
          {
            {
              int _end = i32T[ptr_base+ip+1];
              for (int _1 = i32T[ptr_base+ip] ; _1 < _end ; ++ _1)
              {
                i64TN[nidxs_baseN+nnzc] = i64T[nidxs_base+_1];
                f64TN[cof_baseN+nnzc] = f64T[cof_base+_1];

                if (numcodeatom > 0)
                {
                  /// Add code atoms
                  for(int l = i32T[codeptr_base+_1] ; l < i32T[codeptr_base+_1 +1 ] ;++l)
                  {
                    i32TN[code_baseN+ncodeatomc] = i32T[code_base+l];
                    f64TN[cconst_baseN+ncodeatomc] = f64T[cconst_base+l];
                    ++ncodeatomc;
                  }
                  i32TN[codeptr_baseN+nnzc+1] = ncodeatomc;
                }
                ++nnzc;

              }
            }
            // jj counts result elements so far; ptr[jj] closes the element just copied.
            ++jj;
            i32TN[ptr_baseN+jj] = nnzc;  

            ++ip;
          }
        }
      }
    }
    return ;
  }

  /// <summary>
  /// An existing dimension dim is multiplied by n, and dim equal to the dimension count appends a
  /// dimension of size n; with n = 2, shape (2,3) gives (2,6) for dim 1 and (2,3,2) for dim 2.
  /// </summary>
  private static int[] Getshape(Expression e, int dim, int n)
  {
    int[] oldshape = e.GetShape();
    int nd = oldshape.Length;

    if (dim < nd)
    {
      // The array returned by GetShape is modified in place and returned as the new shape.
      oldshape[dim] *= n;

      return oldshape;
    }
    else
    {
      int[] tmp = ( dim == nd ? new int[nd+1] : oldshape);

      {
        int _end = nd;for(int i = 0 ; i< _end ; ++ i) { tmp[i] = oldshape[i]; } 
      }
      tmp[dim] = n;

      return tmp;
    }
  }

  public override System.String ToString()
  {
    return new evnerel.fusion.Utils.StringBuffer().A("ExprRepeat(dim=").A(Dim).A(",").A(Expr.ToString()).A(")").ToString();
  }


}

}

}
