/*
 * Turns a variable into an expression where each instantiated entry of X is one element holding
 * one nonzero with coefficient 1.0, with X.Inst writing the variable indexes and, when needed, the
 * sparsity pattern.
 */
using evnerel.fusion.Utils;

namespace evnerel.fusion
{
  public class ExprFromVar : BaseExpression
    {
      Variable X;
      public ExprFromVar(Variable x)
        : base(x.GetShape())
      {
        X = x;
      }
      public override void    Eval(WorkStack rs, WorkStack ws, WorkStack xs)
      {
        int[] shape = GetShape();
        long  nelem = Set.Size(shape);
        int   ninst = X.NumInst();
        int   nd    = shape.Length;
        int   nnz   = ninst;
        // Sparse storage is used only when X instantiates fewer entries than the shape holds; e.g.
        // shape (2,3) gives nelem 6, so ninst 4 makes hassp true with four stored elements.
        bool  hassp = nelem > ninst;
        rs.Alloc_expr(nd, ninst, nnz, hassp);

        int   rptr    = rs.Ptr_base;
        int   rnidxs  = rs.Nidxs_base;
        int   rsp     = rs.Sp_base;
        int   rcof    = rs.Cof_base;
        int   rshape    = rs.Shape_base;
        int[]    ri = rs.I32;
        long[]   rl = rs.I64;
        double[] rd = rs.F64;

        for (int i = 0, t = shape.Length; i < t; ++i)
          ri[rshape + i] = shape[i];
        // ptr runs 0..ninst, so element i owns exactly nonzero i.
        for (int i = 0, t = ninst + 1; i < t; ++i)
          ri[rptr + i] = i;
        for (int i = 0, t = nnz; i < t; ++i)
          rd[rcof + i] = 1.0;

        if (hassp)
          X.Inst(rsp, rl, rnidxs, rl);
        else
          X.Inst(rnidxs, rl);

      }
      public override string ToString()
      {
        return (new StringBuffer()).A("Expr(").A(X.ToString()).A(")").ToString();
      }
    }
}
