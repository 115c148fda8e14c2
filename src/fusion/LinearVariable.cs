/*
 * Model variable in a linear domain, optionally sparse. It widens its int native indexes to long
 * for ModelVariable and keeps shape, sparsity and name for printing and cloning.
 */
using evnerel.fusion.Utils;
namespace evnerel.fusion
{
    /// <summary>
    /// Variable in a linear domain.
    /// </summary>
    public class LinearVariable : ModelVariable
	{
		int[] Shape;
		long[] Sparsity;
		
		/**
		 * Table of native indexes.
		 */
		int [] Nativeidxs;
		
		bool Names_flushed;
		string Name;
		LinearVariable (LinearVariable v, Model m)
		  : base (v,m)
		{
			this.Names_flushed=v.Names_flushed;
			this.Nativeidxs=v.Nativeidxs;
			this.Sparsity=v.Sparsity;
			this.Shape=v.Shape;
			this.Name=v.Name;
		}
		
		
		/// <summary>
		/// sparsity may be null, and ToString then omits the sparse tag.
		/// </summary>
		protected internal LinearVariable (Model model, string name, long varid,
				  int [] shape, long[] sparsity,
				  int [] nativeidxs)
		  : base(model,name,shape,varid,sparsity,GlobalNativeIndexes(nativeidxs))
		{
			this.Names_flushed = false;
			this.Name = name;
			this.Nativeidxs = nativeidxs;
			this.Sparsity = sparsity;
			this.Shape = shape;
		}
		
		/// <summary>
		/// Shape [2,3] with sparsity gives LinearVariable((2,3),sparse), and a rank-0 shape gives
		/// LinearVariable(()).
		/// </summary>
		public override string ToString()
		{
			StringBuffer sb = new StringBuffer();
			sb.A("LinearVariable((");
			if (Shape.Length > 0)
			{
				sb.A(Shape[0]);
				for (int i = 1, rank = Shape.Length; i < rank; ++i)
					sb.A(",").A(Shape[i]);
			}
			sb.A(")");
			if (Sparsity != null)
				sb.A(",sparse");
			sb.A(")");
			return sb.ToString();
		}
		protected internal override void FlushNames() { }
		
		protected internal override ModelVariable Clone (Model m) {return new LinearVariable (this,m);}
		
		/// <summary>
		/// Widens element by element with the same length, so an empty table gives an empty array.
		/// </summary>
		private static long [] GlobalNativeIndexes(int [] nativeidxs)
		{
			long [] val = new long [nativeidxs.Length];
			for (int i = 0, sz = nativeidxs.Length; i < sz; ++i)
				val[i] = nativeidxs[i];
			return val;
		}
	}
}
