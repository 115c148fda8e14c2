namespace evnerel.fusion
{
  /// <summary>
  /// An affine expression of some shape. Eval pushes exactly one evaluated expression on rs,
  /// using ws and xs as scratch.
  /// </summary>
  public interface Expression
  {
    void Eval(WorkStack rs, WorkStack ws, WorkStack xs);
    long GetSize();
    int GetND();
    int GetDim(int d);
    int[] GetShape();
    Expression Slice(int[] firsta, int[] lasta);
    Expression Slice(int first, int last);
    Expression Pick(int[] indexes);
    Expression Pick(int[,] indexrows);
    Expression Index(int[] indexes);
    Expression Index(int i);
  }
}
