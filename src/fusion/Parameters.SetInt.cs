/*
 * Validates one integer-valued parameter assignment by name and, when it is accepted, writes it
 * into the model through M.Task_put_param under the matching solver key. SetParameter is a single
 * ordered else-if chain on the name, with two separate rejections in front of it. Names of
 * integer-keyed settings are range-checked as integers. Names of real-valued settings first widen
 * the integer to double and check that. Recognised names that take no integer throw ParameterError
 * for any value, and a name matching no branch throws "Unknown parameter". Each branch either
 * throws or makes exactly one Task_put_param call, and the class keeps no state of its own.
 */
using System;
using evnerel;


namespace evnerel.fusion
{
/**
   Interface class containing all methods for setting model parameters.
*/
public partial class Parameters
{

    /**
      Sets the value of a parameter name for a model M.
    */
    public static void SetParameter(    Model                 M          /** Destination of the parameter change. */ 
                                         , System.String        name       /** The name of the parameter to set. */ 
                                         , System.Int32         value      /** The new parameter value. */){
          // These two names are tested by standalone ifs ahead of the main chain. Because each
          // body throws, control never falls through into the chain for them. Every integer is
          // refused for both, so neither needs a value check.
          if (name == "autoUpdateSolInfo")
        {
            throw new ParameterError("Invalid value for parameter (autoUpdateSolInfo)");
          }
        if (name == "removeUnusedSolutions")
        {
            throw new ParameterError("Invalid value for parameter (removeUnusedSolutions)");
          }
        // The main chain starts here with the integer-keyed settings. Names are compared with
        // string ==, which is ordinal and case-sensitive, so "NumThreads" matches nothing and ends
        // at "Unknown parameter". A null name equals none of the literals and reaches the same
        // final branch. The first matching branch wins and the rest are skipped.
        if (name == "numThreads")
        {
            
          // The value must be non-negative, so 0 is accepted and -1 is rejected. The same lower
          // bound of zero recurs in most of the integer branches below.
          if (value < 0)
          {
            throw new ParameterError("Invalid value for parameter (numThreads)");
          }
          // M is dereferenced only after the value has passed its check. A rejected value
          // therefore throws ParameterError and never touches the model, even when M is null.
          M.Task_put_param("MSK_IPAR_NUM_THREADS",value);
          }
        else if (name == "mtSpincount")
        {
            
          // The bounds are inclusive: 0 and 1000000000 pass, while -1 and 1000000001 fail. Both
          // limits fit in Int32, whose maximum is 2147483647, so the upper test can trigger.
          if (value < 0 || value > 1000000000)
          {
            throw new ParameterError("Invalid value for parameter (mtSpincount)");
          }
          M.Task_put_param("MSK_IPAR_MT_SPINCOUNT",value);
          }
        else if (name == "optimizer")
        {
            // This name is recognised but has no integer form here. The branch throws for every
            // value, 0 included, without inspecting it.
            throw new ParameterError("Invalid value for parameter (optimizer)");
          }
        else if (name == "biMaxIterations")
        {
            
          // This branch follows the common pattern of rejecting anything below zero and forwarding
          // the rest unchanged, with no upper limit.
          if (value < 0)
          {
            throw new ParameterError("Invalid value for parameter (biMaxIterations)");
          }
          M.Task_put_param("MSK_IPAR_BI_MAX_ITERATIONS",value);
          }
        else if (name == "licenseTrhExpiryWrn")
        {
            
          if (value < 0)
          {
            throw new ParameterError("Invalid value for parameter (licenseTrhExpiryWrn)");
          }
          M.Task_put_param("MSK_IPAR_LICENSE_TRH_EXPIRY_WRN",value);
          }
        else if (name == "logCutSecondOpt")
        {
            
          if (value < 0)
          {
            throw new ParameterError("Invalid value for parameter (logCutSecondOpt)");
          }
          M.Task_put_param("MSK_IPAR_LOG_CUT_SECOND_OPT",value);
          }
        else if (name == "logResponse")
        {
            
          if (value < 0)
          {
            throw new ParameterError("Invalid value for parameter (logResponse)");
          }
          M.Task_put_param("MSK_IPAR_LOG_RESPONSE",value);
          }
        else if (name == "logLocalInfo")
        {
            // Like the other throw-only branches, this one refuses every integer. It exists so the
            // name yields this specific message instead of "Unknown parameter".
            throw new ParameterError("Invalid value for parameter (logLocalInfo)");
          }
        else if (name == "logBi")
        {
            
          if (value < 0)
          {
            throw new ParameterError("Invalid value for parameter (logBi)");
          }
          M.Task_put_param("MSK_IPAR_LOG_BI",value);
          }
        else if (name == "logBiFreq")
        {
            
          if (value < 0)
          {
            throw new ParameterError("Invalid value for parameter (logBiFreq)");
          }
          M.Task_put_param("MSK_IPAR_LOG_BI_FREQ",value);
          }
        else if (name == "biCleanOptimizer")
        {
            throw new ParameterError("Invalid value for parameter (biCleanOptimizer)");
          }
        else if (name == "intpntStartingPoint")
        {
            throw new ParameterError("Invalid value for parameter (intpntStartingPoint)");
          }
        else if (name == "intpntDiffStep")
        {
            throw new ParameterError("Invalid value for parameter (intpntDiffStep)");
          }
        else if (name == "intpntScaling")
        {
            throw new ParameterError("Invalid value for parameter (intpntScaling)");
          }
        else if (name == "intpntSolveForm")
        {
            throw new ParameterError("Invalid value for parameter (intpntSolveForm)");
          }
        else if (name == "logIntpnt")
        {
            
          if (value < 0)
          {
            throw new ParameterError("Invalid value for parameter (logIntpnt)");
          }
          M.Task_put_param("MSK_IPAR_LOG_INTPNT",value);
          }
        else if (name == "intpntMaxIterations")
        {
            
          if (value < 0)
          {
            throw new ParameterError("Invalid value for parameter (intpntMaxIterations)");
          }
          M.Task_put_param("MSK_IPAR_INTPNT_MAX_ITERATIONS",value);
          }
        else if (name == "intpntOffColTrh")
        {
            
          if (value < 0)
          {
            throw new ParameterError("Invalid value for parameter (intpntOffColTrh)");
          }
          M.Task_put_param("MSK_IPAR_INTPNT_OFF_COL_TRH",value);
          }
        else if (name == "intpntOrderMethod")
        {
            throw new ParameterError("Invalid value for parameter (intpntOrderMethod)");
          }
        else if (name == "intpntOrderGpNumSeeds")
        {
            
          if (value < 0)
          {
            throw new ParameterError("Invalid value for parameter (intpntOrderGpNumSeeds)");
          }
          M.Task_put_param("MSK_IPAR_INTPNT_ORDER_GP_NUM_SEEDS",value);
          }
        else if (name == "intpntBasis")
        {
            throw new ParameterError("Invalid value for parameter (intpntBasis)");
          }
        else if (name == "biIgnoreMaxIter")
        {
            throw new ParameterError("Invalid value for parameter (biIgnoreMaxIter)");
          }
        else if (name == "biIgnoreNumError")
        {
            throw new ParameterError("Invalid value for parameter (biIgnoreNumError)");
          }
        else if (name == "intpntMaxNumCor")
        {
            
          // The lower bound here is -1 rather than 0. So -1 is forwarded, -2 throws, and there is
          // no upper limit.
          if (value < -1)
          {
            throw new ParameterError("Invalid value for parameter (intpntMaxNumCor)");
          }
          M.Task_put_param("MSK_IPAR_INTPNT_MAX_NUM_COR",value);
          }
        else if (name == "presolveUse")
        {
            throw new ParameterError("Invalid value for parameter (presolveUse)");
          }
        else if (name == "presolveLevel")
        {
          // There is no range check in this branch: any Int32, negative values included, goes
          // straight to Task_put_param. Whatever limits apply are left to the model side.
          M.Task_put_param("MSK_IPAR_PRESOLVE_LEVEL",value);
          }
        else if (name == "logPresolve")
        {
            
          if (value < 0)
          {
            throw new ParameterError("Invalid value for parameter (logPresolve)");
          }
          M.Task_put_param("MSK_IPAR_LOG_PRESOLVE",value);
          }
        else if (name == "presolveLindepUse")
        {
            throw new ParameterError("Invalid value for parameter (presolveLindepUse)");
          }
        else if (name == "presolveMaxNumPass")
        {
          // This branch also forwards the value with no check, so -5 is written as -5.
          M.Task_put_param("MSK_IPAR_PRESOLVE_MAX_NUM_PASS",value);
          }
        else if (name == "presolveEliminatorMaxNumTries")
        {
          // The value is passed through unchecked, like the preceding presolve branch.
          M.Task_put_param("MSK_IPAR_PRESOLVE_ELIMINATOR_MAX_NUM_TRIES",value);
          }
        else if (name == "presolveEliminatorMaxFill")
        {
          // The value is passed through unchecked as well.
          M.Task_put_param("MSK_IPAR_PRESOLVE_ELIMINATOR_MAX_FILL",value);
          }
        else if (name == "simPrimalCrash")
        {
            
          if (value < 0)
          {
            throw new ParameterError("Invalid value for parameter (simPrimalCrash)");
          }
          M.Task_put_param("MSK_IPAR_SIM_PRIMAL_CRASH",value);
          }
        else if (name == "logSim")
        {
            
          if (value < 0)
          {
            throw new ParameterError("Invalid value for parameter (logSim)");
          }
          M.Task_put_param("MSK_IPAR_LOG_SIM",value);
          }
        else if (name == "logSimMinor")
        {
            
          if (value < 0)
          {
            throw new ParameterError("Invalid value for parameter (logSimMinor)");
          }
          M.Task_put_param("MSK_IPAR_LOG_SIM_MINOR",value);
          }
        else if (name == "logSimFreq")
        {
            
          if (value < 0)
          {
            throw new ParameterError("Invalid value for parameter (logSimFreq)");
          }
          M.Task_put_param("MSK_IPAR_LOG_SIM_FREQ",value);
          }
        else if (name == "simPrimalRestrictSelection")
        {
            
          // The range is inclusive from 0 to 100, so 100 is accepted and 101 is rejected.
          if (value < 0 || value > 100)
          {
            throw new ParameterError("Invalid value for parameter (simPrimalRestrictSelection)");
          }
          M.Task_put_param("MSK_IPAR_SIM_PRIMAL_RESTRICT_SELECTION",value);
          }
        else if (name == "simPrimalSelection")
        {
            throw new ParameterError("Invalid value for parameter (simPrimalSelection)");
          }
        else if (name == "simDualRestrictSelection")
        {
            
          // This branch uses the same inclusive range of 0 to 100 as the primal counterpart above.
          if (value < 0 || value > 100)
          {
            throw new ParameterError("Invalid value for parameter (simDualRestrictSelection)");
          }
          M.Task_put_param("MSK_IPAR_SIM_DUAL_RESTRICT_SELECTION",value);
          }
        else if (name == "simDualSelection")
        {
            throw new ParameterError("Invalid value for parameter (simDualSelection)");
          }
        else if (name == "simMaxIterations")
        {
            
          if (value < 0)
          {
            throw new ParameterError("Invalid value for parameter (simMaxIterations)");
          }
          M.Task_put_param("MSK_IPAR_SIM_MAX_ITERATIONS",value);
          }
        else if (name == "simHotstartLu")
        {
            throw new ParameterError("Invalid value for parameter (simHotstartLu)");
          }
        else if (name == "simRefactorFreq")
        {
            
          if (value < 0)
          {
            throw new ParameterError("Invalid value for parameter (simRefactorFreq)");
          }
          M.Task_put_param("MSK_IPAR_SIM_REFACTOR_FREQ",value);
          }
        else if (name == "simSeed")
        {
            
          // Seeds must lie in the inclusive range 0 to 32749. So 32749 is written and 32750
          // throws.
          if (value < 0 || value > 32749)
          {
            throw new ParameterError("Invalid value for parameter (simSeed)");
          }
          M.Task_put_param("MSK_IPAR_SIM_SEED",value);
          }
        else if (name == "mioMode")
        {
            throw new ParameterError("Invalid value for parameter (mioMode)");
          }
        else if (name == "logMio")
        {
            
          if (value < 0)
          {
            throw new ParameterError("Invalid value for parameter (logMio)");
          }
          M.Task_put_param("MSK_IPAR_LOG_MIO",value);
          }
        else if (name == "logMioFreq")
        {
          // There is no check in this branch, so negative values are forwarded too. This differs
          // from the logMio branch just above, which rejects anything below zero.
          M.Task_put_param("MSK_IPAR_LOG_MIO_FREQ",value);
          }
        else if (name == "mioMaxNumRelaxs")
        {
          // This value is unchecked and forwarded as is.
          M.Task_put_param("MSK_IPAR_MIO_MAX_NUM_RELAXS",value);
          }
        else if (name == "mioMaxNumBranches")
        {
          // This value is unchecked and forwarded as is.
          M.Task_put_param("MSK_IPAR_MIO_MAX_NUM_BRANCHES",value);
          }
        else if (name == "mioMaxNumRootCutRounds")
        {
            
          if (value < 0)
          {
            throw new ParameterError("Invalid value for parameter (mioMaxNumRootCutRounds)");
          }
          M.Task_put_param("MSK_IPAR_MIO_MAX_NUM_ROOT_CUT_ROUNDS",value);
          }
        else if (name == "mioMaxNumSolutions")
        {
          // This value is unchecked and forwarded as is.
          M.Task_put_param("MSK_IPAR_MIO_MAX_NUM_SOLUTIONS",value);
          }
        else if (name == "mioNodeSelection")
        {
            throw new ParameterError("Invalid value for parameter (mioNodeSelection)");
          }
        else if (name == "mioHeuristicLevel")
        {
          // This value is unchecked and forwarded as is.
          M.Task_put_param("MSK_IPAR_MIO_HEURISTIC_LEVEL",value);
          }
        else if (name == "mioProbingLevel")
        {
            
          // The inclusive range runs from -1 to 3. Here -1 passes, -2 fails, and 4 fails.
          if (value < -1 || value > 3)
          {
            throw new ParameterError("Invalid value for parameter (mioProbingLevel)");
          }
          M.Task_put_param("MSK_IPAR_MIO_PROBING_LEVEL",value);
          }
        else if (name == "mioSymmetryLevel")
        {
            
          // The inclusive range runs from -1 to 4, so any of the six values from -1 through 4 is
          // written.
          if (value < -1 || value > 4)
          {
            throw new ParameterError("Invalid value for parameter (mioSymmetryLevel)");
          }
          M.Task_put_param("MSK_IPAR_MIO_SYMMETRY_LEVEL",value);
          }
        else if (name == "mioPresolveAggregatorUse")
        {
            throw new ParameterError("Invalid value for parameter (mioPresolveAggregatorUse)");
          }
        else if (name == "mioNumericalEmphasisLevel")
        {
            
          // Only 0, 1 or 2 are accepted.
          if (value < 0 || value > 2)
          {
            throw new ParameterError("Invalid value for parameter (mioNumericalEmphasisLevel)");
          }
          M.Task_put_param("MSK_IPAR_MIO_NUMERICAL_EMPHASIS_LEVEL",value);
          }
        else if (name == "mioMemoryEmphasisLevel")
        {
            
          // Only 0 and 1 pass this test.
          if (value < 0 || value > 1)
          {
            throw new ParameterError("Invalid value for parameter (mioMemoryEmphasisLevel)");
          }
          M.Task_put_param("MSK_IPAR_MIO_MEMORY_EMPHASIS_LEVEL",value);
          }
        else if (name == "mioCutSelectionLevel")
        {
            
          // Only -1, 0 and 1 pass this test.
          if (value < -1 || value > 1)
          {
            throw new ParameterError("Invalid value for parameter (mioCutSelectionLevel)");
          }
          M.Task_put_param("MSK_IPAR_MIO_CUT_SELECTION_LEVEL",value);
          }
        else if (name == "mioVbDetectionLevel")
        {
            
          // The inclusive range runs from -1 to 2: -1 is written and 3 is rejected.
          if (value < -1 || value > 2)
          {
            throw new ParameterError("Invalid value for parameter (mioVbDetectionLevel)");
          }
          M.Task_put_param("MSK_IPAR_MIO_VB_DETECTION_LEVEL",value);
          }
        else if (name == "mioBranchDir")
        {
            throw new ParameterError("Invalid value for parameter (mioBranchDir)");
          }
        else if (name == "mioRootOptimizer")
        {
            throw new ParameterError("Invalid value for parameter (mioRootOptimizer)");
          }
        else if (name == "mioNodeOptimizer")
        {
            throw new ParameterError("Invalid value for parameter (mioNodeOptimizer)");
          }
        else if (name == "mioPerspectiveReformulate")
        {
            throw new ParameterError("Invalid value for parameter (mioPerspectiveReformulate)");
          }
        else if (name == "mioPropagateObjectiveConstraint")
        {
            throw new ParameterError("Invalid value for parameter (mioPropagateObjectiveConstraint)");
          }
        else if (name == "mioSeed")
        {
            
          if (value < 0)
          {
            throw new ParameterError("Invalid value for parameter (mioSeed)");
          }
          M.Task_put_param("MSK_IPAR_MIO_SEED",value);
          }
        else if (name == "mioConicOuterApproximation")
        {
            throw new ParameterError("Invalid value for parameter (mioConicOuterApproximation)");
          }
        else if (name == "mioQcqoReformulationMethod")
        {
            throw new ParameterError("Invalid value for parameter (mioQcqoReformulationMethod)");
          }
        else if (name == "mioDataPermutationMethod")
        {
            throw new ParameterError("Invalid value for parameter (mioDataPermutationMethod)");
          }
        else if (name == "writeLpLineWidth")
        {
            
          // There is a minimum of 40 and no maximum, so 39 throws while 40 and anything above are
          // written.
          if (value < 40)
          {
            throw new ParameterError("Invalid value for parameter (writeLpLineWidth)");
          }
          M.Task_put_param("MSK_IPAR_WRITE_LP_LINE_WIDTH",value);
          }
        else if (name == "writeLpFullObj")
        {
            throw new ParameterError("Invalid value for parameter (writeLpFullObj)");
          }
        else if (name == "writeJsonIndentation")
        {
            throw new ParameterError("Invalid value for parameter (writeJsonIndentation)");
          }
        else if (name == "infeasReportAuto")
        {
            throw new ParameterError("Invalid value for parameter (infeasReportAuto)");
          }
        else if (name == "logInfeasAna")
        {
            
          if (value < 0)
          {
            throw new ParameterError("Invalid value for parameter (logInfeasAna)");
          }
          M.Task_put_param("MSK_IPAR_LOG_INFEAS_ANA",value);
          }
        else if (name == "licenseWait")
        {
            throw new ParameterError("Invalid value for parameter (licenseWait)");
          }
        else if (name == "licenseSuppressExpireWrns")
        {
            throw new ParameterError("Invalid value for parameter (licenseSuppressExpireWrns)");
          }
        else if (name == "licensePauseTime")
        {
            
          // The inclusive range runs from 0 to 1000000.
          if (value < 0 || value > 1000000)
          {
            throw new ParameterError("Invalid value for parameter (licensePauseTime)");
          }
          M.Task_put_param("MSK_IPAR_LICENSE_PAUSE_TIME",value);
          }
        else if (name == "licenseDebug")
        {
            throw new ParameterError("Invalid value for parameter (licenseDebug)");
          }
        else if (name == "log")
        {
            
          if (value < 0)
          {
            throw new ParameterError("Invalid value for parameter (log)");
          }
          M.Task_put_param("MSK_IPAR_LOG",value);
          }
        else if (name == "logExpand")
        {
            
          if (value < 0)
          {
            throw new ParameterError("Invalid value for parameter (logExpand)");
          }
          M.Task_put_param("MSK_IPAR_LOG_EXPAND",value);
          }
        else if (name == "logFile")
        {
            
          if (value < 0)
          {
            throw new ParameterError("Invalid value for parameter (logFile)");
          }
          M.Task_put_param("MSK_IPAR_LOG_FILE",value);
          }
        else if (name == "logOrder")
        {
            
          if (value < 0)
          {
            throw new ParameterError("Invalid value for parameter (logOrder)");
          }
          M.Task_put_param("MSK_IPAR_LOG_ORDER",value);
          }
        else if (name == "simScaling")
        {
            throw new ParameterError("Invalid value for parameter (simScaling)");
          }
        else if (name == "simScalingMethod")
        {
            throw new ParameterError("Invalid value for parameter (simScalingMethod)");
          }
        else if (name == "simPrimalPhaseoneMethod")
        {
            
          // The inclusive range runs from 0 to 10.
          if (value < 0 || value > 10)
          {
            throw new ParameterError("Invalid value for parameter (simPrimalPhaseoneMethod)");
          }
          M.Task_put_param("MSK_IPAR_SIM_PRIMAL_PHASEONE_METHOD",value);
          }
        else if (name == "simDualPhaseoneMethod")
        {
            
          // This branch uses the same inclusive 0 to 10 range as the primal phase-one branch.
          if (value < 0 || value > 10)
          {
            throw new ParameterError("Invalid value for parameter (simDualPhaseoneMethod)");
          }
          M.Task_put_param("MSK_IPAR_SIM_DUAL_PHASEONE_METHOD",value);
          }
        else if (name == "simMaxNumSetbacks")
        {
            
          if (value < 0)
          {
            throw new ParameterError("Invalid value for parameter (simMaxNumSetbacks)");
          }
          M.Task_put_param("MSK_IPAR_SIM_MAX_NUM_SETBACKS",value);
          }
        else if (name == "simHotstart")
        {
            throw new ParameterError("Invalid value for parameter (simHotstart)");
          }
        else if (name == "simBasisFactorUse")
        {
            throw new ParameterError("Invalid value for parameter (simBasisFactorUse)");
          }
        else if (name == "simDegen")
        {
            throw new ParameterError("Invalid value for parameter (simDegen)");
          }
        else if (name == "simReformulation")
        {
            throw new ParameterError("Invalid value for parameter (simReformulation)");
          }
        else if (name == "simExploitDupvec")
        {
            throw new ParameterError("Invalid value for parameter (simExploitDupvec)");
          }
        else if (name == "simSaveLu")
        {
            throw new ParameterError("Invalid value for parameter (simSaveLu)");
          }
        else if (name == "simNonSingular")
        {
            throw new ParameterError("Invalid value for parameter (simNonSingular)");
          }
        else if (name == "simDualCrash")
        {
            
          if (value < 0)
          {
            throw new ParameterError("Invalid value for parameter (simDualCrash)");
          }
          M.Task_put_param("MSK_IPAR_SIM_DUAL_CRASH",value);
          }
        else if (name == "infeasPreferPrimal")
        {
            throw new ParameterError("Invalid value for parameter (infeasPreferPrimal)");
          }
        else if (name == "mioRootRepeatPresolveLevel")
        {
            
          // Only -1, 0 and 1 are accepted.
          if (value < -1 || value > 1)
          {
            throw new ParameterError("Invalid value for parameter (mioRootRepeatPresolveLevel)");
          }
          M.Task_put_param("MSK_IPAR_MIO_ROOT_REPEAT_PRESOLVE_LEVEL",value);
          }
        else if (name == "mioCutCmir")
        {
            throw new ParameterError("Invalid value for parameter (mioCutCmir)");
          }
        else if (name == "mioCutClique")
        {
            throw new ParameterError("Invalid value for parameter (mioCutClique)");
          }
        else if (name == "mioCutImpliedBound")
        {
            throw new ParameterError("Invalid value for parameter (mioCutImpliedBound)");
          }
        else if (name == "mioCutKnapsackCover")
        {
            throw new ParameterError("Invalid value for parameter (mioCutKnapsackCover)");
          }
        else if (name == "mioCutGmi")
        {
            throw new ParameterError("Invalid value for parameter (mioCutGmi)");
          }
        else if (name == "mioCutLipro")
        {
            throw new ParameterError("Invalid value for parameter (mioCutLipro)");
          }
        else if (name == "mioConstructSol")
        {
            throw new ParameterError("Invalid value for parameter (mioConstructSol)");
          }
        else if (name == "presolveLindepRelWorkTrh")
        {
          // There is no range check here, so any Int32 is forwarded.
          M.Task_put_param("MSK_IPAR_PRESOLVE_LINDEP_REL_WORK_TRH",value);
          }
        else if (name == "presolveLindepAbsWorkTrh")
        {
          // There is no range check here, so any Int32 is forwarded.
          M.Task_put_param("MSK_IPAR_PRESOLVE_LINDEP_ABS_WORK_TRH",value);
          }
        else if (name == "cacheLicense")
        {
            throw new ParameterError("Invalid value for parameter (cacheLicense)");
          }
        else if (name == "intpntRegularizationUse")
        {
            throw new ParameterError("Invalid value for parameter (intpntRegularizationUse)");
          }
        else if (name == "simSolveForm")
        {
            throw new ParameterError("Invalid value for parameter (simSolveForm)");
          }
        else if (name == "simSwitchOptimizer")
        {
            throw new ParameterError("Invalid value for parameter (simSwitchOptimizer)");
          }
        else if (name == "mioRinsMaxNodes")
        {
            
          // The lower bound is -1 with no upper limit: -1 passes and -2 fails.
          if (value < -1)
          {
            throw new ParameterError("Invalid value for parameter (mioRinsMaxNodes)");
          }
          M.Task_put_param("MSK_IPAR_MIO_RINS_MAX_NODES",value);
          }
        else if (name == "mioFeaspumpLevel")
        {
            
          // The inclusive range runs from -1 to 2.
          if (value < -1 || value > 2)
          {
            throw new ParameterError("Invalid value for parameter (mioFeaspumpLevel)");
          }
          M.Task_put_param("MSK_IPAR_MIO_FEASPUMP_LEVEL",value);
          }
        else if (name == "remoteUseCompression")
        {
            // This is the last integer-keyed name. The else after this block continues the same
            // chain into the real-valued keys, so a name is still matched at most once.
            throw new ParameterError("Invalid value for parameter (remoteUseCompression)");
        }
        else
        if (name == "optimizerMaxTime")
        {
          // Real-valued keys start here. The Int32 is widened to double before any check or write,
          // and every Int32 converts exactly, so 7 becomes 7.0 with no rounding. The double local
          // means Task_put_param receives a floating-point value for these keys. This branch has
          // no check, so a negative value such as -1 is written as -1.0.
          double val = value;
          M.Task_put_param("MSK_DPAR_OPTIMIZER_MAX_TIME",val);
          }
        else if (name == "lowerObjCut")
        {
          // The value is widened and written without a check, so any sign is allowed.
          double val = value;
          M.Task_put_param("MSK_DPAR_LOWER_OBJ_CUT",val);
          }
        else if (name == "upperObjCut")
        {
          // The value is widened and written without a check.
          double val = value;
          M.Task_put_param("MSK_DPAR_UPPER_OBJ_CUT",val);
          }
        else if (name == "upperObjCutFiniteTrh")
        {
          // The value is widened and written without a check.
          double val = value;
          M.Task_put_param("MSK_DPAR_UPPER_OBJ_CUT_FINITE_TRH",val);
          }
        else if (name == "lowerObjCutFiniteTrh")
        {
          // The value is widened and written without a check.
          double val = value;
          M.Task_put_param("MSK_DPAR_LOWER_OBJ_CUT_FINITE_TRH",val);
          }
        else if (name == "intpntTolRelGap")
        {
          double val = value;
            
          // The comparison is done on the widened double. Every integer at or below 0 falls under
          // 1.0e-14 and throws, while 1 and above pass.
          if (val < 1.0e-14)
          {
            throw new ParameterError("Invalid value for parameter (intpntTolRelGap)");
          }
          M.Task_put_param("MSK_DPAR_INTPNT_TOL_REL_GAP",val);
          }
        else if (name == "intpntTolStepSize")
        {
          double val = value;
            
          // With an integer source, only 0 and 1 lie inside the inclusive range of 0.0 to 1.0.
          if (val < 0.0 || val > 1.0)
          {
            throw new ParameterError("Invalid value for parameter (intpntTolStepSize)");
          }
          M.Task_put_param("MSK_DPAR_INTPNT_TOL_STEP_SIZE",val);
          }
        else if (name == "simLuTolRelPiv")
        {
          double val = value;
            
          if (val < 1.0e-6 || val > 0.999999)
          {
            throw new ParameterError("Invalid value for parameter (simLuTolRelPiv)");
          }
          M.Task_put_param("MSK_DPAR_SIM_LU_TOL_REL_PIV",val);
          }
        else if (name == "intpntTolRelStep")
        {
          double val = value;
            
          if (val < 0.0001 || val > 0.999999)
          {
            throw new ParameterError("Invalid value for parameter (intpntTolRelStep)");
          }
          M.Task_put_param("MSK_DPAR_INTPNT_TOL_REL_STEP",val);
          }
        else if (name == "intpntTolPath")
        {
          double val = value;
            
          // The inclusive range is 0.0 to 0.9999, so from an integer only 0 passes and 1 is
          // rejected.
          if (val < 0.0 || val > 0.9999)
          {
            throw new ParameterError("Invalid value for parameter (intpntTolPath)");
          }
          M.Task_put_param("MSK_DPAR_INTPNT_TOL_PATH",val);
          }
        else if (name == "intpntTolPfeas")
        {
          double val = value;
            
          // This branch checks the same inclusive unit interval, so only 0 and 1 are forwarded.
          // The tolerance branches that follow repeat this check.
          if (val < 0.0 || val > 1.0)
          {
            throw new ParameterError("Invalid value for parameter (intpntTolPfeas)");
          }
          M.Task_put_param("MSK_DPAR_INTPNT_TOL_PFEAS",val);
          }
        else if (name == "intpntTolDfeas")
        {
          double val = value;
            
          if (val < 0.0 || val > 1.0)
          {
            throw new ParameterError("Invalid value for parameter (intpntTolDfeas)");
          }
          M.Task_put_param("MSK_DPAR_INTPNT_TOL_DFEAS",val);
          }
        else if (name == "intpntTolMuRed")
        {
          double val = value;
            
          if (val < 0.0 || val > 1.0)
          {
            throw new ParameterError("Invalid value for parameter (intpntTolMuRed)");
          }
          M.Task_put_param("MSK_DPAR_INTPNT_TOL_MU_RED",val);
          }
        else if (name == "intpntTolInfeas")
        {
          double val = value;
            
          if (val < 0.0 || val > 1.0)
          {
            throw new ParameterError("Invalid value for parameter (intpntTolInfeas)");
          }
          M.Task_put_param("MSK_DPAR_INTPNT_TOL_INFEAS",val);
          }
        else if (name == "intpntCoTolRelGap")
        {
          double val = value;
            
          if (val < 0.0 || val > 1.0)
          {
            throw new ParameterError("Invalid value for parameter (intpntCoTolRelGap)");
          }
          M.Task_put_param("MSK_DPAR_INTPNT_CO_TOL_REL_GAP",val);
          }
        else if (name == "intpntCoTolPfeas")
        {
          double val = value;
            
          if (val < 0.0 || val > 1.0)
          {
            throw new ParameterError("Invalid value for parameter (intpntCoTolPfeas)");
          }
          M.Task_put_param("MSK_DPAR_INTPNT_CO_TOL_PFEAS",val);
          }
        else if (name == "intpntCoTolDfeas")
        {
          double val = value;
            
          if (val < 0.0 || val > 1.0)
          {
            throw new ParameterError("Invalid value for parameter (intpntCoTolDfeas)");
          }
          M.Task_put_param("MSK_DPAR_INTPNT_CO_TOL_DFEAS",val);
          }
        else if (name == "intpntCoTolMuRed")
        {
          double val = value;
            
          if (val < 0.0 || val > 1.0)
          {
            throw new ParameterError("Invalid value for parameter (intpntCoTolMuRed)");
          }
          M.Task_put_param("MSK_DPAR_INTPNT_CO_TOL_MU_RED",val);
          }
        else if (name == "intpntCoTolNearRel")
        {
          double val = value;
            
          // The bound here is a floor of 1.0 with no ceiling. So 0 throws, and 1 and every larger
          // integer pass.
          if (val < 1.0)
          {
            throw new ParameterError("Invalid value for parameter (intpntCoTolNearRel)");
          }
          M.Task_put_param("MSK_DPAR_INTPNT_CO_TOL_NEAR_REL",val);
          }
        else if (name == "intpntCoTolInfeas")
        {
          double val = value;
            
          if (val < 0.0 || val > 1.0)
          {
            throw new ParameterError("Invalid value for parameter (intpntCoTolInfeas)");
          }
          M.Task_put_param("MSK_DPAR_INTPNT_CO_TOL_INFEAS",val);
          }
        else if (name == "intpntTolPsafe")
        {
          double val = value;
            
          // A floor of 0.0001 means any positive integer passes and 0 or below throws.
          if (val < 0.0001)
          {
            throw new ParameterError("Invalid value for parameter (intpntTolPsafe)");
          }
          M.Task_put_param("MSK_DPAR_INTPNT_TOL_PSAFE",val);
          }
        else if (name == "intpntTolDsafe")
        {
          double val = value;
            
          // This branch uses the same floor of 0.0001 as the primal branch above.
          if (val < 0.0001)
          {
            throw new ParameterError("Invalid value for parameter (intpntTolDsafe)");
          }
          M.Task_put_param("MSK_DPAR_INTPNT_TOL_DSAFE",val);
          }
        else if (name == "mioMaxTime")
        {
          double val = value;
          // The value is widened and written without a check.
          M.Task_put_param("MSK_DPAR_MIO_MAX_TIME",val);
          }
        else if (name == "mioRelGapConst")
        {
          double val = value;
            
          // The floor of 1.0e-15 rejects 0 and negatives and accepts every positive integer.
          if (val < 1.0e-15)
          {
            throw new ParameterError("Invalid value for parameter (mioRelGapConst)");
          }
          M.Task_put_param("MSK_DPAR_MIO_REL_GAP_CONST",val);
          }
        else if (name == "mioTolRelGap")
        {
          double val = value;
            
          // Only negative values are rejected here; 0 itself is accepted.
          if (val < 0.0)
          {
            throw new ParameterError("Invalid value for parameter (mioTolRelGap)");
          }
          M.Task_put_param("MSK_DPAR_MIO_TOL_REL_GAP",val);
          }
        else if (name == "mioTolAbsGap")
        {
          double val = value;
            
          if (val < 0.0)
          {
            throw new ParameterError("Invalid value for parameter (mioTolAbsGap)");
          }
          M.Task_put_param("MSK_DPAR_MIO_TOL_ABS_GAP",val);
          }
        else if (name == "mioTolAbsRelaxInt")
        {
          double val = value;
            
          // The floor of 1.0e-9 rejects 0 and accepts 1 and up.
          if (val < 1.0e-9)
          {
            throw new ParameterError("Invalid value for parameter (mioTolAbsRelaxInt)");
          }
          M.Task_put_param("MSK_DPAR_MIO_TOL_ABS_RELAX_INT",val);
          }
        else if (name == "mioDjcMaxBigm")
        {
          double val = value;
            
          // Negative values are rejected and 0 is accepted.
          if (val < 0.0)
          {
            throw new ParameterError("Invalid value for parameter (mioDjcMaxBigm)");
          }
          M.Task_put_param("MSK_DPAR_MIO_DJC_MAX_BIGM",val);
          }
        else if (name == "basisTolX")
        {
          double val = value;
            
          // Here 0 throws and positive integers pass.
          if (val < 1.0e-9)
          {
            throw new ParameterError("Invalid value for parameter (basisTolX)");
          }
          M.Task_put_param("MSK_DPAR_BASIS_TOL_X",val);
          }
        else if (name == "basisTolS")
        {
          double val = value;
            
          if (val < 1.0e-9)
          {
            throw new ParameterError("Invalid value for parameter (basisTolS)");
          }
          M.Task_put_param("MSK_DPAR_BASIS_TOL_S",val);
          }
        else if (name == "basisRelTolS")
        {
          double val = value;
            
          // Only negative values are rejected.
          if (val < 0.0)
          {
            throw new ParameterError("Invalid value for parameter (basisRelTolS)");
          }
          M.Task_put_param("MSK_DPAR_BASIS_REL_TOL_S",val);
          }
        else if (name == "presolveTolX")
        {
          double val = value;
            
          if (val < 0.0)
          {
            throw new ParameterError("Invalid value for parameter (presolveTolX)");
          }
          M.Task_put_param("MSK_DPAR_PRESOLVE_TOL_X",val);
          }
        else if (name == "presolveTolPrimalInfeasPerturbation")
        {
          double val = value;
            
          if (val < 0.0)
          {
            throw new ParameterError("Invalid value for parameter (presolveTolPrimalInfeasPerturbation)");
          }
          M.Task_put_param("MSK_DPAR_PRESOLVE_TOL_PRIMAL_INFEAS_PERTURBATION",val);
          }
        else if (name == "presolveTolS")
        {
          double val = value;
            
          if (val < 0.0)
          {
            throw new ParameterError("Invalid value for parameter (presolveTolS)");
          }
          M.Task_put_param("MSK_DPAR_PRESOLVE_TOL_S",val);
          }
        else if (name == "presolveTolAij")
        {
          double val = value;
            
          // The floor of 1.0e-15 means 0 throws and 1 passes.
          if (val < 1.0e-15)
          {
            throw new ParameterError("Invalid value for parameter (presolveTolAij)");
          }
          M.Task_put_param("MSK_DPAR_PRESOLVE_TOL_AIJ",val);
          }
        else if (name == "presolveTolAbsLindep")
        {
          double val = value;
            
          if (val < 0.0)
          {
            throw new ParameterError("Invalid value for parameter (presolveTolAbsLindep)");
          }
          M.Task_put_param("MSK_DPAR_PRESOLVE_TOL_ABS_LINDEP",val);
          }
        else if (name == "presolveTolRelLindep")
        {
          double val = value;
            
          if (val < 0.0)
          {
            throw new ParameterError("Invalid value for parameter (presolveTolRelLindep)");
          }
          M.Task_put_param("MSK_DPAR_PRESOLVE_TOL_REL_LINDEP",val);
          }
        else if (name == "simplexAbsTolPiv")
        {
          double val = value;
            
          // The floor of 1.0e-12 means 0 throws and 1 passes.
          if (val < 1.0e-12)
          {
            throw new ParameterError("Invalid value for parameter (simplexAbsTolPiv)");
          }
          M.Task_put_param("MSK_DPAR_SIMPLEX_ABS_TOL_PIV",val);
          }
        else if (name == "mioTolFeas")
        {
          double val = value;
            
          if (val < 1.0e-9 || val > 1.0e-3)
          {
            throw new ParameterError("Invalid value for parameter (mioTolFeas)");
          }
          M.Task_put_param("MSK_DPAR_MIO_TOL_FEAS",val);
          }
        else if (name == "mioTolRelDualBoundImprovement")
        {
          double val = value;
            
          // With an integer source, only 0 and 1 are inside the inclusive range of 0.0 to 1.0.
          if (val < 0.0 || val > 1.0)
          {
            throw new ParameterError("Invalid value for parameter (mioTolRelDualBoundImprovement)");
          }
          M.Task_put_param("MSK_DPAR_MIO_TOL_REL_DUAL_BOUND_IMPROVEMENT",val);
          }
        else
        
          if (name == "dataFileName")
        {
            // Text-valued names start here. Each of these branches throws for every integer, so an
            // Int32 can never be stored under them, and the else chain ensures they are tested
            // only after every numeric name has failed to match.
            throw new ParameterError("Invalid value for parameter (dataFileName)");
          }
        else if (name == "basSolFileName")
        {
            throw new ParameterError("Invalid value for parameter (basSolFileName)");
          }
        else if (name == "itrSolFileName")
        {
            throw new ParameterError("Invalid value for parameter (itrSolFileName)");
          }
        else if (name == "intSolFileName")
        {
            throw new ParameterError("Invalid value for parameter (intSolFileName)");
          }
        else if (name == "writeLpGenVarName")
        {
            throw new ParameterError("Invalid value for parameter (writeLpGenVarName)");
          }
        else if (name == "remoteOptserverHost")
        {
            throw new ParameterError("Invalid value for parameter (remoteOptserverHost)");
          }
        else if (name == "remoteTlsCertPath")
        {
            throw new ParameterError("Invalid value for parameter (remoteTlsCertPath)");
          }
        else if (name == "remoteTlsCert")
        {
            throw new ParameterError("Invalid value for parameter (remoteTlsCert)");
          }
        else
        {
            // This branch is reached only when no literal above equals the name, which covers
            // misspellings, case differences, and a null name. The message differs from the
            // per-name "Invalid value" errors, so callers can tell an unrecognised name apart from
            // a recognised name with a refused value.
            throw new ParameterError("Unknown parameter");
        }
    }

}



}
