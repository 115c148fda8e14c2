/*
 * Binds a named constraint block to a model through a block identifier and a native index array,
 * and can clone itself into another model. Its name flushing and domain printing do nothing.
 */
using evnerel.fusion.Utils;

namespace evnerel.fusion
{
  public class LinearConstraint : ModelConstraint
  {
    private string[][] Indexnames;
    private bool Names_flushed;
    private int[] Nidxs;
    private string Name;
    private int Conid;
        
    protected internal LinearConstraint(LinearConstraint c, Model m) : base(c, m)
    {
      Conid = c.Conid;
      Name = c.Name;
      // The clone gets its own copy of the native index array but shares the index-name table with
      // c.
      Nidxs = Utils.Tools.Arraycopy(c.Nidxs);
      Names_flushed = c.Names_flushed;
      Indexnames = c.Indexnames;
    }
        
    protected internal LinearConstraint(Model model, string name, int conid, int[] shape, int[] nidxs, string[][] indexnames) : base(model, name, shape, nidxs, conid)
    {
      Nidxs = nidxs;
      Conid = conid;
      Name = name;
      Names_flushed = false;
      Indexnames = indexnames;
    }
        
    public override string ToString()
    {
      StringBuffer sb = new StringBuffer();
      // Prints the block's name, for example LinearConstraint('c1').
      sb.A("LinearConstraint('").A(Name).A("')");
      return sb.ToString();
    }
        
    protected internal override void FlushNames()
    {
    }
        
    protected internal virtual void DomainToString(long i, StringBuffer sb)
    {
    }
        
    protected internal override ModelConstraint Clone(Model m)
    {
      return new LinearConstraint(this, m);
    }
  }
}
