using System;
using evnerel.fusion.Utils;
namespace evnerel.fusion
{
    /// <summary>
    /// Range constraint type.
    /// </summary>
    public class RangedConstraint : ModelConstraint
    {
        private int[] Nativeidxs;
        private int[] Shape;

        protected internal RangedConstraint(RangedConstraint c, Model m) : base(c, m)
        {
            Shape = c.Shape;
            Nativeidxs = c.Nativeidxs;
        }

        protected internal RangedConstraint(Model model, string name, int[] shape, int[] nativeidxs, int conid)
            : base(model, name, shape, nativeidxs, conid)
        {
            Shape = shape;
            Nativeidxs = nativeidxs;
        }

        /// <summary>
        /// Access the upper bound of this ranged constraint as a constraint object.
        /// </summary>
        /// <returns>The constraint object representing upper bounds of this ranged constraint.</returns>
        public virtual BoundInterfaceConstraint UpperBoundCon()
        {
            // Both bound views share this constraint's native indexes; only the side flag differs.
            return new BoundInterfaceConstraint(GetModel(), Shape, Nativeidxs, false);
        }

        /// <summary>
        /// Access the lower bound of this ranged constraint as a constraint object.
        /// </summary>
        /// <returns>The constraint object representing lower bounds of this ranged constraint.</returns>
        public virtual BoundInterfaceConstraint LowerBoundCon()
        {
            return new BoundInterfaceConstraint(GetModel(), Shape, Nativeidxs, true);
        }

        protected internal override ModelConstraint Clone(Model m)
        {
            return new RangedConstraint(this, m);
        }
    }
}
