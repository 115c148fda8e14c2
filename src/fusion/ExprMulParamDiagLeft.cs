/*
 * Builds the diagonal of P*E, where P is an m-by-n parameter and E is an n-by-m expression, as a
 * length-m expression. Each term carries opcodes that multiply a term of E by one parameter entry.
 * Eval evaluates E onto ws, reads P's sparsity and parameter indexes into scratch on xs, and
 * writes the result onto rs. Entry i pairs row i of P with column i of E, matching P's column
 * index against E's row index. Sparse and dense layouts of E take separate paths. Each path makes
 * one pass to size the result and a second to fill it, then clears xs.
 */
using evnerel.fusion.Utils;
namespace evnerel.fusion
{
using System;

/// <summary>
/// Represents an expression of the form diag(P*E) where P is a two-dimensional
/// Parameter and E is a two-dimensional expression.
/// </summary>
public sealed class ExprMulParamDiagLeft: BaseExpression
{
  /// <summary>
  /// Right-hand n-by-m operand; its column i is paired with row i of P.
  /// </summary>
  private Expression E;
  /// <summary>
  /// Left-hand m-by-n parameter; only its nonzero entries produce terms.
  /// </summary>
  private Parameter  P;

  /// <summary>
  /// The result length is E's column count, which the checks require to equal P's row count; for
  /// example, P of shape 2x3 and E of shape 3x2 give a vector of length 2.
  /// </summary>
  public  ExprMulParamDiagLeft(Parameter p, Expression e)
            : base(new int[]{e.GetDim(1)})
  {
    this.P = p; this.E = e;

    if (p.GetND() != 2 || e.GetND() != 2)
      throw new DimensionError("Invalid operand dimensions for multiplication");

    if (p.GetDim(1) != e.GetDim(0) || p.GetDim(0) != e.GetDim(1))
      throw new DimensionError("Invalid operand dimensions for multiplication");
  }

