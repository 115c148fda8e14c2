/*
 * Represents a model parameter array as a shape plus one model parameter index per stored element.
 * A dense parameter stores an index for every position in row-major order; a sparse one adds an
 * ascending array of linear positions that runs parallel to those indexes. Index and Slice produce
 * new parameter objects that share the same Model and pick out a subset of the indexes. They also
 * map the kept positions into the new shape. Eval writes each stored element into a work stack as
 * a one-term expression that refers to the parameter by index. The SetValue overloads translate
 * caller-shaped arrays into one value per stored index, and GetValue reads those values back from
 * the Model.
 */
using System;
using StringBuffer = evnerel.fusion.Utils.StringBuffer;
using evnerel.fusion;
namespace evnerel.fusion
{
    /// <summary>
    /// Holds no values itself; every read or write of a value goes through Model using the indexes
    /// in Nidxs.
    /// </summary>
    public class ParameterImpl : Parameter, Expression
    {
    /// <summary>
    /// Cached Set.Size of Shape, used by the one-dimensional Slice bounds check and by the scalar
    /// SetValue.
    /// </summary>
    private long Size;
    /// <summary>
    /// Model parameter indexes. For a dense parameter there is one entry per position in row-major
    /// order. For a sparse one, entry k belongs to linear position Sp[k].
    /// </summary>
    private int[] Nidxs;
    // null for dense of sparse representation index i=0,...,n-1 -> i
    private long[] Sp;
    /// <summary>
    /// Dimension lengths. An empty array makes a scalar, which is what Index returns.
    /// </summary>
    private int[] Shape;
    private Model Model;

    /// <summary>
    /// Shares all arrays with other rather than copying them and only rebinds the Model, which is
    /// what Clone relies on.
    /// </summary>
    protected internal ParameterImpl(ParameterImpl other, Model model)
    {
      Model    = model;
      Shape    = other.Shape;
      Sp       = other.Sp;
      Size     = other.Size;
      Nidxs    = other.Nidxs;
    }

    /// <summary>
    /// Copies shape and nidxs, but keeps the caller's sp array by reference. Slice and Reshape hand
    /// in arrays they do not modify afterwards.
    /// </summary>
    protected internal ParameterImpl(Model model, int[] shape, long[] sp, int[] nidxs)
    {
      Model    = model;
      Shape    = evnerel.fusion.Utils.Tools.Arraycopy(shape);
      Sp       = sp;
      Size     = Set.Size(shape);
      Nidxs    = evnerel.fusion.Utils.Tools.Arraycopy(nidxs);
    }
    public virtual Parameter Clone(Model m) { return new ParameterImpl(this, m); }

    // Printing and inspecting
    public override string ToString()
    {
        // Produces for example "Parameter((3,4),sparse)", or "Parameter(())" for a scalar.
        StringBuffer buf = new StringBuffer().A("Parameter((");
        if (Shape.Length != 0)
        {
            buf.A(Shape[0]);
            for (int i = 1; i < Shape.Length; ++i)
                buf.A(",").A(Shape[i]);
        }

        buf.A(")");
        if (Sp != null) buf.A(",sparse");
        buf.A(")");
        return buf.ToString();
    }

    // Output a subset of elements
    public virtual Expression Pick(int[,] indexrows) { throw new UnimplementedError("Not implemented"); }
    public virtual Expression Pick(int[] indexes) { throw new UnimplementedError("Not implemented"); }

    /// <summary>
    /// Returns a scalar parameter for one element. A sparse parameter whose position is not stored
    /// yields an empty sparse scalar, which has no index and no position.
    /// </summary>
    public virtual Expression Index(int[] indexes) {
        if (Shape.Length != indexes.Length) throw new DimensionError("Index has incorrect dimension");
        for (int i = 0, len = indexes.Length; i < len; ++i)
            if (indexes[i] < 0 || indexes[i] >= Shape[i]) throw new IndexError("Index out of bounds");

        if (Sp == null)
        {
            // Row-major linear position. For shape [3,4] and index [2,1], vi = 2*4 + 1 = 9, which
            // is also the position in Nidxs for a dense parameter.
            int dim  = indexes.Length;
            long vi  = indexes[0];
            for (int i = 1, len = dim; i < len; ++i)
                vi = vi * Shape[i] + indexes[i];
            return new ParameterImpl(Model, new int[]{}, null, new int[] { Nidxs[(int)vi] });
        }
        else
        {
            int dim  = indexes.Length;
            long vi = indexes[0];
            for (int i = 1, len = dim; i < len; ++i)
                vi = vi * Shape[i] + indexes[i];
            // Linear scan for the first stored position not below vi. It only finds a match if Sp
            // is ascending.
            int p = 0;
            while (p < Sp.Length && Sp[p] < vi) p++;

            if (p < Sp.Length && Sp[p] == vi)
                return new ParameterImpl(Model, new int[]{}, null, new int[]{Nidxs[p]});
            return new ParameterImpl(Model, new int[]{}, new long[]{}, new int[0]);
        }
    }
    public virtual Expression Index(int i) {
        if (Shape.Length != 1)
            throw new DimensionError("Index has incorrect dimension");
        if (i < 0 || i >= Shape[0]) throw new IndexError("Index out of bounds");
        // For a one-dimensional parameter the index itself is the linear position, so no stride
        // computation is needed.
        if (Sp == null)
            return new ParameterImpl(Model, new int[]{}, null, new int[]{Nidxs[i]});
        else
        {
            int p = 0;
            while (p < Sp.Length && Sp[p] < i) p++;
            if (p < Sp.Length && Sp[p] == i)
                return new ParameterImpl(Model, new int[]{}, null, new int[]{Nidxs[p]});
            return new ParameterImpl(Model, new int[]{}, new long[]{}, new int[0]);
        }
    }

