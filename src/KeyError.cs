//
// File:      KeyError.cs
//
using System;
using evnerel.fusion;

namespace evnerel
{
namespace fusion
{
  /// <summary>
  /// Exception that only carries a message passed to System.Exception.
  /// </summary>
  class KeyError : System.Exception 
  {
    public KeyError(String msg) 
      : base(msg) {}
  }

}
}
