namespace evnerel.fusion
{
  /// <summary>
  /// A parameter, or a view of parameters, belonging to a model. Each stored entry refers to a
  /// model-level parameter index.
  /// </summary>
  public interface Parameter : Expression
  {
    Model GetModel();
    new Parameter Slice(int[] astart, int[] astop);
    new Parameter Slice(int start, int stop);
    Parameter Reshape(int[] dims);
    int GetNumNonzero();
    /// <summary>Writes the row-major position of each stored entry from dest[offset].</summary>
    void GetSp(long[] dest, int offset);
    /// <summary>Writes the model parameter index of each stored entry from dst[ofs].</summary>
    void GetAllIndexes(int[] dst, int ofs);
    int GetIndex(int i);
  }
}
