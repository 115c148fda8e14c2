using System;


namespace evnerel.fusion
{
    /// <summary>
    /// Represents special constraints formed as an interface representing lower or upper bound of a ranged constraint.
    /// </summary>
    public class BoundInterfaceConstraint : SliceConstraint
    {
        bool Islower;

        /// <summary>
        /// Wraps native indexes of a ranged constraint. islower chooses which side's duals Dual
        /// reports.
        /// </summary>
        protected internal BoundInterfaceConstraint(Model m, int[] shape,
             int[] nativeidxs, bool islower)
            : base(m, shape, nativeidxs)
        {
            this.Islower = islower;
        }

        private BoundInterfaceConstraint(SliceConstraint c, bool islower)
            : base(c)
        {
            this.Islower = islower;
        }


        /// <summary>
        /// Get the dual values of the bound.
        /// </summary>
        /// <returns>An array of dual variables representing the residual on constraints.</returns>
        public override double[] Dual()
        {
            double[] doty = new double[this.GetSize()];
            Dual_lu(0, doty, Islower);
            return doty;
        }


        /// <summary>
        /// Get a slice of the constraint in matrix form.
        /// </summary>
        /// <param name="firsta">The start of the slice.</param>
        /// <param name="lasta">One-past-end of the slice.</param>
        /// <returns>The new slice.</returns>
        public override Constraint Slice(int[] firsta, int[] lasta)
        {
            // Slicing and indexing go through From_, so the result keeps the lower/upper
            // selection. A result that is not a SliceConstraint becomes null.
            return From_(base.Slice(firsta, lasta));
        }



        /// <summary>
        /// A slice of the original constraint.
        /// </summary>
        /// <param name="first">The offset of the slice.</param>
        /// <param name="last">The end of the slice.</param>
        /// <returns>The new slice.</returns>
        public override Constraint Slice(int first, int last)
        {
            return From_(base.Slice(first, last));
        }



        /// <summary>
        /// Selects an array of individual elements to combine in a new constraint.
        /// </summary>
        /// <param name="idxa">The indexes of elements to combine.</param>
        /// <returns>The new constraint.</returns>
        public override Constraint Index(int[] idxa)
        {
            return From_(base.Index(idxa));
        }


        /// <summary>
        /// Selects a single constraint.
        /// </summary>
        /// <param name="idx">The element index.</param>
        /// <returns>The new constraint.</returns>
        public override Constraint Index(int idx)
        {
            return From_(base.Index(idx));
        }
        
        private BoundInterfaceConstraint From_(Constraint c)
        {
            if (c is SliceConstraint)
            {
                var sc = (SliceConstraint)c;
                return new BoundInterfaceConstraint(sc, this.Islower);
            }
            else
            {
                return null;
            }

        }
    }
}
