/*
 * Abstract base for expression nodes that keeps a fixed shape and answers size and dimension
 * queries from it, while each subclass's Eval builds its result on the work stacks; the subclasses
 * shown leave their result on rs. Pick, Index and Slice only wrap this node in ExprPick or
 * ExprSlice without evaluating anything. PrintStack reads the layout rs currently exposes and
 * prints it through Debug: a ptr array mapping elements to nonzero ranges, variable indexes and
 * coefficients per nonzero, optional sparsity indexes and optional per-nonzero code.
 */
using System;
using evnerel.fusion.Utils;

namespace evnerel.fusion
{
  public abstract class BaseExpression : Expression
    {
      /// <summary>
      /// Stored as passed and not copied here; GetSize, GetND and GetDim read it directly, and
      /// GetShape returns Tools.Arraycopy of it.
      /// </summary>
      int[] Shape;
      public abstract void Eval(WorkStack rs, WorkStack ws, WorkStack xs);

      public BaseExpression(int[] shape)
      {
        Shape = shape;
      }
      public override String ToString()
      {
        return "Expression()";
      }
      /// <summary>
      /// Uses the header offsets rs currently holds, so it prints whatever expression rs last
      /// exposed.
      /// </summary>
      protected internal virtual void  PrintStack(WorkStack rs)
      {
        int[]     i   = rs.I32;
        long[]    l   = rs.I64;
        double[]  d   = rs.F64;

        int       ptr     = rs.Ptr_base;
        int       nidxs   = rs.Nidxs_base;
        int       cof     = rs.Cof_base;
        int       asp     = rs.Shape_base;
        int       codeptr = rs.Codeptr_base;
        int       code    = rs.Code_base;
        int       cconst  = rs.Cconst_base;
        int       sp      = rs.Sp_base;
        int       nelem   = rs.Nelem;
        int       nnz     = rs.Nnz;
        int       incode  = rs.Ncodeatom;
        int wd = rs.Nd;
        bool  hassp = rs.Hassp;
        Debug.O().P("### ").P(ToString()).P(" ###").Lf()
          .P("  nelem     = ").P(nelem).Lf()
          .P("  nnz       = ").P(nnz).Lf()
          .P("  hassp     = ").P(hassp).P(" / ").P(i[rs.Pi32 - wd - 4]).Lf()
          .P("  shape     = ").P(SubArray(i, asp, asp + wd)).Lf()
          .P("  ptr       = ").P(SubArray(i, ptr, ptr + nelem + 1)).Lf()
          ;

        if (rs.Hassp)
        {
          Debug.O().P("  sp        = ")
            .P(SubArray(l, sp, sp + nelem)).Lf();
        }

        // Element j owns nonzeros ptr[j] to ptr[j+1]-1, which is why ptr is printed with nelem+1
        // entries.
        for (int j = 0; j < nelem; ++j)
        {
          Debug.O().P("  row[").P(j).P("]").Lf();
          Debug.O().P("    nidx : ").P(SubArray(l, nidxs + i[ptr + j], nidxs + i[ptr + j + 1])).Lf()
            .P("    cof  : ").P(SubArray(d, cof + i[ptr + j], cof + i[ptr + j + 1])).Lf();
          // Nonzero k's code lies in code and cconst from codeptr[k] up to codeptr[k+1].
          if (incode > 0)
            for (int k = i[ptr + j], t = i[ptr + j + 1]; k < t; ++k)
            {
              Debug.O().P("      code[").P(l[nidxs + k])
               .P("] ")
               .P(SubArray(i, code + i[codeptr + k], code + i[codeptr + k + 1]))
               .P(SubArray(d, cconst + i[codeptr + k], cconst + i[codeptr + k + 1]))
                  .Lf()
                  ;
            }
        }
      }
      /// <summary>
      /// Copies a[first..last-1]; if last &lt;= first the result is empty, e.g. (5,3) gives length
      /// 0.
      /// </summary>
      private static int[] SubArray(int[] a, int first, int last)
      {
        int[] res = new int[last > first ? last - first : 0];
        for (int k = first; k < last; ++k) res[k - first] = a[k];
        return res;
      }
      private static long[] SubArray(long[] a, int first, int last)
      {
        long[] res = new long[last > first ? last - first : 0];
        for (int k = first; k < last; ++k) res[k - first] = a[k];
        return res;
      }
      private static double[] SubArray(double[] a, int first, int last)
      {
        double[] res = new double[last > first ? last - first : 0];
        for (int k = first; k < last; ++k) res[k - first] = a[k];
        return res;
      }
      public virtual Expression  Pick(int[,] indexrows)
      {
        return new ExprPick(this, indexrows);
      }
      /// <summary>
      /// Each index becomes its own one-column row, e.g. {2,5} gives {{2},{5}}, picking two entries
      /// of a one-dimensional expression.
      /// </summary>
      public virtual Expression Pick(int[] indexes)
      {
        int[,] index = new int[indexes.Length,1];
        for (int i=0;i<indexes.Length;++i) index[i,0] = indexes[i];
        return new ExprPick(this, index);
      }
      /// <summary>
      /// All coordinates go into a single row, so {2,5} selects the one element at (2,5).
      /// </summary>
      public virtual Expression Index(int[] indexes)
      {
        int[,] index = new int[1,indexes.Length];
        for (int i=0;i<indexes.Length;++i) index[0,i] = indexes[i];
        return new ExprPick(this, index);
      }
      public virtual Expression Index(int  i)
      {
        int[,] index = new int[1,1];
        index[0,0]=i;
        return new ExprPick(this, index);
      }
      public virtual Expression Slice(int[] firsta, int[] lasta)
      {
        return new ExprSlice(this, firsta, lasta);
      }
      public virtual Expression Slice(int first, int last)
      {
        return new ExprSlice(this, new int[1] { first }, new int[1] { last });
      }
      public virtual long      GetSize() { return Set.Size(Shape); }
      public virtual int       GetND() { return Shape.Length; }
      public virtual int       GetDim(int d) { return Shape[d]; }
      public virtual int[]     GetShape() { return Tools.Arraycopy(Shape); }
    }
}
