/*
 * Translates the text names of solver enumeration values into integer codes, with one private
 * static lookup per enumeration in this part of the partial Parameters class. Each lookup compares
 * its argument against a fixed chain of string literals and returns the code of the first match,
 * or -1 when none match. The comparison is exact and case-sensitive, and a null argument also
 * yields -1 because string equality with null is false. The lookups share no state and can be
 * called in any order.
 */
using evnerel;

#pragma warning disable 1591 // no doc comments

namespace evnerel
{
  namespace fusion
  {
    public partial class Parameters
    {
      /// <summary>
      /// Enum members are cast to int, so the result is the member's underlying value. Only
      /// "typeCont" and "typeInt" are recognised.
      /// </summary>
      private static int String_to_variabletype_value(string v) { if (v == "typeCont") return (int)variabletype.type_cont; else if (v == "typeInt") return (int)variabletype.type_int; return -1; }
      /// <summary>
      /// "maxStrLen" returns a named constant, while "licenseBufferLength" returns the literal 21
      /// directly, so changing either needs an edit at a different place.
      /// </summary>
      private static int String_to_value_value(string v) { if (v == "maxStrLen") return value.max_str_len; else if (v == "licenseBufferLength") return 21; return -1; }
      private static int String_to_streamtype_value(string v) { if (v == "log") return (int)streamtype.log; else if (v == "msg") return (int)streamtype.msg; else if (v == "err") return (int)streamtype.err; else if (v == "wrn") return (int)streamtype.wrn; return -1; }
      /// <summary>
      /// Members of startpointtype are returned without a cast, so they are already int-valued
      /// here. A name such as "Guess" with a different case still returns -1.
      /// </summary>
      private static int String_to_startpointtype_value(string v) { if (v == "free") return startpointtype.free; else if (v == "guess") return startpointtype.guess; else if (v == "constant") return startpointtype.constant; else if (v == "satisfyBounds") return startpointtype.satisfy_bounds; return -1; }
      /// <summary>
      /// The codes are literals 0 to 6 in the order the names are tested, for example "low" gives
      /// 3. Any reordering of the names must keep their numbers paired with them.
      /// </summary>
      private static int String_to_stakey_value(string v) { if (v == "unk") return 0; else if (v == "bas") return 1; else if (v == "supbas") return 2; else if (v == "low") return 3; else if (v == "upr") return 4; else if (v == "fix") return 5; else if (v == "inf") return 6; return -1; }
      /// <summary>
      /// The order of the tests does not set the codes; each name carries its own literal. For
      /// example, "dataFileName" gives 1 and "basSolFileName" gives 0. A new name needs a code that
      /// no other name uses, because duplicate codes would be indistinguishable.
      /// </summary>
      private static int String_to_sparam_value(string v) { if (v == "dataFileName") return 1; else if (v == "paramReadFileName") return 7; else if (v == "paramWriteFileName") return 8; else if (v == "paramCommentSign") return 6; else if (v == "debugFileName") return 2; else if (v == "basSolFileName") return 0; else if (v == "itrSolFileName") return 4; else if (v == "intSolFileName") return 3; else if (v == "solFilterXcLow") return 18; else if (v == "solFilterXcUpr") return 19; else if (v == "solFilterXxLow") return 20; else if (v == "solFilterXxUpr") return 21; else if (v == "readMpsObjName") return 10; else if (v == "readMpsRanName") return 11; else if (v == "readMpsRhsName") return 12; else if (v == "readMpsBouName") return 9; else if (v == "statName") return 23; else if (v == "statKey") return 22; else if (v == "writeLpGenVarName") return 24; else if (v == "sensitivityResFileName") return 17; else if (v == "sensitivityFileName") return 16; else if (v == "mioDebugString") return 5; else if (v == "remoteOptserverHost") return 13; else if (v == "remoteTlsCertPath") return 15; else if (v == "remoteTlsCert") return 14; return -1; }
      private static int String_to_solveform_value(string v) { if (v == "free") return solveform.free; else if (v == "primal") return solveform.primal; else if (v == "dual") return solveform.dual; return -1; }
      private static int String_to_soltype_value(string v) { if (v == "bas") return (int)soltype.bas; else if (v == "itr") return (int)soltype.itr; else if (v == "itg") return (int)soltype.itg; return -1; }
      /// <summary>
      /// Camel-case names map onto snake-case enum members, for example "primAndDualFeas" to
      /// prim_and_dual_feas.
      /// </summary>
      private static int String_to_solsta_value(string v) { if (v == "unknown") return (int)solsta.unknown; else if (v == "optimal") return (int)solsta.optimal; else if (v == "primFeas") return (int)solsta.prim_feas; else if (v == "dualFeas") return (int)solsta.dual_feas; else if (v == "primAndDualFeas") return (int)solsta.prim_and_dual_feas; else if (v == "primInfeasCer") return (int)solsta.prim_infeas_cer; else if (v == "dualInfeasCer") return (int)solsta.dual_infeas_cer; else if (v == "primIllposedCer") return (int)solsta.prim_illposed_cer; else if (v == "dualIllposedCer") return (int)solsta.dual_illposed_cer; else if (v == "integerOptimal") return (int)solsta.integer_optimal; return -1; }
      /// <summary>
      /// Literal codes 0 to 7 follow the order of the tests, so "slc" gives 3 and "snx" gives 7.
      /// </summary>
      private static int String_to_solitem_value(string v) { if (v == "xc") return 0; else if (v == "xx") return 1; else if (v == "y") return 2; else if (v == "slc") return 3; else if (v == "suc") return 4; else if (v == "slx") return 5; else if (v == "sux") return 6; else if (v == "snx") return 7; return -1; }
      private static int String_to_simseltype_value(string v) { if (v == "free") return simseltype.free; else if (v == "full") return simseltype.full; else if (v == "ase") return simseltype.ase; else if (v == "devex") return simseltype.devex; else if (v == "se") return simseltype.se; else if (v == "partial") return simseltype.partial; return -1; }
      /// <summary>
      /// Only "basis" is accepted, so every other name, including an empty string, gives -1.
      /// </summary>
      private static int String_to_sensitivitytype_value(string v) { if (v == "basis") return sensitivitytype.basis; return -1; }
      private static int String_to_scalingmethod_value(string v) { if (v == "pow2") return scalingmethod.pow2; else if (v == "free") return scalingmethod.free; return -1; }
      private static int String_to_scalingtype_value(string v) { if (v == "free") return scalingtype.free; else if (v == "none") return scalingtype.none; return -1; }
      /// <summary>
      /// The first four names return cast enum members, while "unk" returns the literal 4 without
      /// going through rescodetype.
      /// </summary>
      private static int String_to_rescodetype_value(string v) { if (v == "ok") return (int)rescodetype.ok; else if (v == "wrn") return (int)rescodetype.wrn; else if (v == "trm") return (int)rescodetype.trm; else if (v == "err") return (int)rescodetype.err; else if (v == "unk") return 4; return -1; }
    }
  }
}
