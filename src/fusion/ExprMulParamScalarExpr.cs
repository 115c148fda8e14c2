/*
 * Multiplies a parameter P of any shape by a scalar expression E, giving an expression with P's
 * shape whose elements are P's nonzero entries. Eval evaluates E onto ws, checks that it is
 * zero-dimensional, and writes onto rs one element per P nonzero, each holding a full copy of E's
 * terms. Each term's code computes E's coefficient, plus E's code if present, times that element's
 * parameter entry, taken from P's index list on xs.
 */
using evnerel.fusion.Utils;
namespace evnerel.fusion
{
using System;

/// <summary>
/// Represents an expression of the form S*E where S is a scalar&amp;nbsp;`Parameter` symbol 
/// and E is an expression.
/// </summary>
public sealed class ExprMulParamScalarExpr: BaseExpression
{
  private Expression E;
      private Parameter P;

  public  ExprMulParamScalarExpr(Parameter p, Expression e)
      : base(p.GetShape())
  {
    this.P = p;
    this.E = e;

    // The result shape is P's, so E must be scalar; Eval checks this again on the evaluated
    // operand.
    if (e.GetND() != 0 )
      throw new DimensionError("Invalid operand dimensions for multiplication");
  }
      
  public override void Eval(WorkStack  rs,
                            WorkStack  ws,
                            WorkStack  xs)
      {
          E.Eval(ws,rs,xs);
          ws.Pop_expr();

                        var  _ws_i32 = ws.I32;
          var  _ws_i64 = ws.I64;
          var  _ws_f64 = ws.F64;
          int  _ws_nd     = ws.Nd;
          int  _ws_nelem  = ws.Nelem;
          int  _ws_nnz    = ws.Nnz;
          bool _ws_hassp  = ws.Hassp;
          int  _ws_Ptr_base  = ws.Ptr_base;
          int  _ws_ncodeatom  = ws.Ncodeatom;
          int  _ws_Sp_base  = ws.Sp_base;
          int  _ws_Nidxs_base  = ws.Nidxs_base;
          int  _ws_Cof_base  = ws.Cof_base;
          int  _ws_Cconst_base  = ws.Cconst_base;
          int  _ws_Codeptr_base  = ws.Codeptr_base;
          int  _ws_Code_base  = ws.Code_base;

      if (_ws_nd != 0)
          throw new DimensionError("Invalid operator shape for multiplication");

      int P_d       = P.GetND();
      int P_nelem   = P.GetNumNonzero();
      // Every P nonzero repeats all of E's terms; for example, P with 3 nonzeros and E with 2
      // terms gives 6 terms.
      int P_nnz     = _ws_nnz * P.GetNumNonzero();

      // The result is sparse exactly when P has fewer nonzeros than entries.
      bool compr_P = P.GetNumNonzero()<P.GetSize();
      // Each term costs CONST, PARAMREF and MUL, plus ADD when E has code, and E's atoms are added
      // once per P element; the 3-by-2 example without code needs 18 atoms.
      int P_codelen = _ws_ncodeatom > 0 ? _ws_ncodeatom*P_nelem + P_nnz*4 : P_nnz*3;
      int P_indexes_p = xs.Alloci32(P.GetNumNonzero());
      var P_indexes = xs.I32;
      P.GetAllIndexes(P_indexes,P_indexes_p);
      rs.Alloc_expr(P_d,P_nelem,P_nnz,compr_P,P_codelen);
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


      for (int i = 0; i < P_nnz; ++i) _rs_f64[_rs_Cof_base+i]    = 0;
      // Element i owns terms i*_ws_nnz up to (i+1)*_ws_nnz, so the example gives Ptr 0,2,4,6; E's
      // own Ptr is not read, so all its terms go into every element.
      for (int i = 0; i <= P_nelem; ++i) _rs_i32[_rs_Ptr_base+i] = i*_ws_nnz;
      for (int i = 0; i < P_d; ++i  ) _rs_i32[_rs_Shape_base+i] = P.GetDim(i);

      // The sparsity is P's nonzero pattern, written only when the result is sparse.
      if (_rs_hassp)
        P.GetSp(_rs_i64,_rs_Sp_base);

      for (int i = 0; i < P_nnz; ++i) _rs_i64[_rs_Nidxs_base+i] = -999;




      // _p runs over all P_nnz slots, copying E's variable indexes once per P element.
      for (int i = 0, _p = 0; i < P_nelem; ++i)
        for (int j = 0; j < _ws_nnz; ++j)
        {
          _rs_i64[_rs_Nidxs_base+_p] = _ws_i64[_ws_Nidxs_base+j];
          _p++;
        }


      if (P_codelen > 0) _rs_i32[_rs_Codeptr_base] = 0;

      if (_ws_ncodeatom == 0)
      {
        int p_c=0,p_cp=0;
        for (int i = 0; i < P_nelem; ++i)
          for (int j = 0; j < _ws_nnz; ++j)
          {
            _rs_i32[_rs_Code_base+p_c] = ExprCode.CONST;
            _rs_f64[_rs_Cconst_base+p_c] = _ws_f64[_ws_Cof_base+j];
            p_c++;

            _rs_i32[_rs_Code_base+p_c] = (int)ExprOpCode.PARAMREF;
            // Parameter index of P's i-th nonzero, shared by every term of element i.
            _rs_f64[_rs_Cconst_base+p_c] = P_indexes[P_indexes_p + i];
            p_c++;

            _rs_i32[_rs_Code_base+p_c] = ExprCode.MUL;
            p_c++;

            // Codeptr[t+1] marks where term t's code ends.
            _rs_i32[_rs_Codeptr_base+p_cp+1] = p_c;
            p_cp++;
          }
      }
      else
      {
        int p_c=0,p_cp=0;
        for (int i = 0; i < P_nelem; ++i)
          for (int j = 0; j < _ws_nnz; ++j)
          {
            _rs_i32[_rs_Code_base+p_c] = ExprCode.CONST;
            _rs_f64[_rs_Cconst_base+p_c] = _ws_f64[_ws_Cof_base+j];
            p_c++;

            // E's atoms for term j are copied unchanged into each P element.
            for (int k = _ws_i32[_ws_Codeptr_base+j],_klim = _ws_i32[_ws_Codeptr_base+j+1] ; k < _klim; ++k)
            {
              _rs_i32[_rs_Code_base+p_c] = _ws_i32[_ws_Code_base+k];
              _rs_f64[_rs_Cconst_base+p_c] = _ws_f64[_ws_Cconst_base+k];
              p_c++;
            }
            // ADD is appended after E's own code, before the parameter is pushed and
            // multiplied.
            _rs_i32[_rs_Code_base+p_c] = (int)ExprOpCode.ADD;
            p_c++;

            _rs_i32[_rs_Code_base+p_c] = (int)ExprOpCode.PARAMREF;
            _rs_f64[_rs_Cconst_base+p_c] = P_indexes[P_indexes_p + i];
            p_c++;

            _rs_i32[_rs_Code_base+p_c] = ExprCode.MUL;
            p_c++;

            _rs_i32[_rs_Codeptr_base+p_cp+1] = p_c;
            p_cp++;


          }
      }
      // Clears xs, releasing P's index list.
      xs.Clear();
  }
  public override String ToString()
  {
    { var _tmp = (new evnerel.fusion.Utils.StringBuffer().A("ExprMulParamScalarExpr(")).A(P.ToString()); _tmp = (_tmp).A(",").A(E.ToString()); _tmp = (_tmp).A(")"); return (_tmp).ToString(); };
  }

}

} // end of namespace evnerel.fusion
