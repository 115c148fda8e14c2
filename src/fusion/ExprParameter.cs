/*
 * Wraps a parameter P as an expression with the same shape. Eval hands the rs, ws and xs stacks
 * straight to P.Eval, and slicing slices P and wraps the result again.
 */
using evnerel.fusion.Utils;
namespace evnerel.fusion
{
using System;

/// <summary>
/// Represents an expression consisting of a single parameter.
/// </summary>
public sealed class ExprParameter: BaseExpression
{
  private Parameter P;

  public  ExprParameter(Parameter p)
      : base(p.GetShape())
  {
    this.P = p;
  }

  public override void Eval(WorkStack  rs,
                            WorkStack  ws,
                            WorkStack  xs)
  {
    // The wrapper adds no work of its own; P writes its result directly onto rs.
    P.Eval(rs,ws,xs);
  }

  public override Expression Slice(int[] start, int[] stop)
  {
    return new ExprParameter(P.Slice(start,stop));
  }

  public override Expression Slice(int start, int stop)
  {
    return new ExprParameter(P.Slice(start,stop));
  }

  public override String ToString()
  {
    { var _tmp = (new evnerel.fusion.Utils.StringBuffer().A("ExprParameter(")).A(P.ToString()); _tmp = (_tmp).A(")"); return (_tmp).ToString(); };
  }
}

} // end of namespace evnerel.fusion
