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
      /// Maps a domain type name to its integer value by exact, case-sensitive comparison against
      /// each known name in turn. Any other string yields -1, including null, because string ==
      /// returns false for null instead of throwing. Callers must treat -1 as an unknown name.
      /// </summary>
      private static int String_to_domaintype_value(string v)
      {
        // Names are camelCase while the enum members are snake_case. For example, "quadraticCone"
        // returns (int)domaintype.quadratic_cone, but "QuadraticCone" or "quadratic_cone" fall
        // through to -1.
        if (v == "r")
          return (int)domaintype.r;
        else if (v == "rzero")
          return (int)domaintype.rzero;
        else if (v == "rplus")
          return (int)domaintype.rplus;
        else if (v == "rminus")
          return (int)domaintype.rminus;
        else if (v == "quadraticCone")
          return (int)domaintype.quadratic_cone;
        else if (v == "rquadraticCone")
          return (int)domaintype.rquadratic_cone;
        else if (v == "primalExpCone")
          return (int)domaintype.primal_exp_cone;
        else if (v == "dualExpCone")
          return (int)domaintype.dual_exp_cone;
        else if (v == "primalPowerCone")
          return (int)domaintype.primal_power_cone;
        else if (v == "dualPowerCone")
          return (int)domaintype.dual_power_cone;
        else if (v == "primalGeoMeanCone")
          return (int)domaintype.primal_geo_mean_cone;
        else if (v == "dualGeoMeanCone")
          return (int)domaintype.dual_geo_mean_cone;
        else if (v == "svecPsdCone")
          return (int)domaintype.svec_psd_cone;
        else
          return -1;
      }
      /// <summary>
      /// Uses the same lookup scheme for cone types: seven short names, each mapped to the conetype
      /// member of the same spelling and cast to int.
      /// </summary>
      private static int String_to_conetype_value(string v)
      {
        // Comparison is ordinal via ==, so "Quad", or "quad" with a leading space, is not matched
        // and returns -1.
        if (v == "quad")
          return (int)conetype.quad;
        else if (v == "rquad")
          return (int)conetype.rquad;
        else if (v == "pexp")
          return (int)conetype.pexp;
        else if (v == "dexp")
          return (int)conetype.dexp;
        else if (v == "ppow")
          return (int)conetype.ppow;
        else if (v == "dpow")
          return (int)conetype.dpow;
        else if (v == "zero")
          return (int)conetype.zero;
        else
          return -1;
      }
      /// <summary>
      /// Compression type lookup with four accepted names; any other input returns -1.
      /// </summary>
      private static int String_to_compresstype_value(string v)
      {
        // "none" is also accepted by several other lookups here, but each method returns its own
        // enum's value, so the result depends on which method is called, not only on the string.
        if (v == "none")
          return (int)compresstype.none;
        else if (v == "free")
          return (int)compresstype.free;
        else if (v == "gzip")
          return (int)compresstype.gzip;
        else if (v == "zstd")
          return (int)compresstype.zstd;
        else
          return -1;
      }
      /// <summary>
      /// Convexity-check level lookup with three accepted names, each cast from the
      /// checkconvexitytype member of the same name.
      /// </summary>
      private static int String_to_checkconvexitytype_value(string v)
      {
        // For example, "full" returns (int)checkconvexitytype.full, while an empty string matches
        // nothing and returns -1.
        if (v == "none")
          return (int)checkconvexitytype.none;
        else if (v == "simple")
          return (int)checkconvexitytype.simple;
        else if (v == "full")
          return (int)checkconvexitytype.full;
        else
          return -1;
      }
      /// <summary>
      /// Translates a callback event name to its callbackcode integer through one linear if/else
      /// chain. A name near the end costs one comparison per earlier entry. Each name appears once
      /// in the chain, so the order affects only speed, not the result.
      /// </summary>
      private static int String_to_callbackcode_value(string v)
      {
        // Most entries cast a callbackcode member, but the three license-wait names return integer
        // literals directly, so those three results are not taken from the enum.
        if (v == "beginRootCutgen")
          return (int)callbackcode.begin_root_cutgen;
        else if (v == "imRootCutgen")
          return (int)callbackcode.im_root_cutgen;
        else if (v == "endRootCutgen")
          return (int)callbackcode.end_root_cutgen;
        else if (v == "beginSolveRootRelax")
          return (int)callbackcode.begin_solve_root_relax;
        else if (v == "endSolveRootRelax")
          return (int)callbackcode.end_solve_root_relax;
        else if (v == "beginOptimizer")
          return (int)callbackcode.begin_optimizer;
        else if (v == "endOptimizer")
          return (int)callbackcode.end_optimizer;
        else if (v == "beginPresolve")
          return (int)callbackcode.begin_presolve;
        else if (v == "updatePresolve")
          return (int)callbackcode.update_presolve;
        else if (v == "imPresolve")
          return (int)callbackcode.im_presolve;
        else if (v == "endPresolve")
          return (int)callbackcode.end_presolve;
        else if (v == "beginIntpnt")
          return (int)callbackcode.begin_intpnt;
        else if (v == "intpnt")
          return (int)callbackcode.intpnt;
        else if (v == "imIntpnt")
          return (int)callbackcode.im_intpnt;
        else if (v == "endIntpnt")
          return (int)callbackcode.end_intpnt;
        else if (v == "beginConic")
          return (int)callbackcode.begin_conic;
        else if (v == "conic")
          return (int)callbackcode.conic;
        else if (v == "imConic")
          return (int)callbackcode.im_conic;
        else if (v == "endConic")
          return (int)callbackcode.end_conic;
        else if (v == "primalSimplex")
          return (int)callbackcode.primal_simplex;
        else if (v == "dualSimplex")
          return (int)callbackcode.dual_simplex;
        else if (v == "beginBi")
          return (int)callbackcode.begin_bi;
        else if (v == "imBi")
          return (int)callbackcode.im_bi;
        else if (v == "endBi")
          return (int)callbackcode.end_bi;
        else if (v == "beginPrimalBi")
          return (int)callbackcode.begin_primal_bi;
        else if (v == "imPrimalBi")
          return (int)callbackcode.im_primal_bi;
        else if (v == "updatePrimalBi")
          return (int)callbackcode.update_primal_bi;
        else if (v == "endPrimalBi")
          return (int)callbackcode.end_primal_bi;
        else if (v == "beginDualBi")
          return (int)callbackcode.begin_dual_bi;
        else if (v == "imDualBi")
          return (int)callbackcode.im_dual_bi;
        else if (v == "updateDualBi")
          return (int)callbackcode.update_dual_bi;
        else if (v == "endDualBi")
          return (int)callbackcode.end_dual_bi;
        else if (v == "beginSimplexBi")
          return (int)callbackcode.begin_simplex_bi;
        else if (v == "imSimplexBi")
          return (int)callbackcode.im_simplex_bi;
        else if (v == "beginPrimalSimplexBi")
          return (int)callbackcode.begin_primal_simplex_bi;
        else if (v == "updatePrimalSimplexBi")
          return (int)callbackcode.update_primal_simplex_bi;
        else if (v == "endPrimalSimplexBi")
          return (int)callbackcode.end_primal_simplex_bi;
        else if (v == "beginDualSimplexBi")
          return (int)callbackcode.begin_dual_simplex_bi;
        else if (v == "updateDualSimplexBi")
          return (int)callbackcode.update_dual_simplex_bi;
        else if (v == "endDualSimplexBi")
          return (int)callbackcode.end_dual_simplex_bi;
        else if (v == "endSimplexBi")
          return (int)callbackcode.end_simplex_bi;
        else if (v == "beginMio")
          return (int)callbackcode.begin_mio;
        else if (v == "imMio")
          return (int)callbackcode.im_mio;
        else if (v == "newIntMio")
          return (int)callbackcode.new_int_mio;
        else if (v == "endMio")
          return (int)callbackcode.end_mio;
        else if (v == "beginSimplex")
          return (int)callbackcode.begin_simplex;
        else if (v == "imSimplex")
          return (int)callbackcode.im_simplex;
        else if (v == "updateSimplex")
          return (int)callbackcode.update_simplex;
        else if (v == "beginDualSimplex")
          return (int)callbackcode.begin_dual_simplex;
        else if (v == "imDualSimplex")
          return (int)callbackcode.im_dual_simplex;
        else if (v == "updateDualSimplex")
          return (int)callbackcode.update_dual_simplex;
        else if (v == "endDualSimplex")
          return (int)callbackcode.end_dual_simplex;
        else if (v == "beginPrimalSimplex")
          return (int)callbackcode.begin_primal_simplex;
        else if (v == "imPrimalSimplex")
          return (int)callbackcode.im_primal_simplex;
        else if (v == "updatePrimalSimplex")
          return (int)callbackcode.update_primal_simplex;
        else if (v == "endPrimalSimplex")
          return (int)callbackcode.end_primal_simplex;
        else if (v == "endSimplex")
          return (int)callbackcode.end_simplex;
        else if (v == "beginInfeasAna")
          return (int)callbackcode.begin_infeas_ana;
        else if (v == "endInfeasAna")
          return (int)callbackcode.end_infeas_ana;
        else if (v == "imPrimalSensivity")
          return (int)callbackcode.im_primal_sensivity;
        else if (v == "imDualSensivity")
          return (int)callbackcode.im_dual_sensivity;
        else if (v == "imMioIntpnt")
          return (int)callbackcode.im_mio_intpnt;
        else if (v == "imMioPrimalSimplex")
          return (int)callbackcode.im_mio_primal_simplex;
        else if (v == "imMioDualSimplex")
          return (int)callbackcode.im_mio_dual_simplex;
        else if (v == "beginPrimalSetupBi")
          return (int)callbackcode.begin_primal_setup_bi;
        else if (v == "endPrimalSetupBi")
          return (int)callbackcode.end_primal_setup_bi;
        else if (v == "beginDualSetupBi")
          return (int)callbackcode.begin_dual_setup_bi;
        else if (v == "endDualSetupBi")
          return (int)callbackcode.end_dual_setup_bi;
        else if (v == "beginPrimalSensitivity")
          return (int)callbackcode.begin_primal_sensitivity;
        else if (v == "endPrimalSensitivity")
          return (int)callbackcode.end_primal_sensitivity;
        else if (v == "beginDualSensitivity")
          return (int)callbackcode.begin_dual_sensitivity;
        else if (v == "endDualSensitivity")
          return (int)callbackcode.end_dual_sensitivity;
        else if (v == "beginLicenseWait")
          return 9;
        else if (v == "endLicenseWait")
          return 38;
        else if (v == "imLicenseWait")
          return 62;
        else if (v == "beginQcqoReformulate")
          return (int)callbackcode.begin_qcqo_reformulate;
        else if (v == "endQcqoReformulate")
          return (int)callbackcode.end_qcqo_reformulate;
        else if (v == "imQoReformulate")
          return (int)callbackcode.im_qo_reformulate;
        else if (v == "beginToConic")
          return (int)callbackcode.begin_to_conic;
        else if (v == "endToConic")
          return (int)callbackcode.end_to_conic;
        else if (v == "beginPrimalRepair")
          return (int)callbackcode.begin_primal_repair;
        else if (v == "endPrimalRepair")
          return (int)callbackcode.end_primal_repair;
        else if (v == "beginRead")
          return (int)callbackcode.begin_read;
        else if (v == "imRead")
          return (int)callbackcode.im_read;
        else if (v == "endRead")
          return (int)callbackcode.end_read;
        else if (v == "beginWrite")
          return (int)callbackcode.begin_write;
        else if (v == "endWrite")
          return (int)callbackcode.end_write;
        else if (v == "readOpfSection")
          return (int)callbackcode.read_opf_section;
        else if (v == "imLu")
          return (int)callbackcode.im_lu;
        else if (v == "imOrder")
          return (int)callbackcode.im_order;
        else if (v == "readOpf")
          return (int)callbackcode.read_opf;
        else if (v == "writeOpf")
          return (int)callbackcode.write_opf;
        else if (v == "solvingRemote")
          return (int)callbackcode.solving_remote;
        else
          return -1;
      }
      /// <summary>
      /// Purify setting lookup that returns the integer literals 0 to 4 in listed order rather than
      /// enum members, and -1 for anything else.
      /// </summary>
      private static int String_to_purify_value(string v)
      {
        // For example, "primalDual" returns 3 and "auto" returns 4.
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
      /// Interior-point hot-start lookup with the same first four names and values as the purify
      /// lookup but no "auto" entry, so "auto" returns -1 here.
      /// </summary>
      private static int String_to_intpnthotstart_value(string v)
      {
        // For example, "dual" returns 2, matching the purify lookup for the same name.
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
      /// <summary>
      /// Simplex hot-start lookup with literal values 0 to 2 in listed order.
      /// </summary>
      private static int String_to_simhotstart_value(string v)
      {
        // For example, "statusKeys" returns 2, while the lowercase "statuskeys" returns -1.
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
      /// Listing order differs from value order here: "on" is checked first but returns 1, and
      /// "off" returns 0.
      /// </summary>
      private static int String_to_simdupvec_value(string v)
      {
        // For example, "free" returns 2, and any other string returns -1.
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
      /// Same values as the previous lookup, plus "aggressive" mapped to 3.
      /// </summary>
      private static int String_to_simreform_value(string v)
      {
        // For example, "on" returns 1 and "off" returns 0, exactly as in the previous lookup.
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
      /// <summary>
      /// Two-name lookup whose results come from the uplo enum.
      /// </summary>
      private static int String_to_uplo_value(string v)
      {
        // Only the exact lowercase "lo" and "up" match; "LO" returns -1.
        if (v == "lo")
          return (int)uplo.lo;
        else if (v == "up")
          return (int)uplo.up;
        else
          return -1;
      }
      /// <summary>
      /// Two-name lookup whose results come from the transpose enum.
      /// </summary>
      private static int String_to_transpose_value(string v)
      {
        // For example, "yes" returns (int)transpose.yes, and "true" returns -1.
        if (v == "no")
          return (int)transpose.no;
        else if (v == "yes")
          return (int)transpose.yes;
        else
          return -1;
      }
      /// <summary>
      /// Literal values 0 to 4 in listed order. "aggressive" gives 2 here but 3 in the previous
      /// reform lookup, so values are specific to each method.
      /// </summary>
      private static int String_to_simdegen_value(string v)
      {
        // For example, "minimum" returns 4.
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
      /// <summary>
      /// Accepts the same names as the uplo lookup but returns fixed literals 0 and 1 rather than
      /// that enum's values.
      /// </summary>
      private static int String_to_mark_value(string v)
      {
        // "lo" returns 0 and "up" returns 1.
        if (v == "lo")
          return 0;
        else if (v == "up")
          return 1;
        else
          return -1;
      }
      /// <summary>
      /// Bound key lookup over five two-letter names.
      /// </summary>
      private static int String_to_boundkey_value(string v)
      {
        // For example, "ra" returns (int)boundkey.ra.
        if (v == "lo")
          return (int)boundkey.lo;
        else if (v == "up")
          return (int)boundkey.up;
        else if (v == "fx")
          return (int)boundkey.fx;
        else if (v == "fr")
          return (int)boundkey.fr;
        else if (v == "ra")
          return (int)boundkey.ra;
        else
          return -1;
      }
      /// <summary>
      /// The basindtype members are returned without a cast, so they must already be int-typed
      /// values; enum members would not compile here.
      /// </summary>
      private static int String_to_basindtype_value(string v)
      {
        // "reservered" is matched exactly as spelled.
        if (v == "never")
          return basindtype.never;
        else if (v == "always")
          return basindtype.always;
        else if (v == "noError")
          return basindtype.no_error;
        else if (v == "ifFeasible")
          return basindtype.if_feasible;
        else if (v == "reservered")
          return basindtype.reservered;
        else
          return -1;
      }
      /// <summary>
      /// Language lookup that returns the literal 0 or 1.
      /// </summary>
      private static int String_to_language_value(string v)
      {
        // "eng" returns 0 and "dan" returns 1; anything else returns -1.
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
