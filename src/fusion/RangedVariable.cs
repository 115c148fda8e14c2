/*
 * Model variable bounded on both sides. Its int native indexes are widened to long for
 * ModelVariable. The local table, shape and sparsity let it build BoundInterfaceVariable views of
 * a single bound side, whose duals come from the inherited Dual_lu, just like Dual_l and Dual_u
 * here.
 */
using evnerel.fusion;
using evnerel.fusion.Utils;

namespace evnerel.fusion
{
    public class RangedVariable : ModelVariable
    {
        int[] Shape;
        string Name;

        /// <summary>
        /// Table of native indexes.
        /// </summary>
        int[] Nativeidxs;

        /// <summary>
        /// Set to NULL if the variables is non-sparse
        /// </summary>
        long[] Sparsity;

        bool Names_flushed;

        /// <summary>
        /// Clone constructor: keeps the source's arrays and flag and binds only the new model
        /// through the base.
        /// </summary>
        RangedVariable(RangedVariable v, Model m)
            : base(v, m)
        {
            this.Name = v.Name;
            this.Nativeidxs = v.Nativeidxs;
            this.Sparsity = v.Sparsity;
            this.Names_flushed = v.Names_flushed;
            this.Shape = v.Shape;
        }
        protected internal RangedVariable(Model model, string name, long varid, int[] shape, long[] sparsity, int[] nativeidxs)
            : base(model, name, shape, varid, sparsity, GlobalNativeIndexes(nativeidxs))
        {
            this.Nativeidxs = nativeidxs;
            this.Sparsity = sparsity;
            this.Name = name;

            this.Shape = shape;
            this.Names_flushed = false;
        }
        public virtual StringBuffer ElementDesc(long index, StringBuffer sb)
        {
            ElementName(index, sb);
            sb.A(" : in range");
            return sb;
        }
        protected internal override void FlushNames()
        {
        }

        /// <summary>
        /// Writes upperbound duals into the array baseptr[offset...]
        /// </summary>
        protected internal virtual void Dual_u(int offset, double[] target)
        {
            // false selects the upper side. Dual_l passes true, the same flag LowerBoundVar hands
            // to BoundInterfaceVariable.
            Dual_lu(offset, target, false);
        }

        /// <summary>
        /// Writes lowerbound duals into the array baseptr[offset...]
        /// </summary>
        protected internal virtual void Dual_l(int offset, double[] target)
        {
            Dual_lu(offset, target, true);
        }
        public virtual BoundInterfaceVariable UpperBoundVar()
        {
            Model m = GetModel();
            // Widens the native indexes to long. The result shares this variable's Shape and
            // Sparsity arrays, so a null Sparsity carries over unchanged.
            int sz = Nativeidxs.Length;long[] a = new long[(sz > 0 ? (sz) - 0 : 0)];{int i = 0;for (int r = 0; r < sz; i++, r++){ a[i] = Nativeidxs[r]; }};
            // false marks the upper side, so the returned variable's Dual reads upper-bound duals.
            return new BoundInterfaceVariable(m, Shape, Sparsity, a, false);
        }
        public virtual BoundInterfaceVariable LowerBoundVar()
        {
            Model m = GetModel();
            int sz = Nativeidxs.Length;long[] a = new long[(sz > 0 ? (sz) - 0 : 0)];{int i = 0;for (int r = 0; r < sz; i++, r++){ a[i] = Nativeidxs[r]; }};
            // Same as UpperBoundVar apart from the true flag. Both views refer to the same native
            // indexes and differ only in which dual they read.
            return new BoundInterfaceVariable(m, Shape, Sparsity, a, true);
        }
        protected internal override ModelVariable Clone(Model m)
        {
            return new RangedVariable(this, m);
        }

        private static long[] GlobalNativeIndexes(int[] nativeidxs)
        {
            long[] val = new long[nativeidxs.Length];
            for (int i = 0, sz = nativeidxs.Length; i < sz; ++i)
                val[i] = nativeidxs[i];
            return val;
        }
    }
}
