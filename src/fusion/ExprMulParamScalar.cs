/*
 * Multiplies every term of an expression E by one scalar parameter, keeping E's shape, element
 * layout and variable indexes. Eval evaluates E onto ws and allocates a result of the same size on
 * rs. It then rewrites each term's code so the term's value becomes E's coefficient, plus E's own
 * code if present, times the parameter.
 */
using evnerel.fusion.Utils;
namespace evnerel.fusion
{
using System;


/// <summary>
/// Represents an expression of the form S*E where S is a scalar&nbsp;`Parameter` symbol 
/// and E is an expression.
/// </summary>
public sealed class ExprMulParamScalar: BaseExpression
{
  private Expression E;
  private Parameter P;

  public  ExprMulParamScalar(Parameter p, Expression e)
      : base(e.GetShape())
  {
    this.P = p;
    this.E = e;

    // The result takes E's shape, so P must be zero-dimensional.
    if (p.GetND() != 0 )
      throw new DimensionError("Invalid operand dimensions for multiplication");
  }

  public override void Eval(WorkStack  rs,
                            WorkStack  ws,
                            WorkStack  xs)
  {
    E.Eval(ws,rs,xs);
    ws.Pop_expr();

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

    int  rs_d       = _ws_nd;
    int  rs_nelem   = _ws_nelem;   
    int  rs_nnz     = _ws_nnz;
        // Each term gets CONST, PARAMREF and MUL, plus ADD and E's own atoms when E has code; 5
        // terms with 8 atoms give 5*4+8=28, and 5 terms without code give 15.
        int  rs_codelen=_ws_ncodeatom==0 ? _ws_nnz * 3 : _ws_nnz * 4 + _ws_ncodeatom;
    rs.Alloc_expr(rs_d,rs_nelem,rs_nnz,_ws_hassp,rs_codelen);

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

    // Index of the single parameter entry, stored as a double in every PARAMREF atom.
    int idx = P.GetIndex(0);




    // constant factor for all nonzeros
    for (int i = 0; i < rs_nnz; ++i) _rs_f64[_rs_Cof_base+i] = 0;

    // result shape of the product is same as the shape of the right operand
    for (int i = 0; i <= rs_nelem; ++i) _rs_i32[_rs_Ptr_base+i] = _ws_i32[_ws_Ptr_base+i];
    // Ptr, shape, variable indexes and sparsity are copied unchanged, so element i of the result
    // holds the same terms as element i of E.
    for (int i = 0; i < rs_d; ++i)    _rs_i32[_rs_Shape_base+i] = _ws_i32[_ws_Shape_base+i];

    for (int i = 0; i < rs_nnz; ++i)  _rs_i64[_rs_Nidxs_base+i] = _ws_i64[_ws_Nidxs_base+i];

    // The result uses E's Hassp flag, so sparsity is copied only when E is sparse.
    if (_rs_hassp)
      for (int i = 0; i < rs_nelem; ++i)  _rs_i64[_rs_Sp_base+i] = _ws_i64[_ws_Sp_base+i];

    // This holds only when E has at least one term.
    if (rs_codelen > 0)
      _rs_i32[_rs_Codeptr_base]=0;

    int p_c2 = 0;
    int p_cp1 = 0;
    // p_c2 walks the code arrays and p_cp1 counts finished terms; Codeptr[t+1] records where term
    // t's code ends.
    for (int i_=0;i_<_ws_nnz;++i_)
    {
      _rs_i32[_rs_Code_base+p_c2] = ExprCode.CONST;
      _rs_f64[_rs_Cconst_base+p_c2] = _ws_f64[_ws_Cof_base+i_];
      p_c2 += 1;

      // E's code is copied and followed by ADD before the parameter push and multiply, the same
      // layout ExprMulParamScalarExpr uses.
      if (_ws_ncodeatom > 0)
      {
        for (int k=_ws_i32[_ws_Codeptr_base+i_],klim=_ws_i32[_ws_Codeptr_base+i_+1];
            k<klim ; ++k)
        {
          _rs_i32[_rs_Code_base+p_c2] = _ws_i32[_ws_Code_base+k];
          _rs_f64[_rs_Cconst_base+p_c2] = _ws_f64[_ws_Cconst_base+k];
          p_c2 += 1;
        }
        _rs_i32[_rs_Code_base+p_c2] = (int)ExprOpCode.ADD;
        p_c2 += 1;
      }
      else {}

      _rs_i32[_rs_Code_base+p_c2] = (int)ExprOpCode.PARAMREF;
      _rs_f64[_rs_Cconst_base+p_c2] = idx;
      p_c2 += 1;

      _rs_i32[_rs_Code_base+p_c2] = ExprCode.MUL;
      p_c2 += 1;

      _rs_i32[_rs_Codeptr_base + p_cp1+1] = p_c2;
      p_cp1 += 1;
    }
    // Clears xs, which E.Eval was given as scratch.
    xs.Clear();
  }

  public override String ToString()
  {
    { var _tmp = (new evnerel.fusion.Utils.StringBuffer().A("ExprMulParamScalar(")).A(P.ToString()); _tmp = (_tmp).A(",").A(E.ToString()); _tmp = (_tmp).A(")"); return (_tmp).ToString(); };
  }


}
} // end of namespace evnerel.fusion
