namespace evnerel.fusion
{
  public partial class Parameters
  {
    /// <summary>
    /// Maps a double-parameter name to its internal code; matching is exact and case-sensitive, so
    /// "DataTolX" or a name with spaces gives -1. A null name matches nothing and also gives -1.
    /// The codes run from 0 to 60 and are not in the order the names are tested, so a new name must
    /// take a code that is not already used.
    /// </summary>
    private static int String_to_dparam_value(string v)
    {
  // Each name is tested at most once and the first match returns, so a duplicated name would
  // silently shadow the later branch. The chain is linear in the number of names, for example
  // about 60 string comparisons before "mioTolRelDualBoundImprovement" is reached.
  if(v == "dataTolCjLarge") return 13; else if(v == "dataTolCHuge") return 12; else if(v == "dataTolAijLarge") return 9;
	      else if(v == "dataTolAijHuge") return 8; else if(v == "dataSymMatTol") return 5; else if(v == "dataSymMatTolLarge") return 7;
	      else if(v == "dataSymMatTolHuge") return 6; else if(v == "dataTolBoundInf") return 10; else if(v == "dataTolBoundWrn") return 11;
	      else if(v == "dataTolQij") return 14; else if(v == "dataTolX") return 15; else if(v == "semidefiniteTolApprox") return 56;
	      else if(v == "optimizerMaxTime") return 48; else if(v == "lowerObjCut") return 38; else if(v == "upperObjCut") return 59;
	      else if(v == "upperObjCutFiniteTrh") return 60; else if(v == "lowerObjCutFiniteTrh") return 39; else if(v == "intpntTolRelGap") return 35;
	      else if(v == "intpntTolStepSize") return 37; else if(v == "simLuTolRelPiv") return 57; else if(v == "intpntTolRelStep") return 36;
	      else if(v == "intpntTolPath") return 32; else if(v == "intpntTolPfeas") return 33; else if(v == "intpntTolDfeas") return 28;
	      else if(v == "intpntTolMuRed") return 31; else if(v == "intpntTolInfeas") return 30; else if(v == "intpntCoTolRelGap") return 21;
	      else if(v == "intpntCoTolPfeas") return 20; else if(v == "intpntCoTolDfeas") return 16; else if(v == "intpntCoTolMuRed") return 18;
	      else if(v == "intpntCoTolNearRel") return 19; else if(v == "intpntCoTolInfeas") return 17; else if(v == "intpntQoTolRelGap") return 27;
	      else if(v == "intpntQoTolPfeas") return 26; else if(v == "intpntQoTolDfeas") return 22; else if(v == "intpntQoTolMuRed") return 24;
	      else if(v == "intpntQoTolNearRel") return 25; else if(v == "intpntQoTolInfeas") return 23; else if(v == "intpntTolPsafe") return 34;
	      else if(v == "intpntTolDsafe") return 29; else if(v == "mioMaxTime") return 41; else if(v == "mioRelGapConst") return 42;
	      else if(v == "mioTolRelGap") return 47; else if(v == "mioTolAbsGap") return 43; else if(v == "mioTolAbsRelaxInt") return 44;
	      else if(v == "mioDjcMaxBigm") return 40; else if(v == "basisTolX") return 3; else if(v == "basisTolS") return 2;
	      else if(v == "basisRelTolS") return 1; else if(v == "presolveTolX") return 54; else if(v == "presolveTolPrimalInfeasPerturbation") return 51;
	      else if(v == "presolveTolS") return 53; else if(v == "presolveTolAij") return 50; else if(v == "presolveTolAbsLindep") return 49;
	      else if(v == "presolveTolRelLindep") return 52; else if(v == "simplexAbsTolPiv") return 58; else if(v == "mioTolFeas") return 45;
	      else if(v == "anaSolInfeasTol") return 0; else if(v == "checkConvexityRelTol") return 4; else if(v == "qcqoReformulateRelDropTol") return 55;
	      else if(v == "mioTolRelDualBoundImprovement") return 46; else return -1;
}
/// <summary>
/// Only two feature names are known: "pts" gives 0 and "pton" gives 1. Any other name, an empty
/// string or null gives -1.
/// </summary>
private static int String_to_feature_value(string v)
{
  if(v == "pts") return 0; else if(v == "pton") return 1; else return -1;
}
/// <summary>
/// Maps an information-item name to its code, 0 to 100. The codes are not sorted by the order of
/// the tests, so for example "toConicTime" is 99 while "writeDataTime" is 100. Unknown names give
/// -1.
/// </summary>
private static int String_to_dinfitem_value(string v)
{
  // Callers must treat -1 as "not found" and not as an index, because every known code is 0 or
  // greater.
  if(v == "anaProScalarizedConstraintMatrixDensity") return 0; else if(v == "biTime") return 6; else if(v == "biPrimalTime") return 5;
	      else if(v == "biDualTime") return 4; else if(v == "biCleanTime") return 3; else if(v == "biCleanPrimalTime") return 2;
	      else if(v == "biCleanDualTime") return 1; else if(v == "intpntTime") return 14; else if(v == "intpntOrderTime") return 11;
	      else if(v == "intpntPrimalObj") return 13; else if(v == "intpntDualObj") return 8; else if(v == "intpntPrimalFeas") return 12;
	      else if(v == "intpntDualFeas") return 7; else if(v == "intpntOptStatus") return 10; else if(v == "simTime") return 51;
	      else if(v == "simPrimalTime") return 50; else if(v == "simDualTime") return 47; else if(v == "simObj") return 49;
	      else if(v == "simFeas") return 48; else if(v == "mioTime") return 33; else if(v == "mioRootPresolveTime") return 31;
	      else if(v == "mioRootOptimizerTime") return 30; else if(v == "mioRootTime") return 32; else if(v == "toConicTime") return 99;
	      else if(v == "mioConstructSolutionObj") return 17; else if(v == "mioInitialFeasibleSolutionObj") return 21; else if(v == "mioObjInt") return 26;
	      else if(v == "mioObjBound") return 25; else if(v == "mioObjRelGap") return 27; else if(v == "mioObjAbsGap") return 24;
	      else if(v == "mioUserObjCut") return 34; else if(v == "mioCmirSeparationTime") return 16; else if(v == "mioCliqueSeparationTime") return 15;
	      else if(v == "mioKnapsackCoverSeparationTime") return 22; else if(v == "mioGmiSeparationTime") return 19; else if(v == "mioImpliedBoundTime") return 20;
	      else if(v == "mioLiproSeparationTime") return 23; else if(v == "mioRootCutgenTime") return 29; else if(v == "mioProbingTime") return 28;
	      else if(v == "optimizerTime") return 35; else if(v == "presolveTime") return 38; else if(v == "mioDualBoundAfterPresolve") return 18;
	      else if(v == "presolveEliTime") return 36; else if(v == "presolveLindepTime") return 37; else if(v == "readDataTime") return 45;
	      else if(v == "writeDataTime") return 100; else if(v == "solItrPrimalObj") return 93; else if(v == "solItrPviolcon") return 96;
	      else if(v == "solItrPviolvar") return 98; else if(v == "solItrPviolbarvar") return 95; else if(v == "solItrPviolcones") return 97;
	      else if(v == "solItrPviolacc") return 94; else if(v == "solItrDualObj") return 77; else if(v == "solItrDviolcon") return 80;
	      else if(v == "solItrDviolvar") return 82; else if(v == "solItrDviolbarvar") return 79; else if(v == "solItrDviolcones") return 81;
	      else if(v == "solItrDviolacc") return 78; else if(v == "solItrNrmXc") return 90; else if(v == "solItrNrmXx") return 91;
	      else if(v == "solItrNrmBarx") return 84; else if(v == "solItrNrmY") return 92; else if(v == "solItrNrmSlc") return 85;
	      else if(v == "solItrNrmSuc") return 88; else if(v == "solItrNrmSlx") return 86; else if(v == "solItrNrmSux") return 89;
	      else if(v == "solItrNrmSnx") return 87; else if(v == "solItrNrmBars") return 83; else if(v == "solBasPrimalObj") return 63;
	      else if(v == "solBasPviolcon") return 64; else if(v == "solBasPviolvar") return 65; else if(v == "solBasDualObj") return 52;
	      else if(v == "solBasDviolcon") return 53; else if(v == "solBasDviolvar") return 54; else if(v == "solBasNrmXc") return 60;
	      else if(v == "solBasNrmXx") return 61; else if(v == "solBasNrmBarx") return 55; else if(v == "solBasNrmY") return 62;
	      else if(v == "solBasNrmSlc") return 56; else if(v == "solBasNrmSuc") return 58; else if(v == "solBasNrmSlx") return 57;
	      else if(v == "solBasNrmSux") return 59; else if(v == "solItgPrimalObj") return 69; else if(v == "solItgPviolcon") return 72;
	      else if(v == "solItgPviolvar") return 76; else if(v == "solItgPviolbarvar") return 71; else if(v == "solItgPviolcones") return 73;
	      else if(v == "solItgPviolacc") return 70; else if(v == "solItgPviolitg") return 75; else if(v == "solItgPvioldjc") return 74;
	      else if(v == "solItgNrmXc") return 67; else if(v == "solItgNrmXx") return 68; else if(v == "solItgNrmBarx") return 66;
	      else if(v == "presolveTotalPrimalPerturbation") return 39; else if(v == "intpntFactorNumFlops") return 9; else if(v == "qcqoReformulateTime") return 42;
	      else if(v == "qcqoReformulateMaxPerturbation") return 41; else if(v == "qcqoReformulateWorstCholeskyDiagScaling") return 44;
	      else if(v == "qcqoReformulateWorstCholeskyColumnScaling") return 43; else if(v == "primalRepairPenaltyObj") return 40; else if(v == "remoteTime") return 46;
	      else return -1;
}
/// <summary>
/// The same name maps to different codes depending on the kind of format. In this solution-format
/// table "task" is 2 and "jsonTask" is 3, but in the data-format table they are 5 and 8, so the
/// right converter must be used. "extension" is 0 in both tables.
/// </summary>
private static int String_to_solformat_value(string v)
{
  if(v == "extension") return 0; else if(v == "b") return 1; else if(v == "task") return 2; else if(v == "jsonTask") return 3;
	      else return -1;
}
/// <summary>
/// Data-format names run from 0 to 8. "mps" and "freeMps" are separate names with separate codes, 1
/// and 4.
/// </summary>
private static int String_to_dataformat_value(string v)
{
  if(v == "extension") return 0; else if(v == "mps") return 1; else if(v == "lp") return 2; else if(v == "op") return 3;
	      else if(v == "freeMps") return 4; else if(v == "task") return 5; else if(v == "ptf") return 6; else if(v == "cb") return 7;
	      else if(v == "jsonTask") return 8; else return -1;
}
/// <summary>
/// Only "sparse" is known and gives 0. Every other name gives -1.
/// </summary>
private static int String_to_symmattype_value(string v)
{
  if(v == "sparse") return 0; else return -1;
}
/// <summary>
/// "mps" and "lp" give 1 and 2 here, not the 1 and 2 they give as data formats only by coincidence
/// of order. This table has its own codes, and unknown names give -1.
/// </summary>
private static int String_to_nametype_value(string v)
{
  if(v == "gen") return 0; else if(v == "mps") return 1; else if(v == "lp") return 2; else return -1;
    }
  }
}
