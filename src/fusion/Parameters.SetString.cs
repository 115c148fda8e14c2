using evnerel.fusion.Utils;

namespace evnerel.fusion
{
    /// <summary>
    /// Provides a set of functions to set task parameters from string
    /// encoded values.
    /// </summary>
    public partial class Parameters
    {
        /// <summary>
        /// Sets the value of a parameter with a string value.
        /// </summary>
        public static void SetParameter(Model M, string name, string value)
        {
            // Names are compared with ==, which for strings is ordinal and case-sensitive, so
            // "AutoUpdateSolInfo" or "autoupdatesolinfo" match nothing and fall to the final else.
            // A null name also matches no branch and ends there. Once a branch matches, no later
            // name is tested, because every branch sits in the same else-if chain.
            if (name == "autoUpdateSolInfo")
        {
            // On/off flags are decoded by String_to_onoffkey_value. The only contract this method
            // relies on is that a negative result means the text was not accepted. The decoded
            // integer, not the original text, is what gets stored.
            int f = String_to_onoffkey_value(value);

            // This negative check is the only validation for symbolic values; a zero or positive
            // code is forwarded unchanged. This branch needs no return after the put because the
            // if/else-if chain is the whole method body, so leaving the block ends the call.
            if (f < 0) throw new ParameterError("Invalid value for parameter (autoUpdateSolInfo)");
            M.Task_put_param("MSK_IPAR_AUTO_UPDATE_SOL_INFO", f);
        }
   else if (name == "removeUnusedSolutions")
        {
            // Uses the same on/off decoder as the previous branch. Any change to what
            // String_to_onoffkey_value accepts therefore changes every flag-style branch in this
            // chain at once.
            int f = String_to_onoffkey_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (removeUnusedSolutions)");
            M.Task_put_param("MSK_IPAR_REMOVE_UNUSED_SOLUTIONS", f);
        }
   else if (name == "numThreads")
        {
             // Integer branches use two failure paths. If Tools.ToInt signals bad text with
             // ValueConversionError, the empty catch swallows it. If the number converts but fails
             // the range test, the if is skipped. Both paths then reach the single throw after the
             // catch, so "abc" and "-1" raise the same ParameterError here.
             try
             {
                 int v = Tools.ToInt(value);

                 if (v >= 0) 
                 { 
                     M.Task_put_param("MSK_IPAR_NUM_THREADS", v);
                     // This return is what keeps a valid value from falling through to the throw
                     // below the catch; removing it would make every call with a valid value fail
                     // after the value had already been stored.
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             // Shared exit for both conversion failure and out-of-range input; the message names
             // the parameter but not the rejected text.
             throw new ParameterError("Invalid value for parameter (numThreads)");
        }
   else if (name == "mtSpincount")
        {
             try
             {
                 int v = Tools.ToInt(value);

                 // Both ends are inclusive: "0" and "1000000000" are stored, while "1000000001" or
                 // "-1" skip the put and reach the throw below. Only a ValueConversionError from
                 // Tools.ToInt is turned into ParameterError here; other exception types pass out
                 // unchanged.
                 if (v >= 0 && v <= 1000000000) 
                 { 
                     M.Task_put_param("MSK_IPAR_MT_SPINCOUNT", v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (mtSpincount)");
        }
   else if (name == "optimizer")
        {
            // The optimizer-type decoder is shared by optimizer, biCleanOptimizer,
            // mioRootOptimizer and mioNodeOptimizer, so all four accept exactly the same set of
            // names and map them to the same codes.
            int f = String_to_optimizertype_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (optimizer)");
            M.Task_put_param("MSK_IPAR_OPTIMIZER", f);
        }
    else if (name == "biMaxIterations")
        {
             try
             {
                 // Zero passes v >= 0, so "0" is stored as zero; only negative numbers are refused
                 // at this level, and no upper bound is checked.
                 int v = Tools.ToInt(value);

                 if (v >= 0) 
                 { 
                     M.Task_put_param("MSK_IPAR_BI_MAX_ITERATIONS", v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (biMaxIterations)");
        }
    else if (name == "licenseTrhExpiryWrn")
        {
             try
             {
                 // Same non-negative rule as the iteration limit above: "30" is stored, "-30" ends
                 // in ParameterError with this branch's own name in the message.
                 int v = Tools.ToInt(value);

                 if (v >= 0) 
                 { 
                     M.Task_put_param("MSK_IPAR_LICENSE_TRH_EXPIRY_WRN", v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (licenseTrhExpiryWrn)");
        }
   else if (name == "logCutSecondOpt")
        {
             try
             {
                 // Non-negative integer with no upper bound; the value is handed over exactly as
                 // Tools.ToInt produced it, without scaling or clamping.
                 int v = Tools.ToInt(value);

                 if (v >= 0) 
                 { 
                     M.Task_put_param("MSK_IPAR_LOG_CUT_SECOND_OPT", v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (logCutSecondOpt)");
        }
    else if (name == "logResponse")
        {
             try
             {
                 // Log-level integers in this chain check only the lower bound 0, so "1000" is
                 // accepted here just as "1" is.
                 int v = Tools.ToInt(value);

                 if (v >= 0) 
                 { 
                     M.Task_put_param("MSK_IPAR_LOG_RESPONSE", v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (logResponse)");
        }
   else if (name == "logLocalInfo")
        {
            // Flag branch for local log info; a refused value leaves whatever setting M already
            // had, because the throw comes before the put.
            int f = String_to_onoffkey_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (logLocalInfo)");
            M.Task_put_param("MSK_IPAR_LOG_LOCAL_INFO", f);
        }
    else if (name == "logBi")
        {
             try
             {
                 // Another non-negative log level; the same value check applies to logSim,
                 // logIntpnt, logMio and the other log branches that test v >= 0.
                 int v = Tools.ToInt(value);

                 if (v >= 0) 
                 { 
                     M.Task_put_param("MSK_IPAR_LOG_BI", v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (logBi)");
        }
   else if (name == "logBiFreq")
        {
             try
             {
                 // A frequency of "0" is accepted, since the test is v >= 0 rather than v > 0.
                 int v = Tools.ToInt(value);

                 if (v >= 0) 
                 { 
                     M.Task_put_param("MSK_IPAR_LOG_BI_FREQ", v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (logBiFreq)");
        }
   else if (name == "biCleanOptimizer")
        {
            // Reuses the optimizer-type decoder, so a name accepted for optimizer is also accepted
            // here, and a change to that decoder affects both settings.
            int f = String_to_optimizertype_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (biCleanOptimizer)");
            M.Task_put_param("MSK_IPAR_BI_CLEAN_OPTIMIZER", f);
        }
   else if (name == "intpntStartingPoint")
        {
            // Starting-point names have their own decoder; only this branch in the chain calls
            // String_to_startpointtype_value.
            int f = String_to_startpointtype_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (intpntStartingPoint)");
            M.Task_put_param("MSK_IPAR_INTPNT_STARTING_POINT", f);
        }
   else if (name == "intpntDiffStep")
        {
            // Decoded through the on/off helper even though the setting is not a pure toggle by
            // name; whatever that helper accepts is what this parameter accepts.
            int f = String_to_onoffkey_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (intpntDiffStep)");
            M.Task_put_param("MSK_IPAR_INTPNT_DIFF_STEP", f);
        }
   else if (name == "intpntScaling")
        {
            // The scaling-type decoder is shared with simScaling further down, so both parameters
            // take the same names.
            int f = String_to_scalingtype_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (intpntScaling)");
            M.Task_put_param("MSK_IPAR_INTPNT_SCALING", f);
        }
    else if (name == "intpntSolveForm")
        {
            // The solve-form decoder is shared with simSolveForm, so both take the same set of
            // names.
            int f = String_to_solveform_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (intpntSolveForm)");
            M.Task_put_param("MSK_IPAR_INTPNT_SOLVE_FORM", f);
        }
    else if (name == "logIntpnt")
        {
             try
             {
                 // Non-negative log level for the interior-point path; "-1" is refused rather than
                 // being treated as a special value.
                 int v = Tools.ToInt(value);

                 if (v >= 0) 
                 { 
                     M.Task_put_param("MSK_IPAR_LOG_INTPNT", v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (logIntpnt)");
        }
   else if (name == "intpntMaxIterations")
        {
             try
             {
                 // Iteration limit: "0" is allowed and stored. Negative limits are refused, and no
                 // upper limit is enforced in this method.
                 int v = Tools.ToInt(value);

                 if (v >= 0) 
                 { 
                     M.Task_put_param("MSK_IPAR_INTPNT_MAX_ITERATIONS", v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (intpntMaxIterations)");
        }
   else if (name == "intpntOffColTrh")
        {
             try
             {
                 // Integer threshold with only a lower bound of 0; any non-negative value that
                 // Tools.ToInt produces is forwarded.
                 int v = Tools.ToInt(value);

                 if (v >= 0) 
                 { 
                     M.Task_put_param("MSK_IPAR_INTPNT_OFF_COL_TRH", v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (intpntOffColTrh)");
        }
   else if (name == "intpntOrderMethod")
        {
            // Ordering-method names go through their own decoder; a negative code from it means
            // the name was not recognised.
            int f = String_to_orderingtype_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (intpntOrderMethod)");
            M.Task_put_param("MSK_IPAR_INTPNT_ORDER_METHOD", f);
        }
   else if (name == "intpntOrderGpNumSeeds")
        {
             try
             {
                 // Seed count: "0" passes the v >= 0 test and is stored; a negative count raises
                 // ParameterError.
                 int v = Tools.ToInt(value);

                 if (v >= 0) 
                 { 
                     M.Task_put_param("MSK_IPAR_INTPNT_ORDER_GP_NUM_SEEDS", v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (intpntOrderGpNumSeeds)");
        }
   else if (name == "intpntBasis")
        {
            // Uses the basis-indicator decoder, which no other branch in this chain calls.
            int f = String_to_basindtype_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (intpntBasis)");
            M.Task_put_param("MSK_IPAR_INTPNT_BASIS", f);
        }
   else if (name == "biIgnoreMaxIter")
        {
            // Flag decoded by the shared on/off helper; the negative-means-invalid rule is the
            // same as in every other symbolic branch.
            int f = String_to_onoffkey_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (biIgnoreMaxIter)");
            M.Task_put_param("MSK_IPAR_BI_IGNORE_MAX_ITER", f);
        }
    else if (name == "biIgnoreNumError")
        {
            int f = String_to_onoffkey_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (biIgnoreNumError)");
            M.Task_put_param("MSK_IPAR_BI_IGNORE_NUM_ERROR", f);
        }
   else if (name == "intpntMaxNumCor")
        {
             try
             {
                 int v = Tools.ToInt(value);

                 // The lower bound here is -1, not 0. "-1" is stored, while "-2" skips the put and
                 // raises ParameterError. This differs from the v >= 0 checks used by the integer
                 // branches around it, so copying a neighbouring branch would silently drop the -1
                 // case.
                 if (v >= -1) 
                 { 
                     M.Task_put_param("MSK_IPAR_INTPNT_MAX_NUM_COR", v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (intpntMaxNumCor)");
        }
   else if (name == "presolveUse")
        {
            // Presolve mode names have a decoder of their own; only this branch uses
            // String_to_presolvemode_value.
            int f = String_to_presolvemode_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (presolveUse)");
            M.Task_put_param("MSK_IPAR_PRESOLVE_USE", f);
        }
   else if (name == "presolveLevel")
        {
             // Unlike the ranged integer branches, this one has no bounds check: any value
             // Tools.ToInt accepts, negatives included, is stored. The put sits inside the try,
             // and the catch rethrows as ParameterError itself, so neither a return nor a trailing
             // throw is needed.
             try
             {
                 int v = Tools.ToInt(value);
                 M.Task_put_param("MSK_IPAR_PRESOLVE_LEVEL", v);
             }
             catch (ValueConversionError)
             {
                 throw new ParameterError("Invalid value for parameter (presolveLevel)");
             }
        }
   else if (name == "logPresolve")
        {
             try
             {
                 // Back to the ranged form: non-negative only, with the return after the put
                 // skipping the throw that follows the catch.
                 int v = Tools.ToInt(value);

                 if (v >= 0) 
                 { 
                     M.Task_put_param("MSK_IPAR_LOG_PRESOLVE", v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (logPresolve)");
        }
   else if (name == "presolveLindepUse")
        {
            // On/off flag for the linear-dependency check in presolve; refused text raises
            // ParameterError before anything is put.
            int f = String_to_onoffkey_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (presolveLindepUse)");
            M.Task_put_param("MSK_IPAR_PRESOLVE_LINDEP_USE", f);
        }
   else if (name == "presolveMaxNumPass")
        {
             try
             {
                 // Unbounded integer: "-5" is forwarded as -5 because no comparison sits between
                 // the conversion and the put.
                 int v = Tools.ToInt(value);
                 M.Task_put_param("MSK_IPAR_PRESOLVE_MAX_NUM_PASS", v);
             }
             catch (ValueConversionError)
             {
                 throw new ParameterError("Invalid value for parameter (presolveMaxNumPass)");
             }
        }
   else if (name == "presolveEliminatorMaxNumTries")
        {
             try
             {
                 // Also unbounded; only a conversion failure is refused, through the rethrowing
                 // catch below.
                 int v = Tools.ToInt(value);
                 M.Task_put_param("MSK_IPAR_PRESOLVE_ELIMINATOR_MAX_NUM_TRIES", v);
             }
             catch (ValueConversionError)
             {
                 throw new ParameterError("Invalid value for parameter (presolveEliminatorMaxNumTries)");
             }
        }
   else if (name == "presolveEliminatorMaxFill")
        {
             try
             {
                 // Same unbounded pattern as the two branches above: any integer Tools.ToInt
                 // returns is passed on unchanged.
                 int v = Tools.ToInt(value);
                 M.Task_put_param("MSK_IPAR_PRESOLVE_ELIMINATOR_MAX_FILL", v);
             }
             catch (ValueConversionError)
             {
                 throw new ParameterError("Invalid value for parameter (presolveEliminatorMaxFill)");
             }
        }
   else if (name == "simPrimalCrash")
        {
             try
             {
                 // Non-negative integer; "0" is stored and "-1" is refused.
                 int v = Tools.ToInt(value);

                 if (v >= 0) 
                 { 
                     M.Task_put_param("MSK_IPAR_SIM_PRIMAL_CRASH", v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (simPrimalCrash)");
        }
   else if (name == "logSim")
        {
             try
             {
                 // Log level for the simplex path; it has the same non-negative rule as the other
                 // log branches.
                 int v = Tools.ToInt(value);

                 if (v >= 0) 
                 { 
                     M.Task_put_param("MSK_IPAR_LOG_SIM", v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (logSim)");
        }
   else if (name == "logSimMinor")
        {
             try
             {
                 // Minor-log level: non-negative, no upper bound checked.
                 int v = Tools.ToInt(value);

                 if (v >= 0) 
                 { 
                     M.Task_put_param("MSK_IPAR_LOG_SIM_MINOR", v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (logSimMinor)");
        }
   else if (name == "logSimFreq")
        {
             try
             {
                 // Frequency with lower bound 0 and no upper bound; a huge value such as
                 // "2000000000" passes this check.
                 int v = Tools.ToInt(value);

                 if (v >= 0) 
                 { 
                     M.Task_put_param("MSK_IPAR_LOG_SIM_FREQ", v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (logSimFreq)");
        }
   else if (name == "simPrimalRestrictSelection")
        {
             try
             {
                 int v = Tools.ToInt(value);

                 // Accepts 0 through 100 inclusive: "100" is stored, "101" and "-1" are refused.
                 if (v >= 0 && v <= 100) 
                 { 
                     M.Task_put_param("MSK_IPAR_SIM_PRIMAL_RESTRICT_SELECTION", v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (simPrimalRestrictSelection)");
        }
   else if (name == "simPrimalSelection")
        {
            // The selection-type decoder is shared with simDualSelection, so the primal and dual
            // settings accept the same names.
            int f = String_to_simseltype_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (simPrimalSelection)");
            M.Task_put_param("MSK_IPAR_SIM_PRIMAL_SELECTION", f);
        }
    else if (name == "simDualRestrictSelection")
        {
             try
             {
                 // Same inclusive 0..100 window as the primal restrict-selection branch above:
                 // "50" is stored, "150" raises ParameterError.
                 int v = Tools.ToInt(value);

                 if (v >= 0 && v <= 100) 
                 { 
                     M.Task_put_param("MSK_IPAR_SIM_DUAL_RESTRICT_SELECTION", v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (simDualRestrictSelection)");
        }
    else if (name == "simDualSelection")
        {
            // Uses the same decoder as simPrimalSelection; changing that decoder changes both
            // settings.
            int f = String_to_simseltype_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (simDualSelection)");
            M.Task_put_param("MSK_IPAR_SIM_DUAL_SELECTION", f);
        }
   else if (name == "simMaxIterations")
        {
             try
             {
                 // Iteration limit for the simplex path: non-negative only, and zero is accepted.
                 int v = Tools.ToInt(value);

                 if (v >= 0) 
                 { 
                     M.Task_put_param("MSK_IPAR_SIM_MAX_ITERATIONS", v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (simMaxIterations)");
        }
   else if (name == "simHotstartLu")
        {
            // Flag decoded by the shared on/off helper.
            int f = String_to_onoffkey_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (simHotstartLu)");
            M.Task_put_param("MSK_IPAR_SIM_HOTSTART_LU", f);
        }
    else if (name == "simRefactorFreq")
        {
             try
             {
                 // Refactor frequency: "0" is allowed by v >= 0, and negative values are refused.
                 int v = Tools.ToInt(value);

                 if (v >= 0) 
                 { 
                     M.Task_put_param("MSK_IPAR_SIM_REFACTOR_FREQ", v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (simRefactorFreq)");
        }
    else if (name == "simSeed")
        {
             try
             {
                 int v = Tools.ToInt(value);

                 // The upper bound 32749 is inclusive: "32749" is stored, while "32750" raises
                 // ParameterError, as does any negative seed.
                 if (v >= 0 && v <= 32749) 
                 { 
                     M.Task_put_param("MSK_IPAR_SIM_SEED", v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (simSeed)");
        }
    else if (name == "mioMode")
        {
            // Mode names go through String_to_miomode_value; only this branch calls that decoder.
            int f = String_to_miomode_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (mioMode)");
            M.Task_put_param("MSK_IPAR_MIO_MODE", f);
        }
    else if (name == "logMio")
        {
             try
             {
                 // Non-negative log level; contrast logMioFreq just below, which has no range
                 // check at all.
                 int v = Tools.ToInt(value);

                 if (v >= 0) 
                 { 
                     M.Task_put_param("MSK_IPAR_LOG_MIO", v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (logMio)");
        }
    else if (name == "logMioFreq")
        {
             try
             {
                 // No bounds check, unlike logMio above: "-1" is accepted here but would be
                 // refused there. Only text that Tools.ToInt rejects with ValueConversionError
                 // becomes ParameterError.
                 int v = Tools.ToInt(value);
                 M.Task_put_param("MSK_IPAR_LOG_MIO_FREQ", v);
             }
             catch (ValueConversionError)
             {
                 throw new ParameterError("Invalid value for parameter (logMioFreq)");
             }
        }
    else if (name == "mioMaxNumRelaxs")
        {
             try
             {
                 // Unbounded integer, so negative values reach M.Task_put_param unchanged.
                 int v = Tools.ToInt(value);
                 M.Task_put_param("MSK_IPAR_MIO_MAX_NUM_RELAXS", v);
             }
             catch (ValueConversionError)
             {
                 throw new ParameterError("Invalid value for parameter (mioMaxNumRelaxs)");
             }
        }
    else if (name == "mioMaxNumBranches")
        {
             try
             {
                 // Unbounded like the branch above; a conversion failure is the only way this
                 // branch raises.
                 int v = Tools.ToInt(value);
                 M.Task_put_param("MSK_IPAR_MIO_MAX_NUM_BRANCHES", v);
             }
             catch (ValueConversionError)
             {
                 throw new ParameterError("Invalid value for parameter (mioMaxNumBranches)");
             }
        }
    else if (name == "mioMaxNumRootCutRounds")
        {
             try
             {
                 // Unlike the neighbouring mioMaxNum* branches, this one is bounded below: "-1" is
                 // refused here, while "-1" for mioMaxNumBranches is stored.
                 int v = Tools.ToInt(value);

                 if (v >= 0) 
                 { 
                     M.Task_put_param("MSK_IPAR_MIO_MAX_NUM_ROOT_CUT_ROUNDS", v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (mioMaxNumRootCutRounds)");
        }
    else if (name == "mioMaxNumSolutions")
        {
             try
             {
                 // Unbounded integer; the put runs inside the try, so a valid value leaves the
                 // block without passing any throw.
                 int v = Tools.ToInt(value);
                 M.Task_put_param("MSK_IPAR_MIO_MAX_NUM_SOLUTIONS", v);
             }
             catch (ValueConversionError)
             {
                 throw new ParameterError("Invalid value for parameter (mioMaxNumSolutions)");
             }
        }
    else if (name == "mioNodeSelection")
        {
            // Node-selection names have their own decoder, used by no other branch in this chain.
            int f = String_to_mionodeseltype_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (mioNodeSelection)");
            M.Task_put_param("MSK_IPAR_MIO_NODE_SELECTION", f);
        }
   else if (name == "mioHeuristicLevel")
        {
             try
             {
                 // No range test: every integer that converts is stored, including negative ones.
                 int v = Tools.ToInt(value);
                 M.Task_put_param("MSK_IPAR_MIO_HEURISTIC_LEVEL", v);
             }
             catch (ValueConversionError)
             {
                 throw new ParameterError("Invalid value for parameter (mioHeuristicLevel)");
             }
        }
   else if (name == "mioProbingLevel")
        {
             try
             {
                 int v = Tools.ToInt(value);

                 // Accepts -1 through 3 inclusive, five values in all: "-1" and "3" are stored,
                 // "-2" and "4" are refused.
                 if (v >= -1 && v <= 3) 
                 { 
                     M.Task_put_param("MSK_IPAR_MIO_PROBING_LEVEL", v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (mioProbingLevel)");
        }
   else if (name == "mioSymmetryLevel")
        {
             try
             {
                 int v = Tools.ToInt(value);

                 // Accepts -1 through 4 inclusive; "5" fails the upper test and reaches the throw
                 // after the catch.
                 if (v >= -1 && v <= 4) 
                 { 
                     M.Task_put_param("MSK_IPAR_MIO_SYMMETRY_LEVEL", v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (mioSymmetryLevel)");
        }
   else if (name == "mioPresolveAggregatorUse")
        {
            // Flag decoded by the shared on/off helper.
            int f = String_to_onoffkey_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (mioPresolveAggregatorUse)");
            M.Task_put_param("MSK_IPAR_MIO_PRESOLVE_AGGREGATOR_USE", f);
        }
    else if (name == "mioNumericalEmphasisLevel")
        {
             try
             {
                 int v = Tools.ToInt(value);

                 // Accepts only 0, 1 or 2; "3" and "-1" both raise ParameterError.
                 if (v >= 0 && v <= 2) 
                 { 
                     M.Task_put_param("MSK_IPAR_MIO_NUMERICAL_EMPHASIS_LEVEL", v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (mioNumericalEmphasisLevel)");
        }
   else if (name == "mioMemoryEmphasisLevel")
        {
             try
             {
                 int v = Tools.ToInt(value);

                 // The window 0..1 leaves exactly two legal inputs, "0" and "1"; any other integer
                 // is refused.
                 if (v >= 0 && v <= 1) 
                 { 
                     M.Task_put_param("MSK_IPAR_MIO_MEMORY_EMPHASIS_LEVEL", v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (mioMemoryEmphasisLevel)");
        }
   else if (name == "mioCutSelectionLevel")
        {
             try
             {
                 int v = Tools.ToInt(value);

                 // Accepts -1, 0 or 1; "2" is refused even though it is a valid integer.
                 if (v >= -1 && v <= 1) 
                 { 
                     M.Task_put_param("MSK_IPAR_MIO_CUT_SELECTION_LEVEL", v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (mioCutSelectionLevel)");
        }
    else if (name == "mioVbDetectionLevel")
        {
             try
             {
                 int v = Tools.ToInt(value);

                 // Accepts -1 through 2 inclusive: "2" is stored, "3" is refused.
                 if (v >= -1 && v <= 2) 
                 { 
                     M.Task_put_param("MSK_IPAR_MIO_VB_DETECTION_LEVEL", v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (mioVbDetectionLevel)");
        }
   else if (name == "mioBranchDir")
        {
            // Branch-direction names are decoded by String_to_branchdir_value, which only this
            // branch uses.
            int f = String_to_branchdir_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (mioBranchDir)");
            M.Task_put_param("MSK_IPAR_MIO_BRANCH_DIR", f);
        }
   else if (name == "mioRootOptimizer")
        {
            // Shares the optimizer-type decoder with optimizer, biCleanOptimizer and
            // mioNodeOptimizer.
            int f = String_to_optimizertype_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (mioRootOptimizer)");
            M.Task_put_param("MSK_IPAR_MIO_ROOT_OPTIMIZER", f);
        }
   else if (name == "mioNodeOptimizer")
        {
            // Same decoder as mioRootOptimizer just above, so root and node settings accept the
            // same names.
            int f = String_to_optimizertype_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (mioNodeOptimizer)");
            M.Task_put_param("MSK_IPAR_MIO_NODE_OPTIMIZER", f);
        }
    else if (name == "mioPerspectiveReformulate")
        {
            // Flag decoded by the shared on/off helper; refused text leaves the current setting in
            // M as it was.
            int f = String_to_onoffkey_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (mioPerspectiveReformulate)");
            M.Task_put_param("MSK_IPAR_MIO_PERSPECTIVE_REFORMULATE", f);
        }
   else if (name == "mioPropagateObjectiveConstraint")
        {
            int f = String_to_onoffkey_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (mioPropagateObjectiveConstraint)");
            M.Task_put_param("MSK_IPAR_MIO_PROPAGATE_OBJECTIVE_CONSTRAINT", f);
        }
   else if (name == "mioSeed")
        {
             try
             {
                 // Non-negative with no upper bound. Unlike simSeed, which stops at 32749, "40000"
                 // is accepted here.
                 int v = Tools.ToInt(value);

                 if (v >= 0) 
                 { 
                     M.Task_put_param("MSK_IPAR_MIO_SEED", v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (mioSeed)");
        }
   else if (name == "mioConicOuterApproximation")
        {
            // Flag decoded by the shared on/off helper.
            int f = String_to_onoffkey_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (mioConicOuterApproximation)");
            M.Task_put_param("MSK_IPAR_MIO_CONIC_OUTER_APPROXIMATION", f);
        }
    else if (name == "mioQcqoReformulationMethod")
        {
            // Reformulation-method names go through their own decoder, which only this branch
            // uses.
            int f = String_to_miqcqoreformmethod_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (mioQcqoReformulationMethod)");
            M.Task_put_param("MSK_IPAR_MIO_QCQO_REFORMULATION_METHOD", f);
        }
   else if (name == "mioDataPermutationMethod")
        {
            // Permutation-method names likewise have a decoder that only this branch calls.
            int f = String_to_miodatapermmethod_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (mioDataPermutationMethod)");
            M.Task_put_param("MSK_IPAR_MIO_DATA_PERMUTATION_METHOD", f);
        }
   else if (name == "writeLpLineWidth")
        {
             try
             {
                 // The lower bound is 40, not 0: "40" is stored, "39" is refused, and no upper
                 // limit is checked.
                 int v = Tools.ToInt(value);

                 if (v >= 40) 
                 { 
                     M.Task_put_param("MSK_IPAR_WRITE_LP_LINE_WIDTH", v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (writeLpLineWidth)");
        }
   else if (name == "writeLpFullObj")
        {
            // Flag decoded by the shared on/off helper.
            int f = String_to_onoffkey_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (writeLpFullObj)");
            M.Task_put_param("MSK_IPAR_WRITE_LP_FULL_OBJ", f);
        }
   else if (name == "writeJsonIndentation")
        {
            // Flag decoded by the shared on/off helper, so only the texts that helper accepts turn
            // indentation on or off.
            int f = String_to_onoffkey_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (writeJsonIndentation)");
            M.Task_put_param("MSK_IPAR_WRITE_JSON_INDENTATION", f);
        }
   else if (name == "infeasReportAuto")
        {
            int f = String_to_onoffkey_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (infeasReportAuto)");
            M.Task_put_param("MSK_IPAR_INFEAS_REPORT_AUTO", f);
        }
   else if (name == "logInfeasAna")
        {
             try
             {
                 // Non-negative log level; "-1" is refused.
                 int v = Tools.ToInt(value);

                 if (v >= 0) 
                 { 
                     M.Task_put_param("MSK_IPAR_LOG_INFEAS_ANA", v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (logInfeasAna)");
        }
   else if (name == "licenseWait")
        {
            // Flag decoded by the shared on/off helper.
            int f = String_to_onoffkey_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (licenseWait)");
            M.Task_put_param("MSK_IPAR_LICENSE_WAIT", f);
        }
    else if (name == "licenseSuppressExpireWrns")
        {
            int f = String_to_onoffkey_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (licenseSuppressExpireWrns)");
            M.Task_put_param("MSK_IPAR_LICENSE_SUPPRESS_EXPIRE_WRNS", f);
        }
   else if (name == "licensePauseTime")
        {
             try
             {
                 // Inclusive window 0..1000000: "1000000" is stored, "1000001" is refused.
                 int v = Tools.ToInt(value);

                 if (v >= 0 && v <= 1000000) 
                 { 
                     M.Task_put_param("MSK_IPAR_LICENSE_PAUSE_TIME", v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (licensePauseTime)");
        }
   else if (name == "licenseDebug")
        {
            int f = String_to_onoffkey_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (licenseDebug)");
            M.Task_put_param("MSK_IPAR_LICENSE_DEBUG", f);
        }
    else if (name == "log")
        {
             try
             {
                 // The general log level follows the same non-negative rule as the specialised log
                 // branches.
                 int v = Tools.ToInt(value);

                 if (v >= 0) 
                 { 
                     M.Task_put_param("MSK_IPAR_LOG", v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (log)");
        }
   else if (name == "logExpand")
        {
             try
             {
                 // Non-negative integer with no upper bound.
                 int v = Tools.ToInt(value);

                 if (v >= 0) 
                 { 
                     M.Task_put_param("MSK_IPAR_LOG_EXPAND", v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (logExpand)");
        }
   else if (name == "logFile")
        {
             try
             {
                 // Non-negative integer; a failed conversion and a negative value reach the same
                 // throw.
                 int v = Tools.ToInt(value);

                 if (v >= 0) 
                 { 
                     M.Task_put_param("MSK_IPAR_LOG_FILE", v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (logFile)");
        }
   else if (name == "logOrder")
        {
             try
             {
                 // Non-negative integer with no upper bound checked.
                 int v = Tools.ToInt(value);

                 if (v >= 0) 
                 { 
                     M.Task_put_param("MSK_IPAR_LOG_ORDER", v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (logOrder)");
        }
   else if (name == "simScaling")
        {
            // Shares the scaling-type decoder with intpntScaling.
            int f = String_to_scalingtype_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (simScaling)");
            M.Task_put_param("MSK_IPAR_SIM_SCALING", f);
        }
    else if (name == "simScalingMethod")
        {
            // The scaling method uses a separate decoder from simScaling, so the two settings
            // accept different sets of names.
            int f = String_to_scalingmethod_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (simScalingMethod)");
            M.Task_put_param("MSK_IPAR_SIM_SCALING_METHOD", f);
        }
    else if (name == "simPrimalPhaseoneMethod")
        {
             try
             {
                 // Accepts 0 through 10 inclusive, eleven values: "10" is stored, "11" is refused.
                 int v = Tools.ToInt(value);

                 if (v >= 0 && v <= 10) 
                 { 
                     M.Task_put_param("MSK_IPAR_SIM_PRIMAL_PHASEONE_METHOD", v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (simPrimalPhaseoneMethod)");
        }
    else if (name == "simDualPhaseoneMethod")
        {
             try
             {
                 // Same 0..10 window as the primal phase-one branch above.
                 int v = Tools.ToInt(value);

                 if (v >= 0 && v <= 10) 
                 { 
                     M.Task_put_param("MSK_IPAR_SIM_DUAL_PHASEONE_METHOD", v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (simDualPhaseoneMethod)");
        }
    else if (name == "simMaxNumSetbacks")
        {
             try
             {
                 // Non-negative integer; "0" is stored.
                 int v = Tools.ToInt(value);

                 if (v >= 0) 
                 { 
                     M.Task_put_param("MSK_IPAR_SIM_MAX_NUM_SETBACKS", v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (simMaxNumSetbacks)");
        }
    else if (name == "simHotstart")
        {
            // Hot-start names have their own decoder, separate from the on/off helper used by
            // simHotstartLu.
            int f = String_to_simhotstart_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (simHotstart)");
            M.Task_put_param("MSK_IPAR_SIM_HOTSTART", f);
        }
    else if (name == "simBasisFactorUse")
        {
            int f = String_to_onoffkey_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (simBasisFactorUse)");
            M.Task_put_param("MSK_IPAR_SIM_BASIS_FACTOR_USE", f);
        }
   else if (name == "simDegen")
        {
            // Degeneracy names go through String_to_simdegen_value, which only this branch uses.
            int f = String_to_simdegen_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (simDegen)");
            M.Task_put_param("MSK_IPAR_SIM_DEGEN", f);
        }
    else if (name == "simReformulation")
        {
            // Reformulation names go through String_to_simreform_value, which only this branch
            // uses.
            int f = String_to_simreform_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (simReformulation)");
            M.Task_put_param("MSK_IPAR_SIM_REFORMULATION", f);
        }
    else if (name == "simExploitDupvec")
        {
            // Duplicate-vector names go through String_to_simdupvec_value, which only this branch
            // uses.
            int f = String_to_simdupvec_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (simExploitDupvec)");
            M.Task_put_param("MSK_IPAR_SIM_EXPLOIT_DUPVEC", f);
        }
    else if (name == "simSaveLu")
        {
            int f = String_to_onoffkey_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (simSaveLu)");
            M.Task_put_param("MSK_IPAR_SIM_SAVE_LU", f);
        }
   else if (name == "simNonSingular")
        {
            int f = String_to_onoffkey_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (simNonSingular)");
            M.Task_put_param("MSK_IPAR_SIM_NON_SINGULAR", f);
        }
   else if (name == "simDualCrash")
        {
             try
             {
                 // Non-negative integer, like the primal counterpart simPrimalCrash.
                 int v = Tools.ToInt(value);

                 if (v >= 0) 
                 { 
                     M.Task_put_param("MSK_IPAR_SIM_DUAL_CRASH", v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (simDualCrash)");
        }
   else if (name == "infeasPreferPrimal")
        {
            int f = String_to_onoffkey_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (infeasPreferPrimal)");
            M.Task_put_param("MSK_IPAR_INFEAS_PREFER_PRIMAL", f);
        }
   else if (name == "mioRootRepeatPresolveLevel")
        {
             try
             {
                 // Accepts -1, 0 or 1; every other integer reaches the throw after the catch.
                 int v = Tools.ToInt(value);

                 if (v >= -1 && v <= 1) 
                 { 
                     M.Task_put_param("MSK_IPAR_MIO_ROOT_REPEAT_PRESOLVE_LEVEL", v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (mioRootRepeatPresolveLevel)");
        }
   else if (name == "mioCutCmir")
        {
            int f = String_to_onoffkey_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (mioCutCmir)");
            M.Task_put_param("MSK_IPAR_MIO_CUT_CMIR", f);
        }
    else if (name == "mioCutClique")
        {
            int f = String_to_onoffkey_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (mioCutClique)");
            M.Task_put_param("MSK_IPAR_MIO_CUT_CLIQUE", f);
        }
   else if (name == "mioCutImpliedBound")
        {
            int f = String_to_onoffkey_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (mioCutImpliedBound)");
            M.Task_put_param("MSK_IPAR_MIO_CUT_IMPLIED_BOUND", f);
        }
   else if (name == "mioCutKnapsackCover")
        {
            int f = String_to_onoffkey_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (mioCutKnapsackCover)");
            M.Task_put_param("MSK_IPAR_MIO_CUT_KNAPSACK_COVER", f);
        }
   else if (name == "mioCutGmi")
        {
            int f = String_to_onoffkey_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (mioCutGmi)");
            M.Task_put_param("MSK_IPAR_MIO_CUT_GMI", f);
        }
    else if (name == "mioCutLipro")
        {
            int f = String_to_onoffkey_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (mioCutLipro)");
            M.Task_put_param("MSK_IPAR_MIO_CUT_LIPRO", f);
        }
   else if (name == "mioConstructSol")
        {
            int f = String_to_onoffkey_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (mioConstructSol)");
            M.Task_put_param("MSK_IPAR_MIO_CONSTRUCT_SOL", f);
        }
   else if (name == "presolveLindepRelWorkTrh")
        {
             try
             {
                 // Unbounded integer: conversion is the only check before the put.
                 int v = Tools.ToInt(value);
                 M.Task_put_param("MSK_IPAR_PRESOLVE_LINDEP_REL_WORK_TRH", v);
             }
             catch (ValueConversionError)
             {
                 throw new ParameterError("Invalid value for parameter (presolveLindepRelWorkTrh)");
             }
        }
   else if (name == "presolveLindepAbsWorkTrh")
        {
             try
             {
                 // Same unbounded form as the relative work threshold just above.
                 int v = Tools.ToInt(value);
                 M.Task_put_param("MSK_IPAR_PRESOLVE_LINDEP_ABS_WORK_TRH", v);
             }
             catch (ValueConversionError)
             {
                 throw new ParameterError("Invalid value for parameter (presolveLindepAbsWorkTrh)");
             }
        }
   else if (name == "cacheLicense")
        {
            int f = String_to_onoffkey_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (cacheLicense)");
            M.Task_put_param("MSK_IPAR_CACHE_LICENSE", f);
        }
    else if (name == "intpntRegularizationUse")
        {
            int f = String_to_onoffkey_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (intpntRegularizationUse)");
            M.Task_put_param("MSK_IPAR_INTPNT_REGULARIZATION_USE", f);
        }
    else if (name == "simSolveForm")
        {
            // Shares the solve-form decoder with intpntSolveForm.
            int f = String_to_solveform_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (simSolveForm)");
            M.Task_put_param("MSK_IPAR_SIM_SOLVE_FORM", f);
        }
    else if (name == "simSwitchOptimizer")
        {
            int f = String_to_onoffkey_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (simSwitchOptimizer)");
            M.Task_put_param("MSK_IPAR_SIM_SWITCH_OPTIMIZER", f);
        }
    else if (name == "mioRinsMaxNodes")
        {
             try
             {
                 // Lower bound -1 with no upper bound: "-1" and "1000000" are stored, "-2" is
                 // refused.
                 int v = Tools.ToInt(value);

                 if (v >= -1) 
                 { 
                     M.Task_put_param("MSK_IPAR_MIO_RINS_MAX_NODES", v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (mioRinsMaxNodes)");
        }
   else if (name == "mioFeaspumpLevel")
        {
             try
             {
                 // Accepts -1 through 2 inclusive; "3" is refused.
                 int v = Tools.ToInt(value);

                 if (v >= -1 && v <= 2) 
                 { 
                     M.Task_put_param("MSK_IPAR_MIO_FEASPUMP_LEVEL", v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (mioFeaspumpLevel)");
        }
   else if (name == "remoteUseCompression")
        {
            // Compression names have their own decoder; a negative code means the text was not
            // recognised.
            int f = String_to_compresstype_value(value);

            if (f < 0) throw new ParameterError("Invalid value for parameter (remoteUseCompression)");
            M.Task_put_param("MSK_IPAR_REMOTE_USE_COMPRESSION", f);
        }
   else if (name == "optimizerMaxTime")
        {
             try
             {
                 double v = Tools.ToDouble(value);
                 M.Task_put_param("MSK_DPAR_OPTIMIZER_MAX_TIME", (double)v);
             }
             catch (ValueConversionError)
             {
                 throw new ParameterError("Invalid value for parameter (optimizerMaxTime)");
             }
        }
   else if (name == "lowerObjCut")
        {
             try
             {
                 // Unbounded double; a conversion failure becomes ParameterError inside the catch
                 // itself.
                 double v = Tools.ToDouble(value);
                 M.Task_put_param("MSK_DPAR_LOWER_OBJ_CUT", (double)v);
             }
             catch (ValueConversionError)
             {
                 throw new ParameterError("Invalid value for parameter (lowerObjCut)");
             }
        }
   else if (name == "upperObjCut")
        {
             try
             {
                 // Unbounded double, handled like lowerObjCut: no comparison sits between the
                 // conversion and the put.
                 double v = Tools.ToDouble(value);
                 M.Task_put_param("MSK_DPAR_UPPER_OBJ_CUT", (double)v);
             }
             catch (ValueConversionError)
             {
                 throw new ParameterError("Invalid value for parameter (upperObjCut)");
             }
        }
   else if (name == "upperObjCutFiniteTrh")
        {
             try
             {
                 // Unbounded double threshold.
                 double v = Tools.ToDouble(value);
                 M.Task_put_param("MSK_DPAR_UPPER_OBJ_CUT_FINITE_TRH", (double)v);
             }
             catch (ValueConversionError)
             {
                 throw new ParameterError("Invalid value for parameter (upperObjCutFiniteTrh)");
             }
        }
   else if (name == "lowerObjCutFiniteTrh")
        {
             try
             {
                 // Unbounded double threshold, the counterpart of upperObjCutFiniteTrh.
                 double v = Tools.ToDouble(value);
                 M.Task_put_param("MSK_DPAR_LOWER_OBJ_CUT_FINITE_TRH", (double)v);
             }
             catch (ValueConversionError)
             {
                 throw new ParameterError("Invalid value for parameter (lowerObjCutFiniteTrh)");
             }
        }
   else if (name == "intpntTolRelGap")
        {
             try
             {
                 double v = Tools.ToDouble(value);

                 // The bound is inclusive at 1e-14: "1e-14" is stored, while "1e-15" and "0" are
                 // refused. A NaN would make the comparison false, so the ranged double branches
                 // refuse NaN instead of storing it.
                 if (v >= 1e-14) 
                 { 
                     M.Task_put_param("MSK_DPAR_INTPNT_TOL_REL_GAP", (double)v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (intpntTolRelGap)");
        }
   else if (name == "intpntTolStepSize")
        {
             try
             {
                 double v = Tools.ToDouble(value);

                 // Inclusive window [0, 1]: "0" and "1" are stored, "1.0001" and "-0.1" are
                 // refused.
                 if (v >= 0 && v <= 1) 
                 { 
                     M.Task_put_param("MSK_DPAR_INTPNT_TOL_STEP_SIZE", (double)v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (intpntTolStepSize)");
        }
   else if (name == "simLuTolRelPiv")
        {
             try
             {
                 double v = Tools.ToDouble(value);

                 // Inclusive window [1e-6, 0.999999], so "1" itself is refused while "0.000001" is
                 // accepted.
                 if (v >= 1e-6 && v <= 0.999999) 
                 { 
                     M.Task_put_param("MSK_DPAR_SIM_LU_TOL_REL_PIV", (double)v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (simLuTolRelPiv)");
        }
    else if (name == "intpntTolRelStep")
        {
             try
             {
                 double v = Tools.ToDouble(value);

                 // Inclusive window [0.0001, 0.999999]: "0.5" is stored, "0.00001" is refused.
                 if (v >= 0.0001 && v <= 0.999999) 
                 { 
                     M.Task_put_param("MSK_DPAR_INTPNT_TOL_REL_STEP", (double)v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (intpntTolRelStep)");
        }
   else if (name == "intpntTolPath")
        {
             try
             {
                 double v = Tools.ToDouble(value);

                 // Inclusive window [0, 0.9999]: "0.9999" is stored, "0.99995" is refused.
                 if (v >= 0 && v <= 0.9999) 
                 { 
                     M.Task_put_param("MSK_DPAR_INTPNT_TOL_PATH", (double)v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (intpntTolPath)");
        }
   else if (name == "intpntTolPfeas")
        {
             try
             {
                 // Inclusive window [0, 1], the same rule as intpntTolStepSize.
                 double v = Tools.ToDouble(value);

                 if (v >= 0 && v <= 1) 
                 { 
                     M.Task_put_param("MSK_DPAR_INTPNT_TOL_PFEAS", (double)v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (intpntTolPfeas)");
        }
   else if (name == "intpntTolDfeas")
        {
             try
             {
                 // Inclusive window [0, 1].
                 double v = Tools.ToDouble(value);

                 if (v >= 0 && v <= 1) 
                 { 
                     M.Task_put_param("MSK_DPAR_INTPNT_TOL_DFEAS", (double)v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (intpntTolDfeas)");
        }
   else if (name == "intpntTolMuRed")
        {
             try
             {
                 // Inclusive window [0, 1].
                 double v = Tools.ToDouble(value);

                 if (v >= 0 && v <= 1) 
                 { 
                     M.Task_put_param("MSK_DPAR_INTPNT_TOL_MU_RED", (double)v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (intpntTolMuRed)");
        }
   else if (name == "intpntTolInfeas")
        {
             try
             {
                 // Inclusive window [0, 1].
                 double v = Tools.ToDouble(value);

                 if (v >= 0 && v <= 1) 
                 { 
                     M.Task_put_param("MSK_DPAR_INTPNT_TOL_INFEAS", (double)v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (intpntTolInfeas)");
        }
   else if (name == "intpntCoTolRelGap")
        {
             try
             {
                 // Inclusive window [0, 1]. Unlike intpntTolRelGap, this lets "0" through, since
                 // that branch requires at least 1e-14.
                 double v = Tools.ToDouble(value);

                 if (v >= 0 && v <= 1) 
                 { 
                     M.Task_put_param("MSK_DPAR_INTPNT_CO_TOL_REL_GAP", (double)v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (intpntCoTolRelGap)");
        }
   else if (name == "intpntCoTolPfeas")
        {
             try
             {
                 // Inclusive window [0, 1].
                 double v = Tools.ToDouble(value);

                 if (v >= 0 && v <= 1) 
                 { 
                     M.Task_put_param("MSK_DPAR_INTPNT_CO_TOL_PFEAS", (double)v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (intpntCoTolPfeas)");
        }
   else if (name == "intpntCoTolDfeas")
        {
             try
             {
                 // Inclusive window [0, 1].
                 double v = Tools.ToDouble(value);

                 if (v >= 0 && v <= 1) 
                 { 
                     M.Task_put_param("MSK_DPAR_INTPNT_CO_TOL_DFEAS", (double)v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (intpntCoTolDfeas)");
        }
   else if (name == "intpntCoTolMuRed")
        {
             try
             {
                 // Inclusive window [0, 1].
                 double v = Tools.ToDouble(value);

                 if (v >= 0 && v <= 1) 
                 { 
                     M.Task_put_param("MSK_DPAR_INTPNT_CO_TOL_MU_RED", (double)v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (intpntCoTolMuRed)");
        }
   else if (name == "intpntCoTolNearRel")
        {
             try
             {
                 // Only a lower bound of 1: "1" is the smallest accepted value, "0.5" is refused,
                 // and large values pass.
                 double v = Tools.ToDouble(value);

                 if (v >= 1) 
                 { 
                     M.Task_put_param("MSK_DPAR_INTPNT_CO_TOL_NEAR_REL", (double)v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (intpntCoTolNearRel)");
        }
   else if (name == "intpntCoTolInfeas")
        {
             try
             {
                 // Inclusive window [0, 1].
                 double v = Tools.ToDouble(value);

                 if (v >= 0 && v <= 1) 
                 { 
                     M.Task_put_param("MSK_DPAR_INTPNT_CO_TOL_INFEAS", (double)v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (intpntCoTolInfeas)");
        }
   else if (name == "intpntTolPsafe")
        {
             try
             {
                 // Lower bound 0.0001 only: "0.0001" is stored, "0.00009" is refused.
                 double v = Tools.ToDouble(value);

                 if (v >= 0.0001) 
                 { 
                     M.Task_put_param("MSK_DPAR_INTPNT_TOL_PSAFE", (double)v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (intpntTolPsafe)");
        }
   else if (name == "intpntTolDsafe")
        {
             try
             {
                 // Same lower bound 0.0001 as intpntTolPsafe.
                 double v = Tools.ToDouble(value);

                 if (v >= 0.0001) 
                 { 
                     M.Task_put_param("MSK_DPAR_INTPNT_TOL_DSAFE", (double)v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (intpntTolDsafe)");
        }
   else if (name == "mioMaxTime")
        {
             try
             {
                 // Unbounded double, so a negative time is forwarded unchanged.
                 double v = Tools.ToDouble(value);
                 M.Task_put_param("MSK_DPAR_MIO_MAX_TIME", (double)v);
             }
             catch (ValueConversionError)
             {
                 throw new ParameterError("Invalid value for parameter (mioMaxTime)");
             }
        }
   else if (name == "mioRelGapConst")
        {
             try
             {
                 // Lower bound 1e-15 inclusive; "0" is refused.
                 double v = Tools.ToDouble(value);

                 if (v >= 1e-15) 
                 { 
                     M.Task_put_param("MSK_DPAR_MIO_REL_GAP_CONST", (double)v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (mioRelGapConst)");
        }
   else if (name == "mioTolRelGap")
        {
             try
             {
                 // Non-negative double; "0" is stored.
                 double v = Tools.ToDouble(value);

                 if (v >= 0) 
                 { 
                     M.Task_put_param("MSK_DPAR_MIO_TOL_REL_GAP", (double)v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (mioTolRelGap)");
        }
   else if (name == "mioTolAbsGap")
        {
             try
             {
                 // Non-negative double, like mioTolRelGap.
                 double v = Tools.ToDouble(value);

                 if (v >= 0) 
                 { 
                     M.Task_put_param("MSK_DPAR_MIO_TOL_ABS_GAP", (double)v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (mioTolAbsGap)");
        }
   else if (name == "mioTolAbsRelaxInt")
        {
             try
             {
                 // Lower bound 1e-9 inclusive: "1e-9" is stored, "1e-10" is refused.
                 double v = Tools.ToDouble(value);

                 if (v >= 1e-9) 
                 { 
                     M.Task_put_param("MSK_DPAR_MIO_TOL_ABS_RELAX_INT", (double)v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (mioTolAbsRelaxInt)");
        }
   else if (name == "mioDjcMaxBigm")
        {
             try
             {
                 // Non-negative double with no upper bound.
                 double v = Tools.ToDouble(value);

                 if (v >= 0) 
                 { 
                     M.Task_put_param("MSK_DPAR_MIO_DJC_MAX_BIGM", (double)v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (mioDjcMaxBigm)");
        }
   else if (name == "basisTolX")
        {
             try
             {
                 // Lower bound 1e-9 inclusive.
                 double v = Tools.ToDouble(value);

                 if (v >= 1e-9) 
                 { 
                     M.Task_put_param("MSK_DPAR_BASIS_TOL_X", (double)v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (basisTolX)");
        }
   else if (name == "basisTolS")
        {
             try
             {
                 // Lower bound 1e-9 inclusive, the same as basisTolX.
                 double v = Tools.ToDouble(value);

                 if (v >= 1e-9) 
                 { 
                     M.Task_put_param("MSK_DPAR_BASIS_TOL_S", (double)v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (basisTolS)");
        }
   else if (name == "basisRelTolS")
        {
             try
             {
                 // Non-negative double; unlike basisTolS, "0" is accepted here.
                 double v = Tools.ToDouble(value);

                 if (v >= 0) 
                 { 
                     M.Task_put_param("MSK_DPAR_BASIS_REL_TOL_S", (double)v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (basisRelTolS)");
        }
   else if (name == "presolveTolX")
        {
             try
             {
                 // Non-negative double.
                 double v = Tools.ToDouble(value);

                 if (v >= 0) 
                 { 
                     M.Task_put_param("MSK_DPAR_PRESOLVE_TOL_X", (double)v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (presolveTolX)");
        }
   else if (name == "presolveTolPrimalInfeasPerturbation")
        {
             try
             {
                 // Non-negative double.
                 double v = Tools.ToDouble(value);

                 if (v >= 0) 
                 { 
                     M.Task_put_param("MSK_DPAR_PRESOLVE_TOL_PRIMAL_INFEAS_PERTURBATION", (double)v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (presolveTolPrimalInfeasPerturbation)");
        }
   else if (name == "presolveTolS")
        {
             try
             {
                 // Non-negative double.
                 double v = Tools.ToDouble(value);

                 if (v >= 0) 
                 { 
                     M.Task_put_param("MSK_DPAR_PRESOLVE_TOL_S", (double)v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (presolveTolS)");
        }
   else if (name == "presolveTolAij")
        {
             try
             {
                 // Lower bound 1e-15 inclusive; "0" is refused, unlike the neighbouring presolve
                 // tolerances.
                 double v = Tools.ToDouble(value);

                 if (v >= 1e-15) 
                 { 
                     M.Task_put_param("MSK_DPAR_PRESOLVE_TOL_AIJ", (double)v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (presolveTolAij)");
        }
   else if (name == "presolveTolAbsLindep")
        {
             try
             {
                 // Non-negative double.
                 double v = Tools.ToDouble(value);

                 if (v >= 0) 
                 { 
                     M.Task_put_param("MSK_DPAR_PRESOLVE_TOL_ABS_LINDEP", (double)v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (presolveTolAbsLindep)");
        }
   else if (name == "presolveTolRelLindep")
        {
             try
             {
                 // Non-negative double.
                 double v = Tools.ToDouble(value);

                 if (v >= 0) 
                 { 
                     M.Task_put_param("MSK_DPAR_PRESOLVE_TOL_REL_LINDEP", (double)v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (presolveTolRelLindep)");
        }
   else if (name == "simplexAbsTolPiv")
        {
             try
             {
                 // Lower bound 1e-12 inclusive: "1e-12" is stored, "1e-13" is refused.
                 double v = Tools.ToDouble(value);

                 if (v >= 1e-12) 
                 { 
                     M.Task_put_param("MSK_DPAR_SIMPLEX_ABS_TOL_PIV", (double)v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (simplexAbsTolPiv)");
        }
   else if (name == "mioTolFeas")
        {
             try
             {
                 // Inclusive window [1e-9, 0.001]: "0.001" is stored, "0.01" and "1e-10" are
                 // refused.
                 double v = Tools.ToDouble(value);

                 if (v >= 1e-9 && v <= 0.001) 
                 { 
                     M.Task_put_param("MSK_DPAR_MIO_TOL_FEAS", (double)v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (mioTolFeas)");
        }
   else if (name == "mioTolRelDualBoundImprovement")
        {
             try
             {
                 // Inclusive window [0, 1].
                 double v = Tools.ToDouble(value);

                 if (v >= 0 && v <= 1) 
                 { 
                     M.Task_put_param("MSK_DPAR_MIO_TOL_REL_DUAL_BOUND_IMPROVEMENT", (double)v);
                     return;
                 }
             }
             catch (ValueConversionError)
             {
             }
             throw new ParameterError("Invalid value for parameter (mioTolRelDualBoundImprovement)");
        }
   else if (name == "dataFileName")
        {
            // String parameters are forwarded with no conversion or check. Empty text and a null
            // value reach M.Task_put_param exactly as given, paired with an SPAR key.
            M.Task_put_param("MSK_SPAR_DATA_FILE_NAME", value);
        }
   else if (name == "basSolFileName")
        {
            // Forwarded as-is, like dataFileName.
            M.Task_put_param("MSK_SPAR_BAS_SOL_FILE_NAME", value);
        }
   else if (name == "itrSolFileName")
        {
            M.Task_put_param("MSK_SPAR_ITR_SOL_FILE_NAME", value);
        }
   else if (name == "intSolFileName")
        {
            M.Task_put_param("MSK_SPAR_INT_SOL_FILE_NAME", value);
        }
   else if (name == "writeLpGenVarName")
        {
            // Passed through unchanged; nothing here limits the length or content of the text.
            M.Task_put_param("MSK_SPAR_WRITE_LP_GEN_VAR_NAME", value);
        }
        else if (name == "remoteOptserverHost")
        {
            // Passed through unchanged; nothing here checks that the text is a well-formed host.
            M.Task_put_param("MSK_SPAR_REMOTE_OPTSERVER_HOST", value);
        }
        else if (name == "remoteTlsCertPath")
        {
            // Passed through unchanged; nothing here checks whether the path exists.
            M.Task_put_param("MSK_SPAR_REMOTE_TLS_CERT_PATH", value);
        }
        else if (name == "remoteTlsCert")
        {
            // Passed through unchanged, like the other string settings.
            M.Task_put_param("MSK_SPAR_REMOTE_TLS_CERT", value);
        }
        else
        {
            // Reached only when name equals none of the names above, a null name included. The
            // message does not include the offending name. A new parameter needs another else-if
            // before this else, and a name written twice in the chain would only ever reach its
            // first branch.
            throw new ParameterError("Unknown parameter");
        }
    }
 }
}
