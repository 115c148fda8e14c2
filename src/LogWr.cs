//
// File:      LogWr.cs
//

using System;

namespace evnerel
{
namespace fusion
{
/**
 * Utility class intended for passing log messages on to the model's stream.
 **/
  class LogWr : Stream 
  {
    BaseModel m;
    public LogWr(BaseModel m_)
    { 
      m = m_; 
    }

    /// <summary>
    /// Forwards each solver log message unchanged to the model it was built with. A null model
    /// passed to the constructor only fails here, when the first message arrives.
    /// </summary>
    override public void streamCB(String msg) 
    {  
      m.WriteStream(msg);
    }

  }; /* LogWr */



}
}
