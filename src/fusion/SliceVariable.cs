/*
 * View over native variables described by a shape, an optional sparsity pattern and a native index
 * table. The copy constructor reuses the source's model and arrays, and BoundInterfaceVariable
 * builds on both constructors.
 */
using evnerel.fusion.Utils;
namespace evnerel.fusion
{
	/// <summary>
	/// Variable represented as a slice of a ModelVariable
	/// </summary>
	public class SliceVariable : BaseVariable
	{
		int[] Shape;
		long[] Sparsity;
		long[] Nativeidxs;
		
		protected internal SliceVariable (Model m, int[] shape, long[] sparsity, long[] nativeidxs)
		      : base(m,shape,sparsity,nativeidxs)
		{
			this.Nativeidxs = nativeidxs;
			this.Sparsity   = sparsity;
			this.Shape      = shape;
		}
		
		protected internal SliceVariable (SliceVariable v) : base (v,v.GetModel ())
		{
			this.Nativeidxs = v.Nativeidxs;
			this.Sparsity   = v.Sparsity;
			this.Shape      = v.Shape;
		}
	}
}
