/*
 * Turns a parameter name written in camelCase into an integer code, and returns -1 when the name
 * is unknown. The method is private, so only members of the partial class Parameters can call it.
 * It runs one chain of string equality tests, and the first test that matches returns its value.
 * Most keys return an iparam enum member cast to int, so those results follow the enum's
 * numbering. Six keys return fixed integer literals instead. No state is read or written, so calls
 * need no order and can run at the same time.
 */
using System.Runtime;
using System.Runtime.ConstrainedExecution;
using System.Security.Cryptography;
using evnerel;

namespace evnerel.fusion
{
  public partial class Parameters {
      /// <summary>
      /// Matching uses C# string ==, which is ordinal and case-sensitive, so "numThreads" matches
      /// but "NumThreads" or " numThreads" falls through to -1. A null argument makes every == test
      /// false and also yields -1 without throwing. There are 187 keys checked in sequence. An
      /// unknown name is compared with all of them, and "remoteUseCompression" matches only after
      /// 186 misses.
      /// </summary>
      private static int String_to_iparam_value(string v) {
          // Each line tests the whole string and returns at once on a match. Reordering the lines
          // therefore changes only how many comparisons a name costs, never the result.
          if (v == "autoUpdateSolInfo") return (int)iparam.auto_update_sol_info;
          if (v == "removeUnusedSolutions") return (int)iparam.remove_unused_solutions;
          if (v == "intpntHotstart") return (int)iparam.intpnt_hotstart;
          if (v == "intpntPurify") return (int)iparam.intpnt_purify;
          // For example, "numThreads" fails the four tests above and then returns the integer
          // underlying iparam.num_threads.
          if (v == "numThreads") return (int)iparam.num_threads;
          if (v == "timingLevel") return (int)iparam.timing_level;
          if (v == "mtSpincount") return (int)iparam.mt_spincount;
          if (v == "maxNumWarnings") return (int)iparam.max_num_warnings;
          if (v == "optimizer") return (int)iparam.optimizer;
          if (v == "biMaxIterations") return (int)iparam.bi_max_iterations;
          // This key returns the literal 33 instead of an enum member. Its result stays 33 even if
          // the iparam numbering changes, so anything that pairs this code with an enum value has
          // to be kept in line by hand.
          if (v == "licenseTrhExpiryWrn") return 33;
          if (v == "logIncludeSummary") return (int)iparam.log_include_summary;
          if (v == "logCutSecondOpt") return (int)iparam.log_cut_second_opt;
          if (v == "logAnaPro") return (int)iparam.log_ana_pro;
          if (v == "logResponse") return (int)iparam.log_response;
          if (v == "logLocalInfo") return (int)iparam.log_local_info;
          if (v == "logBi") return (int)iparam.log_bi;
          if (v == "logBiFreq") return (int)iparam.log_bi_freq;
          if (v == "biCleanOptimizer") return (int)iparam.bi_clean_optimizer;
          if (v == "intpntMaxNumRefinementSteps") return (int)iparam.intpnt_max_num_refinement_steps;
          if (v == "intpntStartingPoint") return (int)iparam.intpnt_starting_point;
          if (v == "intpntDiffStep") return (int)iparam.intpnt_diff_step;
          if (v == "intpntScaling") return (int)iparam.intpnt_scaling;
          if (v == "intpntSolveForm") return (int)iparam.intpnt_solve_form;
          if (v == "logIntpnt") return (int)iparam.log_intpnt;
          if (v == "intpntMaxIterations") return (int)iparam.intpnt_max_iterations;
          if (v == "intpntOffColTrh") return (int)iparam.intpnt_off_col_trh;
          if (v == "intpntOrderMethod") return (int)iparam.intpnt_order_method;
          if (v == "intpntOrderGpNumSeeds") return (int)iparam.intpnt_order_gp_num_seeds;
          if (v == "intpntBasis") return (int)iparam.intpnt_basis;
          if (v == "biIgnoreMaxIter") return (int)iparam.bi_ignore_max_iter;
          if (v == "biIgnoreNumError") return (int)iparam.bi_ignore_num_error;
          if (v == "intpntMaxNumCor") return (int)iparam.intpnt_max_num_cor;
          // The presolve keys follow. Each one maps to the iparam member whose snake_case name
          // spells the same words.
          if (v == "presolveUse") return (int)iparam.presolve_use;
          if (v == "presolveLevel") return (int)iparam.presolve_level;
          if (v == "logPresolve") return (int)iparam.log_presolve;
          if (v == "presolveLindepUse") return (int)iparam.presolve_lindep_use;
          if (v == "presolveMaxNumPass") return (int)iparam.presolve_max_num_pass;
          if (v == "presolveEliminatorMaxNumTries") return (int)iparam.presolve_eliminator_max_num_tries;
          if (v == "presolveEliminatorMaxFill") return (int)iparam.presolve_eliminator_max_fill;
          if (v == "presolveMaxNumReductions") return (int)iparam.presolve_max_num_reductions;
          // "simPrimalRestrictSelection" and "simPrimalSelection" are separate keys. Equality is
          // exact, so neither can capture the other, whatever order the lines are in.
          if (v == "simDetectPwl") return (int)iparam.sim_detect_pwl;
          if (v == "simStabilityPriority") return (int)iparam.sim_stability_priority;
          if (v == "simPrimalCrash") return (int)iparam.sim_primal_crash;
          if (v == "logSim") return (int)iparam.log_sim;
          if (v == "logSimMinor") return (int)iparam.log_sim_minor;
          if (v == "logSimFreq") return (int)iparam.log_sim_freq;
          if (v == "simPrimalRestrictSelection") return (int)iparam.sim_primal_restrict_selection;
          if (v == "simPrimalSelection") return (int)iparam.sim_primal_selection;
          if (v == "simDualRestrictSelection") return (int)iparam.sim_dual_restrict_selection;
          if (v == "simDualSelection") return (int)iparam.sim_dual_selection;
          if (v == "simMaxIterations") return (int)iparam.sim_max_iterations;
          if (v == "simHotstartLu") return (int)iparam.sim_hotstart_lu;
          if (v == "simRefactorFreq") return (int)iparam.sim_refactor_freq;
          if (v == "simSeed") return (int)iparam.sim_seed;
          // The mio-prefixed keys in this block each map to their own enum member. More mio keys
          // (cuts, repeat presolve, construct sol, rins, feaspump) appear lower down, so a search
          // for all mio names must cover the whole method.
          if (v == "mioMode") return (int)iparam.mio_mode;
          if (v == "logMio") return (int)iparam.log_mio;
          if (v == "logMioFreq") return (int)iparam.log_mio_freq;
          if (v == "mioMaxNumRelaxs") return (int)iparam.mio_max_num_relaxs;
          if (v == "mioMaxNumBranches") return (int)iparam.mio_max_num_branches;
          if (v == "mioMaxNumRootCutRounds") return (int)iparam.mio_max_num_root_cut_rounds;
          if (v == "mioMaxNumSolutions") return (int)iparam.mio_max_num_solutions;
          if (v == "mioNodeSelection") return (int)iparam.mio_node_selection;
          if (v == "mioHeuristicLevel") return (int)iparam.mio_heuristic_level;
          if (v == "mioProbingLevel") return (int)iparam.mio_probing_level;
          if (v == "mioSymmetryLevel") return (int)iparam.mio_symmetry_level;
          if (v == "mioPresolveAggregatorUse") return (int)iparam.mio_presolve_aggregator_use;
          if (v == "mioNumericalEmphasisLevel") return (int)iparam.mio_numerical_emphasis_level;
          if (v == "mioMemoryEmphasisLevel") return (int)iparam.mio_memory_emphasis_level;
          if (v == "mioCutSelectionLevel") return (int)iparam.mio_cut_selection_level;
          if (v == "mioVbDetectionLevel") return (int)iparam.mio_vb_detection_level;
          if (v == "mioBranchDir") return (int)iparam.mio_branch_dir;
          if (v == "mioRootOptimizer") return (int)iparam.mio_root_optimizer;
          if (v == "mioNodeOptimizer") return (int)iparam.mio_node_optimizer;
          if (v == "mioPerspectiveReformulate") return (int)iparam.mio_perspective_reformulate;
          if (v == "mioPropagateObjectiveConstraint") return (int)iparam.mio_propagate_objective_constraint;
          if (v == "mioSeed") return (int)iparam.mio_seed;
          if (v == "mioConicOuterApproximation") return (int)iparam.mio_conic_outer_approximation;
          if (v == "mioQcqoReformulationMethod") return (int)iparam.mio_qcqo_reformulation_method;
          if (v == "mioDataPermutationMethod") return (int)iparam.mio_data_permutation_method;
          // The read and write keys map one to one onto read_ and write_ enum members.
          // "writeGenericNames" and "writeGenericNamesIo" stay distinct because only the full
          // string is compared.
          if (v == "readKeepFreeCon") return (int)iparam.read_keep_free_con;
          if (v == "readMpsFormat") return (int)iparam.read_mps_format;
          if (v == "writeMpsFormat") return (int)iparam.write_mps_format;
          if (v == "readMpsWidth") return (int)iparam.read_mps_width;
          if (v == "readDebug") return (int)iparam.read_debug;
          if (v == "writeDataParam") return (int)iparam.write_data_param;
          if (v == "writeFreeCon") return (int)iparam.write_free_con;
          if (v == "writeGenericNames") return (int)iparam.write_generic_names;
          if (v == "writeGenericNamesIo") return (int)iparam.write_generic_names_io;
          if (v == "writeCompression") return (int)iparam.write_compression;
          if (v == "writeMpsInt") return (int)iparam.write_mps_int;
          if (v == "writeLpLineWidth") return (int)iparam.write_lp_line_width;
          if (v == "writeLpFullObj") return (int)iparam.write_lp_full_obj;
          if (v == "writeJsonIndentation") return (int)iparam.write_json_indentation;
          if (v == "writeSolIgnoreInvalidNames") return (int)iparam.write_sol_ignore_invalid_names;
          if (v == "writeSolHead") return (int)iparam.write_sol_head;
          if (v == "writeSolConstraints") return (int)iparam.write_sol_constraints;
          if (v == "writeSolVariables") return (int)iparam.write_sol_variables;
          if (v == "writeSolBarvariables") return (int)iparam.write_sol_barvariables;
          if (v == "writeBasHead") return (int)iparam.write_bas_head;
          if (v == "writeBasConstraints") return (int)iparam.write_bas_constraints;
          if (v == "writeBasVariables") return (int)iparam.write_bas_variables;
          if (v == "writeIntHead") return (int)iparam.write_int_head;
          if (v == "writeIntConstraints") return (int)iparam.write_int_constraints;
          if (v == "writeIntVariables") return (int)iparam.write_int_variables;
          if (v == "solReadNameWidth") return (int)iparam.sol_read_name_width;
          if (v == "solReadWidth") return (int)iparam.sol_read_width;
          // Keys that share a prefix, such as "infeasReportAuto" and "infeasReportLevel", differ
          // only in their last word. A typo in that word gives -1, not a near match.
          if (v == "infeasReportAuto") return (int)iparam.infeas_report_auto;
          if (v == "infeasReportLevel") return (int)iparam.infeas_report_level;
          if (v == "infeasGenericNames") return (int)iparam.infeas_generic_names;
          if (v == "logInfeasAna") return (int)iparam.log_infeas_ana;
          // This key and the three after it return the literals 34, 32, 31 and 30. Like the
          // earlier literal key, their results do not depend on iparam.
          if (v == "licenseWait") return 34;
          if (v == "licenseSuppressExpireWrns") return 32;
          if (v == "licensePauseTime") return 31;
          if (v == "licenseDebug") return 30;
          // From here on, the enum mapping continues in the same way as above.
          if (v == "solFilterKeepBasic") return (int)iparam.sol_filter_keep_basic;
          if (v == "solFilterKeepRanged") return (int)iparam.sol_filter_keep_ranged;
          // "log" is a prefix of many other keys, such as "logFile" and "logSim", but it matches
          // only the exact string "log". Putting this line earlier or later would not change what
          // "logFile" returns.
          if (v == "log") return (int)iparam.log;
          if (v == "logExpand") return (int)iparam.log_expand;
          if (v == "logFile") return (int)iparam.log_file;
          if (v == "logOrder") return (int)iparam.log_order;
          if (v == "logSensitivity") return (int)iparam.log_sensitivity;
          if (v == "logSensitivityOpt") return (int)iparam.log_sensitivity_opt;
          if (v == "readTaskIgnoreParam") return (int)iparam.read_task_ignore_param;
          if (v == "writeTaskIncSol") return (int)iparam.write_task_inc_sol;
          if (v == "paramReadCaseName") return (int)iparam.param_read_case_name;
          if (v == "paramReadIgnError") return (int)iparam.param_read_ign_error;
          if (v == "solutionCallback") return (int)iparam.solution_callback;
          // "simScaling" and "simScalingMethod" return different enum members. Exact matching
          // keeps the shorter key from shadowing the longer one, even though the shorter one is
          // tested first.
          if (v == "simScaling") return (int)iparam.sim_scaling;
          if (v == "simScalingMethod") return (int)iparam.sim_scaling_method;
          if (v == "simPrimalPhaseoneMethod") return (int)iparam.sim_primal_phaseone_method;
          if (v == "simDualPhaseoneMethod") return (int)iparam.sim_dual_phaseone_method;
          if (v == "simMaxNumSetbacks") return (int)iparam.sim_max_num_setbacks;
          if (v == "simHotstart") return (int)iparam.sim_hotstart;
          if (v == "simBasisFactorUse") return (int)iparam.sim_basis_factor_use;
          if (v == "simDegen") return (int)iparam.sim_degen;
          if (v == "simReformulation") return (int)iparam.sim_reformulation;
          if (v == "simExploitDupvec") return (int)iparam.sim_exploit_dupvec;
          if (v == "simSaveLu") return (int)iparam.sim_save_lu;
          if (v == "simNonSingular") return (int)iparam.sim_non_singular;
          if (v == "simDualCrash") return (int)iparam.sim_dual_crash;
          if (v == "logStorage") return (int)iparam.log_storage;
          if (v == "infeasPreferPrimal") return (int)iparam.infeas_prefer_primal;
          // The opf and ptf write keys each map to the enum member with the same words in
          // snake_case.
          if (v == "opfWriteLineLength") return (int)iparam.opf_write_line_length;
          if (v == "opfWriteHints") return (int)iparam.opf_write_hints;
          if (v == "opfWriteParameters") return (int)iparam.opf_write_parameters;
          if (v == "opfWriteProblem") return (int)iparam.opf_write_problem;
          if (v == "opfWriteHeader") return (int)iparam.opf_write_header;
          if (v == "opfWriteSolutions") return (int)iparam.opf_write_solutions;
          if (v == "opfWriteSolBas") return (int)iparam.opf_write_sol_bas;
          if (v == "opfWriteSolItg") return (int)iparam.opf_write_sol_itg;
          if (v == "opfWriteSolItr") return (int)iparam.opf_write_sol_itr;
          // The three ptf keys and "primalRepairOptimizer" each map to the iparam member of the
          // same name.
          if (v == "ptfWriteTransform") return (int)iparam.ptf_write_transform;
          if (v == "ptfWriteSolutions") return (int)iparam.ptf_write_solutions;
          if (v == "ptfWriteParameters") return (int)iparam.ptf_write_parameters;
          if (v == "primalRepairOptimizer") return (int)iparam.primal_repair_optimizer;
          if (v == "mioRootRepeatPresolveLevel") return (int)iparam.mio_root_repeat_presolve_level;
          // The cut keys each have their own enum member, so turning on one cut type through its
          // name never touches another.
          if (v == "mioCutCmir") return (int)iparam.mio_cut_cmir;
          if (v == "mioCutClique") return (int)iparam.mio_cut_clique;
          if (v == "mioCutImpliedBound") return (int)iparam.mio_cut_implied_bound;
          if (v == "mioCutKnapsackCover") return (int)iparam.mio_cut_knapsack_cover;
          if (v == "mioCutGmi") return (int)iparam.mio_cut_gmi;
          if (v == "mioCutLipro") return (int)iparam.mio_cut_lipro;
          if (v == "sensitivityType") return (int)iparam.sensitivity_type;
          if (v == "mioConstructSol") return (int)iparam.mio_construct_sol;
          // The relative and absolute lindep work threshold keys differ only by "Rel" and "Abs".
          // Each returns its own member.
          if (v == "presolveLindepRelWorkTrh") return (int)iparam.presolve_lindep_rel_work_trh;
          if (v == "presolveLindepAbsWorkTrh") return (int)iparam.presolve_lindep_abs_work_trh;
          if (v == "sensitivityAll") return (int)iparam.sensitivity_all;
          if (v == "logFeasRepair") return (int)iparam.log_feas_repair;
          // This key returns the literal 9, the sixth key that skips the enum cast. Its result is
          // fixed here, whatever value any iparam member has.
          if (v == "cacheLicense") return 9;
          if (v == "intpntRegularizationUse") return (int)iparam.intpnt_regularization_use;
          if (v == "simSolveForm") return (int)iparam.sim_solve_form;
          if (v == "simSwitchOptimizer") return (int)iparam.sim_switch_optimizer;
          // These keys map straight onto their enum members. They are listed here and not next to
          // related keys, such as the other write or log keys, so grouping by prefix is not kept
          // for every key.
          if (v == "writeIgnoreIncompatibleItems") return (int)iparam.write_ignore_incompatible_items;
          if (v == "checkConvexity") return (int)iparam.check_convexity;
          if (v == "logCheckConvexity") return (int)iparam.log_check_convexity;
          if (v == "autoSortABeforeOpt") return (int)iparam.auto_sort_a_before_opt;
          if (v == "sensitivityOptimizer") return (int)iparam.sensitivity_optimizer;
          if (v == "writeXmlMode") return (int)iparam.write_xml_mode;
          if (v == "anaSolBasis") return (int)iparam.ana_sol_basis;
          if (v == "anaSolPrintViolated") return (int)iparam.ana_sol_print_violated;
          if (v == "basisSolveUsePlusOne") return (int)iparam.basis_solve_use_plus_one;
          if (v == "compressStatfile") return (int)iparam.compress_statfile;
          if (v == "mioRinsMaxNodes") return (int)iparam.mio_rins_max_nodes;
          if (v == "mioFeaspumpLevel") return (int)iparam.mio_feaspump_level;
          // The key "ng" is used as it stands and maps to iparam.ng like any other entry.
          if (v == "ng") return (int)iparam.ng;
          // This is the last key tested. A new key added below this line would be unreachable
          // after the return that follows. A new key that repeats an existing string would never
          // be reached either, because the earlier line always matches first.
          if (v == "remoteUseCompression") return (int)iparam.remote_use_compression;
          // -1 is the only failure signal, since nothing is thrown. It covers unknown names, wrong
          // case and null alike, so a caller must check for -1 before using the result as a
          // parameter code.
          return -1;
      }
  }
}
