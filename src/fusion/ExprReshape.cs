/*
 * Reshapes an expression to another shape of equal total size by evaluating the inner expression
 * onto rs and swapping only the dimension part of its header, so elements, nonzeros and any
 * sparsity stay unchanged.
 */
using evnerel.fusion.Utils;

namespace evnerel.fusion
{
  public sealed class ExprReshape : BaseExpression
    {
      Expression E;
      public ExprReshape(int[] shape, Expression e)
            : base(Tools.Arraycopy(shape))
      {
        long esz = e.GetSize();
        // Sizes must match exactly: (3,4) to (2,6) works since both hold 12, while (3,4) to (5)
        // throws LengthError.
        if (Set.Size(shape) != e.GetSize())
          throw new LengthError("Cannot reshape to mismatching shape");
        E = e;
      }
      public override void    Eval(WorkStack rs, WorkStack ws, WorkStack xs)
      {
        int[] shape = GetShape();

        E.Eval(rs, ws, xs);

        rs.Peek_expr();
        // The header top is nd followed by nd dimensions; popping those and pushing the new
        // dimensions and then the new nd leaves everything beneath untouched.
        int d = rs.Popi32();
        long sz = 1;
        for (int i = 0, t = d; i < t; ++i)
          sz *= rs.Popi32();

        if (sz != GetSize())                /* This should not happen */
          throw new DimensionError("The two shapes have different sizes");
        for (int i = 0, t = shape.Length; i < t; ++i)
          rs.Pushi32(shape[i]);
        rs.Pushi32(shape.Length);
      }
      public override string ToString()
      {
        StringBuffer sb = new StringBuffer();
        sb.A("ExprReshape((");
        if (GetND() > 0)
        {
          sb.A(GetDim(0));
          for (int i = 1, t = GetND(); i < t; ++i) sb.A(",").A(GetDim(i));
        }
        sb.A("),").A(E.ToString()).A(")");
        return sb.ToString();
      }
    }
}
