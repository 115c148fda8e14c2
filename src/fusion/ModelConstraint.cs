/*
 * Adds a name and a block identifier to a constraint, so that the block can be removed from its
 * model as a unit and cloned into another model by subclasses.
 */
using evnerel.fusion.Utils;

namespace evnerel.fusion
{
  public abstract class ModelConstraint : Constraint
  {
    private int Conid;
    private int[] Shape;
    private int[] Modelcon_nativeidxs;
    private string Name;
        
    protected internal abstract ModelConstraint Clone(Model m);
        
    protected internal ModelConstraint(ModelConstraint c, Model m)
    : base(c, m)
    {
      Conid = c.Conid;
      Name = c.Name;
      Modelcon_nativeidxs = c.Modelcon_nativeidxs;
      Shape = c.Shape;
    }
        
    protected internal ModelConstraint(Model model, string name, int[] shape, int[] nidxs, int conid)
      : base(model, shape, nidxs)
    {
      
      Name = name;
      Modelcon_nativeidxs = nidxs;
      Shape = shape;
      Conid = conid;
    }
        
    public override string ToString()
    {
      StringBuffer sb = new StringBuffer();
      sb.A("Constraint('").A(Name).A("')");
      return sb.ToString();
    }
        
    protected internal virtual void FlushNames()
    {
    }
        
    public override void Remove()
    {
      // Unlike the base class, removal delegates to the model using the block identifier recorded
      // at construction.
      GetModel().RemoveConstraintBlock(Conid);
    }
  }
}
