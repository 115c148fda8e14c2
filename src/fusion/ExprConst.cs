/*
 * Holds a constant array, either dense or with an explicit list of positions sorted ascending. On
 * Eval it writes the array to rs as an expression with at most one term per element and no code
 * atoms.
 */
namespace evnerel.fusion
{
  public sealed class ExprConst : BaseExpression
  {
    private long[] Sparsity;
    private double[] Bfix;

    
    public ExprConst(int[] shape, long[] sparsity, double[] bfix) : base(shape)
    {
      Bfix = evnerel.fusion.Utils.Tools.Arraycopy(bfix);
      Sparsity = sparsity != null ? evnerel.fusion.Utils.Tools.Arraycopy(sparsity) : null;

      Validate(shape, bfix, sparsity);
      // Sparse expressions list their positions in ascending order.
      if (Sparsity != null) System.Array.Sort(Sparsity, Bfix);

    }

    /// <summary>
    /// Fills every listed position, or every position of the shape when sparsity is null, with the
    /// same value. For example, shape {2,3} with null sparsity gives six copies.
    /// </summary>
    public ExprConst(int[] shape, long[] sparsity, double bfix) : base(shape)
    {
      long m = sparsity == null ? Set.Size(shape) : sparsity.LongLength;
      double[] values = new double[m > 0 ? m : 0];
      for (long i = 0; i < m; ++i)
        values[i] = bfix;
      Bfix = values;

      Sparsity = sparsity != null ? evnerel.fusion.Utils.Tools.Arraycopy(sparsity) : null;

      Validate(shape, Bfix, sparsity);
      // All values are equal, so sorting the positions alone keeps positions and values
      // consistent.
      if (Sparsity != null) System.Array.Sort(Sparsity);
    }

    public override void Eval(WorkStack rs, WorkStack ws, WorkStack xs)
    {
      int [] shape = GetShape();
      int nd = shape.Length;
      int nnz = 0;
      // A value counts as nonzero unless it is both <= 0 and >= 0. NaN therefore becomes a term,
      // while zeros give empty elements.
      for (int i = 0; i < Bfix.Length; ++i) if (!(Bfix[i] <= 0.0 && Bfix[i] >= 0.0)) nnz++;
      int nelem = Bfix.Length;
      // A sparsity list with as many entries as the shape has positions is written as dense.
      bool hassp = Sparsity != null && Sparsity.Length < Set.Size(shape);

      rs.Alloc_expr(nd, nelem, nnz, hassp, 0);

      int rs_shape_base = rs.Shape_base;
      int rs_ptr_base = rs.Ptr_base;
      int rs_sp_base = rs.Sp_base;
      int rs_nidxs_base = rs.Nidxs_base;
      int rs_cof_base = rs.Cof_base;
      int[] rs_i32 = rs.I32;
      long[] rs_i64 = rs.I64;
      double[] rs_f64 = rs.F64;

      // Initialize
      for (int i = 0; i < nd; ++i) rs_i32[rs_shape_base + i] = shape[i];
      int nnz_count = 0;
      rs_i32[rs_ptr_base + 0] = 0;
      if (hassp)
        for (int i = 0; i < nelem; ++i) rs_i64[rs_sp_base + i] = Sparsity[i];
      
      for (int i = 0; i < nelem; ++i)
      {
        if (!(Bfix[i] <= 0.0 && Bfix[i] >= 0.0))
        {
          // Each nonzero value becomes one term with index 0 and the value as its coefficient.
          rs_i64[rs_nidxs_base + nnz_count] = 0;
          rs_f64[rs_cof_base + nnz_count] = Bfix[i];
          nnz_count++;
        }
        rs_i32[rs_ptr_base + i + 1] = nnz_count;
      }
    }

    private static void Validate(int[] shape, double[] bfix, long[] sparsity)
    {
      // With sparsity, the lengths must match and every position must lie in 0..size-1. Without
      // it, the value count must equal the shape size.
      long numelm = Set.Size(shape);
      if (sparsity != null)
      {
        if (!(sparsity.LongLength == bfix.LongLength))
          throw new LengthError("Mismatching data lengths");
        bool outofbounds = false;
        for (long i = 0; i < sparsity.LongLength; ++i)
          outofbounds = outofbounds || (sparsity[i] < 0 || !(sparsity[i] < numelm));
        if (outofbounds)
          throw new IndexError("Invalid sparsity index");
      }
      else
      {
        if (!(bfix.LongLength == numelm))
          throw new LengthError("Mismatching data length");
      }
    }

    override public string ToString()
    {
      return "ExprConst()";
    }
  }
}
