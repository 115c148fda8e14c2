/*
 * Builds a one-dimensional expression of length mdim0 from a sparse matrix M, given as triplets
 * sorted by row, and a two-dimensional operand X of shape mdim1 by mdim0. Result element i
 * collects the terms of operand entries (j,i), each scaled by the stored M[i,j]. Validate checks
 * shapes and triplet order before construction, because Eval relies on rows and columns being
 * ascending. Eval evaluates X onto ws, then sizes the result in one pass and fills it on rs in a
 * second pass. A dense operand is addressed directly by linear index, while a sparse one is first
 * reordered column by column in scratch space on xs.
 */
namespace evnerel.fusion{
  public sealed class ExprMulDiagLeft : BaseExpression {
    private Expression    Expr;
    /// <summary>
    /// Values of M, parallel to Msubi (row indices) and Msubj (column indices); Validate requires
    /// the three arrays to have equal length.
    /// </summary>
    private double[]      Mval;
    private int[]         Msubj, Msubi;
    private int           Mdim1;
    private int           Mdim0;
    
    /// <summary>
    /// Stores the arguments without any checks; the int parameter only marks that checking was
    /// done. The result shape is {mdim0}.
    /// </summary>
    protected internal ExprMulDiagLeft(int mdim0, int mdim1, 
                                       int[] msubi, int[] msubj, double[] mval, 
                                       Expression expr, int validated) 
      : base (new int[]{mdim0})
    {
      Mdim0 = mdim0;
      Mdim1 = mdim1;
      Msubi = msubi;
      Msubj = msubj;
      Mval = mval;
      Expr = expr;
    }
    /// <summary>
    /// Validate runs while the arguments of the chained constructor are evaluated, so bad input
    /// throws before any field is set.
    /// </summary>
    public ExprMulDiagLeft(int mdim0, int mdim1, 
                           int[] msubi, int[] msubj, double[] mval, 
                           Expression expr)
      : this(mdim0, mdim1, msubi, msubj, mval, expr, Validate(mdim0,mdim1,msubi,msubj,mval,expr))
    {}

