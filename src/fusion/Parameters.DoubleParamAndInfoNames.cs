/*
 * Translates textual names into integer codes for several categories: double-valued parameters,
 * features, double information items, solution formats, data formats, symmetric-matrix types and
 * name types. Each private static method takes one string and tests it against a fixed chain of
 * literals, top to bottom. It returns the integer for the first match, which is either an enum
 * member cast to int or a bare literal code. Any string outside a chain, including null, yields
 * -1. The methods read no fields, share no state and depend on no call order.
 */
namespace evnerel.fusion
{
  public partial class Parameters
  {
    /// <summary>
    /// Maps a double-parameter name to its dparam value cast to int. Matching uses C# string
    /// equality, which is ordinal and case-sensitive. For example, 'mioMaxTime' returns
    /// (int)dparam.mio_max_time, while 'MioMaxTime' or 'mio_max_time' fails every test and returns
    /// -1.
    /// </summary>
    private static int String_to_dparam_value(string v)
    {
  // The strings spell the dparam member names in camelCase, so 'dataTolCjLarge' pairs with
  // data_tol_cj_large and 'presolveTolAbsLindep' with presolve_tol_abs_lindep. A member without
  // its own branch in this chain can never be reached by name and maps to -1. A lookup costs as
  // many comparisons as the name's position in the chain: 'mioTolRelDualBoundImprovement', which
  // comes last, is compared against every earlier literal first. A null v equals none of the
  // literals, so it reaches the final else without throwing.
  if(v == "dataTolCjLarge") return (int)dparam.data_tol_cj_large; else if(v == "dataTolCHuge") return (int)dparam.data_tol_c_huge; else if(v == "dataTolAijLarge") return (int)dparam.data_tol_aij_large;
	      else if(v == "dataTolAijHuge") return (int)dparam.data_tol_aij_huge; else if(v == "dataSymMatTol") return (int)dparam.data_sym_mat_tol; else if(v == "dataSymMatTolLarge") return (int)dparam.data_sym_mat_tol_large;
	      else if(v == "dataSymMatTolHuge") return (int)dparam.data_sym_mat_tol_huge; else if(v == "dataTolBoundInf") return (int)dparam.data_tol_bound_inf; else if(v == "dataTolBoundWrn") return (int)dparam.data_tol_bound_wrn;
	      else if(v == "dataTolQij") return (int)dparam.data_tol_qij; else if(v == "dataTolX") return (int)dparam.data_tol_x; else if(v == "semidefiniteTolApprox") return (int)dparam.semidefinite_tol_approx;
	      else if(v == "optimizerMaxTime") return (int)dparam.optimizer_max_time; else if(v == "lowerObjCut") return (int)dparam.lower_obj_cut; else if(v == "upperObjCut") return (int)dparam.upper_obj_cut;
	      else if(v == "upperObjCutFiniteTrh") return (int)dparam.upper_obj_cut_finite_trh; else if(v == "lowerObjCutFiniteTrh") return (int)dparam.lower_obj_cut_finite_trh; else if(v == "intpntTolRelGap") return (int)dparam.intpnt_tol_rel_gap;
	      else if(v == "intpntTolStepSize") return (int)dparam.intpnt_tol_step_size; else if(v == "simLuTolRelPiv") return (int)dparam.sim_lu_tol_rel_piv; else if(v == "intpntTolRelStep") return (int)dparam.intpnt_tol_rel_step;
	      else if(v == "intpntTolPath") return (int)dparam.intpnt_tol_path; else if(v == "intpntTolPfeas") return (int)dparam.intpnt_tol_pfeas; else if(v == "intpntTolDfeas") return (int)dparam.intpnt_tol_dfeas;
	      else if(v == "intpntTolMuRed") return (int)dparam.intpnt_tol_mu_red; else if(v == "intpntTolInfeas") return (int)dparam.intpnt_tol_infeas; else if(v == "intpntCoTolRelGap") return (int)dparam.intpnt_co_tol_rel_gap;
	      else if(v == "intpntCoTolPfeas") return (int)dparam.intpnt_co_tol_pfeas; else if(v == "intpntCoTolDfeas") return (int)dparam.intpnt_co_tol_dfeas; else if(v == "intpntCoTolMuRed") return (int)dparam.intpnt_co_tol_mu_red;
	      else if(v == "intpntCoTolNearRel") return (int)dparam.intpnt_co_tol_near_rel; else if(v == "intpntCoTolInfeas") return (int)dparam.intpnt_co_tol_infeas; else if(v == "intpntQoTolRelGap") return (int)dparam.intpnt_qo_tol_rel_gap;
	      else if(v == "intpntQoTolPfeas") return (int)dparam.intpnt_qo_tol_pfeas; else if(v == "intpntQoTolDfeas") return (int)dparam.intpnt_qo_tol_dfeas; else if(v == "intpntQoTolMuRed") return (int)dparam.intpnt_qo_tol_mu_red;
	      else if(v == "intpntQoTolNearRel") return (int)dparam.intpnt_qo_tol_near_rel; else if(v == "intpntQoTolInfeas") return (int)dparam.intpnt_qo_tol_infeas; else if(v == "intpntTolPsafe") return (int)dparam.intpnt_tol_psafe;
	      else if(v == "intpntTolDsafe") return (int)dparam.intpnt_tol_dsafe; else if(v == "mioMaxTime") return (int)dparam.mio_max_time; else if(v == "mioRelGapConst") return (int)dparam.mio_rel_gap_const;
	      else if(v == "mioTolRelGap") return (int)dparam.mio_tol_rel_gap; else if(v == "mioTolAbsGap") return (int)dparam.mio_tol_abs_gap; else if(v == "mioTolAbsRelaxInt") return (int)dparam.mio_tol_abs_relax_int;
	      else if(v == "mioDjcMaxBigm") return (int)dparam.mio_djc_max_bigm; else if(v == "basisTolX") return (int)dparam.basis_tol_x; else if(v == "basisTolS") return (int)dparam.basis_tol_s;
	      else if(v == "basisRelTolS") return (int)dparam.basis_rel_tol_s; else if(v == "presolveTolX") return (int)dparam.presolve_tol_x; else if(v == "presolveTolPrimalInfeasPerturbation") return (int)dparam.presolve_tol_primal_infeas_perturbation;
	      else if(v == "presolveTolS") return (int)dparam.presolve_tol_s; else if(v == "presolveTolAij") return (int)dparam.presolve_tol_aij; else if(v == "presolveTolAbsLindep") return (int)dparam.presolve_tol_abs_lindep;
	      else if(v == "presolveTolRelLindep") return (int)dparam.presolve_tol_rel_lindep; else if(v == "simplexAbsTolPiv") return (int)dparam.simplex_abs_tol_piv; else if(v == "mioTolFeas") return (int)dparam.mio_tol_feas;
	      else if(v == "anaSolInfeasTol") return (int)dparam.ana_sol_infeas_tol; else if(v == "checkConvexityRelTol") return (int)dparam.check_convexity_rel_tol; else if(v == "qcqoReformulateRelDropTol") return (int)dparam.qcqo_reformulate_rel_drop_tol;
	      else if(v == "mioTolRelDualBoundImprovement") return (int)dparam.mio_tol_rel_dual_bound_improvement; else return -1;
}
/// <summary>
/// Maps a feature name to its feature value cast to int. Only two names are recognised; everything
/// else returns -1.
/// </summary>
private static int String_to_feature_value(string v)
{
  // 'pts' returns (int)feature.pts and 'pton' returns (int)feature.pton. Equality is exact, so
  // 'PTS', 'pts ' with a trailing space, or 'pt' all return -1.
  if(v == "pts") return (int)feature.pts; else if(v == "pton") return (int)feature.pton; else return -1;
}
/// <summary>
/// Maps a double information item name to its dinfitem value cast to int. Matching is ordinal,
/// case-sensitive and first-match, the same as the parameter lookup, and an unmatched string
/// returns -1.
/// </summary>
private static int String_to_dinfitem_value(string v)
{
  // Names follow the same camelCase pattern and are grouped by prefix. The prefixes 'solItr',
  // 'solBas' and 'solItg' each select their own family, so 'solBasNrmXc' returns
  // dinfitem.sol_bas_nrm_xc rather than the sol_itr_ or sol_itg_ member. The families do not all
  // hold the same names. There is a 'solItrNrmSnx' branch but no 'solBasNrmSnx' branch, so the
  // latter returns -1.
  if(v == "anaProScalarizedConstraintMatrixDensity") return (int)dinfitem.ana_pro_scalarized_constraint_matrix_density; else if(v == "biTime") return (int)dinfitem.bi_time; else if(v == "biPrimalTime") return (int)dinfitem.bi_primal_time;
	      else if(v == "biDualTime") return (int)dinfitem.bi_dual_time; else if(v == "biCleanTime") return (int)dinfitem.bi_clean_time; else if(v == "biCleanPrimalTime") return (int)dinfitem.bi_clean_primal_time;
	      else if(v == "biCleanDualTime") return (int)dinfitem.bi_clean_dual_time; else if(v == "intpntTime") return (int)dinfitem.intpnt_time; else if(v == "intpntOrderTime") return (int)dinfitem.intpnt_order_time;
	      else if(v == "intpntPrimalObj") return (int)dinfitem.intpnt_primal_obj; else if(v == "intpntDualObj") return (int)dinfitem.intpnt_dual_obj; else if(v == "intpntPrimalFeas") return (int)dinfitem.intpnt_primal_feas;
	      else if(v == "intpntDualFeas") return (int)dinfitem.intpnt_dual_feas; else if(v == "intpntOptStatus") return (int)dinfitem.intpnt_opt_status; else if(v == "simTime") return (int)dinfitem.sim_time;
	      else if(v == "simPrimalTime") return (int)dinfitem.sim_primal_time; else if(v == "simDualTime") return (int)dinfitem.sim_dual_time; else if(v == "simObj") return (int)dinfitem.sim_obj;
	      else if(v == "simFeas") return (int)dinfitem.sim_feas; else if(v == "mioTime") return (int)dinfitem.mio_time; else if(v == "mioRootPresolveTime") return (int)dinfitem.mio_root_presolve_time;
	      else if(v == "mioRootOptimizerTime") return (int)dinfitem.mio_root_optimizer_time; else if(v == "mioRootTime") return (int)dinfitem.mio_root_time; else if(v == "toConicTime") return (int)dinfitem.to_conic_time;
	      else if(v == "mioConstructSolutionObj") return (int)dinfitem.mio_construct_solution_obj; else if(v == "mioInitialFeasibleSolutionObj") return (int)dinfitem.mio_initial_feasible_solution_obj; else if(v == "mioObjInt") return (int)dinfitem.mio_obj_int;
	      else if(v == "mioObjBound") return (int)dinfitem.mio_obj_bound; else if(v == "mioObjRelGap") return (int)dinfitem.mio_obj_rel_gap; else if(v == "mioObjAbsGap") return (int)dinfitem.mio_obj_abs_gap;
	      else if(v == "mioUserObjCut") return (int)dinfitem.mio_user_obj_cut; else if(v == "mioCmirSeparationTime") return (int)dinfitem.mio_cmir_separation_time; else if(v == "mioCliqueSeparationTime") return (int)dinfitem.mio_clique_separation_time;
	      else if(v == "mioKnapsackCoverSeparationTime") return (int)dinfitem.mio_knapsack_cover_separation_time; else if(v == "mioGmiSeparationTime") return (int)dinfitem.mio_gmi_separation_time; else if(v == "mioImpliedBoundTime") return (int)dinfitem.mio_implied_bound_time;
	      else if(v == "mioLiproSeparationTime") return (int)dinfitem.mio_lipro_separation_time; else if(v == "mioRootCutgenTime") return (int)dinfitem.mio_root_cutgen_time; else if(v == "mioProbingTime") return (int)dinfitem.mio_probing_time;
	      else if(v == "optimizerTime") return (int)dinfitem.optimizer_time; else if(v == "presolveTime") return (int)dinfitem.presolve_time; else if(v == "mioDualBoundAfterPresolve") return (int)dinfitem.mio_dual_bound_after_presolve;
	      else if(v == "presolveEliTime") return (int)dinfitem.presolve_eli_time; else if(v == "presolveLindepTime") return (int)dinfitem.presolve_lindep_time; else if(v == "readDataTime") return (int)dinfitem.read_data_time;
	      else if(v == "writeDataTime") return (int)dinfitem.write_data_time; else if(v == "solItrPrimalObj") return (int)dinfitem.sol_itr_primal_obj; else if(v == "solItrPviolcon") return (int)dinfitem.sol_itr_pviolcon;
	      else if(v == "solItrPviolvar") return (int)dinfitem.sol_itr_pviolvar; else if(v == "solItrPviolbarvar") return (int)dinfitem.sol_itr_pviolbarvar; else if(v == "solItrPviolcones") return (int)dinfitem.sol_itr_pviolcones;
	      else if(v == "solItrPviolacc") return (int)dinfitem.sol_itr_pviolacc; else if(v == "solItrDualObj") return (int)dinfitem.sol_itr_dual_obj; else if(v == "solItrDviolcon") return (int)dinfitem.sol_itr_dviolcon;
	      else if(v == "solItrDviolvar") return (int)dinfitem.sol_itr_dviolvar; else if(v == "solItrDviolbarvar") return (int)dinfitem.sol_itr_dviolbarvar; else if(v == "solItrDviolcones") return (int)dinfitem.sol_itr_dviolcones;
	      else if(v == "solItrDviolacc") return (int)dinfitem.sol_itr_dviolacc; else if(v == "solItrNrmXc") return (int)dinfitem.sol_itr_nrm_xc; else if(v == "solItrNrmXx") return (int)dinfitem.sol_itr_nrm_xx;
	      else if(v == "solItrNrmBarx") return (int)dinfitem.sol_itr_nrm_barx; else if(v == "solItrNrmY") return (int)dinfitem.sol_itr_nrm_y; else if(v == "solItrNrmSlc") return (int)dinfitem.sol_itr_nrm_slc;
	      else if(v == "solItrNrmSuc") return (int)dinfitem.sol_itr_nrm_suc; else if(v == "solItrNrmSlx") return (int)dinfitem.sol_itr_nrm_slx; else if(v == "solItrNrmSux") return (int)dinfitem.sol_itr_nrm_sux;
	      else if(v == "solItrNrmSnx") return (int)dinfitem.sol_itr_nrm_snx; else if(v == "solItrNrmBars") return (int)dinfitem.sol_itr_nrm_bars; else if(v == "solBasPrimalObj") return (int)dinfitem.sol_bas_primal_obj;
	      else if(v == "solBasPviolcon") return (int)dinfitem.sol_bas_pviolcon; else if(v == "solBasPviolvar") return (int)dinfitem.sol_bas_pviolvar; else if(v == "solBasDualObj") return (int)dinfitem.sol_bas_dual_obj;
	      else if(v == "solBasDviolcon") return (int)dinfitem.sol_bas_dviolcon; else if(v == "solBasDviolvar") return (int)dinfitem.sol_bas_dviolvar; else if(v == "solBasNrmXc") return (int)dinfitem.sol_bas_nrm_xc;
	      else if(v == "solBasNrmXx") return (int)dinfitem.sol_bas_nrm_xx; else if(v == "solBasNrmBarx") return (int)dinfitem.sol_bas_nrm_barx; else if(v == "solBasNrmY") return (int)dinfitem.sol_bas_nrm_y;
	      else if(v == "solBasNrmSlc") return (int)dinfitem.sol_bas_nrm_slc; else if(v == "solBasNrmSuc") return (int)dinfitem.sol_bas_nrm_suc; else if(v == "solBasNrmSlx") return (int)dinfitem.sol_bas_nrm_slx;
	      else if(v == "solBasNrmSux") return (int)dinfitem.sol_bas_nrm_sux; else if(v == "solItgPrimalObj") return (int)dinfitem.sol_itg_primal_obj; else if(v == "solItgPviolcon") return (int)dinfitem.sol_itg_pviolcon;
	      else if(v == "solItgPviolvar") return (int)dinfitem.sol_itg_pviolvar; else if(v == "solItgPviolbarvar") return (int)dinfitem.sol_itg_pviolbarvar; else if(v == "solItgPviolcones") return (int)dinfitem.sol_itg_pviolcones;
	      else if(v == "solItgPviolacc") return (int)dinfitem.sol_itg_pviolacc; else if(v == "solItgPviolitg") return (int)dinfitem.sol_itg_pviolitg; else if(v == "solItgPvioldjc") return (int)dinfitem.sol_itg_pvioldjc;
	      else if(v == "solItgNrmXc") return (int)dinfitem.sol_itg_nrm_xc; else if(v == "solItgNrmXx") return (int)dinfitem.sol_itg_nrm_xx; else if(v == "solItgNrmBarx") return (int)dinfitem.sol_itg_nrm_barx;
	      else if(v == "presolveTotalPrimalPerturbation") return (int)dinfitem.presolve_total_primal_perturbation; else if(v == "intpntFactorNumFlops") return (int)dinfitem.intpnt_factor_num_flops; else if(v == "qcqoReformulateTime") return (int)dinfitem.qcqo_reformulate_time;
	      else if(v == "qcqoReformulateMaxPerturbation") return (int)dinfitem.qcqo_reformulate_max_perturbation; else if(v == "qcqoReformulateWorstCholeskyDiagScaling") return (int)dinfitem.qcqo_reformulate_worst_cholesky_diag_scaling;
	      else if(v == "qcqoReformulateWorstCholeskyColumnScaling") return (int)dinfitem.qcqo_reformulate_worst_cholesky_column_scaling; else if(v == "primalRepairPenaltyObj") return (int)dinfitem.primal_repair_penalty_obj; else if(v == "remoteTime") return (int)dinfitem.remote_time;
	      else return -1;
}
/// <summary>
/// Maps a solution-format name to a literal integer code rather than an enum cast, so the values
/// are fixed right here. 'extension' gives 0, 'b' gives 1, 'task' gives 2 and 'jsonTask' gives 3.
/// Anything else gives -1.
/// </summary>
private static int String_to_solformat_value(string v)
{
  // The strings 'extension', 'task' and 'jsonTask' also appear in the data-format lookup, which
  // returns its own dataformat casts for them. The resulting integer therefore depends on which
  // method is called, not on the string alone.
  if(v == "extension") return 0; else if(v == "b") return 1; else if(v == "task") return 2; else if(v == "jsonTask") return 3;
	      else return -1;
}
/// <summary>
/// Maps a data-format name to its dataformat value cast to int. It returns -1 when no literal
/// matches, including for null.
/// </summary>
private static int String_to_dataformat_value(string v)
{
  // Nine names are recognised. 'freeMps' and 'jsonTask' are the camelCase forms of free_mps and
  // json_task. Lowercase 'freemps' or 'jsontask' returns -1 because the comparison is
  // case-sensitive.
  if(v == "extension") return (int)dataformat.extension; else if(v == "mps") return (int)dataformat.mps; else if(v == "lp") return (int)dataformat.lp; else if(v == "op") return (int)dataformat.op;
	      else if(v == "freeMps") return (int)dataformat.free_mps; else if(v == "task") return (int)dataformat.task; else if(v == "ptf") return (int)dataformat.ptf; else if(v == "cb") return (int)dataformat.cb;
	      else if(v == "jsonTask") return (int)dataformat.json_task; else return -1;
}
/// <summary>
/// Maps a symmetric-matrix type name to a literal code. The chain has a single entry, so 0 and -1
/// are the only possible results.
/// </summary>
private static int String_to_symmattype_value(string v)
{
  // Only the exact string 'sparse' gives 0. Every other input, null included, falls to the else
  // branch and gives -1.
  if(v == "sparse") return 0; else return -1;
}
/// <summary>
/// Maps a name-type string to a literal code. Each code is set by the string's position in the
/// chain, not by an enum cast.
/// </summary>
private static int String_to_nametype_value(string v)
{
  // 'gen' gives 0, 'mps' gives 1 and 'lp' gives 2. 'mps' and 'lp' also match in the data-format
  // lookup, where they return dataformat casts rather than these literals. A caller must pick the
  // method that matches the kind of name it holds.
  if(v == "gen") return 0; else if(v == "mps") return 1; else if(v == "lp") return 2; else return -1;
    }
  }
}
