/*
 * Builds a one-dimensional expression of length mdim1 from a sparse matrix M (mdim0 by mdim1,
 * triplets sorted by row) and a two-dimensional operand X of shape mdim1 by mdim0. Result element
 * j collects the terms of operand entries (j,i), each scaled by the stored M[i,j]. Because results
 * follow the columns of M, Eval first builds a column-sorted permutation of the triplets in xs. It
 * then sizes the result in one pass and writes it onto rs in a second. A dense operand is
 * addressed by linear index; a sparse one is merged row by row against the columns of M.
 */
namespace evnerel.fusion{
  public sealed class ExprMulDiagRight : BaseExpression {
    private Expression    Expr;
    private double[]      Mval;
    private int[]         Msubj, Msubi;
    private int           Mdim1;
    private int           Mdim0;
    
    /// <summary>
    /// Stores the arguments unchecked; the result shape is {mdim1}.
    /// </summary>
    protected internal ExprMulDiagRight(int mdim0, int mdim1, 
                                        int[] msubi, int[] msubj, double[] mval, 
                                        Expression expr, int validated) 
      : base (new int[]{mdim1})
    {
      Mdim0 = mdim0;
      Mdim1 = mdim1;
      Msubi = msubi;
      Msubj = msubj;
      Mval = mval;
      Expr = expr;
    }
    /// <summary>
    /// Validate runs before the chained constructor stores anything, so invalid input never yields
    /// an object.
    /// </summary>
    public ExprMulDiagRight(int mdim0, int mdim1, 
                            int[] msubi, int[] msubj, double[] mval, 
                            Expression expr)
      : this(mdim0, mdim1, msubi, msubj, mval, expr, Validate (mdim0,mdim1,msubi,msubj,mval,expr))
    {}
    
