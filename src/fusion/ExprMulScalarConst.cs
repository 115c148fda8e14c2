namespace evnerel.fusion {
  /// <summary>
  /// Result keeps the operand's shape, sparsity and pointer structure unchanged; only coefficients
  /// are scaled by C.
  /// </summary>
  public sealed class ExprMulScalarConst : BaseExpression
  {
    private Expression    Expr;
    private double        C;

    /** 
     * Multiplies an expression by a scalar constant.
     * @param c The scalar constant. 
     * @param expr The expression to multiply by the constant.
     */
    public ExprMulScalarConst(double c, Expression expr) : base(expr.GetShape())
    {
      C = c;
      Expr = expr;
    }
    public override void Eval(WorkStack rs, WorkStack ws, WorkStack xs)
    {
      Expr.Eval (ws, rs, xs);
      ws.Pop_expr();
      
      int[]    wi = ws.I32; long[] lw = ws.I64;  double[] wf64 = ws.F64;
      
      int           nd = ws.Nd, nelem = ws.Nelem, nnz = ws.Nnz, 
        ncodeatom = ws.Ncodeatom;
      bool          hassp = ws.Hassp;
      int    ptr_base = ws.Ptr_base,
             code_base = ws.Code_base,   
             cconst_base = ws.Cconst_base, 
             codeptr_base = ws.Codeptr_base, 
             shape_base = ws.Shape_base,
             sp_base = ws.Sp_base,   
             nidxs_base = ws.Nidxs_base,
             cof_base   = ws.Cof_base,
             cconst_base_ = ws.Cconst_base;

      // Each nonzero gains two code atoms, CONST with C and MUL. Example: 3 atoms over 2 nonzeros
      // need 3+2*2=7 slots. With no code at all, none is allocated.
      int resultcodecapacity = (ncodeatom == 0 ? 0 : ncodeatom + 2*nnz);
      rs.Alloc_expr (nd,nelem,nnz,hassp, resultcodecapacity);

      long[] rw_i_idxs        = rs.I64; 
      double[] rw_cof       = rs.F64;
      int[]  rhs_wi        = rs.I32;
      int    rhs_i_ptr     = rs.Ptr_base, 
             rhs_i_idxs    = rs.Nidxs_base,
             rhs_cof       = rs.Cof_base,
             rhs_code      = rs.Code_base,
             rhs_codeptr   = rs.Codeptr_base,
             rhs_cconst    = rs.Cconst_base;
      bool   rhs_hassp     = rs.Hassp;
      int    rhs_shape     = rs.Shape_base,
             rhs_i_sp      = rs.Sp_base;
      

      // copy pointers, which don't change
      for(int ii=0; ii <= nelem; ++ii)
        rhs_wi[rhs_i_ptr + ii] = wi[ptr_base + ii];
      
      // copy indices and values of nonzeros in an assorted manner
      for(int ii=0; ii < nnz; ++ii) {
        rw_i_idxs[rhs_i_idxs + ii] = lw[nidxs_base + ii];
        // Scaling by zero keeps every nonzero, stored with coefficient 0, so nnz never shrinks
        // here.
        rw_cof[rhs_cof+ii] = wf64[cof_base + ii]*C;
      }

      // maintain sparsity pattern
      if (hassp)
        for(int ii=0; ii < nelem; ++ii)
          rw_i_idxs[rhs_i_sp + ii] = lw[sp_base + ii];
          

      // update the shape
      {
        int _i = 0, i = nd;
        while(_i < i) {
          rhs_wi[rhs_shape+_i] = wi[shape_base + _i];
          ++_i;
        }
      }
      
      if(ncodeatom > 0){
        // update code pointer
        rhs_wi[rhs_codeptr] = 0;
        // update code and constant vectors
        int j = 0;
        for(int ii=0; ii < nnz; ++ii) {
          for(int jj=wi[codeptr_base + ii];jj < wi[codeptr_base + ii + 1]; ++jj) {
            rhs_wi[rhs_code + j] = wi[code_base + jj];
            rw_cof[rhs_cconst + j] = wf64[cconst_base + jj];
            j++;
          }
          rhs_wi[rhs_code + j] = ExprCode.CONST;
          rw_cof[rhs_cconst + j] = C;
          j++;
          rhs_wi[rhs_code + j] = ExprCode.MUL;
          j ++;
          
          rhs_wi[rhs_codeptr + ii + 1] = j;
        }
      }
    }
  
    /** 
     * hidden 
     */
    public override string ToString()
    {
      return ("ExprMulScalarConst()");
    }
  }
} 