    // Compute the value of the expression
    public virtual void Eval(WorkStack rs, WorkStack ws, WorkStack xs)
    {
        int nd    = Shape.Length;
        int numnz = Nidxs.Length;
        bool sp   = Sp != null;

        // Reserves space in rs for one nonzero term per stored element, with the sparsity pattern
        // only when Sp is set. After the call, the base offsets are read from rs.
        rs.Alloc_expr(nd,numnz,Nidxs.Length,sp,Nidxs.Length);

        int[]  i32 = rs.I32;
        long[] i64 = rs.I64;
        double[] f64 = rs.F64;

        int ptr_base    = rs.Ptr_base;
        int nidxs_base  = rs.Nidxs_base;
        int cof_base    = rs.Cof_base;
        int shape_base  = rs.Shape_base;
        int codeptr_base = rs.Codeptr_base;
        int code_base   = rs.Code_base;
        int cconst_base = rs.Cconst_base;
        int sp_base     = rs.Sp_base;


        i32[ptr_base] = 0;
        for (int i = 0; i < nd;    ++i) i32[shape_base + i] = Shape[i];
        for (int i = 0; i < numnz; ++i) i64[nidxs_base + i] = 0;
        for (int i = 0; i < numnz; ++i) f64[cof_base + i] = 0;

        // Gives each element exactly one term: term i spans entries [i, i+1).
        for (int i = 0; i < numnz+1; ++i) i32[ptr_base + i] = i;
        // Code pointers are written only when there is at least one element. Each term has a
        // single instruction.
        if (numnz > 0)
            for (int i = 0; i < numnz+1; ++i) i32[codeptr_base + i] = i;

        // Copies the stored positions so the result keeps the same sparsity pattern as this
        // parameter.
        if (sp)
            for (int i = 0; i < numnz; ++i) i64[sp_base + i] = Sp[i];

        for (int i = 0; i < numnz; ++i)
        {
            // Each term's code is the single PARAMREF with the parameter's model index as its
            // constant, so the value is looked up at evaluation time rather than stored here.
            i32[code_base + i] = (int)ExprOpCode.PARAMREF;
            f64[cconst_base + i] = Nidxs[i];
        }
    }

    /// <summary>
    /// Writes Nidxs.Length positions starting at dest[offset], so the caller must size dest
    /// accordingly. A dense parameter yields the identity positions 0,1,2,...
    /// </summary>
    public virtual void GetSp(long[] dest, int offset)
    {
        if (Sp != null)
            for (int i = 0, len = Sp.Length; i < len; ++i)
                dest[i + offset] = Sp[i];
        else
            for (int i = 0, len = Nidxs.Length; i < len; ++i)
                dest[i + offset] = i;
    }
    public virtual bool IsSparse() { return Sp != null; }

