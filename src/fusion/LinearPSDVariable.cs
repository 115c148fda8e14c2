/*
 * Model variable for elements of a positive semidefinite cone. Its native indexes are re-encoded
 * as negative numbers before they reach ModelVariable, while the unencoded table is kept locally.
 * Clone shares every field under a new model binding. Elements cannot be made integer, and the
 * continuous request does nothing.
 */
using evnerel.fusion.Utils;
namespace evnerel.fusion
{
    /// <summary>
    /// Variable whose elements belong to a positive semidefinite cone.
    /// </summary>
    public class LinearPSDVariable : ModelVariable
    {
        int[] Shape;
        string Name;
        int Varid;
        int Conedim;

        /// <summary>
        /// Table of native indexes.
        /// </summary>
        long[] Nativeidxs;

        LinearPSDVariable(LinearPSDVariable v, Model m)
            : base(v, m)
        {
            this.Conedim = v.Conedim;
            this.Varid = v.Varid;
            this.Name = v.Name;
            this.Shape = v.Shape;
            this.Nativeidxs = v.Nativeidxs;
        }


        protected internal LinearPSDVariable(Model model, string name, int varid,
      int[] shape, int conedim,
      long[] nativeidxs)
            : base(model, name, shape, varid, null, GlobalNativeIndexes(nativeidxs))
        {
            this.Name = name;
            this.Conedim = conedim;
            this.Varid = varid;
            this.Shape = shape;
            this.Nativeidxs = nativeidxs;
        }
        protected internal override void FlushNames()
        {
        }
        public override string ToString()
        {
            StringBuffer sb = new StringBuffer();

            sb.A("PSDVariable(");
            if (Name.Length > 0)
                sb.A("'").A(Name).A("',");

            sb.A(Shape[0]);
            for (int i = 1, rank = Shape.Length; i < rank; ++i)
                sb.A(",").A(Shape[i]);
            sb.A(")");
            return sb.ToString();
        }
        /// <summary>
        /// Accepted and ignored for any index set.
        /// </summary>
        public virtual void Make_continuous(long[] idxs)
        {
        }
        public virtual void Make_integer(long[] idxs)
        {
            // Refused for any index set, including an empty one.
            throw new UnimplementedError("Cannot make PSDVariable elements integer");
        }

        protected internal override ModelVariable Clone(Model m)
        {
            return new LinearPSDVariable(this, m);
        }

        private static long[] GlobalNativeIndexes(long[] nativeidxs)
        {
            // Maps each index x to -(x+1), so 0 becomes -1 and 7 becomes -8. Every nonnegative
            // index turns negative, and applying -(y+1) again restores it.
            int sz = nativeidxs.Length; long[] p = new long[(sz > 0 ? (sz) - 0 : 0)]; { int i = 0; for (int r = 0; r < sz; i++, r++) { p[i] = -(nativeidxs[r] + 1); } };
            return p;
        }
    }
}