    public override void Eval(WorkStack rs, WorkStack ws, WorkStack xs)
    {
      // The operand is evaluated onto ws, with roles swapped, so the result can be pushed onto rs.
      Expr.Eval (ws, rs, xs);
      ws.Pop_expr();
      
      int nd = ws.Nd, nnz = ws.Nnz, nelem = ws.Nelem, ncodeatom = ws.Ncodeatom;
      bool hassp = ws.Hassp;
      int    shape_base = ws.Shape_base;                        
      int      ptr_base = ws.Ptr_base;     
      int       sp_base = ws.Sp_base;      
      int    nidxs_base = ws.Nidxs_base;   
      int      cof_base = ws.Cof_base;     
      int  codeptr_base = ws.Codeptr_base; 
      int     code_base = ws.Code_base;
      int    cconst_base = ws.Cconst_base; 
      int[]     wi32    = ws.I32;
      long[]   lw       = ws.I64;
      double[]  wf64    = ws.F64;
      // After Validate, dimi equals Mdim1 and dimj, the operand's column count, equals mdim0.
      int       dimi = wi32[shape_base + 0], dimj = wi32[shape_base + 1];

      int          mnnz     = Mval.Length;
      
      // Scratch space on xs: msubsrt receives the triplet positions ordered by column, and mcptr
      // receives the Mdim1+1 column start offsets.
      int msubsrt_base = xs.Alloci32 (mnnz);
      int mcptr_base   = xs.Alloci32(Mdim1+1);

      int[] iw = xs.I32;

      /* count matrix nonzeros per column */
      int zz = 0, kk = Mdim1+1;
      // Stable counting sort of the triplets by column. Example with Mdim1=2 and Msubj [1,0,1]:
      // counts [0,1,2], starts [0,1,3], msubsrt [1,0,2]; placement leaves mcptr at [1,3,3], and
      // the shift restores [0,1,3]. Rows stay ascending within each column because the triplets
      // are row-sorted.
      for(; zz < kk; ++zz) iw[mcptr_base + zz] = 0;
      zz = 0; kk = mnnz;
      for( ; zz < kk; ++zz) iw[mcptr_base + Msubj[zz] + 1] ++;
      zz = 0; kk = Mdim1;
      for( ; zz < kk; ++zz) iw[mcptr_base + zz + 1] += iw[mcptr_base+zz];
      zz = 0; kk = mnnz;

      /* msubsrt will be the permuted to sort by column first */
      for( ; zz < kk; ++zz) {
        iw[msubsrt_base + iw[mcptr_base + Msubj[zz]]] = zz;
        iw[mcptr_base + Msubj[zz]]++;
      }

      {
        int zz2 = 0, kk2 = Mdim1;
        for( ; zz2 < kk2; ++zz2)
          iw[mcptr_base + (Mdim1 - zz2)] = iw[mcptr_base + (Mdim1 - zz2) - 1];
      }
      iw[mcptr_base] = 0;

      
      int        en_nnz = 0, en_nelem = 0; 
      int        en_codenum = 0;

      if(!hassp)
      { 
        // Dense operand: each run of one column in the permuted order becomes one result element,
        // and M[i,j] pairs with operand element j*dimj+i. Columns of M with no entries give no
        // element.
        for (int i = 0; i < mnnz;) {
          int column = Msubj[iw[msubsrt_base+i]];
          int begin  = i;

          //get range of column
          while(i < mnnz && column == Msubj[iw[msubsrt_base+i]])
            ++i;
          
          // for every element in column, locate the nonzero in expr
          for(int jj=begin; jj < i; ++jj)
          {
            // Example: with dimj=4, the M entry at row 3, column 1 reads operand element 1*4+3=7.
            int index = Msubj[iw[msubsrt_base + jj]] * dimj + Msubi[iw[msubsrt_base + jj]];
            en_nnz += wi32[ptr_base + index + 1] - wi32[ptr_base + index];
            // Each copied nonzero keeps its own code and adds two atoms, CONST with the constant
            // and MUL, which is why 2 is added per nonzero.
            if (ncodeatom > 0)
              en_codenum += (wi32[codeptr_base + wi32[ptr_base + index + 1]] - wi32[codeptr_base + wi32[ptr_base + index]]) + 2 * (wi32[ptr_base+index+1] - wi32[ptr_base + index]);
          }
          ++en_nelem;
        }
      }
      else
      {
        // hassp
        int m  = 0;
        int ii = 0;
        
        // Sparse operand: for each column col, m advances over the M entries of that column and ii
        // over the operand elements in row col (sp / dimj), which are contiguous when sp is
        // ascending. M rows are then merged against operand columns (sp % dimj), and an element
        // counts only when at least one pair matches.
        for(int col = 0; col < Mdim1; ++col) {
          int b = m;//range of current column
          int n = ii; //begin

          //locate end of this column range
          while(m < mnnz && col == Msubj[iw[msubsrt_base+m]])
            ++m;
          while(ii < nelem && col == (lw[sp_base + ii] / dimj))
            ++ii;


          int je = n, ie = b;
          int nmatches = 0;
          //walk the columns simultaneously.
          while(je < ii && ie < m) {
            //if the row index of the expression element is smaller,
            //forward je
            if(  lw[sp_base + je] % dimj  < Msubi[iw[msubsrt_base+ie]]) 
              je++;
            else if(lw[sp_base+je] % dimj > Msubi[iw[msubsrt_base+ie]])
              ie++;
            else {
              // ptr is indexed here by the element position je, because a sparse operand stores
              // only its listed elements.
              en_nnz += wi32[ptr_base + je +1] - wi32[ptr_base + je];
              if (ncodeatom > 0)
                en_codenum += (wi32[codeptr_base + wi32[ptr_base + je + 1]] - wi32[codeptr_base + wi32[ptr_base + je]]) + 2 * (wi32[ptr_base + je + 1] - wi32[ptr_base + je]);
              ++nmatches;
              ++je;++ie;
            }
          }
          if(nmatches > 0) {
            ++en_nelem;
          }
        }
      }

      // Since dimi equals Mdim1, the result is sparse whenever some column yields no element.
      bool arg_sp = (en_nelem < dimi);

      rs.Alloc_expr(1,en_nelem,en_nnz,arg_sp,en_codenum);

      int rptr_base = rs.Ptr_base;
      int ridxs_base = rs.Nidxs_base;
      // For a dense result, the sp writes below go into a scratch block on rs that is popped after
      // both passes.
      int rsp_base   = arg_sp   ? rs.Sp_base    : rs.Alloci64(en_nelem);
      int rcof_base  = rs.Cof_base; 
      int rshape_base = rs.Shape_base;
      int rci_base   = rs.Code_base;       
      int rcptr_base = rs.Codeptr_base;    
      int rcc_base   = rs.Cconst_base;   

      long[] rlw = rs.I64;
      double[] rwf64 = rs.F64;
      int[] riw = rs.I32;

      // j counts result elements, k counts code atoms and nnz_pos counts nonzeros; the first ptr
      // and codeptr slots are set to 0 because later slots hold end offsets.
      int j = 0;
      int k = 0, nnz_pos = 0;
      riw[rptr_base] = 0;
      if (en_codenum > 0) 
        riw[rcptr_base] = 0;
      riw[rshape_base] = Mdim1;

      if (!hassp)
      {       
        // The writing pass follows exactly the traversal of the sizing pass, so offsets agree with
        // the allocation.
        for (int i = 0; i < mnnz;) {
          int column = Msubj[iw[msubsrt_base+i]];
          int begin  = i;
          
          while(i < mnnz && column == Msubj[iw[msubsrt_base + i]])
            ++i;

          for(int jj=begin; jj < i; ++jj){
            int ii = iw[msubsrt_base + jj];
            int index = Msubj[ii] * dimj + Msubi[ii]; 

            for(int jjj = wi32[ptr_base + index]; jjj < wi32[ptr_base + index + 1]; ++jjj) {
              rlw[ridxs_base + nnz_pos] = lw[nidxs_base + jjj];
              rwf64[rcof_base + nnz_pos] = wf64[cof_base + jjj] * Mval[ii];
              if (ncodeatom > 0)
              {
                for (int kkk = wi32[codeptr_base + jjj]; kkk < wi32[codeptr_base + jjj + 1]; ++kkk)
                {
                  riw[rci_base + k] = wi32[code_base + kkk];
                  rwf64[rcc_base + k] = wf64[cconst_base + kkk];
                  k++;
                }
                riw[rci_base + k] = ExprCode.CONST;
                rwf64[rcc_base + k] = Mval[ii];
                k++;
                riw[rci_base + k] = ExprCode.MUL;
                k++;
                
                riw[rcptr_base + nnz_pos + 1] = k;
              }
              nnz_pos++;
            }
          }
          // The index of the result element is the column of M.
          rlw[rsp_base + j] = column;
          riw[rptr_base + j+1] = nnz_pos;
          ++j;
        }
      }
      else 
      {
        // hassp
        int zz_m = 0, ii_i = 0;
        // Same walk as in sizing; mpos maps the column-sorted position back to the original
        // triplet to fetch its value.
        for(int col = 0; col < Mdim1; ++col) {
          int zz_b = zz_m;
          int ii_b = ii_i;
          while(ii_i < nelem && col == (lw[sp_base + ii_i] / dimj))
            ++ii_i;
          while(zz_m < mnnz && col == Msubj[iw[msubsrt_base + zz_m]])
            ++zz_m;

          int zi = zz_b, ii = ii_b;
          int nmatches = 0;
          while(ii < ii_i && zi < zz_m) {
            if(lw[sp_base + ii] % dimj < Msubi[iw[msubsrt_base+zi]]) 
              ++ii;
            else if(lw[sp_base + ii] % dimj > Msubi[iw[msubsrt_base+zi]]) 
              ++zi;
            else {

              // match
              int mpos = iw[msubsrt_base + zi];
              
              for(int jj = wi32[ptr_base + ii]; jj < wi32[ptr_base + ii + 1]; ++jj) {
                rlw[ridxs_base + nnz_pos] = lw[nidxs_base + jj];
                rwf64[rcof_base + nnz_pos] = wf64[cof_base + jj] * Mval[mpos];
                if (ncodeatom > 0)
                {
                  for (int kkk = wi32[codeptr_base + jj]; kkk < wi32[codeptr_base + jj + 1]; ++kkk)
                  {
                    riw[rci_base + k] = wi32[code_base + kkk];
                    rwf64[rcc_base + k] = wf64[cconst_base + kkk];
                    k++;
                  }
                  riw[rci_base + k] = ExprCode.CONST;
                  rwf64[rcc_base + k] = Mval[mpos];
                  k++;
                  riw[rci_base + k] = ExprCode.MUL;
                  k++;
                  riw[rcptr_base + nnz_pos + 1] = k;
                }
                nnz_pos++;
              }
              
              nmatches++;
              ++ii; ++zi;
            }
          }
          if(nmatches > 0) {
            riw[rptr_base +j+1] = nnz_pos;
            rlw[rsp_base + j] = col;
            ++j;
          }
        }
      }
      
      // Popping before the checks leaves the result on top of rs.
      if(!arg_sp)
        rs.Popi64 (en_nelem);

      // The counts from both passes must agree.
      if (en_nnz != nnz_pos)
        throw new UnexpectedError ("Incorrect number of non-zeros");
      if (en_nelem != j)
        throw new UnexpectedError ("Incorrect number of elements");

      xs.Clear();
    }
    /// <summary>
    /// Requires a 2-D operand of shape mdim1 by mdim0, nonnegative dimensions, equal-length triplet
    /// arrays inside M, and strictly increasing (row, column) order, which rejects duplicates. Eval
    /// derives its column order from this row order. Returns 1 only so that it can be used as a
    /// constructor argument.
    /// </summary>
    private static int Validate(int mdim0, int mdim1, 
                                int[] msubi, int[] msubj, double[] mval, 
                                Expression expr)
    {
      int[] exprshape = expr.GetShape();
      if (exprshape.Length != 2)
        throw new DimensionError("Invalid operand dimensions");

      int opdim0 = exprshape[0], opdim1 = exprshape[1];

      if (mdim0 < 0 || mdim1 < 0 || opdim0 < 0 || opdim1 < 0)
        throw new DimensionError ("Invalid operand dimensions");
      if (mdim0 != opdim1 || mdim1 != opdim0)
        throw new DimensionError("Mismatching operand dimensions");
      
      if (msubi.Length != msubj.Length ||
          msubi.Length != mval.Length )
        throw new LengthError("Invalid matrix data");
      int mnnz = msubi.Length;
      bool outside = false, notsorted = false;

      // All entries are scanned before anything is thrown, so a range error takes precedence over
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
    }
    /** 
     * @hidden 
     */
    public override string ToString()
    {
      return (new Utils.StringBuffer()
              .A("ExprMulDiagRight(")
              .A(Expr.ToString()).A(",m)"))
        .ToString();
    }
  } // end of ExprMulDiagRight

  
} 
