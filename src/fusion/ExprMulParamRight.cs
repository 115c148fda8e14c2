using evnerel.fusion.Utils;
namespace evnerel.fusion
{
  /// <summary>
  /// Matrix product E*P of a two-dimensional expression E (m-by-k) and a two-dimensional
  /// Parameter P (k-by-n); the result is m-by-n. Evaluated by ExprMulParamLeft.Eval_product.
  /// </summary>
  public sealed class ExprMulParamRight : BaseExpression
  {
    private Expression E;
    private Parameter P;

    public ExprMulParamRight(Expression e, Parameter p) : base(new int[] { e.GetDim(0), p.GetDim(1) })
    {
      E = e; P = p;
      if (p.GetND() != 2 || e.GetND() != 2 || e.GetDim(1) != p.GetDim(0))
        throw new DimensionError("Invalid operand dimensions for multiplication");
    }

    public override void Eval(WorkStack rs, WorkStack ws, WorkStack xs)
    {
      ExprMulParamLeft.Eval_product(false, P, E, rs, ws, xs);
    }

    public override string ToString()
    {
      return new StringBuffer().A("ExprMulParamRight(").A(E.ToString()).A(",").A(P.ToString()).A(")").ToString();
    }
  }
}
