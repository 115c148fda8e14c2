//
// File:      Debug.cs
//
using System;

namespace evnerel
{
  namespace fusion
  {
    /**
     * Simple stream ala C++/Java for debugging convenience.
     */
    public class Debug
    {
      /**
       * startup
       */
      public static Debug O()
      {
        // Each call returns a new, stateless instance that exists so P and Lf calls can be
        // chained, for example Debug.O().P("x=").P(3).Lf().
        return new Debug();
      }

      /**
       * Print val
       */
      public Debug P(String val) { System.Console.Write("{0}",val); return this; }
      /// <summary>
      /// Numbers go through Console's composite formatting, which uses the current culture, so
      /// doubles may print with a comma as the decimal separator.
      /// </summary>
      public Debug P(int    val) { System.Console.Write("{0}",val); return this; }
      public Debug P(long   val) { System.Console.Write("{0}",val); return this; }
      public Debug P(double val) { System.Console.Write("{0}",val); return this; }
      /// <summary>
      /// Prints lowercase "true" or "false" rather than bool's default "True" or "False".
      /// </summary>
      public Debug P(bool   val) { System.Console.Write((val) ? "true" : "false"); return this; }

      /**
       * Print line end
       */
      public Debug Lf()
      { System.Console.WriteLine(""); return this; }


      /**
       * Print array
       */
      public Debug P(double[] val)
      {
        // Output forms: null prints "<null>", an empty array prints "[]", and {1,2,3} prints "[
        // 1,2,3 ]", with spaces only just inside the brackets.
        if (val == null) { System.Console.Write("<null>"); }
        else if (val.Length > 0) 
        {
          System.Console.Write("[ {0}",val[0]);
          for (int i = 1; i < val.Length; ++i)
            System.Console.Write(",{0}",val[i]); 
          System.Console.Write(" ]");
        }
        else 
        {
          System.Console.Write("[]");
        }
        return this;


      }

      /// <summary>
      /// Uses the same output layout as the double[] overload.
      /// </summary>
      public Debug P(int[] val)
      {
        if (val == null) { System.Console.Write("<null>"); }
        else if (val.Length > 0) 
        {
          System.Console.Write("[ {0}",val[0]);
          for (int i = 1; i < val.Length; ++i)
            System.Console.Write(",{0}",val[i]); 
          System.Console.Write(" ]");
        }
        else 
        {
          System.Console.Write("[]");
        }
        return this;


      }




      /// <summary>
      /// Uses the same output layout as the double[] overload.
      /// </summary>
      public Debug P(long[] val)
      {
        if (val == null) { System.Console.Write("<null>"); }
        else if (val.Length > 0) 
        {
          System.Console.Write("[ {0}",val[0]);
          for (int i = 1; i < val.Length; ++i)
            System.Console.Write(",{0}",val[i]); 
          System.Console.Write(" ]");
        }
        else 
        {
          System.Console.Write("[]");
        }
        return this;


      }



    }


  }
 }
