//
// File:      Parameters.cs
//

namespace evnerel
{
  namespace fusion
  {
    public partial class Parameters
    {
      /// <summary>
      /// Maps a domain type name to its integer code. Matching is exact and case-sensitive, so "R"
      /// or " r" is not recognised; any unknown name, including an empty string, gives -1. A null
      /// argument also gives -1, because == on strings does not throw on null.
      /// </summary>
      private static int String_to_domaintype_value(string v)
      {
        if (v == "r")
          return 0;
        else if (v == "rzero")
          return 1;
        else if (v == "rplus")
          return 2;
        else if (v == "rminus")
          return 3;
        else if (v == "quadraticCone")
          return 4;
        else if (v == "rquadraticCone")
          return 5;
        else if (v == "primalExpCone")
          return 6;
        else if (v == "dualExpCone")
          return 7;
        else if (v == "primalPowerCone")
          return 8;
        else if (v == "dualPowerCone")
          return 9;
        else if (v == "primalGeoMeanCone")
          return 10;
        else if (v == "dualGeoMeanCone")
          return 11;
        else if (v == "svecPsdCone")
          return 12;
        else
          return -1;
      }
      /// <summary>
      /// Maps a cone type name to its code. Here "zero" is 6, while the domain table above uses
      /// "rzero" for 1, so the two tables are not interchangeable. Unknown or null input gives -1.
      /// </summary>
      private static int String_to_conetype_value(string v)
      {
        if (v == "quad")
          return 0;
        else if (v == "rquad")
          return 1;
        else if (v == "pexp")
          return 2;
        else if (v == "dexp")
          return 3;
        else if (v == "ppow")
          return 4;
        else if (v == "dpow")
          return 5;
        else if (v == "zero")
          return 6;
        else
          return -1;
      }
      /// <summary>
      /// Maps a compression name to its code, 0 to 3. Returns -1 for anything not listed, so a
      /// caller must check for -1 before using the result as a code.
      /// </summary>
      private static int String_to_compresstype_value(string v)
      {
        if (v == "none")
          return 0;
        else if (v == "free")
          return 1;
        else if (v == "gzip")
          return 2;
        else if (v == "zstd")
          return 3;
        else
          return -1;
      }
      /// <summary>
      /// Maps a convexity check level to 0, 1 or 2, in order of how much checking the name
      /// suggests; -1 for any other string.
      /// </summary>
      private static int String_to_checkconvexitytype_value(string v)
      {
        if (v == "none")
          return 0;
        else if (v == "simple")
          return 1;
        else if (v == "full")
          return 2;
        else
          return -1;
      }
      /// <summary>
      /// Maps a callback event name to its code. The codes do not follow the order of the tests:
      /// "beginBi" is 0, "beginConic" is 1 and "writeOpf" is 92. Each name must therefore keep its
      /// own value, and reordering the branches is safe only as long as no name appears twice.
      /// Unknown names give -1.
      /// </summary>
      private static int String_to_callbackcode_value(string v)
      {
        // Every test is an exact string match, so the first equal name wins. Adding a second
        // branch with the same name would be dead code.
        if (v == "beginRootCutgen")
          return 21;
        else if (v == "imRootCutgen")
          return 75;
        else if (v == "endRootCutgen")
          return 50;
        else if (v == "beginSolveRootRelax")
          return 24;
        else if (v == "endSolveRootRelax")
          return 53;
        else if (v == "beginOptimizer")
          return 11;
        else if (v == "endOptimizer")
          return 40;
        else if (v == "beginPresolve")
          return 12;
        else if (v == "updatePresolve")
          return 87;
        else if (v == "imPresolve")
          return 69;
        else if (v == "endPresolve")
          return 41;
        else if (v == "beginIntpnt")
          return 8;
        else if (v == "intpnt")
          return 78;
        else if (v == "imIntpnt")
          return 61;
        else if (v == "endIntpnt")
          return 37;
        else if (v == "beginConic")
          return 1;
        else if (v == "conic")
          return 27;
        else if (v == "imConic")
          return 57;
        else if (v == "endConic")
          return 30;
        else if (v == "primalSimplex")
          return 80;
        else if (v == "dualSimplex")
          return 28;
        else if (v == "beginBi")
          return 0;
        else if (v == "imBi")
          return 56;
        else if (v == "endBi")
          return 29;
        else if (v == "beginPrimalBi")
          return 13;
        else if (v == "imPrimalBi")
          return 70;
        else if (v == "updatePrimalBi")
          return 88;
        else if (v == "endPrimalBi")
          return 42;
        else if (v == "beginDualBi")
          return 2;
        else if (v == "imDualBi")
          return 58;
        else if (v == "updateDualBi")
          return 84;
        else if (v == "endDualBi")
          return 31;
        else if (v == "beginSimplexBi")
          return 23;
        else if (v == "imSimplexBi")
          return 77;
        else if (v == "beginPrimalSimplexBi")
          return 18;
        else if (v == "updatePrimalSimplexBi")
          return 90;
        else if (v == "endPrimalSimplexBi")
          return 47;
        else if (v == "beginDualSimplexBi")
          return 6;
        else if (v == "updateDualSimplexBi")
          return 86;
        else if (v == "endDualSimplexBi")
          return 35;
        else if (v == "endSimplexBi")
          return 52;
        else if (v == "beginMio")
          return 10;
        else if (v == "imMio")
          return 64;
        else if (v == "newIntMio")
          return 79;
        else if (v == "endMio")
          return 39;
        else if (v == "beginSimplex")
          return 22;
        else if (v == "imSimplex")
          return 76;
        else if (v == "updateSimplex")
          return 91;
        else if (v == "beginDualSimplex")
          return 5;
        else if (v == "imDualSimplex")
          return 60;
        else if (v == "updateDualSimplex")
          return 85;
        else if (v == "endDualSimplex")
          return 34;
        else if (v == "beginPrimalSimplex")
          return 17;
        else if (v == "imPrimalSimplex")
          return 72;
        else if (v == "updatePrimalSimplex")
          return 89;
        else if (v == "endPrimalSimplex")
          return 46;
        else if (v == "endSimplex")
          return 51;
        else if (v == "beginInfeasAna")
          return 7;
        else if (v == "endInfeasAna")
          return 36;
        else if (v == "imPrimalSensivity")
          return 71;
        else if (v == "imDualSensivity")
          return 59;
        else if (v == "imMioIntpnt")
          return 66;
        else if (v == "imMioPrimalSimplex")
          return 67;
        else if (v == "imMioDualSimplex")
          return 65;
        else if (v == "beginPrimalSetupBi")
          return 16;
        else if (v == "endPrimalSetupBi")
          return 45;
        else if (v == "beginDualSetupBi")
          return 4;
        else if (v == "endDualSetupBi")
          return 33;
        else if (v == "beginPrimalSensitivity")
          return 15;
        else if (v == "endPrimalSensitivity")
          return 44;
        else if (v == "beginDualSensitivity")
          return 3;
        else if (v == "endDualSensitivity")
          return 32;
        else if (v == "beginLicenseWait")
          return 9;
        else if (v == "endLicenseWait")
          return 38;
        else if (v == "imLicenseWait")
          return 62;
        else if (v == "beginQcqoReformulate")
          return 19;
        else if (v == "endQcqoReformulate")
          return 48;
        else if (v == "imQoReformulate")
          return 73;
        else if (v == "beginToConic")
          return 25;
        else if (v == "endToConic")
          return 54;
        else if (v == "beginPrimalRepair")
          return 14;
        else if (v == "endPrimalRepair")
          return 43;
        else if (v == "beginRead")
          return 20;
        else if (v == "imRead")
          return 74;
        else if (v == "endRead")
          return 49;
        else if (v == "beginWrite")
          return 26;
        else if (v == "endWrite")
          return 55;
        else if (v == "readOpfSection")
          return 82;
        else if (v == "imLu")
          return 63;
        else if (v == "imOrder")
          return 68;
        else if (v == "readOpf")
          return 81;
        else if (v == "writeOpf")
          return 92;
        else if (v == "solvingRemote")
          return 83;
        else
          return -1;
      }
      /// <summary>
      /// Maps a purify mode to 0 to 4. "auto" exists only in this table and not in the hot start
      /// table below, even though the other names are shared.
      /// </summary>
      private static int String_to_purify_value(string v)
      {
        if (v == "none")
          return 0;
        else if (v == "primal")
          return 1;
        else if (v == "dual")
          return 2;
        else if (v == "primalDual")
          return 3;
        else if (v == "auto")
          return 4;
        else
          return -1;
      }
      /// <summary>
      /// Uses the same names and codes as the first four purify values. "auto" returns -1 here.
      /// </summary>
      private static int String_to_intpnthotstart_value(string v)
      {
        if (v == "none")
          return 0;
        else if (v == "primal")
          return 1;
        else if (v == "dual")
          return 2;
        else if (v == "primalDual")
          return 3;
        else
          return -1;
      }
      private static int String_to_simhotstart_value(string v)
      {
        if (v == "none")
          return 0;
        else if (v == "free")
          return 1;
        else if (v == "statusKeys")
          return 2;
        else
          return -1;
      }
      /// <summary>
      /// "on" is 1 and "off" is 0, so the codes do not follow the order the names are tested in.
      /// "free" is 2, and anything else gives -1.
      /// </summary>
      private static int String_to_simdupvec_value(string v)
      {
        if (v == "on")
          return 1;
        else if (v == "off")
          return 0;
        else if (v == "free")
          return 2;
        else
          return -1;
      }
      /// <summary>
      /// Same on, off and free codes as the table above, plus "aggressive" as 3.
      /// </summary>
      private static int String_to_simreform_value(string v)
      {
        if (v == "on")
          return 1;
        else if (v == "off")
          return 0;
        else if (v == "free")
          return 2;
        else if (v == "aggressive")
          return 3;
        else
          return -1;
      }
      private static int String_to_uplo_value(string v)
      {
        if (v == "lo")
          return 0;
        else if (v == "up")
          return 1;
        else
          return -1;
      }
      private static int String_to_transpose_value(string v)
      {
        if (v == "no")
          return 0;
        else if (v == "yes")
          return 1;
        else
          return -1;
      }
      /// <summary>
      /// The codes are not in strength order: "aggressive" is 2 but "moderate" is 3 and "minimum"
      /// is 4.
      /// </summary>
      private static int String_to_simdegen_value(string v)
      {
        if (v == "none")
          return 0;
        else if (v == "free")
          return 1;
        else if (v == "aggressive")
          return 2;
        else if (v == "moderate")
          return 3;
        else if (v == "minimum")
          return 4;
        else
          return -1;
      }
      private static int String_to_mark_value(string v)
      {
        if (v == "lo")
          return 0;
        else if (v == "up")
          return 1;
        else
          return -1;
      }
      /// <summary>
      /// Bound keys are two-letter names: lo is 0, up is 1, fx is 2, fr is 3 and ra is 4. Anything
      /// else gives -1.
      /// </summary>
      private static int String_to_boundkey_value(string v)
      {
        if (v == "lo")
          return 0;
        else if (v == "up")
          return 1;
        else if (v == "fx")
          return 2;
        else if (v == "fr")
          return 3;
        else if (v == "ra")
          return 4;
        else
          return -1;
      }
      /// <summary>
      /// The name "reservered" is matched exactly as it is spelled, so callers must pass that same
      /// string to get 4.
      /// </summary>
      private static int String_to_basindtype_value(string v)
      {
        if (v == "never")
          return 0;
        else if (v == "always")
          return 1;
        else if (v == "noError")
          return 2;
        else if (v == "ifFeasible")
          return 3;
        else if (v == "reservered")
          return 4;
        else
          return -1;
      }
      private static int String_to_language_value(string v)
      {
        if (v == "eng")
          return 0;
        else if (v == "dan")
          return 1;
        else
          return -1;
      }
    }
  }
}
