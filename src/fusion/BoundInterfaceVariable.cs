/*
 * Wraps a slice of native variables with a flag that picks lower-bound (true) or upper-bound
 * (false) duals, which is how RangedVariable's LowerBoundVar and UpperBoundVar build it. Dual
 * reads duals through the inherited Dual_lu. Every view operation delegates to SliceVariable and
 * passes the result through From_, so indexing, slicing or transposing keeps the same bound side.
 */
using evnerel.fusion.Utils;

namespace evnerel.fusion
{
    public class BoundInterfaceVariable : SliceVariable
    {
        private bool Islower;

        protected internal BoundInterfaceVariable(Model m, int[] shape, long[] sparsity, long[] nativeidxs, bool islower)
		    : base(m,shape,sparsity,nativeidxs)
        {
            this.Islower = islower;
        }
        private BoundInterfaceVariable(SliceVariable v, bool islower) : base(v) {
            Islower = islower;
        }
		
		public override double[] Dual()
		{
			// One entry per element, filled from position 0 for the chosen side.
			double[] res = new double[GetSize()];
			Dual_lu(0,res,Islower);
			return res;
		}

        public override Variable Transpose() { return From_(base.Transpose()); }
        public override Variable Pick(int[] i0, int[] i1, int[] i2) { return From_(base.Pick(i0, i1, i2)); }
        public override Variable Pick(int[] i0, int[] i1) { return From_(base.Pick(i0, i1)); }
        public override Variable Pick(int[,] midxs) { return From_(base.Pick(midxs)); }
        public override Variable Pick(int[] idxs) { return From_(base.Pick(idxs)); }
        public override Variable Antidiag(int index) { return From_(base.Antidiag(index)); }
        public override Variable Antidiag() { return From_(base.Antidiag()); }
        public override Variable Diag(int index) { return From_(base.Diag(index)); }
        public override Variable Diag() { return From_(base.Diag()); }
        public override Variable Slice(int[] firsta, int[] lasta) { return From_(base.Slice(firsta, lasta)); }
        public override Variable Slice(int first, int last) { return From_(base.Slice(first, last)); }

        /// <summary>
        /// Rebuilds a view with the same flag. If size equals NumInst, the result stays dense with
        /// null sparsity. Otherwise Inst also fills sparsity: for example, size 6 with 2 instances
        /// gives two-entry sparsity and index arrays.
        /// </summary>
        private BoundInterfaceVariable From_(Variable v) {
            int[] newshape = v.GetShape();
            int numinst = v.NumInst();
            long[] nat = new long[numinst];
            long[] sparsity = null;
            if (v.GetSize() == numinst)
                v.Inst(0,nat);
            else {
                sparsity = new long[numinst];
                v.Inst(0,sparsity,0,nat);
            }
            return new BoundInterfaceVariable (v.GetModel(),newshape,sparsity,nat,Islower);
        }
    }
}
