/*
 * Wraps a constraint built from linear combinations of PSD variables: the constructor passes the
 * shape, native indexes and conid straight to the base class and also keeps them, with the slack
 * indexes and cone dimension, in its own fields. Clone rebinds an instance to another model
 * through the copy constructor, sharing the arrays.
 */
using evnerel.fusion.Utils;

namespace evnerel.fusion
{
    /// <summary>
    /// Wrapper class representing a constraint formed by constant linear combinations of PSD variables.
    /// </summary>
    public class LinearPSDConstraint : ModelConstraint
    {
        private int[] Shape;
        private int Conedim;
        private long[] Slackidxs;
        private int[] Nativeidxs;
        private int Conid;

        protected internal LinearPSDConstraint(LinearPSDConstraint c, Model m) : base(c, m)
        {
            Conid = c.Conid;
            Slackidxs = c.Slackidxs;
            Nativeidxs = c.Nativeidxs;
            Conedim = c.Conedim;
            Shape = c.Shape;
        }

        protected internal LinearPSDConstraint(Model model, string name, int conid, int[] shape, int conedim, int[] nativeidxs, long[] slackidxs) :
            base(model, name, shape, nativeidxs, conid)
        {
            Conid = conid;
            Slackidxs = slackidxs;
            Nativeidxs = nativeidxs;
            Conedim = conedim;
            Shape = shape;
        }

        protected internal virtual void DomainToString(long i, StringBuffer sb)
        {
            // For a key of {1,2} and a Shape of {3,3} this writes " : element (1,2) in a positive
            // semi-definite cone of size (3,3)"; the shape loop runs for as many entries as the
            // key has.
            int[] k = Set.Idxtokey(Shape, i);
            sb.A(" : element (").A(k[0]);
            for (int j = 1; j < k.Length; ++j)
                sb.A(",").A(k[j]);
            sb.A(") in a positive semi-definite cone of size (")
              .A(Shape[0]);
            for (int j = 1; j < k.Length; ++j)
                sb.A(",").A(Shape[j]);
            sb.A(")");
        }

        protected internal override ModelConstraint Clone(Model m)
        {
            return new LinearPSDConstraint(this, m);
        }
    }
}