    public override void Eval(WorkStack rs, WorkStack ws, WorkStack xs)
    {
      // The operand is evaluated with ws and rs swapped so that it lands on ws, leaving rs free
      // for the result; after Pop_expr, the ws fields read below describe that operand.
      Expr.Eval (ws, rs, xs);

      ws.Pop_expr();
      
      int[] wi32    = ws.I32;
      long[] lw = ws.I64; double[] wf64 = ws.F64;

      // expression parameters
      int nd = ws.Nd, nelem = ws.Nelem, nnz = ws.Nnz;
      bool hassp = ws.Hassp;
      int ncodeatom = ws.Ncodeatom;
      int ptr_base = ws.Ptr_base, code_base = ws.Code_base, 
        cconst_base = ws.Cconst_base, codeptr_base = ws.Codeptr_base, 
        shape_base = ws.Shape_base, sp_base = ws.Sp_base, nidxs_base = ws.Nidxs_base, 
        cof_base = ws.Cof_base, cconst_base_ = ws.Cconst_base;
      
      // Only a matrix operand is accepted; after Validate, dimj, its column count, equals mdim0.
      if (nd != 2) throw new DimensionError("Invalid operator shape for multiplication");
      int  dimi = wi32[shape_base + 0], dimj = wi32[shape_base + 1];
      int  mnnz = Msubi.Length;

      if(!hassp)
      {
        // compute number of nonzeros and elements in the result
        int     en_nnz = 0, en_nelem = 0; 
        int        en_codenum = 0;
        for(int i=0;i < Msubi.Length;) {
          int row = Msubi[i];
          while(i < Msubi.Length && Msubi[i] == row) {
            // For a dense operand, entry (r,c) is element r*dimj+c, so X[j,i] for M[i,j] is found
            // through ptr without searching. Example: with dimj=3, the M entry at row 1, column 2
            // reads element 2*3+1=7.
            int index = Msubj[i] * dimj + Msubi[i];
          
            en_nnz += wi32[ptr_base + index + 1] - wi32[ptr_base + index];
            // The code size is the number of atoms in the copied nonzeros, read as a codeptr
            // difference over their ptr range, plus two per nonzero for the appended CONST and
            // MUL.
            if (ncodeatom > 0)
              en_codenum += (wi32[codeptr_base + wi32[ptr_base + index + 1]] - wi32[codeptr_base + wi32[ptr_base + index]]) + 2 * (wi32[ptr_base+index+1] - wi32[ptr_base + index]);
       
            ++i;
          }
          // Triplets are sorted by row, so each run of equal Msubi becomes one result element; a
          // row of M with no stored entries yields no element.
          ++en_nelem;
        }

        // The result is sparse only if some row of M has no entries; otherwise indices 0..Mdim0-1
        // all appear, in order.
        bool arg_sp = (en_nelem < Mdim0);
        
        rs.Alloc_expr(1,en_nelem,en_nnz,arg_sp,en_codenum);

        int stk_ptr_base = rs.Ptr_base;
        int stk_nidxs_base = rs.Nidxs_base;
        // For a dense result the sparsity indices are still written below, into a scratch block
        // taken on rs after the result and popped again at the end of the branch.
        int stk_sp_base = arg_sp   ? rs.Sp_base    : rs.Alloci64(en_nelem);
        int stk_cof_base = rs.Cof_base;
        int stk_shape_base = rs.Shape_base;
        int stk_code_base = rs.Code_base;
        int stk_codeptr_base = rs.Codeptr_base;
        int stk_cconst_base = rs.Cconst_base;
        
        long[] stk_lw = rs.I64;
        double[] stk_wf64 = rs.F64;
        int[]  stk_wi = rs.I32;
        

        // copy the data
        stk_wi[stk_ptr_base] = 0;
        if (en_codenum > 0) 
          stk_wi[stk_codeptr_base] = 0;
        stk_wi[stk_shape_base] = Mdim0;

        // j counts result elements, k counts code atoms written and nnz_pos counts nonzeros
        // written. ptr[j+1] and codeptr[nnz_pos+1] hold end offsets, which is why their first
        // slots are set to 0 above.
        int j = 0; int k = 0, nnz_pos = 0; 
        for(int i = 0; i < Msubi.Length;) {
          int row = Msubi[i];
          while(i < Msubi.Length && Msubi[i] == row) {
            int index = Msubj[i] * dimj + Msubi[i];

            for(int kk = wi32[ptr_base + index]; 
                kk < wi32[ptr_base + index + 1]; 
                ++kk) {
              stk_lw[stk_nidxs_base + nnz_pos] = lw[nidxs_base + kk];
              stk_wf64[stk_cof_base + nnz_pos] = wf64[cof_base + kk] * Mval[i];
              if (en_codenum > 0)
              {
                for (int kkk = wi32[codeptr_base + kk]; kkk < wi32[codeptr_base + kk + 1]; ++kkk)
                {
                  stk_wi[stk_code_base + k] = wi32[code_base + kkk];
                  stk_wf64[stk_cconst_base + k] = wf64[cconst_base + kkk];
                  k++;
                }
                // The copied code of each nonzero is followed by a CONST atom holding M[i,j] and
                // then a MUL atom, matching the two extra atoms counted per nonzero.
                stk_wi[stk_code_base + k] = ExprCode.CONST;
                stk_wf64[stk_cconst_base + k] = Mval[i];
                k++;
                stk_wi[stk_code_base + k] = ExprCode.MUL;
                k++;
                
                stk_wi[stk_codeptr_base + nnz_pos + 1] = k;
              }
              nnz_pos++;
            }
            ++i;
          }
          
          stk_wi[stk_ptr_base + j + 1] = nnz_pos;
          // The row of M is also the index of the result element.
          stk_lw[stk_sp_base + j] = row;
          ++j;
        }
        
        if(!arg_sp) 
          rs.Popi64(en_nelem);
      }
      else
      {
        // project column-first to column-last
        int asub_base = xs.Alloci32 (dimj+1);
        int asubp_base = xs.Alloci32 (nelem);
        int subcptr_base = xs.Alloci32 (Mdim0+1);
        int        en_nnz = 0, en_nelem = 0; 
        int        en_codenum = 0;
        
        // compute mapping 
        int[] iwork = xs.I32;
        // Counting sort by column. asub counts column c in slot c+1, prefix sums turn the counts
        // into starts, each element is placed at its column's cursor in asubp, and the shift
        // restores the starts. Example with dimj=3 and element columns 0,2,0: counts [0,2,0,1],
        // starts [0,2,2,3], asubp [0,2,1]. The sort is stable, so rows stay ascending within each
        // column when sp is ascending.
        int zz=0, kk = dimj+1;
        for(; zz < kk; ++zz) iwork[asub_base + zz] = 0;
        zz = 0; kk = nelem;
        for( ; zz < kk; ++zz) iwork[(int)(asub_base + lw[sp_base + zz] % dimj + 1)] ++;
        zz = 0; kk = dimj;
        for( ; zz < kk; ++zz) iwork[asub_base + zz +1] += iwork[asub_base+zz];
        zz = 0; kk = nelem;
        for( ; zz < kk; ++zz) {
          long index = lw[sp_base + zz] % dimj;
          iwork[asubp_base + iwork[(int)(asub_base + index)]] = zz;
          iwork[(int)(asub_base + index)]++;
        }
        {
          int zz2=0, kk2 = dimj;
          for( ; zz2 < kk2; ++zz2)
            iwork[asub_base + (dimj - zz2)] = iwork[(asub_base + (dimj-zz2) - 1)];
        }
        iwork[asub_base] = 0;
        
        // determine size of the result
        int  j = 0, ii =0;
        // Merges M rows against operand columns (sp % dimj), both ascending. A match of row i with
        // column i opens candidate element i, inside which M columns are merged against operand
        // rows (sp / dimj). Only pairs present on both sides contribute, and an element is counted
        // only if at least one pair matches.
        while(j < Msubi.Length && ii < nelem) {
          if(Msubi[j] < lw[sp_base + iwork[asubp_base + ii]] % dimj)
            ++j;
          else if(Msubi[j] > lw[sp_base + iwork[asubp_base + ii]] % dimj)
            ++ii;
          else {
            int nmatches = 0;
            long  current_column =lw[sp_base + iwork[asubp_base + ii]] % dimj;
            int jb = j;
            while(j < Msubi.Length && Msubi[j] == Msubi[jb])
              ++j;
            
            int iibeg = ii;
            while(ii < nelem && lw[sp_base + iwork[asubp_base + ii]] % dimj == current_column)
              ++ii;
            
            int iii = iibeg;
            int jji = jb;
            while(iii < ii && jji < j) {
              int sposi = iwork[asubp_base + iii];
              if(Msubj[jji] < lw[sp_base + sposi] / dimj)
                ++jji;
              else if(Msubj[jji] > lw[sp_base + sposi] / dimj)
                ++iii;
              else {
                en_nnz += wi32[ptr_base + sposi + 1] - wi32[ptr_base + sposi];
                if (ncodeatom > 0)
                  en_codenum += (wi32[codeptr_base + wi32[ptr_base + sposi + 1]] - wi32[codeptr_base + wi32[ptr_base + sposi]]) + 2 * (wi32[ptr_base + sposi +1] - wi32[ptr_base + sposi]);

                ++nmatches;
                iii++;++jji;
              }
            }
            if(nmatches> 0) ++ en_nelem;
          }
        }


        // Same rule as in the dense branch, but here en_nelem counts only rows with at least one
        // matched pair.
        bool arg_sp = (en_nelem < Mdim0);

        
        rs.Alloc_expr(1,en_nelem,en_nnz,arg_sp,en_codenum);
        
        int stk_ptr_base = rs.Ptr_base;
        int stk_nidxs_base = rs.Nidxs_base;
        int stk_sp_base = arg_sp   ? rs.Sp_base    : rs.Alloci64(en_nelem);
        int stk_cof_base = rs.Cof_base;
        int stk_code_base = rs.Code_base;
        int stk_codeptr_base = rs.Codeptr_base;
        int stk_cconst_base = rs.Cconst_base;
        
        long[] stk_lw = rs.I64;
        double[] stk_wf64 = rs.F64;
        int[] stk_wi = rs.I32;

        stk_wi[stk_ptr_base] = 0;
        if (en_codenum > 0) 
          stk_wi[stk_codeptr_base] = 0;
        stk_wi[rs.Shape_base] = Mdim0;
        
        int k = 0, nnz_pos = 0, subcptr_end = 0;
        // The writing pass repeats the sizing merge step for step, so every write stays within the
        // allocated sizes.
        j=0; ii = 0; int jib = j, iib = ii;
        while(j < Msubi.Length && ii < nelem) {
          if(Msubi[j] < lw[sp_base + iwork[asubp_base + ii]] % dimj)
            ++j;
          else if(Msubi[j] > lw[sp_base + iwork[asubp_base + ii]] % dimj)
            ++ii;
          else {
            int nmatches = 0;
            long  current_column =lw[sp_base + iwork[asubp_base + ii]] % dimj;
            jib = j; 
            while(j < Msubi.Length && Msubi[j] == Msubi[jib])
              ++j;
            iib = ii; 
            while(ii < nelem && lw[sp_base + iwork[asubp_base + ii]] % dimj == current_column)
              ++ii;
            
            int iii = iib;
            int jji = jib;
            long row = Msubi[jib];
            while(iii < ii && jji < j) {
              int sposi = iwork[asubp_base + iii];
              if(Msubj[jji] < lw[sp_base + sposi] / dimj)
                ++jji;
              else if(Msubj[jji] > lw[sp_base + sposi] / dimj)
                ++iii;
              else {
                for(int jj= wi32[ptr_base + sposi]; jj < wi32[ptr_base + sposi + 1]; ++jj) {
                  stk_lw[stk_nidxs_base + nnz_pos] = lw[nidxs_base + jj];
                  // jji indexes the original triplets, which are already in row order, so Mval
                  // needs no permutation here.
                  stk_wf64[stk_cof_base + nnz_pos] = wf64[cof_base + jj] * Mval[jji];

                  if (ncodeatom > 0)
                  {
                    for (int kkk = wi32[codeptr_base + jj]; kkk < wi32[codeptr_base + jj + 1]; ++kkk)
                    {
                      stk_wi[stk_code_base + k] = wi32[code_base + kkk];
                      stk_wf64[stk_cconst_base + k] = wf64[cconst_base + kkk];
                      k++;
                    }
                    stk_wi[stk_code_base + k] = ExprCode.CONST;
                    stk_wf64[stk_cconst_base + k] = Mval[jji];
                    k++;
                    stk_wi[stk_code_base + k] = ExprCode.MUL;
                    k++;
                    stk_wi[stk_codeptr_base + nnz_pos + 1] = k;
                  }
                  nnz_pos++;
                }
                // Counted per matched pair, as in the sizing pass, so an element whose operand
                // entry has no nonzeros is still written.
                ++nmatches;
                iii++;++jji;
              }
            }
            if(nmatches> 0) {
              stk_wi[stk_ptr_base + subcptr_end + 1] = nnz_pos;
              stk_lw[stk_sp_base + subcptr_end] = row;
              ++subcptr_end;
            }
          }
        }

        // Cross-checks the writing pass against the sizing pass.
        if (nnz_pos != en_nnz)
          throw new UnexpectedError ("Internal: Incorrect number of non-zeros");
        if (subcptr_end != en_nelem)
          throw new UnexpectedError ("Internal: Incorrect number of elements");

        if(!arg_sp) 
          rs.Popi64(en_nelem);
      }
      // Releases the scratch space on xs in both branches.
      xs.Clear();
    }
    /// <summary>
    /// Requires a 2-D operand of shape mdim1 by mdim0, nonnegative M dimensions, equal-length
    /// triplet arrays, indices inside M, and strictly increasing (row, column) order, which also
    /// rejects duplicates. Returns 1 only so that it can be used as a constructor argument.
    /// </summary>
    private static int Validate(int mdim0, int mdim1, 
                                int[] msubi, int[] msubj, double[] mval, 
                                Expression expr)
    {
      int[] exprshape = expr.GetShape();
      if (exprshape.Length != 2)
        throw new DimensionError("Invalid operand dimensions");
      
      int opdim0 = exprshape[0], opdim1 = exprshape[1];
      if (mdim0 < 0 || mdim1 < 0)
        throw new DimensionError("Invalid operand dimensions");
      if (mdim1 != opdim0 || mdim0 != opdim1)
        throw new DimensionError("Mismatching operand dimensions");
      if (msubi.Length != msubj.Length ||
          msubi.Length != mval.Length )
        throw new LengthError("Invalid matrix data");
      int mnnz = msubi.Length;
      bool outside =false, notsorted = false;
      
      // All entries are scanned before anything is thrown, so a range error is reported ahead of
      // an order error.
      for (int i = 0, n = mnnz; i < n; ++i)
        if ( msubi[i] < 0 || msubi[i] >= mdim0 || 
            msubj[i] < 0 || msubj[i] >= mdim1)
          outside = true;
      
      for (int i = 0, n = mnnz - 1; i < n; ++i)
        if ( msubi[i] > msubi[i + 1] || 
            (msubi[i] == msubi[i + 1] && msubj[i] >= msubj[i + 1]) )
          notsorted = true;
      
      if (outside)
        throw new LengthError("Invalid matrix data");
      if (notsorted)
        throw new LengthError("Unsorted matrix data");
      
      return 1;
    } // end of method validate
    
    /** @hidden */
    public override string ToString()
    {
      return (new Utils.StringBuffer().A("ExprMulDiagLeft(m,")
              .A(Expr.ToString()).A(")"))
        .ToString();
    }
  }
}
