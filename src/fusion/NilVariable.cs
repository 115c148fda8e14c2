/*
 * A variable with a shape but no elements behind it. It has no model and empty sparsity and index
 * tables, reports zero instances, and turns value, type and naming calls into no-ops. Index and
 * Slice only check their arguments and compute a new shape, returning another NilVariable.
 */
using System;
using evnerel.fusion.Utils;
namespace evnerel.fusion
{
	/// <summary>
	/// Variable that does not own any storage space.
	/// </summary>
	public class NilVariable : BaseVariable
	{
		int [] Shape;
		protected internal NilVariable (int[] shape) : base (null,Tools.Arraycopy(shape),new long[0],new long[0])
		{
			Shape=Tools.Arraycopy(shape);
		}
		/// <summary>
		/// The default instance has rank 0.
		/// </summary>
		protected internal NilVariable() : this(new int[0]){}
		
		protected internal virtual void FlushNames(){}
		
		public virtual StringBuffer ElementDesc(long index, StringBuffer sb)
		{
			return sb;
		}
		
		public virtual void ElementName(long index, StringBuffer sb)
		{
		}
		
		public override int NumInst ()
		{ 
			return 0;
		}
		
		public virtual int Inst (int offset, long [] sparsity, long [] basevar_nativeidxs)
		{
			return 0;
		}
		
		public override void Inst( int offset, long[] nindex) { }
		
		
		public override void Set_values(double[] target, bool primal) { }
		public override void Values(int offset, double[] target, bool primal) { }
		public override void Make_continuous(){ }
		public override void Make_integer(){ }
		
		public override string ToString(){return "NilVariable";}
		
		/// <summary>
		/// Ignores first and returns a NilVariable of the same rank with every extent 1: shape
		/// [3,4] gives [1,1].
		/// </summary>
		public override Variable Index(int[] first)
		{
			int[] shape = new int[Shape.Length - 0];
			{int i = 0;for (int r = 0; r < Shape.Length; i++, r++){ shape[i] = 1; }};
			return new NilVariable(shape);
		}

        public override Variable Index(int first)
        {
            int[] shape = new int[Shape.Length - 0];
			{int i = 0;for (int r = 0; r < Shape.Length; i++, r++){ shape[i] = 1; }};
            return new NilVariable(shape);
        }
		public override Variable Slice (int [] first,int [] last)
		{
			// Each bound must satisfy 0 <= first <= last <= extent, and each result extent is
			// last-first. For example, shape [5,4] sliced from [1,0] to [3,4] gives [2,4], and
			// zero-width slices pass.
			if (!(Shape.Length == first.Length && Shape.Length == last.Length))
			    throw new DimensionError("Mismatching slice shape");
			for (int i = 0, sz = first.Length; i < sz; ++i)
			    if (! (first[i] <= last[i] && first[i] >= 0 && last[i] <= Shape[i]))
			        throw new SliceError("Slice is out of bounds");
			int[] shape = new int[Shape.Length - 0];
			{int i = 0;for (int r = 0; r < Shape.Length; i++, r++){ shape[i] = last[r]-first[r]; }};
			return new NilVariable(shape);
		}

        public override Variable Slice(int first, int last)
        {
            // Bounds are tested against the first extent before the rank-1 check. For shape [5],
            // Slice(2,5) gives a NilVariable of shape [3].
            if (!(first <= last && first >= 0 && last <= Shape[0]))
                throw new SliceError("Slice is out of bounds");
            if (!(Shape.Length == 1))
                throw new DimensionError("Mismatching slice shape");
            return new NilVariable(new int[] { last - first });
        }
	}
}