    /// <summary>
    /// Each dimension must satisfy 0 &lt;= astart[j] &lt; astop[j] &lt;= Shape[j], so an empty
    /// slice is rejected.
    /// </summary>
    public virtual Parameter Slice(int[] astart, int[] astop)
    {
        if (astart.Length != astop.Length || astart.Length != Shape.Length)
            throw new DimensionError("Invalid index dimension");

        int nd = astart.Length;
        for (int j = 0; j < nd; ++j)
            if (astart[j] < 0 || astart[j] >= astop[j] || astop[j] > Shape[j]) throw new IndexError("Invalid index");

        // Pre-calculate multi-dimensional weights for a C-style ordered array
        long[] w = new long[nd];
        // Row-major strides. Shape [3,4,5] gives w = [20,5,1].
        w[nd - 1] = 1;
        for (int j = 1; j < nd; ++j) w[nd - j - 1] = w[nd - j] * Shape[nd - j];

        // Temp storage for multi-dimensional address of every matching index
        int[] ii = new int[nd];

        // Calculate new shape
        int[] shape = new int[nd];
        for (int j = 0; j < nd; ++j) shape[j] = astop[j] - astart[j];

        if (Sp == null)
        {
            // Sliced parameter is dense, so result will be dense as well

            int size = 1;
            for (int j = 0; j < nd; ++j) size *= shape[j];

            int[] nidxs_ = new int[size];
            // Visits every dense element in row-major order and keeps those inside the box.
            // Because of that order, kept indexes land in the row-major order of the new shape.
            // Example: shape [3,4] sliced by [1,1]..[3,3] keeps positions 5, 6, 9 and 10.
            for (int z=0, i = 0, numnz = Nidxs.Length; i < numnz; ++i)
            {
                for (int j = 0; j < nd; ++j)
                    ii[j] = (int)(i / w[j] % Shape[j]);

                bool low = true, high = true;
                for (int j = 0; j < nd; ++j)
                {
                    low &= (astart[j] <= ii[j]);
                    high &= (ii[j] < astop[j]);
                }

                if (low && high)
                {
                    nidxs_[z] = Nidxs[i];
                    ++z;
                }
            }
            return new ParameterImpl(Model, shape, null, nidxs_);
        }
        else
        {
            // Sliced parameter is sparse, count non-zeros first
            int numnz = 0;
            // First pass only counts the stored entries inside the box, so the result arrays can
            // be allocated at exact size.
            for (int i = 0, len = Nidxs.Length; i < len; ++i)
            {
                for (int j = 0; j < nd; ++j)
                    ii[j] = (int)(Sp[i] / w[j] % Shape[j]);

                bool low = true, high = true;
                for (int j = 0; j < nd; ++j)
                {
                    low &= (astart[j] <= ii[j]);
                    high &= (ii[j] < astop[j]);
                }

                if (low && high) numnz++;
            }

            int[] nidxs_ = new int[numnz];
            long[] sp_ = new long[numnz];


            // Calculate new weights
            long[] w_ = new long[nd];
            w_[nd - 1] = 1;
            // Strides of the sliced shape, used to renumber the kept positions relative to astart.
            for (int j = 1; j < nd; ++j) w_[nd - j - 1] = w_[nd - j] * shape[nd - j];

            // Second pass repeats the box test and fills the arrays in the same order as Sp, so
            // the new positions stay ascending.
            for (int z = 0,i = 0, len = Nidxs.Length; i < len; ++i)
            {
                for (int j = 0; j < nd; ++j)
                    ii[j] = (int)(Sp[i] / w[j] % Shape[j]);

                bool low = true, high = true;
                for (int j = 0; j < nd; ++j)
                {
                    low &= (astart[j] <= ii[j]);
                    high &= (ii[j] < astop[j]);
                }

                if (low && high)
                {
                    long v = 0;
                    for (int j = 0; j < nd; ++j)
                    {
                        // Shifts each coordinate by astart and applies the new strides. Position 6
                        // in shape [3,4] is (1,2). With astart [1,1] and new shape [2,2] that
                        // becomes (0,1), which is position 1.
                        v += (ii[j] - astart[j]) * w_[j];
                    }
                    sp_[z] = v;
                    nidxs_[z] = Nidxs[i];
                    ++z;
                }
            }

            return new ParameterImpl(Model, shape, sp_, nidxs_);
        }
    }
    Expression Expression.Slice(int[] firsta, int[] lasta)            { return Slice(firsta, lasta); }
    /// <summary>
    /// One-dimensional slice over [start, stop) that requires 0 &lt;= start &lt; stop &lt;= Size.
    /// </summary>
    public virtual Parameter Slice(int start, int stop)
    {
        if (Shape.Length != 1)
            throw new DimensionError("Invalid index dimension");
        if (start < 0 || start >= stop || stop > Size)
            throw new IndexError("Invalid index");

        if (Sp == null)
        {
            int[] shape = new int[] { stop - start };
            int[] nidxs_;
            {
                int count = (stop) - (start);
                int[] sliced = new int[(count > (0)) ? count : (0)];
                for (int k = 0; k < count; ++k)
                {
                    sliced[k] = Nidxs[((start) + (k))];
                }
                nidxs_ = sliced;
            }
            return new ParameterImpl(Model, shape, null, nidxs_);
        }
        else
        {
            // Counts the stored positions in range before filling, as the multi-dimensional sparse
            // slice does.
            int numnz = 0;
            for (int i = 0, len = Sp.Length; i < len; ++i)
                if (start <= Sp[i] && Sp[i] < stop)
                    numnz++;

            int[] nidxs_ = new int[numnz];
            long[] sp_ = new long[numnz];
            for (int t=0,k = 0, len = Sp.Length; k < len; ++k)
            {
                if (start <= Sp[k] && Sp[k] < stop)
                {
                    nidxs_[t] = Nidxs[k];
                    // Shifts positions to the slice origin. Sp = [1,4,7] sliced by [3,8) gives
                    // positions [1,4] with indexes from entries 1 and 2.
                    sp_[t] = Sp[k] - start;
                    ++t;
                }
            }
            return new ParameterImpl(Model, new int[] { stop - start }, sp_, nidxs_);
        }
    }
    Expression Expression.Slice(int first, int last)                  { return Slice(first, last); }

