/*
 * Model variable in a conic domain. It widens its int native indexes to long for ModelVariable and
 * keeps its own name, id, shape and index table for printing and cloning.
 */
using evnerel.fusion.Utils;

namespace evnerel.fusion
{
	/// <summary>
	/// Variable in a conic domain.
	/// </summary>
	public class ConicVariable : ModelVariable
	{
		/**
		 * Table of native indexes.
		 */
		int[] Nativeidxs;
		int[] Shape;
		string Name;
		bool Names_flushed;
		int Varid;
		/// <summary>
		/// Clone constructor: shares the source's arrays and binds only the new model through the
		/// base.
		/// </summary>
		ConicVariable(ConicVariable v, Model m)
		  : base(v, m)
		{
			this.Names_flushed = v.Names_flushed;
			this.Shape=v.Shape;
			this.Nativeidxs=v.Nativeidxs;
			this.Shape=v.Shape;
			this.Varid=v.Varid;
			this.Name=v.Name;
		}

		protected internal ConicVariable(Model model, string name, int varid, int[] shape, int[] nativeidxs) : base(model, name, shape, varid, null, GlobalNativeIndexes(nativeidxs))
		{
			this.Name = name;
			this.Names_flushed = false;
			this.Varid = varid;
			this.Shape = shape;
			this.Nativeidxs = nativeidxs;
		}

		/// <summary>
		/// Prints the optional quoted name and then the shape: name "x" with shape [3,2] gives
		/// ConicVariable( 'x',(3,2) ).
		/// </summary>
		public override string ToString()
		{
			StringBuffer sb = new StringBuffer();
			sb.A("ConicVariable( ");
			if (Name.Length > 0)
				sb.A("'").A(Name).A("',");

			sb.A("(");
			sb.A(Shape[0]);
			for (int i = 1, rank = Shape.Length; i < rank; ++i)
				sb.A(",").A(Shape[i]);

			sb.A(") )");
			return sb.ToString();
		}
		protected internal override void FlushNames() { }
		protected internal override ModelVariable Clone(Model m){return new ConicVariable(this,m);}
		
		private static long [] GlobalNativeIndexes(int [] nativeidxs)
		{
			long [] val = new long [nativeidxs.Length];
			for (int i = 0, sz = nativeidxs.Length; i < sz; ++i)
				val[i] = nativeidxs[i];
			return val;
		}
	}
}
