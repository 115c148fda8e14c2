/*
 * Checks a double setting by name and passes it on to the model's task through Task_put_param
 * under a fixed key, or throws ParameterError. SetParameter compares the name with one literal
 * after another. The first equal literal decides the outcome, and each accepting branch returns
 * right after its single forward call, so one call writes at most one key. Names mapped to
 * MSK_IPAR_ keys need a whole number, and many also need a range. Names mapped to MSK_DPAR_ keys
 * take any double within their bounds, and some have no bound at all. A listed name that takes no
 * double, or any unlisted name, ends in an exception without calling the model.
 */
namespace evnerel.fusion
{
	/// <summary>Parameter handling.</summary>
	public partial class Parameters
	{
		/// <summary>
		/// Set the value of a non-string parameter.
		/// </summary>
		/// <param name="M">The EVNEREL model</param>
		/// <param name="name">Name of parameter</param>
		/// <param name="value">Value to assign</param>
		public static void SetParameter(Model M, string name, double value)
		{
			// Names are matched with C# string ==, which is ordinal and case-sensitive. So
			// "AutoUpdateSolInfo" matches no branch and ends at the final unknown-parameter error,
			// and so does a null name. This name, like every name handled by a bare throw below,
			// refuses every double value, including 0 and 1.
			if (name == "autoUpdateSolInfo")
				throw new ParameterError("Invalid value for parameter (autoUpdateSolInfo)");
			// The check is on the name alone, so the value is never looked at. The message names
			// the parameter, which lets a caller tell this case apart from the "Unknown parameter"
			// error at the end.
			if (name == "removeUnusedSolutions")
				throw new ParameterError("Invalid value for parameter (removeUnusedSolutions)");
			/* Is it a MSK_IPAR_x? */
			if (name == "numThreads") {
				// The whole-number test casts to int and compares the result with the original
				// value. 4.0 passes because (int)4.0 is 4. 2.5 fails because the cast truncates it
				// to 2, and 2 is not equal to 2.5. NaN also fails, because NaN compares unequal to
				// every value.
				if (value == (int)value) {
					// The value is still passed on as a double. Only its whole-number form was
					// checked, and it is not converted to int before it is handed to the task.
					// The lower bound is inclusive, so 0 is accepted. Negative zero (-0.0) also
					// passes both this check and the whole-number check, because it compares equal
					// to 0.
					if (value >= 0) {
						// After the value is handed over, the return stops the chain, so no later
						// name comparison runs for this call.
						M.Task_put_param("MSK_IPAR_NUM_THREADS",value);
						return;
					}
					else {
						// Negative whole numbers, such as -1.0, end up here. The text is the same
						// as for a non-whole value, so the message alone does not show which rule
						// failed.
						throw new ParameterError("Invalid value for parameter (numThreads)");
					}
				}
				else {
					throw new ParameterError("Invalid value for parameter (numThreads)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "mtSpincount") {
				if (value == (int)value) {
					// Both ends are inclusive: 0 and 1000000000 are forwarded, and 1000000001
					// throws. The whole-number test runs first, so 1.5 is rejected before the
					// range is checked.
					if (0 <= value && value <= 1000000000) {
						M.Task_put_param("MSK_IPAR_MT_SPINCOUNT",value);
						return;
					}
					else {
						throw new ParameterError("Invalid value for parameter (mtSpincount)");
					}
				}
				else {
					throw new ParameterError("Invalid value for parameter (mtSpincount)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "optimizer")
				throw new ParameterError("Invalid value for parameter (optimizer)");
			/* Is it a MSK_IPAR_x? */
			if (name == "biMaxIterations") {
				// Uses the same rule as numThreads: 500.0 is forwarded, and both -3.0 and 0.5
				// throw.
				if (value == (int)value) {
					if (value >= 0) {
						M.Task_put_param("MSK_IPAR_BI_MAX_ITERATIONS",value);
						return;
					}
					else {
						throw new ParameterError("Invalid value for parameter (biMaxIterations)");
					}
				}
				else {
					throw new ParameterError("Invalid value for parameter (biMaxIterations)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "licenseTrhExpiryWrn") {
				// This branch, like most MSK_IPAR_ branches that follow, has a lower bound of 0
				// and no upper bound in this method.
				if (value == (int)value) {
					if (value >= 0) {
						M.Task_put_param("MSK_IPAR_LICENSE_TRH_EXPIRY_WRN",value);
						return;
					}
					else {
						throw new ParameterError("Invalid value for parameter (licenseTrhExpiryWrn)");
					}
				}
				else {
					throw new ParameterError("Invalid value for parameter (licenseTrhExpiryWrn)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "logCutSecondOpt") {
				if (value == (int)value) {
					if (value >= 0) {
						M.Task_put_param("MSK_IPAR_LOG_CUT_SECOND_OPT",value);
						return;
					}
					else {
						throw new ParameterError("Invalid value for parameter (logCutSecondOpt)");
					}
				}
				else {
					throw new ParameterError("Invalid value for parameter (logCutSecondOpt)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "logResponse") {
				// 0.0 is accepted because the bound is inclusive. Any larger whole number is
				// forwarded unchanged, since no ceiling is checked here.
				if (value == (int)value) {
					if (value >= 0) {
						M.Task_put_param("MSK_IPAR_LOG_RESPONSE",value);
						return;
					}
					else {
						throw new ParameterError("Invalid value for parameter (logResponse)");
					}
				}
				else {
					throw new ParameterError("Invalid value for parameter (logResponse)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "logLocalInfo")
				throw new ParameterError("Invalid value for parameter (logLocalInfo)");
			/* Is it a MSK_IPAR_x? */
			if (name == "logBi") {
				if (value == (int)value) {
					if (value >= 0) {
						M.Task_put_param("MSK_IPAR_LOG_BI",value);
						return;
					}
					else {
						throw new ParameterError("Invalid value for parameter (logBi)");
					}
				}
				else {
					throw new ParameterError("Invalid value for parameter (logBi)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "logBiFreq") {
				// Accepts the same values as logBi just above, including 0, with no upper limit.
				if (value == (int)value) {
					if (value >= 0) {
						M.Task_put_param("MSK_IPAR_LOG_BI_FREQ",value);
						return;
					}
					else {
						throw new ParameterError("Invalid value for parameter (logBiFreq)");
					}
				}
				else {
					throw new ParameterError("Invalid value for parameter (logBiFreq)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "biCleanOptimizer")
				throw new ParameterError("Invalid value for parameter (biCleanOptimizer)");
			/* Is it a MSK_IPAR_x? */
			if (name == "intpntStartingPoint")
				throw new ParameterError("Invalid value for parameter (intpntStartingPoint)");
			/* Is it a MSK_IPAR_x? */
			if (name == "intpntDiffStep")
				throw new ParameterError("Invalid value for parameter (intpntDiffStep)");
			/* Is it a MSK_IPAR_x? */
			if (name == "intpntScaling")
				throw new ParameterError("Invalid value for parameter (intpntScaling)");
			/* Is it a MSK_IPAR_x? */
			if (name == "intpntSolveForm")
				throw new ParameterError("Invalid value for parameter (intpntSolveForm)");
			/* Is it a MSK_IPAR_x? */
			if (name == "logIntpnt") {
				// Requires a non-negative whole number. A value such as 1e3 is simply 1000.0, so
				// it passes as a whole number.
				if (value == (int)value) {
					if (value >= 0) {
						M.Task_put_param("MSK_IPAR_LOG_INTPNT",value);
						return;
					}
					else {
						throw new ParameterError("Invalid value for parameter (logIntpnt)");
					}
				}
				else {
					throw new ParameterError("Invalid value for parameter (logIntpnt)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "intpntMaxIterations") {
				if (value == (int)value) {
					if (value >= 0) {
						M.Task_put_param("MSK_IPAR_INTPNT_MAX_ITERATIONS",value);
						return;
					}
					else {
						throw new ParameterError("Invalid value for parameter (intpntMaxIterations)");
					}
				}
				else {
					throw new ParameterError("Invalid value for parameter (intpntMaxIterations)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "intpntOffColTrh") {
				// Same pattern again: the whole-number test first, then value >= 0, then one
				// forward call and a return.
				if (value == (int)value) {
					if (value >= 0) {
						M.Task_put_param("MSK_IPAR_INTPNT_OFF_COL_TRH",value);
						return;
					}
					else {
						throw new ParameterError("Invalid value for parameter (intpntOffColTrh)");
					}
				}
				else {
					throw new ParameterError("Invalid value for parameter (intpntOffColTrh)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "intpntOrderMethod")
				throw new ParameterError("Invalid value for parameter (intpntOrderMethod)");
			/* Is it a MSK_IPAR_x? */
			if (name == "intpntOrderGpNumSeeds") {
				// 0.0 passes the inclusive lower bound and is forwarded like any other count.
				if (value == (int)value) {
					if (value >= 0) {
						M.Task_put_param("MSK_IPAR_INTPNT_ORDER_GP_NUM_SEEDS",value);
						return;
					}
					else {
						throw new ParameterError("Invalid value for parameter (intpntOrderGpNumSeeds)");
					}
				}
				else {
					throw new ParameterError("Invalid value for parameter (intpntOrderGpNumSeeds)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "intpntBasis")
				throw new ParameterError("Invalid value for parameter (intpntBasis)");
			/* Is it a MSK_IPAR_x? */
			if (name == "biIgnoreMaxIter")
				throw new ParameterError("Invalid value for parameter (biIgnoreMaxIter)");
			/* Is it a MSK_IPAR_x? */
			if (name == "biIgnoreNumError")
				throw new ParameterError("Invalid value for parameter (biIgnoreNumError)");
			/* Is it a MSK_IPAR_x? */
			if (name == "intpntMaxNumCor") {
				if (value == (int)value) {
					// The lower bound here is -1, not 0: -1.0 is forwarded and -2.0 throws. Whole
					// numbers above -1 have no upper limit in this method.
					if (value >= -1) {
						M.Task_put_param("MSK_IPAR_INTPNT_MAX_NUM_COR",value);
						return;
					}
					else {
						throw new ParameterError("Invalid value for parameter (intpntMaxNumCor)");
					}
				}
				else {
					throw new ParameterError("Invalid value for parameter (intpntMaxNumCor)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "presolveUse")
				throw new ParameterError("Invalid value for parameter (presolveUse)");
			/* Is it a MSK_IPAR_x? */
			if (name == "presolveLevel") {
				if (value == (int)value) {
					// No range check follows the whole-number test, so any whole number is
					// forwarded, negative or large. For example, -5.0 passes and 1.5 throws.
					M.Task_put_param("MSK_IPAR_PRESOLVE_LEVEL",value);
					return;
				}
				else {
					throw new ParameterError("Invalid value for parameter (presolveLevel)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "logPresolve") {
				if (value == (int)value) {
					if (value >= 0) {
						M.Task_put_param("MSK_IPAR_LOG_PRESOLVE",value);
						return;
					}
					else {
						throw new ParameterError("Invalid value for parameter (logPresolve)");
					}
				}
				else {
					throw new ParameterError("Invalid value for parameter (logPresolve)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "presolveLindepUse")
				throw new ParameterError("Invalid value for parameter (presolveLindepUse)");
			/* Is it a MSK_IPAR_x? */
			if (name == "presolveMaxNumPass") {
				// Like presolveLevel, only the whole-number rule applies here, so a negative whole
				// number such as -1.0 is forwarded.
				if (value == (int)value) {
					M.Task_put_param("MSK_IPAR_PRESOLVE_MAX_NUM_PASS",value);
					return;
				}
				else {
					throw new ParameterError("Invalid value for parameter (presolveMaxNumPass)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "presolveEliminatorMaxNumTries") {
				// Also has no sign or range check, so only a fractional value or NaN is refused.
				if (value == (int)value) {
					M.Task_put_param("MSK_IPAR_PRESOLVE_ELIMINATOR_MAX_NUM_TRIES",value);
					return;
				}
				else {
					throw new ParameterError("Invalid value for parameter (presolveEliminatorMaxNumTries)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "presolveEliminatorMaxFill") {
				// The same as the two eliminator-related branches above: any whole number passes.
				if (value == (int)value) {
					M.Task_put_param("MSK_IPAR_PRESOLVE_ELIMINATOR_MAX_FILL",value);
					return;
				}
				else {
					throw new ParameterError("Invalid value for parameter (presolveEliminatorMaxFill)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "simPrimalCrash") {
				if (value == (int)value) {
					// Uses the non-negative whole-number rule: 0.0 passes and -1.0 throws.
					if (value >= 0) {
						M.Task_put_param("MSK_IPAR_SIM_PRIMAL_CRASH",value);
						return;
					}
					else {
						throw new ParameterError("Invalid value for parameter (simPrimalCrash)");
					}
				}
				else {
					throw new ParameterError("Invalid value for parameter (simPrimalCrash)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "logSim") {
				// Follows the same rule as the other log-level names: a whole number from 0
				// upward.
				if (value == (int)value) {
					if (value >= 0) {
						M.Task_put_param("MSK_IPAR_LOG_SIM",value);
						return;
					}
					else {
						throw new ParameterError("Invalid value for parameter (logSim)");
					}
				}
				else {
					throw new ParameterError("Invalid value for parameter (logSim)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "logSimMinor") {
				// Non-negative whole numbers only, with no ceiling.
				if (value == (int)value) {
					if (value >= 0) {
						M.Task_put_param("MSK_IPAR_LOG_SIM_MINOR",value);
						return;
					}
					else {
						throw new ParameterError("Invalid value for parameter (logSimMinor)");
					}
				}
				else {
					throw new ParameterError("Invalid value for parameter (logSimMinor)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "logSimFreq") {
				// A frequency of 0 is accepted by the inclusive bound and forwarded as it is.
				if (value == (int)value) {
					if (value >= 0) {
						M.Task_put_param("MSK_IPAR_LOG_SIM_FREQ",value);
						return;
					}
					else {
						throw new ParameterError("Invalid value for parameter (logSimFreq)");
					}
				}
				else {
					throw new ParameterError("Invalid value for parameter (logSimFreq)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "simPrimalRestrictSelection") {
				if (value == (int)value) {
					// Inclusive range from 0 to 100: 100.0 passes, while 101.0 and -1.0 throw. A
					// fractional value such as 50.5 fails the whole-number test before the range
					// is reached.
					if (0 <= value && value <= 100) {
						M.Task_put_param("MSK_IPAR_SIM_PRIMAL_RESTRICT_SELECTION",value);
						return;
					}
					else {
						throw new ParameterError("Invalid value for parameter (simPrimalRestrictSelection)");
					}
				}
				else {
					throw new ParameterError("Invalid value for parameter (simPrimalRestrictSelection)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "simPrimalSelection")
				throw new ParameterError("Invalid value for parameter (simPrimalSelection)");
			/* Is it a MSK_IPAR_x? */
			if (name == "simDualRestrictSelection") {
				if (value == (int)value) {
					// Has the same 0 to 100 inclusive range as the primal counterpart above.
					if (0 <= value && value <= 100) {
						M.Task_put_param("MSK_IPAR_SIM_DUAL_RESTRICT_SELECTION",value);
						return;
					}
					else {
						throw new ParameterError("Invalid value for parameter (simDualRestrictSelection)");
					}
				}
				else {
					throw new ParameterError("Invalid value for parameter (simDualRestrictSelection)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "simDualSelection")
				throw new ParameterError("Invalid value for parameter (simDualSelection)");
			/* Is it a MSK_IPAR_x? */
			if (name == "simMaxIterations") {
				// Any non-negative whole number is forwarded, with no upper limit checked here.
				if (value == (int)value) {
					if (value >= 0) {
						M.Task_put_param("MSK_IPAR_SIM_MAX_ITERATIONS",value);
						return;
					}
					else {
						throw new ParameterError("Invalid value for parameter (simMaxIterations)");
					}
				}
				else {
					throw new ParameterError("Invalid value for parameter (simMaxIterations)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "simHotstartLu")
				throw new ParameterError("Invalid value for parameter (simHotstartLu)");
			/* Is it a MSK_IPAR_x? */
			if (name == "simRefactorFreq") {
				// Same non-negative whole-number rule as simMaxIterations.
				if (value == (int)value) {
					if (value >= 0) {
						M.Task_put_param("MSK_IPAR_SIM_REFACTOR_FREQ",value);
						return;
					}
					else {
						throw new ParameterError("Invalid value for parameter (simRefactorFreq)");
					}
				}
				else {
					throw new ParameterError("Invalid value for parameter (simRefactorFreq)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "simSeed") {
				if (value == (int)value) {
					// Both bounds are inclusive: 32749.0 is forwarded and 32750.0 throws, as does
					// -1.0.
					if (0 <= value && value <= 32749) {
						M.Task_put_param("MSK_IPAR_SIM_SEED",value);
						return;
					}
					else {
						throw new ParameterError("Invalid value for parameter (simSeed)");
					}
				}
				else {
					throw new ParameterError("Invalid value for parameter (simSeed)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "mioMode")
				throw new ParameterError("Invalid value for parameter (mioMode)");
			/* Is it a MSK_IPAR_x? */
			if (name == "logMio") {
				// Requires a whole number of at least 0.
				if (value == (int)value) {
					if (value >= 0) {
						M.Task_put_param("MSK_IPAR_LOG_MIO",value);
						return;
					}
					else {
						throw new ParameterError("Invalid value for parameter (logMio)");
					}
				}
				else {
					throw new ParameterError("Invalid value for parameter (logMio)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "logMioFreq") {
				if (value == (int)value) {
					// Unlike logMio just above, this branch has no sign check, so a negative whole
					// number such as -1.0 is forwarded.
					M.Task_put_param("MSK_IPAR_LOG_MIO_FREQ",value);
					return;
				}
				else {
					throw new ParameterError("Invalid value for parameter (logMioFreq)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "mioMaxNumRelaxs") {
				if (value == (int)value) {
					// Only the whole-number rule applies, so any whole number is accepted,
					// including negative ones.
					M.Task_put_param("MSK_IPAR_MIO_MAX_NUM_RELAXS",value);
					return;
				}
				else {
					throw new ParameterError("Invalid value for parameter (mioMaxNumRelaxs)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "mioMaxNumBranches") {
				if (value == (int)value) {
					// Has no range check, only the whole-number test.
					M.Task_put_param("MSK_IPAR_MIO_MAX_NUM_BRANCHES",value);
					return;
				}
				else {
					throw new ParameterError("Invalid value for parameter (mioMaxNumBranches)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "mioMaxNumRootCutRounds") {
				if (value == (int)value) {
					// Must be at least 0: 0.0 is accepted and -1.0 throws.
					if (value >= 0) {
						M.Task_put_param("MSK_IPAR_MIO_MAX_NUM_ROOT_CUT_ROUNDS",value);
						return;
					}
					else {
						throw new ParameterError("Invalid value for parameter (mioMaxNumRootCutRounds)");
					}
				}
				else {
					throw new ParameterError("Invalid value for parameter (mioMaxNumRootCutRounds)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "mioMaxNumSolutions") {
				if (value == (int)value) {
					// Any whole number passes, with no sign or range check here.
					M.Task_put_param("MSK_IPAR_MIO_MAX_NUM_SOLUTIONS",value);
					return;
				}
				else {
					throw new ParameterError("Invalid value for parameter (mioMaxNumSolutions)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "mioNodeSelection")
				throw new ParameterError("Invalid value for parameter (mioNodeSelection)");
			/* Is it a MSK_IPAR_x? */
			if (name == "mioHeuristicLevel") {
				if (value == (int)value) {
					// Only the whole-number rule applies, so -1.0 and 10.0 are both forwarded.
					M.Task_put_param("MSK_IPAR_MIO_HEURISTIC_LEVEL",value);
					return;
				}
				else {
					throw new ParameterError("Invalid value for parameter (mioHeuristicLevel)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "mioProbingLevel") {
				if (value == (int)value) {
					// From -1 through 3 inclusive, so five whole values pass: -1, 0, 1, 2 and 3.
					// 4.0 throws.
					if (-1 <= value && value <= 3) {
						M.Task_put_param("MSK_IPAR_MIO_PROBING_LEVEL",value);
						return;
					}
					else {
						throw new ParameterError("Invalid value for parameter (mioProbingLevel)");
					}
				}
				else {
					throw new ParameterError("Invalid value for parameter (mioProbingLevel)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "mioSymmetryLevel") {
				if (value == (int)value) {
					// From -1 through 4 inclusive, which allows six whole values. 5.0 and -2.0
					// throw.
					if (-1 <= value && value <= 4) {
						M.Task_put_param("MSK_IPAR_MIO_SYMMETRY_LEVEL",value);
						return;
					}
					else {
						throw new ParameterError("Invalid value for parameter (mioSymmetryLevel)");
					}
				}
				else {
					throw new ParameterError("Invalid value for parameter (mioSymmetryLevel)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "mioPresolveAggregatorUse")
				throw new ParameterError("Invalid value for parameter (mioPresolveAggregatorUse)");
			/* Is it a MSK_IPAR_x? */
			if (name == "mioNumericalEmphasisLevel") {
				if (value == (int)value) {
					// Only 0.0, 1.0 and 2.0 pass the inclusive range from 0 to 2.
					if (0 <= value && value <= 2) {
						M.Task_put_param("MSK_IPAR_MIO_NUMERICAL_EMPHASIS_LEVEL",value);
						return;
					}
					else {
						throw new ParameterError("Invalid value for parameter (mioNumericalEmphasisLevel)");
					}
				}
				else {
					throw new ParameterError("Invalid value for parameter (mioNumericalEmphasisLevel)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "mioMemoryEmphasisLevel") {
				if (value == (int)value) {
					// The inclusive range from 0 to 1 leaves exactly two whole values, 0.0 and
					// 1.0.
					if (0 <= value && value <= 1) {
						M.Task_put_param("MSK_IPAR_MIO_MEMORY_EMPHASIS_LEVEL",value);
						return;
					}
					else {
						throw new ParameterError("Invalid value for parameter (mioMemoryEmphasisLevel)");
					}
				}
				else {
					throw new ParameterError("Invalid value for parameter (mioMemoryEmphasisLevel)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "mioCutSelectionLevel") {
				if (value == (int)value) {
					// From -1 through 1, so three whole values are accepted. 2.0 throws.
					if (-1 <= value && value <= 1) {
						M.Task_put_param("MSK_IPAR_MIO_CUT_SELECTION_LEVEL",value);
						return;
					}
					else {
						throw new ParameterError("Invalid value for parameter (mioCutSelectionLevel)");
					}
				}
				else {
					throw new ParameterError("Invalid value for parameter (mioCutSelectionLevel)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "mioVbDetectionLevel") {
				if (value == (int)value) {
					// From -1 through 2 inclusive: four whole values pass, and 3.0 is rejected.
					if (-1 <= value && value <= 2) {
						M.Task_put_param("MSK_IPAR_MIO_VB_DETECTION_LEVEL",value);
						return;
					}
					else {
						throw new ParameterError("Invalid value for parameter (mioVbDetectionLevel)");
					}
				}
				else {
					throw new ParameterError("Invalid value for parameter (mioVbDetectionLevel)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "mioBranchDir")
				throw new ParameterError("Invalid value for parameter (mioBranchDir)");
			/* Is it a MSK_IPAR_x? */
			if (name == "mioRootOptimizer")
				throw new ParameterError("Invalid value for parameter (mioRootOptimizer)");
			/* Is it a MSK_IPAR_x? */
			if (name == "mioNodeOptimizer")
				throw new ParameterError("Invalid value for parameter (mioNodeOptimizer)");
			/* Is it a MSK_IPAR_x? */
			if (name == "mioPerspectiveReformulate")
				throw new ParameterError("Invalid value for parameter (mioPerspectiveReformulate)");
			/* Is it a MSK_IPAR_x? */
			if (name == "mioPropagateObjectiveConstraint")
				throw new ParameterError("Invalid value for parameter (mioPropagateObjectiveConstraint)");
			/* Is it a MSK_IPAR_x? */
			if (name == "mioSeed") {
				if (value == (int)value) {
					// Unlike simSeed, this has no upper bound: any non-negative whole number is
					// forwarded.
					if (value >= 0) {
						M.Task_put_param("MSK_IPAR_MIO_SEED",value);
						return;
					}
					else {
						throw new ParameterError("Invalid value for parameter (mioSeed)");
					}
				}
				else {
					throw new ParameterError("Invalid value for parameter (mioSeed)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "mioConicOuterApproximation")
				throw new ParameterError("Invalid value for parameter (mioConicOuterApproximation)");
			/* Is it a MSK_IPAR_x? */
			if (name == "mioQcqoReformulationMethod")
				throw new ParameterError("Invalid value for parameter (mioQcqoReformulationMethod)");
			/* Is it a MSK_IPAR_x? */
			if (name == "mioDataPermutationMethod")
				throw new ParameterError("Invalid value for parameter (mioDataPermutationMethod)");
			/* Is it a MSK_IPAR_x? */
			if (name == "writeLpLineWidth") {
				if (value == (int)value) {
					// The lower bound is 40 rather than 0: 39.0 throws, while 40.0 and any larger
					// whole number pass.
					if (value >= 40) {
						M.Task_put_param("MSK_IPAR_WRITE_LP_LINE_WIDTH",value);
						return;
					}
					else {
						throw new ParameterError("Invalid value for parameter (writeLpLineWidth)");
					}
				}
				else {
					throw new ParameterError("Invalid value for parameter (writeLpLineWidth)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "writeLpFullObj")
				throw new ParameterError("Invalid value for parameter (writeLpFullObj)");
			/* Is it a MSK_IPAR_x? */
			if (name == "writeJsonIndentation")
				throw new ParameterError("Invalid value for parameter (writeJsonIndentation)");
			/* Is it a MSK_IPAR_x? */
			if (name == "infeasReportAuto")
				throw new ParameterError("Invalid value for parameter (infeasReportAuto)");
			/* Is it a MSK_IPAR_x? */
			if (name == "logInfeasAna") {
				if (value == (int)value) {
					// Requires a non-negative whole number, with no ceiling.
					if (value >= 0) {
						M.Task_put_param("MSK_IPAR_LOG_INFEAS_ANA",value);
						return;
					}
					else {
						throw new ParameterError("Invalid value for parameter (logInfeasAna)");
					}
				}
				else {
					throw new ParameterError("Invalid value for parameter (logInfeasAna)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "licenseWait")
				throw new ParameterError("Invalid value for parameter (licenseWait)");
			/* Is it a MSK_IPAR_x? */
			if (name == "licenseSuppressExpireWrns")
				throw new ParameterError("Invalid value for parameter (licenseSuppressExpireWrns)");
			/* Is it a MSK_IPAR_x? */
			if (name == "licensePauseTime") {
				if (value == (int)value) {
					// Inclusive range from 0 to 1000000: 1000000.0 passes and 1000001.0 throws.
					if (0 <= value && value <= 1000000) {
						M.Task_put_param("MSK_IPAR_LICENSE_PAUSE_TIME",value);
						return;
					}
					else {
						throw new ParameterError("Invalid value for parameter (licensePauseTime)");
					}
				}
				else {
					throw new ParameterError("Invalid value for parameter (licensePauseTime)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "licenseDebug")
				throw new ParameterError("Invalid value for parameter (licenseDebug)");
			/* Is it a MSK_IPAR_x? */
			if (name == "log") {
				if (value == (int)value) {
					// Requires a whole number of at least 0. Larger values are forwarded without
					// any limit check here.
					if (value >= 0) {
						M.Task_put_param("MSK_IPAR_LOG",value);
						return;
					}
					else {
						throw new ParameterError("Invalid value for parameter (log)");
					}
				}
				else {
					throw new ParameterError("Invalid value for parameter (log)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "logExpand") {
				if (value == (int)value) {
					// Same rule as log: a non-negative whole number.
					if (value >= 0) {
						M.Task_put_param("MSK_IPAR_LOG_EXPAND",value);
						return;
					}
					else {
						throw new ParameterError("Invalid value for parameter (logExpand)");
					}
				}
				else {
					throw new ParameterError("Invalid value for parameter (logExpand)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "logFile") {
				if (value == (int)value) {
					// Accepts whole numbers from 0 upward.
					if (value >= 0) {
						M.Task_put_param("MSK_IPAR_LOG_FILE",value);
						return;
					}
					else {
						throw new ParameterError("Invalid value for parameter (logFile)");
					}
				}
				else {
					throw new ParameterError("Invalid value for parameter (logFile)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "logOrder") {
				if (value == (int)value) {
					// Non-negative whole numbers only.
					if (value >= 0) {
						M.Task_put_param("MSK_IPAR_LOG_ORDER",value);
						return;
					}
					else {
						throw new ParameterError("Invalid value for parameter (logOrder)");
					}
				}
				else {
					throw new ParameterError("Invalid value for parameter (logOrder)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "simScaling")
				throw new ParameterError("Invalid value for parameter (simScaling)");
			/* Is it a MSK_IPAR_x? */
			if (name == "simScalingMethod")
				throw new ParameterError("Invalid value for parameter (simScalingMethod)");
			/* Is it a MSK_IPAR_x? */
			if (name == "simPrimalPhaseoneMethod") {
				if (value == (int)value) {
					// From 0 through 10 inclusive, so eleven whole values pass. 11.0 throws.
					if (0 <= value && value <= 10) {
						M.Task_put_param("MSK_IPAR_SIM_PRIMAL_PHASEONE_METHOD",value);
						return;
					}
					else {
						throw new ParameterError("Invalid value for parameter (simPrimalPhaseoneMethod)");
					}
				}
				else {
					throw new ParameterError("Invalid value for parameter (simPrimalPhaseoneMethod)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "simDualPhaseoneMethod") {
				if (value == (int)value) {
					// Has the same 0 to 10 range as the primal phase-one branch above.
					if (0 <= value && value <= 10) {
						M.Task_put_param("MSK_IPAR_SIM_DUAL_PHASEONE_METHOD",value);
						return;
					}
					else {
						throw new ParameterError("Invalid value for parameter (simDualPhaseoneMethod)");
					}
				}
				else {
					throw new ParameterError("Invalid value for parameter (simDualPhaseoneMethod)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "simMaxNumSetbacks") {
				if (value == (int)value) {
					// Any non-negative whole number is forwarded.
					if (value >= 0) {
						M.Task_put_param("MSK_IPAR_SIM_MAX_NUM_SETBACKS",value);
						return;
					}
					else {
						throw new ParameterError("Invalid value for parameter (simMaxNumSetbacks)");
					}
				}
				else {
					throw new ParameterError("Invalid value for parameter (simMaxNumSetbacks)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "simHotstart")
				throw new ParameterError("Invalid value for parameter (simHotstart)");
			/* Is it a MSK_IPAR_x? */
			if (name == "simBasisFactorUse")
				throw new ParameterError("Invalid value for parameter (simBasisFactorUse)");
			/* Is it a MSK_IPAR_x? */
			if (name == "simDegen")
				throw new ParameterError("Invalid value for parameter (simDegen)");
			/* Is it a MSK_IPAR_x? */
			if (name == "simReformulation")
				throw new ParameterError("Invalid value for parameter (simReformulation)");
			/* Is it a MSK_IPAR_x? */
			if (name == "simExploitDupvec")
				throw new ParameterError("Invalid value for parameter (simExploitDupvec)");
			/* Is it a MSK_IPAR_x? */
			if (name == "simSaveLu")
				throw new ParameterError("Invalid value for parameter (simSaveLu)");
			/* Is it a MSK_IPAR_x? */
			if (name == "simNonSingular")
				throw new ParameterError("Invalid value for parameter (simNonSingular)");
			/* Is it a MSK_IPAR_x? */
			if (name == "simDualCrash") {
				if (value == (int)value) {
					// Same non-negative whole-number rule as simPrimalCrash.
					if (value >= 0) {
						M.Task_put_param("MSK_IPAR_SIM_DUAL_CRASH",value);
						return;
					}
					else {
						throw new ParameterError("Invalid value for parameter (simDualCrash)");
					}
				}
				else {
					throw new ParameterError("Invalid value for parameter (simDualCrash)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "infeasPreferPrimal")
				throw new ParameterError("Invalid value for parameter (infeasPreferPrimal)");
			/* Is it a MSK_IPAR_x? */
			if (name == "mioRootRepeatPresolveLevel") {
				if (value == (int)value) {
					// From -1 through 1 inclusive: -1.0, 0.0 and 1.0 pass, and 2.0 throws.
					if (-1 <= value && value <= 1) {
						M.Task_put_param("MSK_IPAR_MIO_ROOT_REPEAT_PRESOLVE_LEVEL",value);
						return;
					}
					else {
						throw new ParameterError("Invalid value for parameter (mioRootRepeatPresolveLevel)");
					}
				}
				else {
					throw new ParameterError("Invalid value for parameter (mioRootRepeatPresolveLevel)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "mioCutCmir")
				throw new ParameterError("Invalid value for parameter (mioCutCmir)");
			/* Is it a MSK_IPAR_x? */
			if (name == "mioCutClique")
				throw new ParameterError("Invalid value for parameter (mioCutClique)");
			/* Is it a MSK_IPAR_x? */
			if (name == "mioCutImpliedBound")
				throw new ParameterError("Invalid value for parameter (mioCutImpliedBound)");
			/* Is it a MSK_IPAR_x? */
			if (name == "mioCutKnapsackCover")
				throw new ParameterError("Invalid value for parameter (mioCutKnapsackCover)");
			/* Is it a MSK_IPAR_x? */
			if (name == "mioCutGmi")
				throw new ParameterError("Invalid value for parameter (mioCutGmi)");
			/* Is it a MSK_IPAR_x? */
			if (name == "mioCutLipro")
				throw new ParameterError("Invalid value for parameter (mioCutLipro)");
			/* Is it a MSK_IPAR_x? */
			if (name == "mioConstructSol")
				throw new ParameterError("Invalid value for parameter (mioConstructSol)");
			/* Is it a MSK_IPAR_x? */
			if (name == "presolveLindepRelWorkTrh") {
				if (value == (int)value) {
					// The only check is the whole-number test, so negative whole numbers are
					// forwarded as well.
					M.Task_put_param("MSK_IPAR_PRESOLVE_LINDEP_REL_WORK_TRH",value);
					return;
				}
				else {
					throw new ParameterError("Invalid value for parameter (presolveLindepRelWorkTrh)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "presolveLindepAbsWorkTrh") {
				if (value == (int)value) {
					// Like the relative threshold above, any whole number is accepted.
					M.Task_put_param("MSK_IPAR_PRESOLVE_LINDEP_ABS_WORK_TRH",value);
					return;
				}
				else {
					throw new ParameterError("Invalid value for parameter (presolveLindepAbsWorkTrh)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "cacheLicense")
				throw new ParameterError("Invalid value for parameter (cacheLicense)");
			/* Is it a MSK_IPAR_x? */
			if (name == "intpntRegularizationUse")
				throw new ParameterError("Invalid value for parameter (intpntRegularizationUse)");
			/* Is it a MSK_IPAR_x? */
			if (name == "simSolveForm")
				throw new ParameterError("Invalid value for parameter (simSolveForm)");
			/* Is it a MSK_IPAR_x? */
			if (name == "simSwitchOptimizer")
				throw new ParameterError("Invalid value for parameter (simSwitchOptimizer)");
			/* Is it a MSK_IPAR_x? */
			if (name == "mioRinsMaxNodes") {
				if (value == (int)value) {
					// Bounded below by -1 with no ceiling: -1.0 passes and -2.0 throws.
					if (value >= -1) {
						M.Task_put_param("MSK_IPAR_MIO_RINS_MAX_NODES",value);
						return;
					}
					else {
						throw new ParameterError("Invalid value for parameter (mioRinsMaxNodes)");
					}
				}
				else {
					throw new ParameterError("Invalid value for parameter (mioRinsMaxNodes)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "mioFeaspumpLevel") {
				if (value == (int)value) {
					// From -1 through 2 inclusive: four whole values are accepted.
					if (-1 <= value && value <= 2) {
						M.Task_put_param("MSK_IPAR_MIO_FEASPUMP_LEVEL",value);
						return;
					}
					else {
						throw new ParameterError("Invalid value for parameter (mioFeaspumpLevel)");
					}
				}
				else {
					throw new ParameterError("Invalid value for parameter (mioFeaspumpLevel)");
				}
			}
			/* Is it a MSK_IPAR_x? */
			if (name == "remoteUseCompression")
				throw new ParameterError("Invalid value for parameter (remoteUseCompression)");
			/* Is it a MSK_DPAR_x? */
			if (name == "optimizerMaxTime") {
				{
					// From here on the keys are MSK_DPAR_ and there is no whole-number test. This
					// branch has no bound at all, so any double is forwarded, including negatives,
					// infinities and NaN. The inner braces only scope the two statements and carry
					// no condition.
					M.Task_put_param("MSK_DPAR_OPTIMIZER_MAX_TIME",value);
					return;
				}
			}
			/* Is it a MSK_DPAR_x? */
			if (name == "lowerObjCut") {
				{
					// Has no check, so the value is forwarded as given.
					M.Task_put_param("MSK_DPAR_LOWER_OBJ_CUT",value);
					return;
				}
			}
			/* Is it a MSK_DPAR_x? */
			if (name == "upperObjCut") {
				{
					// Each cut is forwarded independently, and no comparison is made against the
					// value set for lowerObjCut.
					M.Task_put_param("MSK_DPAR_UPPER_OBJ_CUT",value);
					return;
				}
			}
			/* Is it a MSK_DPAR_x? */
			if (name == "upperObjCutFiniteTrh") {
				{
					// Any double is forwarded, with no bound checked here.
					M.Task_put_param("MSK_DPAR_UPPER_OBJ_CUT_FINITE_TRH",value);
					return;
				}
			}
			/* Is it a MSK_DPAR_x? */
			if (name == "lowerObjCutFiniteTrh") {
				{
					// Passes the value on unchecked, just like its upper-cut counterpart.
					M.Task_put_param("MSK_DPAR_LOWER_OBJ_CUT_FINITE_TRH",value);
					return;
				}
			}
			/* Is it a MSK_DPAR_x? */
			if (name == "intpntTolRelGap") {
				// Has only a lower bound: 1e-15 throws, while 1e-8 passes and so does positive
				// infinity. NaN fails the comparison and therefore throws.
				if (1e-14 <= value) {
					M.Task_put_param("MSK_DPAR_INTPNT_TOL_REL_GAP",value);
					return;
				}
				else {
					throw new ParameterError("Invalid value for parameter (intpntTolRelGap)");
				}
			}
			/* Is it a MSK_DPAR_x? */
			if (name == "intpntTolStepSize") {
				// Closed interval from 0 to 1: both ends pass and 1.5 throws. NaN makes both
				// comparisons false, so it is rejected.
				if (0 <= value && value <= 1) {
					M.Task_put_param("MSK_DPAR_INTPNT_TOL_STEP_SIZE",value);
					return;
				}
				else {
					throw new ParameterError("Invalid value for parameter (intpntTolStepSize)");
				}
			}
			/* Is it a MSK_DPAR_x? */
			if (name == "simLuTolRelPiv") {
				// The upper end is 0.999999, so 1.0 itself is rejected. The lower end is 1e-06, so
				// 0 is rejected too.
				if (1e-06 <= value && value <= 0.999999) {
					M.Task_put_param("MSK_DPAR_SIM_LU_TOL_REL_PIV",value);
					return;
				}
				else {
					throw new ParameterError("Invalid value for parameter (simLuTolRelPiv)");
				}
			}
			/* Is it a MSK_DPAR_x? */
			if (name == "intpntTolRelStep") {
				// Accepts values from 0.0001 to 0.999999 inclusive. For example, 0.5 passes and
				// 0.00005 throws.
				if (0.0001 <= value && value <= 0.999999) {
					M.Task_put_param("MSK_DPAR_INTPNT_TOL_REL_STEP",value);
					return;
				}
				else {
					throw new ParameterError("Invalid value for parameter (intpntTolRelStep)");
				}
			}
			/* Is it a MSK_DPAR_x? */
			if (name == "intpntTolPath") {
				// The upper end is 0.9999, so 0.99995 and 1.0 both throw, while 0 is allowed.
				if (0 <= value && value <= 0.9999) {
					M.Task_put_param("MSK_DPAR_INTPNT_TOL_PATH",value);
					return;
				}
				else {
					throw new ParameterError("Invalid value for parameter (intpntTolPath)");
				}
			}
			/* Is it a MSK_DPAR_x? */
			if (name == "intpntTolPfeas") {
				// This uses the closed range [0,1], as does every tolerance name down to
				// intpntCoTolInfeas except intpntCoTolNearRel. 1.0000001 throws.
				if (0 <= value && value <= 1) {
					M.Task_put_param("MSK_DPAR_INTPNT_TOL_PFEAS",value);
					return;
				}
				else {
					throw new ParameterError("Invalid value for parameter (intpntTolPfeas)");
				}
			}
			/* Is it a MSK_DPAR_x? */
			if (name == "intpntTolDfeas") {
				if (0 <= value && value <= 1) {
					M.Task_put_param("MSK_DPAR_INTPNT_TOL_DFEAS",value);
					return;
				}
				else {
					throw new ParameterError("Invalid value for parameter (intpntTolDfeas)");
				}
			}
			/* Is it a MSK_DPAR_x? */
			if (name == "intpntTolMuRed") {
				if (0 <= value && value <= 1) {
					M.Task_put_param("MSK_DPAR_INTPNT_TOL_MU_RED",value);
					return;
				}
				else {
					throw new ParameterError("Invalid value for parameter (intpntTolMuRed)");
				}
			}
			/* Is it a MSK_DPAR_x? */
			if (name == "intpntTolInfeas") {
				if (0 <= value && value <= 1) {
					M.Task_put_param("MSK_DPAR_INTPNT_TOL_INFEAS",value);
					return;
				}
				else {
					throw new ParameterError("Invalid value for parameter (intpntTolInfeas)");
				}
			}
			/* Is it a MSK_DPAR_x? */
			if (name == "intpntCoTolRelGap") {
				if (0 <= value && value <= 1) {
					M.Task_put_param("MSK_DPAR_INTPNT_CO_TOL_REL_GAP",value);
					return;
				}
				else {
					throw new ParameterError("Invalid value for parameter (intpntCoTolRelGap)");
				}
			}
			/* Is it a MSK_DPAR_x? */
			if (name == "intpntCoTolPfeas") {
				if (0 <= value && value <= 1) {
					M.Task_put_param("MSK_DPAR_INTPNT_CO_TOL_PFEAS",value);
					return;
				}
				else {
					throw new ParameterError("Invalid value for parameter (intpntCoTolPfeas)");
				}
			}
			/* Is it a MSK_DPAR_x? */
			if (name == "intpntCoTolDfeas") {
				if (0 <= value && value <= 1) {
					M.Task_put_param("MSK_DPAR_INTPNT_CO_TOL_DFEAS",value);
					return;
				}
				else {
					throw new ParameterError("Invalid value for parameter (intpntCoTolDfeas)");
				}
			}
			/* Is it a MSK_DPAR_x? */
			if (name == "intpntCoTolMuRed") {
				if (0 <= value && value <= 1) {
					M.Task_put_param("MSK_DPAR_INTPNT_CO_TOL_MU_RED",value);
					return;
				}
				else {
					throw new ParameterError("Invalid value for parameter (intpntCoTolMuRed)");
				}
			}
			/* Is it a MSK_DPAR_x? */
			if (name == "intpntCoTolNearRel") {
				// Has a lower bound of 1 and no ceiling: 0.5 throws, while 1.0 and 100.0 pass.
				if (1 <= value) {
					M.Task_put_param("MSK_DPAR_INTPNT_CO_TOL_NEAR_REL",value);
					return;
				}
				else {
					throw new ParameterError("Invalid value for parameter (intpntCoTolNearRel)");
				}
			}
			/* Is it a MSK_DPAR_x? */
			if (name == "intpntCoTolInfeas") {
				if (0 <= value && value <= 1) {
					M.Task_put_param("MSK_DPAR_INTPNT_CO_TOL_INFEAS",value);
					return;
				}
				else {
					throw new ParameterError("Invalid value for parameter (intpntCoTolInfeas)");
				}
			}
			/* Is it a MSK_DPAR_x? */
			if (name == "intpntTolPsafe") {
				// Must be at least 0.0001. Any larger value, including positive infinity, is
				// forwarded.
				if (0.0001 <= value) {
					M.Task_put_param("MSK_DPAR_INTPNT_TOL_PSAFE",value);
					return;
				}
				else {
					throw new ParameterError("Invalid value for parameter (intpntTolPsafe)");
				}
			}
			/* Is it a MSK_DPAR_x? */
			if (name == "intpntTolDsafe") {
				// Has the same lower bound of 0.0001 as intpntTolPsafe just above.
				if (0.0001 <= value) {
					M.Task_put_param("MSK_DPAR_INTPNT_TOL_DSAFE",value);
					return;
				}
				else {
					throw new ParameterError("Invalid value for parameter (intpntTolDsafe)");
				}
			}
			/* Is it a MSK_DPAR_x? */
			if (name == "mioMaxTime") {
				{
					// Like optimizerMaxTime, this is forwarded with no check on its value.
					M.Task_put_param("MSK_DPAR_MIO_MAX_TIME",value);
					return;
				}
			}
			/* Is it a MSK_DPAR_x? */
			if (name == "mioRelGapConst") {
				// Because the lower bound is 1e-15, 0 is rejected here even though the next two
				// gap tolerances allow it.
				if (1e-15 <= value) {
					M.Task_put_param("MSK_DPAR_MIO_REL_GAP_CONST",value);
					return;
				}
				else {
					throw new ParameterError("Invalid value for parameter (mioRelGapConst)");
				}
			}
			/* Is it a MSK_DPAR_x? */
			if (name == "mioTolRelGap") {
				// 0 is allowed, and so is -0.0 because it compares equal to 0. Any negative value
				// throws.
				if (0 <= value) {
					M.Task_put_param("MSK_DPAR_MIO_TOL_REL_GAP",value);
					return;
				}
				else {
					throw new ParameterError("Invalid value for parameter (mioTolRelGap)");
				}
			}
			/* Is it a MSK_DPAR_x? */
			if (name == "mioTolAbsGap") {
				if (0 <= value) {
					M.Task_put_param("MSK_DPAR_MIO_TOL_ABS_GAP",value);
					return;
				}
				else {
					throw new ParameterError("Invalid value for parameter (mioTolAbsGap)");
				}
			}
			/* Is it a MSK_DPAR_x? */
			if (name == "mioTolAbsRelaxInt") {
				// Must be at least 1e-09: 1e-10 throws and 1e-5 passes.
				if (1e-09 <= value) {
					M.Task_put_param("MSK_DPAR_MIO_TOL_ABS_RELAX_INT",value);
					return;
				}
				else {
					throw new ParameterError("Invalid value for parameter (mioTolAbsRelaxInt)");
				}
			}
			/* Is it a MSK_DPAR_x? */
			if (name == "mioDjcMaxBigm") {
				// Any value of 0 or more is forwarded, including positive infinity.
				if (0 <= value) {
					M.Task_put_param("MSK_DPAR_MIO_DJC_MAX_BIGM",value);
					return;
				}
				else {
					throw new ParameterError("Invalid value for parameter (mioDjcMaxBigm)");
				}
			}
			/* Is it a MSK_DPAR_x? */
			if (name == "basisTolX") {
				// Has a lower bound of 1e-09 and no ceiling.
				if (1e-09 <= value) {
					M.Task_put_param("MSK_DPAR_BASIS_TOL_X",value);
					return;
				}
				else {
					throw new ParameterError("Invalid value for parameter (basisTolX)");
				}
			}
			/* Is it a MSK_DPAR_x? */
			if (name == "basisTolS") {
				// Has the same 1e-09 lower bound as basisTolX.
				if (1e-09 <= value) {
					M.Task_put_param("MSK_DPAR_BASIS_TOL_S",value);
					return;
				}
				else {
					throw new ParameterError("Invalid value for parameter (basisTolS)");
				}
			}
			/* Is it a MSK_DPAR_x? */
			if (name == "basisRelTolS") {
				// Accepts 0 and any larger value.
				if (0 <= value) {
					M.Task_put_param("MSK_DPAR_BASIS_REL_TOL_S",value);
					return;
				}
				else {
					throw new ParameterError("Invalid value for parameter (basisRelTolS)");
				}
			}
			/* Is it a MSK_DPAR_x? */
			if (name == "presolveTolX") {
				// Accepts any non-negative value.
				if (0 <= value) {
					M.Task_put_param("MSK_DPAR_PRESOLVE_TOL_X",value);
					return;
				}
				else {
					throw new ParameterError("Invalid value for parameter (presolveTolX)");
				}
			}
			/* Is it a MSK_DPAR_x? */
			if (name == "presolveTolPrimalInfeasPerturbation") {
				// Has only a lower bound of 0.
				if (0 <= value) {
					M.Task_put_param("MSK_DPAR_PRESOLVE_TOL_PRIMAL_INFEAS_PERTURBATION",value);
					return;
				}
				else {
					throw new ParameterError("Invalid value for parameter (presolveTolPrimalInfeasPerturbation)");
				}
			}
			/* Is it a MSK_DPAR_x? */
			if (name == "presolveTolS") {
				// Any value of 0 or more passes.
				if (0 <= value) {
					M.Task_put_param("MSK_DPAR_PRESOLVE_TOL_S",value);
					return;
				}
				else {
					throw new ParameterError("Invalid value for parameter (presolveTolS)");
				}
			}
			/* Is it a MSK_DPAR_x? */
			if (name == "presolveTolAij") {
				// The lower bound is 1e-15, so 0 is refused, unlike the neighbouring presolve
				// tolerances.
				if (1e-15 <= value) {
					M.Task_put_param("MSK_DPAR_PRESOLVE_TOL_AIJ",value);
					return;
				}
				else {
					throw new ParameterError("Invalid value for parameter (presolveTolAij)");
				}
			}
			/* Is it a MSK_DPAR_x? */
			if (name == "presolveTolAbsLindep") {
				// Accepts 0 and any larger value.
				if (0 <= value) {
					M.Task_put_param("MSK_DPAR_PRESOLVE_TOL_ABS_LINDEP",value);
					return;
				}
				else {
					throw new ParameterError("Invalid value for parameter (presolveTolAbsLindep)");
				}
			}
			/* Is it a MSK_DPAR_x? */
			if (name == "presolveTolRelLindep") {
				// Has the same lower bound of 0 as the absolute version above.
				if (0 <= value) {
					M.Task_put_param("MSK_DPAR_PRESOLVE_TOL_REL_LINDEP",value);
					return;
				}
				else {
					throw new ParameterError("Invalid value for parameter (presolveTolRelLindep)");
				}
			}
			/* Is it a MSK_DPAR_x? */
			if (name == "simplexAbsTolPiv") {
				// Must be at least 1e-12. Smaller values, including 0, throw.
				if (1e-12 <= value) {
					M.Task_put_param("MSK_DPAR_SIMPLEX_ABS_TOL_PIV",value);
					return;
				}
				else {
					throw new ParameterError("Invalid value for parameter (simplexAbsTolPiv)");
				}
			}
			/* Is it a MSK_DPAR_x? */
			if (name == "mioTolFeas") {
				// Inclusive range from 1e-09 to 0.001: 1e-6 passes, while 0.01 and 1e-10 throw.
				if (1e-09 <= value && value <= 0.001) {
					M.Task_put_param("MSK_DPAR_MIO_TOL_FEAS",value);
					return;
				}
				else {
					throw new ParameterError("Invalid value for parameter (mioTolFeas)");
				}
			}
			/* Is it a MSK_DPAR_x? */
			if (name == "mioTolRelDualBoundImprovement") {
				// Closed interval from 0 to 1, the same as the interior-point tolerances above.
				if (0 <= value && value <= 1) {
					M.Task_put_param("MSK_DPAR_MIO_TOL_REL_DUAL_BOUND_IMPROVEMENT",value);
					return;
				}
				else {
					throw new ParameterError("Invalid value for parameter (mioTolRelDualBoundImprovement)");
				}
			}
			/* Is it a MSK_SPAR_x? */
			if (name == "dataFileName")
				throw new ParameterError("Invalid value for parameter (dataFileName)");
			/* Is it a MSK_SPAR_x? */
			if (name == "basSolFileName")
				throw new ParameterError("Invalid value for parameter (basSolFileName)");
			/* Is it a MSK_SPAR_x? */
			if (name == "itrSolFileName")
				throw new ParameterError("Invalid value for parameter (itrSolFileName)");
			/* Is it a MSK_SPAR_x? */
			if (name == "intSolFileName")
				throw new ParameterError("Invalid value for parameter (intSolFileName)");
			/* Is it a MSK_SPAR_x? */
			if (name == "writeLpGenVarName")
				throw new ParameterError("Invalid value for parameter (writeLpGenVarName)");
			/* Is it a MSK_SPAR_x? */
			if (name == "remoteOptserverHost")
				throw new ParameterError("Invalid value for parameter (remoteOptserverHost)");
			/* Is it a MSK_SPAR_x? */
			if (name == "remoteTlsCertPath")
				throw new ParameterError("Invalid value for parameter (remoteTlsCertPath)");
			/* Is it a MSK_SPAR_x? */
			if (name == "remoteTlsCert")
				throw new ParameterError("Invalid value for parameter (remoteTlsCert)");
			// This is reached only when no literal above equals the name, for example a misspelt
			// name, a name with different casing, or null. Known names that refuse a double are
			// caught earlier with their own message, so this text applies only to names this
			// method does not list at all.
			throw new ParameterError("Unknown parameter");
		}
	}
}
