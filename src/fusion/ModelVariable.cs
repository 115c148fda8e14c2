/*
 * Common base for model-owned variables. It stores the name, block id, shape, sparsity and native
 * index table passed down by subclasses, and uses them to name elements and to remove the whole
 * block from the model.
 */
using evnerel.fusion.Utils;
namespace evnerel.fusion
{
	/// <summary>
	/// Superclass for variables.
	/// </summary>
	public abstract class ModelVariable : BaseVariable
	{
		long[] Sparsity;
		int[] Shape;

		/**
		 * Table of native indexes.
		 */
		long[] Modelvar_nativeidxs;

		long Varid;
		string Name;

		protected internal abstract void FlushNames();
		protected internal abstract ModelVariable Clone(Model m);

		/// <summary>
		/// Array fields are shared with v, not duplicated.
		/// </summary>
		protected internal ModelVariable(ModelVariable v, Model m) 
		    : base(v, m)
		{
			this.Name=v.Name;
			this.Varid=v.Varid;
			this.Modelvar_nativeidxs = v.Modelvar_nativeidxs;
			this.Shape=v.Shape;
			this.Sparsity=v.Sparsity;
		}
		protected internal ModelVariable(Model model, string name, int[] shape, long varid,  long[] sparsity,  long[] modelvar_nativeidxs)
		    : base (model,shape,sparsity,modelvar_nativeidxs){
			this.Name = name;
			this.Varid = varid;
			this.Shape = shape;
			this.Sparsity = sparsity;
			this.Modelvar_nativeidxs = modelvar_nativeidxs;
		}

		public virtual void ElementName(long index, StringBuffer sb)
		{
			// An empty name prints as an underscore, so an element of an unnamed variable reads
			// _[...].
			sb.A(Name.Length == 0 ? "_" : Name).A("[").A(Set.IndexToString(Shape,index)).A("]");
		}
		
		public override void Remove()
		{
			GetModel().RemoveVariableBlock (Varid);
		}
	}
}
