//
// File:      OutputFileStream.cs
//
using System;

namespace evnerel.fusion
{
  /// <summary>
  /// Chainable text writer over a file. Output is buffered until Close, which flushes it and
  /// releases the file.
  /// </summary>
  public class OutputFileStream
  {
    System.IO.StreamWriter sw;

    public OutputFileStream(String filename)
    {
      // Creates the named file, or overwrites an existing one.
      sw = new System.IO.StreamWriter(filename);
    }

    public OutputFileStream Write(String v)
    {
      sw.Write("{0}",v);
      return this;
    }

    public OutputFileStream Write(int v)
    {
      sw.Write("{0}",v);
      return this;
    }

    public OutputFileStream Write(long v)
    {
      sw.Write("{0}",v);
      return this;
    }

    public OutputFileStream Write(double v)
    {
      sw.Write("{0}",v);
      return this;
    }

    public OutputFileStream Lf()
    {
      sw.WriteLine("");
      return this;
    }

    public void Close()
    {
      sw.Close();
    }
  }
}
