//
// File:      BreakCallback.cs
//
using System;

namespace evnerel.fusion
{
  /** Utility class used to stop a solver once the break flag has been set.
  */
  class BreakCallback : Progress
  {
    bool breaksolve = false;
    public BreakCallback() {}
    public void BreakFlag(bool f)
    {
      // A flag set to true stays in force until it is set back to false, so the object must be
      // reset before it is reused for another solve.
      breaksolve = f;
    }
    /// <summary>
    /// A return value of 1 asks the solver to stop and 0 lets it continue. The caller code is
    /// ignored, so a stop request applies at whatever point the next callback comes.
    /// </summary>
    public override int progressCB(callbackcode caller)
    {
      return ( breaksolve ? 1 : 0 );
    }

  } /* BreakCallback */
}
