/*
 * Translates option-value names into integer codes, with one static helper per option type of the
 * partial Parameters class. Each helper compares its argument against a fixed list of camelCase
 * names in order. It returns the code of the first match, or -1 when nothing matches. The helpers
 * share no state and need no particular call order.
 */
using System;

namespace evnerel.fusion
{
   public partial class Parameters
  {
    /// <summary>
    /// The comparisons use string ==, which is ordinal and case-sensitive, so "Row" or " row"
    /// yields -1. A null argument equals none of the literals and also yields -1. The codes here
    /// are literal integers, so this method itself fixes them.
    /// </summary>
    static private int String_to_xmlwriteroutputtype_value(String v)
    {
        if (v == "row") return 0;
        if (v == "col") return 1;
        return -1;
    }

    /// <summary>
    /// The prosta members are cast to int, while helpers such as the presolvemode one return their
    /// members without a cast. Example: "primFeas" gives (int)prosta.prim_feas, but "primfeas"
    /// gives -1.
    /// </summary>
    static private int String_to_prosta_value(String v)
    {
        if (v == "unknown") return (int)prosta.unknown;
        if (v == "primAndDualFeas") return (int)prosta.prim_and_dual_feas;
        if (v == "primFeas") return (int)prosta.prim_feas;
        if (v == "dualFeas") return (int)prosta.dual_feas;
        if (v == "primInfeas") return (int)prosta.prim_infeas;
        if (v == "dualInfeas") return (int)prosta.dual_infeas;
        if (v == "primAndDualInfeas") return (int)prosta.prim_and_dual_infeas;
        if (v == "illPosed") return (int)prosta.ill_posed;
        if (v == "primInfeasOrUnbounded") return (int)prosta.prim_infeas_or_unbounded;
        return -1;
    }

    /// <summary>
    /// Example: "qcqo" fails the "lo" and "qo" tests and returns 2, and "mixed" returns 4. Like the
    /// row/col helper, these codes are literals rather than named constants.
    /// </summary>
    static private int String_to_problemtype_value(String v)
    {
        if (v == "lo") return 0;
        if (v == "qo") return 1;
        if (v == "qcqo") return 2;
        if (v == "conic") return 3;
        if (v == "mixed") return 4;
        return -1;
    }

    /// <summary>
    /// Only the three names "var", "con" and "cone" are accepted, mapping to 0, 1 and 2 in that
    /// order.
    /// </summary>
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
    /// Names are scoped per helper. "free" here yields presolvemode.free, while the same text
    /// passed to the ordering or optimizer helper yields that type's own free constant, which need
    /// not be the same integer.
    /// </summary>
    static private int String_to_presolvemode_value(String v)
    {
        if (v == "off") return presolvemode.off;
        if (v == "on") return presolvemode.on;
        if (v == "free") return presolvemode.free;
        return -1;
    }

    static private int String_to_orderingtype_value(String v)
    {
        if (v == "free") return orderingtype.free;
        if (v == "appminloc") return orderingtype.appminloc;
        if (v == "experimental") return orderingtype.experimental;
        if (v == "tryGraphpar") return orderingtype.try_graphpar;
        if (v == "forceGraphpar") return orderingtype.force_graphpar;
        if (v == "none") return orderingtype.none;
        return -1;
    }

    /// <summary>
    /// The accepted names differ in form from the members they map to, for example "primalSimplex"
    /// to primal_simplex. A new option value therefore needs its camelCase name added here
    /// explicitly.
    /// </summary>
    static private int String_to_optimizertype_value(String v)
    {
        if (v == "free") return optimizertype.free;
        if (v == "intpnt") return optimizertype.intpnt;
        if (v == "conic") return optimizertype.conic;
        if (v == "primalSimplex") return optimizertype.primal_simplex;
        if (v == "dualSimplex") return optimizertype.dual_simplex;
        if (v == "freeSimplex") return optimizertype.free_simplex;
        if (v == "mixedInt") return optimizertype.mixed_int;
        return -1;
    }

    static private int String_to_onoffkey_value(String v)
    {
        if (v == "on") return onoffkey.on;
        if (v == "off") return onoffkey.off;
        return -1;
    }

    /// <summary>
    /// As with prosta, the objsense members are cast to int before being returned.
    /// </summary>
    static private int String_to_objsense_value(String v)
    {
        if (v == "minimize") return (int)objsense.minimize;
        if (v == "maximize") return (int)objsense.maximize;
        return -1;
    }

    static private int String_to_mpsformat_value(String v)
    {
        if (v == "strict") return mpsformat.strict;
        if (v == "relaxed") return mpsformat.relaxed;
        if (v == "free") return mpsformat.free;
        if (v == "cplex") return mpsformat.cplex;
        return -1;
    }

    static private int String_to_mionodeseltype_value(String v)
    {
        if (v == "free") return mionodeseltype.free;
        if (v == "first") return mionodeseltype.first;
        if (v == "best") return mionodeseltype.best;
        if (v == "pseudo") return mionodeseltype.pseudo;
        return -1;
    }

    /// <summary>
    /// Only two names are accepted. Any other text returns -1.
    /// </summary>
    static private int String_to_miomode_value(String v)
    {
        if (v == "ignored") return miomode.ignored;
        if (v == "satisfied") return miomode.satisfied;
        return -1;
    }

    static private int String_to_miocontsoltype_value(String v)
    {
        if (v == "none") return miocontsoltype.none;
        if (v == "root") return miocontsoltype.root;
        if (v == "itg") return miocontsoltype.itg;
        if (v == "itgRel") return miocontsoltype.itg_rel;
        return -1;
    }

    static private int String_to_miodatapermmethod_value(String v)
    {
        if (v == "none") return miodatapermmethod.none;
        if (v == "cyclicShift") return miodatapermmethod.cyclic_shift;
        if (v == "random") return miodatapermmethod.random;
        return -1;
    }

    /// <summary>
    /// Example: "eigenValMethod" maps to eigen_val_method, and "eigenvalmethod" falls through to
    /// -1.
    /// </summary>
    static private int String_to_miqcqoreformmethod_value(String v)
    {
        if (v == "free") return miqcqoreformmethod.free;
        if (v == "none") return miqcqoreformmethod.none;
        if (v == "linearization") return miqcqoreformmethod.linearization;
        if (v == "eigenValMethod") return miqcqoreformmethod.eigen_val_method;
        if (v == "diagSdp") return miqcqoreformmethod.diag_sdp;
        if (v == "relaxSdp") return miqcqoreformmethod.relax_sdp;
        return -1;
    }

    /// <summary>
    /// Eight names are recognized. "rootLp" maps to branchdir.root_lp, and anything else, including
    /// "rootlp", returns -1.
    /// </summary>
    static private int String_to_branchdir_value(String v)
    {
        if (v == "free") return branchdir.free;
        if (v== "up") return branchdir.up;
        if (v == "down") return branchdir.down;
        if (v == "near") return branchdir.near;
        if (v == "far") return branchdir.far;
        if (v == "rootLp") return branchdir.root_lp;
        if (v == "guided") return branchdir.guided;
        if (v == "pseudocost") return branchdir.pseudocost;
        return -1;
    }
    }

}
