using System;

namespace evnerel.fusion
{
   public partial class Parameters
  {
    /// <summary>
    /// Each converter compares with ==, which on String is an ordinal, case-sensitive match, so
    /// "Row" or " row" gives -1. A null argument matches nothing and also gives -1.
    /// </summary>
    static private int String_to_xmlwriteroutputtype_value(String v)
    {
        if (v == "row") return 0;
        if (v == "col") return 1;
        return -1;
    }

    /// <summary>
    /// Maps a problem status name to codes 0 to 8 in the order tested; -1 means the name is
    /// unknown.
    /// </summary>
    static private int String_to_prosta_value(String v)
    {
        if (v == "unknown") return 0;
        if (v == "primAndDualFeas") return 1;
        if (v == "primFeas") return 2;
        if (v == "dualFeas") return 3;
        if (v == "primInfeas") return 4;
        if (v == "dualInfeas") return 5;
        if (v == "primAndDualInfeas") return 6;
        if (v == "illPosed") return 7;
        if (v == "primInfeasOrUnbounded") return 8;
        return -1;
    }

    static private int String_to_problemtype_value(String v)
    {
        if (v == "lo") return 0;
        if (v == "qo") return 1;
        if (v == "qcqo") return 2;
        if (v == "conic") return 3;
        if (v == "mixed") return 4;
        return -1;
    }

    static private int String_to_problemitem_value(String v)
    {
        if (v == "var") return 0;
        if (v == "con") return 1;
        if (v == "cone") return 2;
        return -1;
    }

    static private int String_to_parametertype_value(String v)
    {
        if (v == "invalidType") return 0;
        if (v == "douType") return 1;
        if (v == "intType") return 2;
        if (v == "strType") return 3;
        return -1;
    }

    /// <summary>
    /// "free" is 2 here but 0 in the ordering, node selection, reformulation and branching
    /// converters, so the same name has no shared code across settings.
    /// </summary>
    static private int String_to_presolvemode_value(String v)
    {
        if (v == "off") return 0;
        if (v == "on") return 1;
        if (v == "free") return 2;
        return -1;
    }

    static private int String_to_orderingtype_value(String v)
    {
        if (v == "free") return 0;
        if (v == "appminloc") return 1;
        if (v == "experimental") return 2;
        if (v == "tryGraphpar") return 3;
        if (v == "forceGraphpar") return 4;
        if (v == "none") return 5;
        return -1;
    }

    /// <summary>
    /// Maps an optimizer name to its numeric code, or -1 when the name is not listed. A new name
    /// needs a code not already used by the other six.
    /// </summary>
    static private int String_to_optimizertype_value(String v)
    {
        // Codes here do not follow the order of the tests: "conic" maps to 0 and "primalSimplex"
        // to 6, so each name's value must be kept as written rather than renumbered by position.
        if (v == "free") return 2;
        if (v == "intpnt") return 4;
        if (v == "conic") return 0;
        if (v == "primalSimplex") return 6;
        if (v == "dualSimplex") return 1;
        if (v == "freeSimplex") return 3;
        if (v == "mixedInt") return 5;
        return -1;
    }

    /// <summary>
    /// Unlike the others, "on" is tested before "off", yet "off" still gives 0.
    /// </summary>
    static private int String_to_onoffkey_value(String v)
    {
        if (v == "on") return 1;
        if (v == "off") return 0;
        return -1;
    }

    static private int String_to_objsense_value(String v)
    {
        if (v == "minimize") return 0;
        if (v == "maximize") return 1;
        return -1;
    }

    static private int String_to_mpsformat_value(String v)
    {
        if (v == "strict") return 0;
        if (v == "relaxed") return 1;
        if (v == "free") return 2;
        if (v == "cplex") return 3;
        return -1;
    }

    static private int String_to_mionodeseltype_value(String v)
    {
        if (v == "free") return 0;
        if (v == "first") return 1;
        if (v == "best") return 2;
        if (v == "pseudo") return 3;
        return -1;
    }

    static private int String_to_miomode_value(String v)
    {
        if (v == "ignored") return 0;
        if (v == "satisfied") return 1;
        return -1;
    }

    static private int String_to_miocontsoltype_value(String v)
    {
        if (v == "none") return 0;
        if (v == "root") return 1;
        if (v == "itg") return 2;
        if (v == "itgRel") return 3;
        return -1;
    }

    static private int String_to_miodatapermmethod_value(String v)
    {
        if (v == "none") return 0;
        if (v == "cyclicShift") return 1;
        if (v == "random") return 2;
        return -1;
    }

    static private int String_to_miqcqoreformmethod_value(String v)
    {
        if (v == "free") return 0;
        if (v == "none") return 1;
        if (v == "linearization") return 2;
        if (v == "eigenValMethod") return 3;
        if (v == "diagSdp") return 4;
        if (v == "relaxSdp") return 5;
        return -1;
    }

    /// <summary>
    /// Codes run 0 to 7; -1 marks an unrecognised branching direction.
    /// </summary>
    static private int String_to_branchdir_value(String v)
    {
        if (v == "free") return 0;
        if (v== "up") return 1;
        if (v == "down") return 2;
        if (v == "near") return 3;
        if (v == "far") return 4;
        if (v == "rootLp") return 5;
        if (v == "guided") return 6;
        if (v == "pseudocost") return 7;
        return -1;
    }
    }

}