    /// <summary>
    /// Only the total size is checked. The same row-major linear positions and indexes are
    /// reinterpreted under the new shape, so no element moves.
    /// </summary>
    public virtual Parameter Reshape(int[] dims)
    {
        if (Set.Size(dims) != Set.Size(Shape))
            throw new DimensionError("Incompatible shape for resize");
        return new ParameterImpl(Model, dims, Sp, Nidxs);
    }
    public virtual Expression AsExpr()           { return new ExprParameter(this); }

    public virtual long    GetSize()             { return Set.Size(Shape); }
    public virtual int     GetNumNonzero()       { return Nidxs.Length; }
    public virtual int     GetND()               { return Shape.Length; }
    /// <summary>
    /// Returns a copy, so callers cannot change this parameter's shape.
    /// </summary>
    public virtual int[]   GetShape()            { return evnerel.fusion.Utils.Tools.Arraycopy(Shape); }
    public virtual int     GetDim(int i)         { return Shape[i]; }

    public virtual void GetAllIndexes(int[] dst, int ofs)
    {
        for (int i = 0, len = Nidxs.Length; i < len; ++i)
            dst[ofs + i] = Nidxs[i];
    }
    public virtual int GetIndex(int i)           { return Nidxs[i]; }
    /// <summary>
    /// One value per stored index, in the order of Nidxs.
    /// </summary>
    public virtual double[] GetValue()           { return Model.GetParameterValue(Nidxs); }

    public virtual void SetValue(double[,] values2)
    {
            // Accepts only a two-dimensional parameter with values2 of exactly Shape[0] by
            // Shape[1].
            if (GetND() != 2 || values2.GetLength(0) != Shape[0] || values2.GetLength(1) != Shape[1])
                throw new LengthError("Mismatching value shape");

            if (Sp == null)
            {
                // Flattens the values row-major so they line up with the dense Nidxs order.
                double[] flat = new double[(Shape[1])* (Shape[0])];
                for (var i=0; i<Shape[0]; ++i)
                    for (var j=0; j<Shape[1]; ++j)
                        flat[i* Shape[1]+j] = values2[i,j];
                Model.SetParameterValue(Nidxs, flat);
            }
            else
            {
                double[] values = new double[Sp.Length];
                // Picks only stored positions. For shape [3,4], position 9 reads values2[2,1], and
                // all other entries are ignored.
                for (int i=0, len = Sp.Length; i < len; ++i)
                    values[i] = values2[Sp[i]/ Shape[1], Sp[i] % Shape[1]];
                Model.SetParameterValue(Nidxs, values);
            }
    }
    public virtual void SetValue(double[] values)
    {
        if (Sp == null)
        {
            // A dense parameter takes one value per element, already in row-major order.
            if (values.Length != Nidxs.Length)
                throw new LengthError("Length of value array is incorrect");
            Model.SetParameterValue(Nidxs, values);
        }
        else
        {
            // A sparse parameter takes a full-size row-major array, and only the entries at the
            // stored positions are passed on.
            if (values.Length != GetSize())
                throw new LengthError("Length of value array is incorrect");
            double[] picked = new double[Nidxs.Length];
            for (int i=0, len = Nidxs.Length; i < len; ++i)
                picked[i] = values[Sp[i]];
            Model.SetParameterValue(Nidxs, picked);
        }
    }
    public virtual void SetValue(double value)
    {
        // Builds an array of Size copies of value and passes it along with Nidxs to
        // Model.SetParameterValue.
        double[] filled = new double[Size];
        for (long i = 0, len = Size; i < len; ++i)
            filled[i] = value;
        Model.SetParameterValue(Nidxs, filled);
    }

    public virtual Model GetModel() { return Model; }

}
}
