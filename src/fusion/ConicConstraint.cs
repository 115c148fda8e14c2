/*
 * Wraps a conic constraint: the main constructor gives the base class a negated copy of the native
 * indexes and the identifier -1 - conid, while its own fields keep the unmodified indexes, shape,
 * domain and name. The copy constructor and Clone rebind an instance to another model, and both
 * instances then share the same array references.
 */
using evnerel.fusion.Utils;

namespace evnerel.fusion
{
    /// <summary>
    /// Wrapper class representing a conic constraint.
    /// </summary>
    public class ConicConstraint : ModelConstraint
    {

        string[][] Indexnames;
        int[] Nativeidxs;
        bool Names_flushed;

        string Name;
        int[] Shape;
        ConeDomain Dom;
        int Conid;

        protected internal ConicConstraint(ConicConstraint c, Model m) : base(c, m)
        {
            Dom = c.Dom;
            Conid = c.Conid;
            Shape = c.Shape;
            Name = c.Name;
            Nativeidxs = c.Nativeidxs;
            Names_flushed = c.Names_flushed;
            Indexnames = c.Indexnames;
        }

        /// <summary>
        /// The base receives -1 - conid, so conid 0 becomes -1 and conid 4 becomes -5; any
        /// non-negative conid yields a negative value.
        /// </summary>
        protected internal ConicConstraint(Model model, string name, ConeDomain dom, int[] shape, int conid, int[] nativeidxs,
            string[][] indexnames)
            : base(model, name, shape, RangeFill_(model, name, dom, shape, conid, nativeidxs, indexnames), -1 - conid)
        {
            Dom = dom;
            Shape = shape;
            Name = name;
            Nativeidxs = nativeidxs;
            Indexnames = indexnames;
            Conid = conid;
            Names_flushed = false;
        }

        public override string ToString()
        {
            StringBuffer buf = new StringBuffer();
            buf.A("ConicConstraint('").A(Name).A("')");
            return buf.ToString();
        }

        protected internal virtual void DomainToString(long i, StringBuffer sb)
        {
            throw new UnimplementedError("ConicConstraint.domainToString");
        }

        protected internal override ModelConstraint Clone(Model m)
        {
            return new ConicConstraint(this, m);
        }

        private static int[] RangeFill_(Model model, string name, ConeDomain dom, int[] shape, int conid, int[] nativeidxs,
            string[][] indexnames)
        {
            int k = 0;
            int[] negidxs = new int[nativeidxs.Length - 0];

            // Each native index p maps to -1 - p, so {0, 3} becomes {-1, -4}; k and p advance
            // together, so the output keeps the input's length and order.
            for (int p = 0; p < nativeidxs.Length; ++p, ++k)
            {
                negidxs[k] = -1 - nativeidxs[p];
            }
            return negidxs;
        }
    }

}