  public override void Eval(WorkStack  rs,
                            WorkStack  ws,
                            WorkStack  xs)
  {
    // E is evaluated onto ws with rs and xs as scratch, and Pop_expr runs before the ws fields
    // below are read; all later reads of E's shape, terms and code go through those fields.
    E.Eval(ws,rs,xs); ws.Pop_expr();

    var  _ws_i32    = ws.I32;
    var  _ws_i64    = ws.I64;
    var  _ws_f64    = ws.F64;
    int  _ws_nd     = ws.Nd;
    int  _ws_nelem  = ws.Nelem;
    int  _ws_nnz    = ws.Nnz;
    bool _ws_hassp  = ws.Hassp;
    int  _ws_Ptr_base  = ws.Ptr_base;
    int  _ws_ncodeatom  = ws.Ncodeatom;
    int  _ws_Shape_base  = ws.Shape_base;
    int  _ws_Sp_base  = ws.Sp_base;
    int  _ws_Nidxs_base  = ws.Nidxs_base;
    int  _ws_Cof_base  = ws.Cof_base;
    int  _ws_Cconst_base  = ws.Cconst_base;
    int  _ws_Codeptr_base  = ws.Codeptr_base;
    int  _ws_Code_base  = ws.Code_base;

    if (_ws_nd != 2 || _ws_i32[_ws_Shape_base] != P.GetDim(1) || _ws_i32[_ws_Shape_base+1] != P.GetDim(0))
      throw new DimensionError("Invalid operand dimensions for multiplication");

    int P_nnz = P.GetNumNonzero();
    // P's nonzero positions are row-major linear indices, so row = sp/sdim2 and column = sp%sdim2;
    // the walks below step through them in order and treat them as ascending.
    int P_sp_p = xs.Alloci64(P_nnz); var P_sp = xs.I64; P.GetSp(P_sp,P_sp_p);
    int sdim1 = P.GetDim(0);
    int sdim2 = P.GetDim(1);
    // Adim1 and Adim2 are E's row and column counts, so an E position sp has row sp/Adim2 and
    // column sp%Adim2.
    int Adim1 = _ws_i32[_ws_Shape_base];
    int Adim2 = _ws_i32[_ws_Shape_base+1];

    // Parameter indexes of P's nonzeros, read at the same position as P_sp and later stored as
    // PARAMREF operands.
    int P_indexes_p = xs.Alloci32(P.GetNumNonzero());
    var P_indexes = xs.I32;
    P.GetAllIndexes(P_indexes,P_indexes_p);

    // Sparse E lists its elements in row-major order, so they are first regrouped by column to
    // line up with P's rows.
    if (_ws_hassp)
    {
      var rfch_ptr_p = xs.Alloci32(_ws_nelem);
      var rptr_p = xs.Alloci32(Adim2+1);
      var  _xs_i32  = xs.I32;
      for (int i=0;i<=Adim2;++i) _xs_i32[rptr_p+i] = 0;
      // Counts elements per column into slot column+1, so the prefix sum leaves rptr[c] at the
      // start of column c; with Adim2=2 and positions 0,1,3 the counts are 0,1,2 and the sums are
      // 0,1,3.
      for (int i=0;i<_ws_nelem;++i) _xs_i32[(int)(rptr_p + _ws_i64[_ws_Sp_base+i] % Adim2 + 1)]++;
      for (int i=0;i<Adim2;++i)     _xs_i32[rptr_p+i+1]+=_xs_i32[rptr_p+i];
      for (int i=0;i<_ws_nelem;++i)
      {
        long j = _ws_i64[_ws_Sp_base+i] % Adim2;
        // The scatter keeps the original order within a column, so each column stays sorted by
        // row; rptr entries are advanced here and are not read again.
        _xs_i32[rfch_ptr_p+_xs_i32[rptr_p+(int)j]] = i;
        _xs_i32[rptr_p+(int)j]++;
      }

      // The first pass only sizes the result: diagonal entries, terms and code atoms.
      int Rnelems = 0;
      int Rnnzs   = 0;
      int Rcodelen = 0;
      int p = 0;
      int i_e = 0;
      while (p < P_nnz && i_e < _ws_nelem)
      {
        // p_pos is the current P row and i_pos the current E column. Diagonal entry k needs both
        // to equal k, so whichever side is behind skips its whole row or column.
        long p_pos = P_sp[P_sp_p+p]/sdim2;
        long i_pos = _ws_i64[_ws_Sp_base+_xs_i32[rfch_ptr_p+i_e]] % Adim2;
        if (p_pos < i_pos)
        {
          while (p < P_nnz && P_sp[P_sp_p+p] < (p_pos+1)*sdim2)
            p += 1;
        }
        else if (i_pos < p_pos)
        {
          while (i_e < _ws_nelem && (_ws_i64[_ws_Sp_base+_xs_i32[rfch_ptr_p+i_e]] % Adim2 == i_pos))
            i_e+=1;
        }
        else
        {
          // find common entries
          int i0 = i_e;
          int p0 = p;
          // On a match, p0..p and i0..i_e end up bracketing P's row and E's column for this
          // diagonal entry.
          while (p < P_nnz && P_sp[P_sp_p+p] < (p_pos+1)*sdim2)
            p+=1;
          while (i_e < _ws_nelem && (_ws_i64[_ws_Sp_base+_xs_i32[rfch_ptr_p+i_e]] % Adim2 == p_pos))
            i_e+=1;

          bool foundnz = false;
          int pp = p0;
          int ip = i0;
          // Merges P's column index against E's row index, since P[k,j]*E[j,k] contributes only
          // where both are nonzero.
          while (pp < p && ip < i_e)
          {
            long Pj = P_sp[P_sp_p+pp]%sdim2;
            long ii = _xs_i32[rfch_ptr_p+ip];
            long Aj = _ws_i64[_ws_Sp_base+ii]/Adim2;

            if (Pj < Aj) // skip
              pp += 1;
            else if (Pj > Aj)
              ip += 1;
            else // equal
            {
              int aptrb   = _ws_i32[_ws_Ptr_base+(int)ii];
              int aptre   = _ws_i32[_ws_Ptr_base+(int)ii+1];
              Rnnzs      += (aptre-aptrb);
              foundnz     = true;
              // With code atoms, each term costs its atoms plus CONST, ADD, PARAMREF and MUL;
              // without them it costs CONST, PARAMREF and MUL. For example, an element with 2
              // terms and 5 atoms adds 13.
              Rcodelen   += (_ws_ncodeatom>0 ?
                (_ws_i32[_ws_Codeptr_base+aptre]-_ws_i32[_ws_Codeptr_base+aptrb]) + 4*(aptre-aptrb) :
                3*(aptre-aptrb));
              pp+=1;
              ip+=1;
            }
          }
          if (foundnz) Rnelems+=1;
        }
      }

      int rs_d    = 1;
      // The result is stored sparse only when some diagonal entries have no matching pair.
      bool Rcompr = Rnelems<sdim1;
      rs.Alloc_expr(rs_d,Rnelems,Rnnzs,Rcompr,Rcodelen);
      // For a dense result, the sparsity writes below go to a scratch i64 block on rs that is
      // popped afterwards.
      long Rsp_p = Rcompr ? rs.Sp_base : rs.Alloci64(Rnelems);

      var  _rs_i64 = rs.I64;
      var  _rs_f64 = rs.F64;
      var  _rs_i32 = rs.I32;
      var  _rs_Ptr_base  = rs.Ptr_base;
      var  _rs_Nidxs_base  = rs.Nidxs_base;
      var  _rs_Sp_base  = rs.Sp_base;
      var  _rs_Cof_base  = rs.Cof_base;
      var  _rs_hassp = rs.Hassp;
      var  _rs_Shape_base  = rs.Shape_base;
      var  _rs_Codeptr_base  = rs.Codeptr_base;
      var  _rs_Code_base  = rs.Code_base;
      var  _rs_Cconst_base  = rs.Cconst_base;

      _rs_i32[_rs_Ptr_base] = 0;
      // The shape is P's row count however many entries exist.
      _rs_i32[_rs_Shape_base] = sdim1;
      if (Rnelems > 0)
      {
        if (Rnnzs > 0)
          _rs_i32[_rs_Codeptr_base] = 0;

        int  Rnnz    = 0;
        int  Rnelem  = 0;
        int  Rcode   = 0;
        int  P_i     = 0;
        int  i_i     = 0;

        // The second pass repeats the same walk in the same order, so it fills exactly the slots
        // sized above.
        while (P_i < P_nnz && i_i < _ws_nelem)
        {
          long p_pos = P_sp[P_sp_p+P_i]/sdim2;
          long i_pos = _ws_i64[_ws_Sp_base+_xs_i32[rfch_ptr_p+i_i]] % Adim2;

          if (p_pos < i_pos) // skip
          {
            while (P_i < P_nnz && P_sp[P_sp_p+P_i] < (p_pos+1)*sdim2)
              P_i+=1;
          }
          else if (i_pos < p_pos)
          {
            while (i_i < _ws_nelem && (_ws_i64[_ws_Sp_base+_xs_i32[rfch_ptr_p+i_i]] % Adim2 == i_pos))
              i_i+=1;
          }
          else
          {
            int  i0     = i_i;
            int  p0     = P_i;
            while (P_i < P_nnz && P_sp[P_sp_p+P_i] < (p_pos+1)*sdim2)
              P_i+=1;
            while (i_i < _ws_nelem && (_ws_i64[_ws_Sp_base+_xs_i32[rfch_ptr_p+i_i]] % Adim2 == p_pos))
              i_i+=1;

            int  pp = p0;
            int  ip = i0;
            int  nzfound = 0;

            while (pp < P_i && ip < i_i)
            {
              long Pj = P_sp[P_sp_p+pp] % sdim2;
              int  ii = _xs_i32[rfch_ptr_p+ip];
              long Aj = _ws_i64[_ws_Sp_base+ii] / Adim2;

              if (Pj < Aj) { //skip
                pp+=1;
              }
              else if (Pj > Aj) {
                ip+=1;
              }
              else {

                int jb = _ws_i32[_ws_Ptr_base+ii];
                int je = _ws_i32[_ws_Ptr_base+ii+1];

                for (int j=jb;j<je;++j) {
                  // The coefficient is zero because the term's value comes entirely from its code,
                  // which pushes E's coefficient as a constant.
                  _rs_f64[_rs_Cof_base+Rnnz]       = 0.0;
                  _rs_i64[_rs_Nidxs_base+Rnnz]     = _ws_i64[_ws_Nidxs_base+j];

                  _rs_i32[_rs_Code_base+Rcode]      = ExprCode.CONST;
                  _rs_f64[_rs_Cconst_base+Rcode]  = _ws_f64[_ws_Cof_base+j];
                  Rcode+=1;

                  // E's own code for this term is appended, and ADD combines it with that
                  // constant.
                  if (_ws_ncodeatom > 0) {
                    for (int k=_ws_i32[_ws_Codeptr_base+j],klim=_ws_i32[_ws_Codeptr_base+j+1] ; k < klim; ++k)
                    {
                      _rs_i32[_rs_Code_base+Rcode] = _ws_i32[_ws_Code_base+k];
                      _rs_f64[_rs_Cconst_base+Rcode] = _ws_f64[_ws_Cconst_base+k];
                      Rcode+=1;
                    }

                    _rs_i32[_rs_Code_base+Rcode] = (int)ExprOpCode.ADD;
                    Rcode+=1;
                  }
                  else {}

                  // The parameter index is stored as a double in this atom's constant slot, and
                  // MUL then forms the product.
                  _rs_i32[_rs_Code_base+Rcode] = (int)ExprOpCode.PARAMREF;
                  _rs_f64[_rs_Cconst_base+Rcode] = _xs_i32[P_indexes_p + pp];
                  Rcode+=1;

                  _rs_i32[_rs_Code_base+Rcode] = ExprCode.MUL;
                  Rcode+=1;

                  // Codeptr[r+1] marks the end of term r's code.
                  _rs_i32[_rs_Codeptr_base+Rnnz+1] = Rcode;
                  Rnnz+=1;
                }
                pp+=1;
                ip+=1;
                nzfound += 1;
              }
            }

            if (nzfound > 0) {
              // Entries are appended by increasing diagonal index, and Ptr closes each one at the
              // current term count; terms from different matched E elements are concatenated, not
              // combined.
              _rs_i64[(int)Rsp_p + Rnelem]     = p_pos;
              _rs_i32[_rs_Ptr_base+Rnelem+1] = Rnnz;
              Rnelem+=1;
            }
            else {}

          }
        }
      }
      else {}
      if (!_rs_hassp) rs.Popi64(Rnelems);
      else {}

      // Frees P's sparsity, its indexes and the column ordering held on xs.
      xs.Clear();
    }
    else {
      // slow but dense
      int  Rnelems  = 0;
      int  Rnnzs    = 0;
      int  Rcodelen = 0;
      // For dense E, element (r,c) sits at r*Adim2+c, so each P nonzero maps straight to one E
      // element without regrouping.
      var  _xs_i32  = xs.I32;

      int  P_i = 0;
      while (P_i < P_nnz)
      {
        long Pi = P_sp[P_sp_p+P_i]/sdim2;
        long Prow_end = (Pi+1)*sdim2;
        bool foundnz = false;

        while (P_i < P_nnz && P_sp[P_sp_p+P_i] < Prow_end)
        {
          long P_j  = P_sp[P_sp_p+P_i]%sdim2;
          // This is E at row P_j, column Pi; with n=3 and m=2, a P nonzero at 4 is (1,1) and maps
          // to xidx 1*2+1=3.
          long xidx = P_j*Adim2+Pi;
          int  xnz  = _ws_i32[(int)(_ws_Ptr_base+xidx+1)]-_ws_i32[(int)(_ws_Ptr_base+xidx)];
          Rnnzs    += xnz;
          // This is set for every P nonzero even when the E element has no terms, so here Rnelems
          // counts P rows with any nonzero.
          foundnz   = true;
          Rcodelen += (_ws_ncodeatom>0 ?
            (_ws_i32[_ws_Codeptr_base+_ws_i32[(int)(_ws_Ptr_base+xidx+1)]]-_ws_i32[_ws_Codeptr_base+_ws_i32[(int)(_ws_Ptr_base+xidx)]]) + 4*xnz :
            3*xnz);
          P_i+=1;
        }
        if (foundnz) Rnelems+=1;
      }

      int rs_d    = 1;
      bool Rcompr = Rnelems<sdim1;
      rs.Alloc_expr(rs_d,Rnelems,Rnnzs,Rcompr,Rcodelen);
      long Rsp_p = Rcompr ? rs.Sp_base : rs.Alloci64(Rnelems);

      var  _rs_i64 = rs.I64;
      var  _rs_f64 = rs.F64;
      var  _rs_i32 = rs.I32;
      var  _rs_Ptr_base  = rs.Ptr_base;
      var  _rs_Nidxs_base  = rs.Nidxs_base;
      var  _rs_Cof_base  = rs.Cof_base;
      var  _rs_hassp = rs.Hassp;
      var  _rs_Shape_base  = rs.Shape_base;
      var  _rs_Codeptr_base  = rs.Codeptr_base;
      var  _rs_Code_base  = rs.Code_base;
      var  _rs_Cconst_base  = rs.Cconst_base;

      _rs_i32[_rs_Ptr_base] = 0;
      if (Rcodelen > 0)
        _rs_i32[_rs_Codeptr_base] = 0;
      _rs_i32[_rs_Shape_base] = sdim1;

      int  Rnnz    = 0;
      int  Rnelem  = 0;
      int  Rcode   = 0;
      int  p_idx   = 0;

      while (p_idx < P_nnz)
      {
        long Pi = P_sp[P_sp_p+p_idx]/sdim2;
        long Prow_end = (Pi+1)*sdim2;
        int  nzfound = 0;

        // Fills in the order the sizing loop used: P rows ascending, then nonzeros within each
        // row.
        for (;p_idx < P_nnz && P_sp[P_sp_p+p_idx] < Prow_end; ++p_idx)
        {
          long P_j  = P_sp[P_sp_p+p_idx]%sdim2;
          long xidx = P_j*Adim2+Pi;

          for (int j = _ws_i32[(int)(_ws_Ptr_base+xidx)], jlim = _ws_i32[(int)(_ws_Ptr_base+xidx+1)]; j < jlim; ++j)
          {
            _rs_i64[_rs_Nidxs_base+Rnnz] = _ws_i64[_ws_Nidxs_base+j];
            _rs_f64[_rs_Cof_base+Rnnz]   = 0.0;

            _rs_i32[_rs_Code_base+Rcode] = ExprCode.CONST;
            _rs_f64[_rs_Cconst_base+Rcode] = _ws_f64[_ws_Cof_base+j];
            Rcode+=1;

            if (_ws_ncodeatom > 0)
            {
              for (int k=_ws_i32[_ws_Codeptr_base+j],klim=_ws_i32[_ws_Codeptr_base+j+1] ; k < klim; ++k)
              {
                _rs_i32[_rs_Code_base+Rcode] = _ws_i32[_ws_Code_base+k];
                _rs_f64[_rs_Cconst_base+Rcode] = _ws_f64[_ws_Cconst_base+k];
                Rcode+=1;
              }
              _rs_i32[_rs_Code_base+Rcode] = (int)ExprOpCode.ADD;
              Rcode+=1;

            }
            else {}

            _rs_i32[_rs_Code_base+Rcode] = (int)ExprOpCode.PARAMREF;
            // p_idx indexes both P_sp and P_indexes, so PARAMREF carries this exact P entry's
            // index.
            _rs_f64[_rs_Cconst_base+Rcode] = _xs_i32[P_indexes_p + p_idx];
            Rcode+=1;

            _rs_i32[_rs_Code_base+Rcode] = ExprCode.MUL;
            Rcode+=1;

            _rs_i32[_rs_Codeptr_base+Rnnz+1] = Rcode;
            Rnnz+=1;
          }
          nzfound += 1;
        }

        if (nzfound > 0)
        {
          _rs_i64[(int)Rsp_p + Rnelem] = Pi;
          _rs_i32[_rs_Ptr_base+Rnelem+1] = Rnnz;
          Rnelem+=1;
        }
        else {}
      }
      // Releases the scratch sparsity block used for a dense result.
      if (!_rs_hassp)
        rs.Popi64(Rnelems);
      else {}

      xs.Clear();

    }
  }

  public override String ToString()
  {
    { var _tmp = (new evnerel.fusion.Utils.StringBuffer().A("ExprMulParamDiagLeft(")).A(P.ToString()); _tmp = (_tmp).A(",").A(E.ToString()); _tmp = (_tmp).A(")"); return (_tmp).ToString(); };
  }
}

} // end of namespace evnerel.fusion
