/*
 * Evaluates the wrapped expression onto rs and, when that result is sparse, rewrites only its
 * header so it reads as a dense one-dimensional list of its nelem stored elements; dense results
 * pass through unchanged.
 */
using evnerel.fusion.Utils;

namespace evnerel.fusion
{
  public class ExprCondense : BaseExpression
    {
      Expression Expr;
      public ExprCondense(Expression expr)
        : base(expr.GetShape())
      {
        Expr = expr;
      }
      public override void    Eval(WorkStack rs, WorkStack ws, WorkStack xs)
      {
        Expr.Eval(rs, ws, xs);

        rs.Peek_expr();
        if (rs.Hassp)
        {
          // The header comes off as nd, the nd dimensions, nelem, nnz and one more int, with nelem
          // int64 sparsity entries beneath; pushing 0, nnz, nelem, a single dimension nelem and
          // nd=1 rebuilds it with the nonzero data left in place.
          int nd = rs.Popi32();
          rs.Popi32(nd);
          int nelem = rs.Popi32();
          int nnz    = rs.Popi32();
          rs.Popi32();
          rs.Popi64(nelem);
          rs.Pushi32(0);
          rs.Pushi32(nnz);
          rs.Pushi32(nelem);
          rs.Pushi32(nelem);
          rs.Pushi32(1);
          rs.Peek_expr();
        }
      }
      public override string ToString()
      {
        return (new StringBuffer()).A("ExprCondense(").A(Expr.ToString()).A(")").ToString();
      }
    }
}
