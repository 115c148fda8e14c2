using System.Runtime;
using System.Runtime.ConstrainedExecution;
using System.Security.Cryptography;
using evnerel;

namespace evnerel.fusion
{
  public partial class Parameters {
      /// <summary>
      /// Maps a setting name to its integer parameter index, or returns -1 when the name matches
      /// none of the names listed. The comparison is ordinal and case-sensitive, so "NumThreads" or
      /// "numthreads" returns -1 rather than 95. A null argument matches no branch and also returns
      /// -1.
      /// </summary>
      private static int String_to_iparam_value(string v) {
          // The checks run top to bottom and the first exact match wins, so the order of the lines
          // does not affect results as long as every name appears only once. Each returned index
          // is distinct, and together they cover 0 through 186 without gaps, so adding a name
          // means choosing an index outside that set or deliberately matching the solver's own
          // numbering.
          if (v == "autoUpdateSolInfo") return 3;
          if (v == "removeUnusedSolutions") return 127;
          if (v == "intpntHotstart") return 18;
          if (v == "intpntPurify") return 25;
          // For example, "numThreads" returns 95. The indices follow no alphabetical or grouping
          // rule, so a value cannot be inferred from a name's neighbours and must be read from its
          // own line.
          if (v == "numThreads") return 95;
          if (v == "timingLevel") return 162;
          if (v == "mtSpincount") return 93;
          if (v == "maxNumWarnings") return 59;
          if (v == "optimizer") return 105;
          if (v == "biMaxIterations") return 8;
          if (v == "licenseTrhExpiryWrn") return 33;
          if (v == "logIncludeSummary") return 44;
          if (v == "logCutSecondOpt") return 40;
          if (v == "logAnaPro") return 36;
          if (v == "logResponse") return 52;
          if (v == "logLocalInfo") return 47;
          if (v == "logBi") return 37;
          if (v == "logBiFreq") return 38;
          if (v == "biCleanOptimizer") return 5;
          if (v == "intpntMaxNumRefinementSteps") return 21;
          if (v == "intpntStartingPoint") return 29;
          if (v == "intpntDiffStep") return 17;
          if (v == "intpntScaling") return 27;
          if (v == "intpntSolveForm") return 28;
          if (v == "logIntpnt") return 46;
          if (v == "intpntMaxIterations") return 19;
          if (v == "intpntOffColTrh") return 22;
          if (v == "intpntOrderMethod") return 24;
          if (v == "intpntOrderGpNumSeeds") return 23;
          if (v == "intpntBasis") return 16;
          if (v == "biIgnoreMaxIter") return 6;
          if (v == "biIgnoreNumError") return 7;
          if (v == "intpntMaxNumCor") return 20;
          if (v == "presolveUse") return 116;
          if (v == "presolveLevel") return 110;
          if (v == "logPresolve") return 51;
          if (v == "presolveLindepUse") return 113;
          if (v == "presolveMaxNumPass") return 114;
          if (v == "presolveEliminatorMaxNumTries") return 109;
          if (v == "presolveEliminatorMaxFill") return 108;
          if (v == "presolveMaxNumReductions") return 115;
          if (v == "simDetectPwl") return 133;
          if (v == "simStabilityPriority") return 155;
          if (v == "simPrimalCrash") return 144;
          if (v == "logSim") return 55;
          if (v == "logSimMinor") return 57;
          if (v == "logSimFreq") return 56;
          if (v == "simPrimalRestrictSelection") return 146;
          if (v == "simPrimalSelection") return 147;
          if (v == "simDualRestrictSelection") return 136;
          if (v == "simDualSelection") return 137;
          if (v == "simMaxIterations") return 141;
          if (v == "simHotstartLu") return 140;
          if (v == "simRefactorFreq") return 148;
          if (v == "simSeed") return 153;
          if (v == "mioMode") return 78;
          if (v == "logMio") return 48;
          if (v == "logMioFreq") return 49;
          if (v == "mioMaxNumRelaxs") return 74;
          if (v == "mioMaxNumBranches") return 73;
          if (v == "mioMaxNumRootCutRounds") return 75;
          if (v == "mioMaxNumSolutions") return 76;
          if (v == "mioNodeSelection") return 80;
          if (v == "mioHeuristicLevel") return 72;
          if (v == "mioProbingLevel") return 84;
          if (v == "mioSymmetryLevel") return 91;
          if (v == "mioPresolveAggregatorUse") return 83;
          if (v == "mioNumericalEmphasisLevel") return 81;
          if (v == "mioMemoryEmphasisLevel") return 77;
          if (v == "mioCutSelectionLevel") return 69;
          if (v == "mioVbDetectionLevel") return 92;
          if (v == "mioBranchDir") return 60;
          if (v == "mioRootOptimizer") return 88;
          if (v == "mioNodeOptimizer") return 79;
          if (v == "mioPerspectiveReformulate") return 82;
          if (v == "mioPropagateObjectiveConstraint") return 85;
          if (v == "mioSeed") return 90;
          if (v == "mioConicOuterApproximation") return 61;
          if (v == "mioQcqoReformulationMethod") return 86;
          if (v == "mioDataPermutationMethod") return 70;
          if (v == "readKeepFreeCon") return 122;
          if (v == "readMpsFormat") return 123;
          if (v == "writeMpsFormat") return 178;
          if (v == "readMpsWidth") return 124;
          if (v == "readDebug") return 121;
          if (v == "writeDataParam") return 167;
          if (v == "writeFreeCon") return 168;
          if (v == "writeGenericNames") return 169;
          if (v == "writeGenericNamesIo") return 170;
          if (v == "writeCompression") return 166;
          if (v == "writeMpsInt") return 179;
          if (v == "writeLpLineWidth") return 177;
          if (v == "writeLpFullObj") return 176;
          if (v == "writeJsonIndentation") return 175;
          if (v == "writeSolIgnoreInvalidNames") return 183;
          if (v == "writeSolHead") return 182;
          if (v == "writeSolConstraints") return 181;
          if (v == "writeSolVariables") return 184;
          if (v == "writeSolBarvariables") return 180;
          if (v == "writeBasHead") return 164;
          if (v == "writeBasConstraints") return 163;
          if (v == "writeBasVariables") return 165;
          if (v == "writeIntHead") return 173;
          if (v == "writeIntConstraints") return 172;
          if (v == "writeIntVariables") return 174;
          if (v == "solReadNameWidth") return 159;
          if (v == "solReadWidth") return 160;
          if (v == "infeasReportAuto") return 14;
          if (v == "infeasReportLevel") return 15;
          if (v == "infeasGenericNames") return 12;
          if (v == "logInfeasAna") return 45;
          if (v == "licenseWait") return 34;
          if (v == "licenseSuppressExpireWrns") return 32;
          if (v == "licensePauseTime") return 31;
          if (v == "licenseDebug") return 30;
          if (v == "solFilterKeepBasic") return 157;
          if (v == "solFilterKeepRanged") return 158;
          // Some names are prefixes of others, such as "log" and "logFile", or "simHotstart" and
          // "simHotstartLu". This is harmless because each test compares the whole string rather
          // than a prefix.
          if (v == "log") return 35;
          if (v == "logExpand") return 41;
          if (v == "logFile") return 43;
          if (v == "logOrder") return 50;
          if (v == "logSensitivity") return 53;
          if (v == "logSensitivityOpt") return 54;
          if (v == "readTaskIgnoreParam") return 125;
          if (v == "writeTaskIncSol") return 185;
          if (v == "paramReadCaseName") return 106;
          if (v == "paramReadIgnError") return 107;
          if (v == "solutionCallback") return 161;
          if (v == "simScaling") return 151;
          if (v == "simScalingMethod") return 152;
          if (v == "simPrimalPhaseoneMethod") return 145;
          if (v == "simDualPhaseoneMethod") return 135;
          if (v == "simMaxNumSetbacks") return 142;
          if (v == "simHotstart") return 139;
          if (v == "simBasisFactorUse") return 131;
          if (v == "simDegen") return 132;
          if (v == "simReformulation") return 149;
          if (v == "simExploitDupvec") return 138;
          if (v == "simSaveLu") return 150;
          if (v == "simNonSingular") return 143;
          if (v == "simDualCrash") return 134;
          if (v == "logStorage") return 58;
          if (v == "infeasPreferPrimal") return 13;
          if (v == "opfWriteLineLength") return 98;
          if (v == "opfWriteHints") return 97;
          if (v == "opfWriteParameters") return 99;
          if (v == "opfWriteProblem") return 100;
          if (v == "opfWriteHeader") return 96;
          if (v == "opfWriteSolutions") return 104;
          if (v == "opfWriteSolBas") return 101;
          if (v == "opfWriteSolItg") return 102;
          if (v == "opfWriteSolItr") return 103;
          if (v == "ptfWriteTransform") return 120;
          if (v == "ptfWriteSolutions") return 119;
          if (v == "ptfWriteParameters") return 118;
          if (v == "primalRepairOptimizer") return 117;
          if (v == "mioRootRepeatPresolveLevel") return 89;
          if (v == "mioCutCmir") return 64;
          if (v == "mioCutClique") return 63;
          if (v == "mioCutImpliedBound") return 66;
          if (v == "mioCutKnapsackCover") return 67;
          if (v == "mioCutGmi") return 65;
          if (v == "mioCutLipro") return 68;
          if (v == "sensitivityType") return 130;
          if (v == "mioConstructSol") return 62;
          if (v == "presolveLindepRelWorkTrh") return 112;
          if (v == "presolveLindepAbsWorkTrh") return 111;
          if (v == "sensitivityAll") return 128;
          if (v == "logFeasRepair") return 42;
          if (v == "cacheLicense") return 9;
          if (v == "intpntRegularizationUse") return 26;
          if (v == "simSolveForm") return 154;
          if (v == "simSwitchOptimizer") return 156;
          if (v == "writeIgnoreIncompatibleItems") return 171;
          if (v == "checkConvexity") return 10;
          if (v == "logCheckConvexity") return 39;
          if (v == "autoSortABeforeOpt") return 2;
          if (v == "sensitivityOptimizer") return 129;
          if (v == "writeXmlMode") return 186;
          // The lowest index, 0, is a valid result. Callers must treat only a negative return as
          // "unknown" and must not treat 0 as a failure.
          if (v == "anaSolBasis") return 0;
          if (v == "anaSolPrintViolated") return 1;
          if (v == "basisSolveUsePlusOne") return 4;
          if (v == "compressStatfile") return 11;
          if (v == "mioRinsMaxNodes") return 87;
          if (v == "mioFeaspumpLevel") return 71;
          // This short name is used exactly as written, and its index, 94, lies between
          // "mtSpincount" (93) and "numThreads" (95).
          if (v == "ng") return 94;
          if (v == "remoteUseCompression") return 126;
          // This is reached for an empty string, a null, a misspelled name, or a name with
          // different casing. The -1 sentinel lies outside the valid range of 0 to 186, so callers
          // can separate invalid names from valid ones with a single sign check.
          return -1;
      }
  }
}
