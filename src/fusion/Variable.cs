namespace evnerel.fusion
{
  /// <summary>
  /// A variable, or a view of variables, belonging to a model.
  /// </summary>
  public interface Variable : Expression
  {
    Model GetModel();
    Expression AsExpr();
    int NumInst();
    /// <summary>
    /// Writes the sparsity from sparsity[spoffset] and the native indexes from
    /// basevar_nativeidxs[nioffset]; returns the number of stored elements.
    /// </summary>
    int Inst(int spoffset, long[] sparsity, int nioffset, long[] basevar_nativeidxs);
    void Inst(int offset, long[] nindex);
    Variable Reshape(int[] shape);
    // What a model's user reaches through a variable.
    double[] Level();
    double[] Dual();
    void SetLevel(double[] v);
    void MakeInteger();
    void MakeContinuous();
    void Remove();
    Variable Transpose();
    Variable Diag();
    Variable Tril();
    Variable FromTril(int d);
    new Variable Index(int index);
    new Variable Index(int[] index);
    new Variable Pick(int[] idxs);
    new Variable Pick(int[,] midxs);
    new Variable Slice(int first, int last);
    new Variable Slice(int[] first, int[] last);
  }
}
