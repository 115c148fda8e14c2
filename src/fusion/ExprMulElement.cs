/*
 * Multiplies an expression elementwise by a sparse matrix M of the same shape, given as strictly
 * increasing linear indices Msp with values Mcof. Only elements stored in M, and for a sparse
 * operand also present in it, appear in the result, and each of their nonzeros is scaled by the
 * matching value. Eval evaluates the operand onto ws, counts the result's nonzeros and code atoms,
 * allocates the result on rs, and fills it in a second pass that uses the same traversal.
 */
namespace evnerel.fusion{
  /**
   * Multiplies by matrix elementvise from right $\qquad\texttt{ExprMulElement(M,X)} : X\in\mathcal{R}^{n}\to\mathcal{R}^{n}$, where $\mathbf{MA}$ indicates element-wise multiplication.
   */

  public sealed class ExprMulElement : BaseExpression
  {
    private Expression    Expr;
    private long[]        Msp;
    private double[]      Mcof;

    /**
     * Multiply the expression elementwise by matrix $\mathbf{M}$. The
     * matrix $mathbf{M}$ is given in a sparsity format: the expression
     * $msp$ gives which elements in the matrix are non-zero and $mcof$
     * lists the values of the elements.
     *
     * @param msp A list of linearly indexed non-zero elements in $\mathbf{M}$
     * @param mcof The values of the non-zero elements in $\mathbf{M}$.
     * @param expr  The expression $X$ to multiply by the matrix
     * **/
    public ExprMulElement(double[] mcof, long[] msp, Expression expr) : this (mcof,msp,expr,1)
    {
      // The chained constructor stores the arguments first, so these checks run afterwards and a
      // failure throws from the constructor. Indices must lie in 0..size-1 of the operand's shape
      // and be strictly increasing, which rejects duplicates; a range error is reported before an
      // order error.
      int[] expr_dims = expr.GetShape();
      if (mcof.Length != msp.Length)
        throw new LengthError("Invalid matrix specification");
      long siz = Set.Size(expr_dims); bool outside = false, notsorted = false;
      for(int ii=0; ii < msp.Length; ++ii)
        if(msp[ii] < 0 || msp[ii] >= siz) outside = true;
      for(int ii=0; ii < msp.Length-1; ++ii)
        if(msp[ii] >= msp[ii+1]) notsorted = true;
      if(outside)
        throw new IndexError("Invalid matrix data");
      if(notsorted)
        throw new IndexError("Matrix data not sorted");
    }
    /// <summary>
    /// Stores the arguments unchecked; the result keeps the operand's shape.
    /// </summary>
    protected internal ExprMulElement(double[] cof, long[] msp, Expression expr, int validated) 
      : base(expr.GetShape())
    {
      Expr = expr; Mcof = cof; Msp = msp;
    }
    public override void Eval(WorkStack rs, WorkStack ws, WorkStack xs)
    {
      // The operand is evaluated onto ws, with roles swapped, so the result can be pushed onto rs.
      Expr.Eval (ws, rs, xs);
      
      ws.Pop_expr();

      int[] wi       = ws.I32;
      long[] lw      = ws.I64;
      double[] wf64  = ws.F64;
      
      // expression parameters
      int nd = ws.Nd, nelem = ws.Nelem, nnz = ws.Nnz, ncodeatom = ws.Ncodeatom;
      bool hassp = ws.Hassp;
      int shape_base = ws.Shape_base, ptr_base = ws.Ptr_base, 
        nidxs_base = ws.Nidxs_base, sp_base = ws.Sp_base, 
        cof_base = ws.Cof_base, code_base = ws.Code_base, 
        codeptr_base = ws.Codeptr_base, cconst_base = ws.Cconst_base;
      
      
      int nargnnz = 0;
      
      int outcodenum = 0;

      int outelems = 0;
      // Compute the size of the result

      if(!hassp) {
        // Dense operand: element Msp[ii] is read directly through ptr, so every stored M entry
        // yields one result element, even one with no nonzeros.
        outelems = Msp.Length;
        for(int ii=0; ii < Msp.Length; ++ii)
          nargnnz += wi[(int)(ptr_base + Msp[ii] + 1)]-wi[(int)(ptr_base + Msp[ii])];
        if (ncodeatom > 0)
          for(int ii=0; ii < Msp.Length; ++ii)
            outcodenum += wi[codeptr_base + wi[(int)(ptr_base + Msp[ii] + 1)]] - wi[codeptr_base + wi[(int)(ptr_base + Msp[ii])]] + 2*(wi[(int)(ptr_base + Msp[ii] + 1)]-wi[(int)(ptr_base + Msp[ii])]);
      }
      else {
        // Sparse operand: merges the two ascending index lists and counts only common indices.
        // Example: Msp [1,4] and operand sp [0,1,3,4] match at 1 and 4, giving outelems 2.
        int _i=0, _j=0;
        int mlen = Msp.Length, elen = nelem;
        while(_i < mlen && _j < elen) {
          if(Msp[_i] < lw[sp_base+_j]) ++_i;
          else if(Msp[_i] > lw[sp_base+_j]) ++_j;
          else  {
            nargnnz += wi[ptr_base + _j+1] - wi[ptr_base + _j];
            if (ncodeatom > 0)
              outcodenum += wi[codeptr_base + wi[ptr_base + _j + 1]] - wi[codeptr_base + wi[ptr_base + _j]] + 2 * (wi[ptr_base + _j + 1] - wi[ptr_base + _j]);
            ++_i; ++_j; 
            ++outelems;
          }
        }
      }
      {
        // outdim is the product of the shape, so the result is sparse whenever fewer elements
        // remain than the full size.
        long outdim=1, _k = 0, k = nd;
        for(;_k < k; ++_k) outdim *= wi[shape_base+_k];
        bool arg_sp =outelems< outdim;
      
        rs.Alloc_expr(nd,outelems,nargnnz,arg_sp, outcodenum);
      
        long[] rhs_lw   = rs.I64;
        int[]  rhs_wi   = rs.I32;

        // For a dense result, the sp writes go into a scratch block of outelems entries on rs,
        // which is popped at the end.
        int stk_i_ptr = rs.Ptr_base, 
          stk_shape = rs.Shape_base,
          stk_i_idxs   = rs.Nidxs_base, 
          stk_i_sp  = arg_sp ?  rs.Sp_base : rs.Alloci64(outelems), 
          stk_cof= rs.Cof_base, 
          stk_code = rs.Code_base, 
          stk_codeptr = rs.Codeptr_base, 
          stk_cconst = rs.Cconst_base;
      
        int[] wik = ws.I32;
        int[] iw  = rs.I32;
        long[] lp = rs.I64;
        double[]  wf64k = rs.F64;
        int w_i_idxs   = ws.Nidxs_base, 
          w_cof  = ws.Cof_base,
          w_ptrk = ws.Ptr_base;
      
        // actual multiplication starts
        outelems = 0;
        // outelems was reset above so that it serves as the write position for result elements in
        // the sparse branch.
        int outnnzpos = 0 ;
        int tcodenum = 0;
        iw[stk_i_ptr + 0 ] = 0;
        if (outcodenum > 0) 
          iw[stk_codeptr] = 0;
        for(int ii = 0; ii < nd; ++ii)
          iw[stk_shape + ii] = wi[shape_base+ii];

        if(!hassp) {
          // If expression is dense, just iterate the matrix in order
          for(int ii=0; ii < Msp.Length; ++ii) {
            int start = wik[(int)(w_ptrk + Msp[ii])];
            int fin = wik[(int)(w_ptrk + Msp[ii]+1)];
           
            for(int jj = start; jj < fin; ++jj) {
              lp[stk_i_idxs+outnnzpos] = lw[w_i_idxs+jj];
              wf64k[stk_cof+outnnzpos] = wf64[cof_base+jj]*Mcof[ii];
              if (ncodeatom > 0)
              {
                for (int kk = wik[codeptr_base + jj]; kk < wik[codeptr_base + jj + 1]; ++kk)
                {
                  rhs_wi[stk_code + tcodenum] = wi[code_base + kk];
                  wf64k[stk_cconst + tcodenum] = wf64[cconst_base + kk];
                  tcodenum++;
                }
                // The copied code of each nonzero is followed by a CONST atom holding the matrix
                // value and then a MUL atom, which are the two extra atoms counted per nonzero.
                rhs_wi[stk_code + tcodenum] = ExprCode.CONST;
                wf64k[stk_cconst + tcodenum] = Mcof[ii];
                tcodenum++;
                rhs_wi[stk_code + tcodenum] = ExprCode.MUL;
                tcodenum ++;
                
                rhs_wi[stk_codeptr + outnnzpos + 1] = tcodenum;
              }
              outnnzpos++;
            }
            // In the dense branch, result element ii corresponds to Msp[ii], so its end offset and
            // sparsity index are written at position ii.
            iw[stk_i_ptr+ii+1] = outnnzpos;
            lp[stk_i_sp+ii] = Msp[ii];
          }
        }
        else {
          // Otherwise iterate jointly expression and matrix
          int _i = 0, _j = 0;
          int mlen = Msp.Length, elen = nelem;

          while(_i < mlen && _j < elen) {
            if(Msp[_i] < lw[sp_base + _j]) ++_i;
            else if(Msp[_i] > lw[sp_base + _j]) ++_j;
            else{
              int start = wik[w_ptrk+_j];
              int fin   = wik[w_ptrk+_j+1];
              for(int jj=start; jj < fin; ++jj) {
                lp[stk_i_idxs + outnnzpos] = lw[w_i_idxs + jj];
                wf64k[stk_cof + outnnzpos] = wf64[w_cof + jj]*Mcof[_i];
                
                if (ncodeatom > 0)
                {
                  for (int kk = wik[codeptr_base + jj]; kk < wik[codeptr_base + jj + 1]; ++kk)
                  {
                    rhs_wi[stk_code + tcodenum] = wi[code_base + kk];
                    wf64k[stk_cconst + tcodenum] = wf64[cconst_base + kk];
                    tcodenum++;
                  }
                  rhs_wi[stk_code + tcodenum] = ExprCode.CONST;
                  wf64k[stk_cconst + tcodenum] = Mcof[_i];
                  tcodenum++;
                  rhs_wi[stk_code + tcodenum] = ExprCode.MUL;
                  tcodenum ++;
                  
                  rhs_wi[stk_codeptr +outnnzpos + 1] = tcodenum;
                }
                outnnzpos++;
              }
              // Only matched indices advance outelems, so result elements stay packed in ascending
              // index order.
              iw[stk_i_ptr+outelems+1] = outnnzpos;
              lp[stk_i_sp+outelems]    = Msp[_i];
              
              ++outelems;
              ++_i;++_j;
            }
          }
        }
        // In the dense branch outelems stays 0 after the reset, so Msp.Length, the size of the
        // scratch block, is what gets popped.
        if(!arg_sp) 
          rs.Popi64(hassp ? outelems : Msp.Length);
      }
    }
    /** 
     *@hidden 
     */
    public override string ToString()
    {
      return (new Utils.StringBuffer().A("ExprMulElement(M,").A(Expr.ToString()).A(")"))
        .ToString();
    }
  } // end of ExprMulElement
} 
