/*
 * Turns textual names into integer codes by exact, case-sensitive comparison. One helper turns an
 * I/O mode word into an iomode constant. The other turns one of 122 internal integer information
 * names into a fixed code from 0 to 121. Both test a chain of string comparisons from top to
 * bottom and stop at the first match, so the result depends only on the argument and no state is
 * shared between calls. Any name not in a chain, including null and the empty string, yields -1.
 */
namespace evnerel
{
namespace fusion
{
/// <summary>
/// <para>A collection of convenient shortcut functions for setting EVNEREL parameters.</para>
/// </summary>
public partial class Parameters
{
    /// <summary>
    /// Compares v against the three mode words with C# string equality, which is ordinal and
    /// case-sensitive, so "Read" or "read " yields -1. The values returned are whatever the iomode
    /// constants hold; this method only chooses one of them.
    /// </summary>
    private static int String_to_iomode_value (string v)
    {
        if (v == "read") {
            return  iomode.read; }
        else if (v == "write") {
            return  iomode.write; }
        else if (v == "readwrite") 
        {
            return  iomode.readwrite;
        }
        else
        {
            // Reached for null, empty or any other text, because == against a literal is false for
            // null rather than throwing; -1 tells the caller the word was not recognised.
            return -1;
        }
    }
    /// <summary>
    /// The 122 names listed map one-to-one onto every integer from 0 to 121, with no gaps or
    /// repeats. The chain is not ordered by code, so a name being added needs a code not already
    /// returned here. Names are tested in the order written, so "presolveLindepNumTruncTries" is
    /// found only after 121 failed comparisons, and an unknown name costs all 122.
    /// </summary>
    private static int String_to_internal_iinf_value (string v)
    {
        // The three version names come first in the chain but hold the top codes 119, 120 and 121.
        if (v == "versionMajor") 
        {
            return  119;
        }
        else if (v == "versionMinor") 
        {
            return  120;
        }
        else if (v == "versionRevision") 
        {
            return  121;
        }
        else if (v == "presolveLindepWork") 
        {
            // The presolveLindep names are split across the chain: these three hold 67 to 69,
            // while presolveLindepNum, presolveLindepNumTries and presolveLindepNumTruncTries
            // further down hold 64, 65 and 66.
            return  69;
        }
        else if (v == "presolveLindepPivots") 
        {
            return  67;
        }
        else if (v == "presolveLindepSkipped") 
        {
            return  68;
        }
        else if (v == "presolveOutofspace") 
        {
            return  88;
        }
        else if (v == "optObjectiveSense") 
        {
            // These two take 38 and 39, next to numLuFactorizations, which holds 37 further down
            // the chain.
            return  38;
        }
        else if (v == "optimizer") 
        {
            return  39;
        }
        else if (v == "intpntFirRefIter") 
        {
            // The intpnt names together fill codes 2 through 36, though intpntFactorNum (4),
            // intpntFactorNumSolve (8) and intpntGpOrderEmployed (18) appear further down the
            // chain.
            return  17;
        }
        else if (v == "intpntNumRefSteps") 
        {
            return  22;
        }
        else if (v == "intpntFactorSchurNumDup") 
        {
            return  15;
        }
        else if (v == "intpntFactorSchurNumBlk") 
        {
            return  14;
        }
        else if (v == "intpntFactorSchurMinBlkDim") 
        {
            return  13;
        }
        else if (v == "intpntFactorSchurMaxBlkDim") 
        {
            return  12;
        }
        else if (v == "intpntFactorSchurNumSingular") 
        {
            return  16;
        }
        else if (v == "intpntFactorDim") 
        {
            return  2;
        }
        else if (v == "intpntFactorLDim") 
        {
            return  3;
        }
        else if (v == "intpntFactorOrderMlLNumDense") 
        {
            return  11;
        }
        else if (v == "intpntFactorOrderMlLMaxHeight") 
        {
            return  10;
        }
        else if (v == "intpntFactorOrderGpLMaxHeight") 
        {
            return  9;
        }
        else if (v == "intpntFactorNumDenseA") 
        {
            return  5;
        }
        else if (v == "intpntFactorNumDenseADup") 
        {
            return  6;
        }
        else if (v == "intpntFactorNumDenseW") 
        {
            return  7;
        }
        else if (v == "intpntNumcon") 
        {
            return  29;
        }
        else if (v == "intpntNumvar") 
        {
            return  36;
        }
        else if (v == "intpntNumbarvar") 
        {
            return  23;
        }
        else if (v == "intpntNumblo") 
        {
            return  26;
        }
        else if (v == "intpntNumbup") 
        {
            return  28;
        }
        else if (v == "intpntNumbfr") 
        {
            return  24;
        }
        else if (v == "intpntNumbfx") 
        {
            return  25;
        }
        else if (v == "intpntNumcone") 
        {
            return  30;
        }
        else if (v == "intpntNumconevar") 
        {
            return  31;
        }
        else if (v == "intpntNumbndcone") 
        {
            return  27;
        }
        else if (v == "intpntNumrqcones") 
        {
            return  35;
        }
        else if (v == "intpntNumqcones") 
        {
            return  34;
        }
        else if (v == "intpntNumpexpcones") 
        {
            return  32;
        }
        else if (v == "intpntNumppowcones") 
        {
            return  33;
        }
        else if (v == "intpntMinconedim") 
        {
            return  21;
        }
        else if (v == "intpntMaxconedim") 
        {
            return  20;
        }
        else if (v == "intpntMaxbarvardim") 
        {
            return  19;
        }
        else if (v == "presolveNumcon") 
        {
            // The presolveNum and presolveFnum families list the same suffixes in the same order,
            // and each pair's codes differ by exactly 28. For example, presolveNumcon is 77 and
            // presolveFnumcon is 49, and presolveNumnza is 80 and presolveFnumnza is 52.
            return  77;
        }
        else if (v == "presolveNumcfr") 
        {
            return  73;
        }
        else if (v == "presolveNumcfx") 
        {
            return  74;
        }
        else if (v == "presolveNumclo") 
        {
            return  75;
        }
        else if (v == "presolveNumcup") 
        {
            return  79;
        }
        else if (v == "presolveNumcra") 
        {
            return  78;
        }
        else if (v == "presolveNumcnl") 
        {
            return  76;
        }
        else if (v == "presolveNumvar") 
        {
            return  81;
        }
        else if (v == "presolveNumvfr") 
        {
            return  82;
        }
        else if (v == "presolveNumvfx") 
        {
            return  83;
        }
        else if (v == "presolveNumvlo") 
        {
            return  84;
        }
        else if (v == "presolveNumvup") 
        {
            return  87;
        }
        else if (v == "presolveNumvra") 
        {
            return  86;
        }
        else if (v == "presolveNumvnl") 
        {
            return  85;
        }
        else if (v == "presolveNumnza") 
        {
            return  80;
        }
        else if (v == "presolveFnumcon") 
        {
            // The Fnum codes run from 45 to 59 and mirror the 73 to 87 block above, keeping the 28
            // offset for every suffix.
            return  49;
        }
        else if (v == "presolveFnumcfr") 
        {
            return  45;
        }
        else if (v == "presolveFnumcfx") 
        {
            return  46;
        }
        else if (v == "presolveFnumclo") 
        {
            return  47;
        }
        else if (v == "presolveFnumcup") 
        {
            return  51;
        }
        else if (v == "presolveFnumcra") 
        {
            return  50;
        }
        else if (v == "presolveFnumcnl") 
        {
            return  48;
        }
        else if (v == "presolveFnumvar") 
        {
            return  53;
        }
        else if (v == "presolveFnumvfr") 
        {
            return  54;
        }
        else if (v == "presolveFnumvfx") 
        {
            return  55;
        }
        else if (v == "presolveFnumvlo") 
        {
            return  56;
        }
        else if (v == "presolveFnumvup") 
        {
            return  59;
        }
        else if (v == "presolveFnumvra") 
        {
            return  58;
        }
        else if (v == "presolveFnumvnl") 
        {
            return  57;
        }
        else if (v == "presolveFnumnza") 
        {
            return  52;
        }
        else if (v == "presolveNumElimns") 
        {
            return  71;
        }
        else if (v == "presolveEliNumTries") 
        {
            return  44;
        }
        else if (v == "presolveEliNumFreedCon") 
        {
            return  42;
        }
        else if (v == "presolveEliNumFreedConTotal") 
        {
            return  43;
        }
        else if (v == "presolveLindepNumTries") 
        {
            return  65;
        }
        else if (v == "presolveLindepNum") 
        {
            return  64;
        }
        else if (v == "presolveForceConNum") 
        {
            return  60;
        }
        else if (v == "presolveForceConNumVar") 
        {
            return  61;
        }
        else if (v == "presolveForceVarNum") 
        {
            return  62;
        }
        else if (v == "presolveForceVarNumCon") 
        {
            return  63;
        }
        else if (v == "presolvePivOnConNum") 
        {
            // Presolve names as a whole fill codes 40 to 90 but are scattered: this one is 89,
            // presolveSizeSimplifiedDouBlocks is 90, and presolveOutofspace near the top is 88.
            return  89;
        }
        else if (v == "presolveNumDouBlocks") 
        {
            return  70;
        }
        else if (v == "presolveNumSimplifiedDouBlocks") 
        {
            return  72;
        }
        else if (v == "presolveSizeSimplifiedDouBlocks") 
        {
            return  90;
        }
        else if (v == "presolveAccNumDupVarInNrmtwo") 
        {
            return  41;
        }
        else if (v == "presolveAccNumDoubletonChainInNrmtwo") 
        {
            return  40;
        }
        else if (v == "intpntFactorNum") 
        {
            return  4;
        }
        else if (v == "intpntFactorNumSolve") 
        {
            return  8;
        }
        else if (v == "simplexPrimalHotstartNumBasics") 
        {
            // The simplex names fill codes 102 to 118, with primal and dual entries interleaved
            // rather than in numeric order; primal hotstart basics is 109 and dual hotstart basics
            // is 104.
            return  109;
        }
        else if (v == "simplexPrimalHotstartBasisRank") 
        {
            return  108;
        }
        else if (v == "simplexDualHotstartNumBasics") 
        {
            return  104;
        }
        else if (v == "simplexDualHotstartBasisRank") 
        {
            return  103;
        }
        else if (v == "intpntGpOrderEmployed") 
        {
            return  18;
        }
        else if (v == "numLuFactorizations") 
        {
            return  37;
        }
        else if (v == "simplexPwlNumPotential") 
        {
            return  115;
        }
        else if (v == "simplexPwlNumUsed") 
        {
            return  116;
        }
        else if (v == "simplexPwlNumVariables") 
        {
            return  117;
        }
        else if (v == "simplexPwlMinNumBreakpoints") 
        {
            return  114;
        }
        else if (v == "simplexPwlMaxNumBreakpoints") 
        {
            return  112;
        }
        else if (v == "simplexPwlMaxNz") 
        {
            return  113;
        }
        else if (v == "simplexPwlNzReduction") 
        {
            return  118;
        }
        else if (v == "simplexPrimalNumSetbacks") 
        {
            return  110;
        }
        else if (v == "simplexDualNumSetbacks") 
        {
            return  105;
        }
        else if (v == "simplexPrimalFeasNa") 
        {
            return  107;
        }
        else if (v == "simplexDualFeasNa") 
        {
            return  102;
        }
        else if (v == "simplexPrimalObjNa") 
        {
            return  111;
        }
        else if (v == "simplexDualObjNa") 
        {
            return  106;
        }
        else if (v == "simNumPrimalBoundswaps") 
        {
            // The sim names without the simplex prefix take 99 to 101, just below the simplex
            // block.
            return  101;
        }
        else if (v == "simNumDualBoundswaps") 
        {
            return  99;
        }
        else if (v == "simNumDualIntegerPivots") 
        {
            return  100;
        }
        else if (v == "purifyNumRow") 
        {
            // The purify names take 91 to 98, and their order here does not follow their codes:
            // purifyCrashL33NumRow is 94 while purifyCrashL33NumCol is 93.
            return  96;
        }
        else if (v == "purifyPNumNullRow") 
        {
            return  97;
        }
        else if (v == "purifyPNumSingletonCol") 
        {
            return  98;
        }
        else if (v == "purifyCrashL11NumRow") 
        {
            return  91;
        }
        else if (v == "purifyCrashL22NumRow") 
        {
            return  92;
        }
        else if (v == "purifyCrashL33NumRow") 
        {
            return  94;
        }
        else if (v == "purifyCrashL33NumCol") 
        {
            return  93;
        }
        else if (v == "purifyCrashSingularity") 
        {
            return  95;
        }
        else if (v == "biPrimalInfo") 
        {
            // The two bi names hold the lowest codes, 1 for the primal one and 0 for the dual one.
            return  1;
        }
        else if (v == "biDualInfo") 
        {
            return  0;
        }
        else if (v == "presolveLindepNumTruncTries") 
        {
            return  66;
        }
        else 
        {
            // Null, empty or misspelled names, and any change of letter case such as
            // "VersionMajor", land here; -1 cannot be mistaken for a listed code because every
            // listed code is 0 or more.
            return -1;
        }
    }
}
}
}
