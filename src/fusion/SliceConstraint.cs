/*
 * A plain slice constraint, built from a model, a shape and native indexes, or copied from another
 * slice within that slice's own model; ToString prints only a fixed label.
 */
using evnerel.fusion.Utils;
namespace evnerel.fusion
{
    /// <summary>
    /// Sliced version of the constraint matrix class.
    /// </summary>
    public class SliceConstraint : Constraint
    {
        protected internal SliceConstraint(SliceConstraint c) : base(c, c.GetModel())
        {

        }
        protected internal SliceConstraint(Model model, int[] shape, int[] nativeidxs) : base(model, shape, nativeidxs)
        {

        }

        public override string ToString()
        {
            StringBuffer buf = new StringBuffer();
            buf.A("SliceConstraint()");
            return buf.ToString();
        }
    }
}
