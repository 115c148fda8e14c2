/*
 * Translates textual names into integer codes by exact string comparison. One helper maps the
 * names of double-valued information items to codes, and the other maps the names of three
 * information value types to codes. Both are private static lookups on the partial Parameters
 * class, so only code in Parameters can call them. They share no state and need no call order. An
 * unrecognized name yields -1 rather than an exception, so callers must check for that sentinel
 * before using the result.
 */
namespace evnerel.fusion
{
/// <summary>
/// This class defines constants related to various solver parameters.
/// </summary>
public partial class Parameters
{
  /// <summary>
  /// Returns the integer code for a double-valued information name, or -1 when the name is not
  /// listed. Every listed code is a non-negative literal, so -1 cannot collide with a real result.
  /// Zero is a valid result ("biCrashLuTime" returns 0), so a caller must compare against -1 rather
  /// than treat zero as failure. The checks run as a linear chain, and the first match returns at
  /// once.
  /// </summary>
  private static int String_to_internal_dinf_value(string v)
  {
    // The == operator on strings is an ordinal, case-sensitive comparison, so
    // "SensitivityPrimalTime" or a name with trailing spaces falls through to -1. A null argument
    // makes every comparison false and also yields -1 without throwing. The chain is not ordered
    // by code value. For example, "presolveSetupTime" returns 85, while "biCrashLuTime" is checked
    // near the end and is reached only after almost every earlier comparison has failed. A new
    // name can go anywhere before the final else, but its code must not repeat one already
    // returned.
    if (v == (@"sensitivityPrimalTime")) return 90;
    else if (v == (@"sensitivityDualTime")) return 89;
    else if (v == (@"intpntGfeas")) return 67;
    else if (v == (@"intpntMu")) return 74;
    else if (v == (@"intpntInitIterTime")) return 69;
    else if (v == (@"intpntFactorTime")) return 65;
    else if (v == (@"intpntInitSearchTime")) return 70;
    else if (v == (@"intpntFormSearchTime")) return 66;
    else if (v == (@"intpntCorrectorTime")) return 12;
    else if (v == (@"intpntUpdateTime")) return 79;
    else if (v == (@"intpntFactorSetupTime")) return 58;
    else if (v == (@"intpntFactorSchurTime")) return 51;
    else if (v == (@"intpntFactorHatSchurTime")) return 48;
    else if (v == (@"intpntFactorHatSchurPushTime")) return 47;
    else if (v == (@"intpntFactorHatSchurPullTime")) return 45;
    else if (v == (@"intpntFactorBarSchurTime")) return 17;
    else if (v == (@"intpntFactorBarSchurDeTabTime")) return 13;
    else if (v == (@"intpntFactorBarSchurSpTabTime")) return 16;
    else if (v == (@"intpntFactorSparseLTime")) return 62;
    else if (v == (@"intpntFactorSparseLUpdateLastTime")) return 64;
    else if (v == (@"intpntFactorSparseLFactorLastTime")) return 60;
    else if (v == (@"intpntFactorDenseLTime")) return 40;
    else if (v == (@"intpntFactorDenseTime")) return 41;
    else if (v == (@"intpntFactorDenseDotaTime")) return 28;
    else if (v == (@"intpntFactorDenseDotaSolveTime")) return 27;
    else if (v == (@"intpntFactorDenseDotatdotaTime")) return 30;
    else if (v == (@"intpntFactorDenseDotlInitTime")) return 37;
    else if (v == (@"intpntFactorDenseDotlFactorTime")) return 36;
    else if (v == (@"intpntFactorBarSchurUpdateTime")) return 25;
    else if (v == (@"intpntFactorBarSchurUpdateCompressedETime")) return 18;
    else if (v == (@"intpntFactorBarSchurUpdateSparseTime")) return 24;
    else if (v == (@"intpntFactorBarSchurUpdateSparseSyr2kTime")) return 23;
    else if (v == (@"intpntFactorBarSchurUpdateSparseDotTime")) return 22;
    else if (v == (@"intpntFactorBarSchurUpdateDenseTime")) return 21;
    else if (v == (@"intpntFactorBarSchurUpdateDenseSyr2kTime")) return 20;
    else if (v == (@"intpntFactorBarSchurUpdateDenseDotTime")) return 19;
    else if (v == (@"intpntFactorBarSchurPushTime")) return 15;
    else if (v == (@"intpntIterNonCorrectorFlops")) return 71;
    else if (v == (@"intpntIterOneCorrectorFlops")) return 72;
    else if (v == (@"intpntSolveTime")) return 78;
    else if (v == (@"intpntIterRefTime")) return 73;
    else if (v == (@"intpntSolveSparseLTime")) return 77;
    else if (v == (@"intpntSolveDenseLTime")) return 76;
    else if (v == (@"intpntFactorSetupFlops")) return 53;
    else if (v == (@"intpntFactorSetupHatSchurFlops")) return 56;
    else if (v == (@"intpntFactorSchurFlops")) return 50;
    else if (v == (@"intpntFactorHatSchurFlops")) return 43;
    else if (v == (@"intpntFactorHatSchurPushFlops")) return 46;
    else if (v == (@"intpntFactorHatSchurPullFlops")) return 44;
    else if (v == (@"intpntFactorBarSchurFlops")) return 14;
    else if (v == (@"intpntFactorSparseLFlops")) return 61;
    else if (v == (@"intpntFactorMlOrderSparseLFlops")) return 49;
    else if (v == (@"intpntFactorGpOrderSparseLFlops")) return 42;
    else if (v == (@"intpntFactorSparseLUpdateLastFlops")) return 63;
    else if (v == (@"intpntFactorSparseLFactorLastFlops")) return 59;
    else if (v == (@"intpntFactorDenseLFlops")) return 39;
    else if (v == (@"intpntFactorDenseFlops")) return 38;
    else if (v == (@"intpntFactorDenseDotaFlops")) return 26;
    else if (v == (@"intpntFactorDenseDotatdotaFlops")) return 29;
    else if (v == (@"intpntFactorDenseDotlFactor_initFlops")) return 34;
    else if (v == (@"intpntFactorDenseDotlFactorFlops")) return 35;
    else if (v == (@"intpntFactorDenseDotl11FactorFlops")) return 31;
    else if (v == (@"intpntFactorDenseDotl21FactorFlops")) return 32;
    else if (v == (@"intpntFactorDenseDotl22FactorFlops")) return 33;
    else if (v == (@"presolveAcoltTime")) return 80;
    else if (v == (@"presolveSetupTime")) return 85;
    else if (v == (@"presolveCheckproTime")) return 81;
    else if (v == (@"presolveDupconTime")) return 82;
    else if (v == (@"presolveDupvarTime")) return 83;
    else if (v == (@"presolveFinalTime")) return 84;
    else if (v == (@"presolveSubDomvarTime")) return 86;
    else if (v == (@"presolveSubRelaxTime")) return 87;
    else if (v == (@"primalSimplexInftime")) return 88;
    else if (v == (@"dualSimplexInftime")) return 11;
    else if (v == (@"intpntGpOrderSavedFlops")) return 68;
    else if (v == (@"intpntFactorSetupDetectDenseTime")) return 52;
    else if (v == (@"intpntFactorSetupMlOrderTime")) return 57;
    else if (v == (@"intpntFactorSetupGpOrderTime")) return 55;
    else if (v == (@"intpntFactorSetupGpOrderPostTime")) return 54;
    else if (v == (@"biCrashTime")) return 1;
    else if (v == (@"biCrashLuTime")) return 0;
    else if (v == (@"biFactorTime")) return 5;
    else if (v == (@"biFactorWork")) return 6;
    else if (v == (@"biPrimalDone")) return 8;
    else if (v == (@"biDualDone")) return 2;
    else if (v == (@"simplexPrimalObj")) return 94;
    else if (v == (@"simplexPrimalFeas")) return 93;
    else if (v == (@"simplexDualObj")) return 92;
    else if (v == (@"simplexDualFeas")) return 91;
    else if (v == (@"biInitialBasisCond")) return 7;
    else if (v == (@"biPrimalObj")) return 10;
    else if (v == (@"biDualObj")) return 4;
    else if (v == (@"biPrimalFeas")) return 9;
    else if (v == (@"biDualFeas")) return 3;
    else if (v == (@"intpntPurifyTime")) return 75;
    else return -1;
  } // private static int String_to_internal_dinf_value
    

  /// <summary>
  /// Maps a value-type name to its code, with the same -1 fallback for anything unrecognized. Only
  /// three names are accepted, so a valid result is always 0, 1 or 2.
  /// </summary>
  private static int String_to_inftype_value(string v)
  {
    // The comparison is exact and case-sensitive: "douType" gives 0, "intType" gives 1 and
    // "lintType" gives 2. "DouType", null or any other string gives -1. Because 0 is a valid code
    // here too, a caller testing for success must compare with -1.
    if (v == "douType") return 0;
    else if (v == "intType") return 1;
    else if (v == "lintType") return 2;
    else return -1;
  } // private static int String_to_inftype_value
  }
} // namespace evnerel.fusion
