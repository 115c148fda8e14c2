/*
 * Translates camelCase text names of solver information items into the integer values of three
 * enumerations: iinfitem, internal_liinf_item and liinfitem. There is one private static lookup
 * method per enumeration. Each method compares its argument against a fixed chain of string
 * literals in order and returns the cast member value at the first exact match, or -1 when nothing
 * matches. The literals follow the member names with underscores dropped and the next letter
 * upper-cased, as in "stoNumARealloc" for sto_num_a_realloc. Adding a member therefore means
 * adding one line in that spelling. The methods share no state and need no call order.
 */
using  evnerel ;
namespace  evnerel . fusion {
public   partial  class  Parameters {
/// <summary>
/// Linear search over the iinfitem names. String == is an ordinal, case-sensitive comparison, so
/// "mioNumVar" returns -1 while "mioNumvar" returns (int)iinfitem.mio_numvar. A null argument
/// equals none of the literals and falls through to -1. Cost grows with the position of the match:
/// "purifyDualSuccess" is compared against every earlier literal before it is found.
/// </summary>
private  static   int  String_to_iinfitem_value ( string  v ) {
if  ( v  ==  "anaProNumCon" )  return  ( int )  iinfitem . ana_pro_num_con ;
if  ( v  ==  "anaProNumConLo" )  return  ( int )  iinfitem . ana_pro_num_con_lo ;
if  ( v  ==  "anaProNumConUp" )  return  ( int )  iinfitem . ana_pro_num_con_up ;
if  ( v  ==  "anaProNumConRa" )  return  ( int )  iinfitem . ana_pro_num_con_ra ;
if  ( v  ==  "anaProNumConEq" )  return  ( int )  iinfitem . ana_pro_num_con_eq ;
if  ( v  ==  "anaProNumConFr" )  return  ( int )  iinfitem . ana_pro_num_con_fr ;
// This family capitalises Var ("anaProNumVar"), whereas the mio and rd entries write "Numvar".
// Only the exact literal spelling matches, so a caller mixing the two styles gets -1.
if  ( v  ==  "anaProNumVar" )  return  ( int )  iinfitem . ana_pro_num_var ;
if  ( v  ==  "anaProNumVarLo" )  return  ( int )  iinfitem . ana_pro_num_var_lo ;
if  ( v  ==  "anaProNumVarUp" )  return  ( int )  iinfitem . ana_pro_num_var_up ;
if  ( v  ==  "anaProNumVarRa" )  return  ( int )  iinfitem . ana_pro_num_var_ra ;
if  ( v  ==  "anaProNumVarEq" )  return  ( int )  iinfitem . ana_pro_num_var_eq ;
if  ( v  ==  "anaProNumVarFr" )  return  ( int )  iinfitem . ana_pro_num_var_fr ;
if  ( v  ==  "anaProNumVarCont" )  return  ( int )  iinfitem . ana_pro_num_var_cont ;
if  ( v  ==  "anaProNumVarBin" )  return  ( int )  iinfitem . ana_pro_num_var_bin ;
if  ( v  ==  "anaProNumVarInt" )  return  ( int )  iinfitem . ana_pro_num_var_int ;
if  ( v  ==  "optimizeResponse" )  return  ( int )  iinfitem . optimize_response ;
// Only full-string equality counts. A prefix such as "presolveNum", or a name with trailing
// spaces, matches no line and yields -1.
if  ( v  ==  "presolveNumPrimalPerturbations" )  return  ( int )  iinfitem . presolve_num_primal_perturbations ;
if  ( v  ==  "intpntIter" )  return  ( int )  iinfitem . intpnt_iter ;
if  ( v  ==  "intpntFactorDimDense" )  return  ( int )  iinfitem . intpnt_factor_dim_dense ;
if  ( v  ==  "intpntSolveDual" )  return  ( int )  iinfitem . intpnt_solve_dual ;
if  ( v  ==  "mioNodeDepth" )  return  ( int )  iinfitem . mio_node_depth ;
if  ( v  ==  "mioNumvar" )  return  ( int )  iinfitem . mio_numvar ;
if  ( v  ==  "mioNumbin" )  return  ( int )  iinfitem . mio_numbin ;
if  ( v  ==  "mioNumint" )  return  ( int )  iinfitem . mio_numint ;
if  ( v  ==  "mioNumcont" )  return  ( int )  iinfitem . mio_numcont ;
if  ( v  ==  "mioNumcon" )  return  ( int )  iinfitem . mio_numcon ;
if  ( v  ==  "mioNumcone" )  return  ( int )  iinfitem . mio_numcone ;
if  ( v  ==  "mioNumqcones" )  return  ( int )  iinfitem . mio_numqcones ;
if  ( v  ==  "mioNumrqcones" )  return  ( int )  iinfitem . mio_numrqcones ;
if  ( v  ==  "mioNumpexpcones" )  return  ( int )  iinfitem . mio_numpexpcones ;
if  ( v  ==  "mioNumdexpcones" )  return  ( int )  iinfitem . mio_numdexpcones ;
if  ( v  ==  "mioNumppowcones" )  return  ( int )  iinfitem . mio_numppowcones ;
if  ( v  ==  "mioNumdpowcones" )  return  ( int )  iinfitem . mio_numdpowcones ;
if  ( v  ==  "mioNumconevar" )  return  ( int )  iinfitem . mio_numconevar ;
if  ( v  ==  "mioNumbinconevar" )  return  ( int )  iinfitem . mio_numbinconevar ;
if  ( v  ==  "mioNumintconevar" )  return  ( int )  iinfitem . mio_numintconevar ;
if  ( v  ==  "mioNumcontconevar" )  return  ( int )  iinfitem . mio_numcontconevar ;
if  ( v  ==  "mioNumdjc" )  return  ( int )  iinfitem . mio_numdjc ;
// The mioPresolved entries mirror the mioNum entries above, with Presolved inserted after mio.
// Each maps to its own member, so "mioNumvar" and "mioPresolvedNumvar" give different results.
if  ( v  ==  "mioPresolvedNumvar" )  return  ( int )  iinfitem . mio_presolved_numvar ;
if  ( v  ==  "mioPresolvedNumbin" )  return  ( int )  iinfitem . mio_presolved_numbin ;
if  ( v  ==  "mioPresolvedNumint" )  return  ( int )  iinfitem . mio_presolved_numint ;
if  ( v  ==  "mioPresolvedNumcont" )  return  ( int )  iinfitem . mio_presolved_numcont ;
if  ( v  ==  "mioPresolvedNumcon" )  return  ( int )  iinfitem . mio_presolved_numcon ;
if  ( v  ==  "mioPresolvedNumcone" )  return  ( int )  iinfitem . mio_presolved_numcone ;
if  ( v  ==  "mioPresolvedNumqcones" )  return  ( int )  iinfitem . mio_presolved_numqcones ;
if  ( v  ==  "mioPresolvedNumrqcones" )  return  ( int )  iinfitem . mio_presolved_numrqcones ;
if  ( v  ==  "mioPresolvedNumpexpcones" )  return  ( int )  iinfitem . mio_presolved_numpexpcones ;
if  ( v  ==  "mioPresolvedNumdexpcones" )  return  ( int )  iinfitem . mio_presolved_numdexpcones ;
if  ( v  ==  "mioPresolvedNumppowcones" )  return  ( int )  iinfitem . mio_presolved_numppowcones ;
if  ( v  ==  "mioPresolvedNumdpowcones" )  return  ( int )  iinfitem . mio_presolved_numdpowcones ;
if  ( v  ==  "mioPresolvedNumconevar" )  return  ( int )  iinfitem . mio_presolved_numconevar ;
if  ( v  ==  "mioPresolvedNumbinconevar" )  return  ( int )  iinfitem . mio_presolved_numbinconevar ;
if  ( v  ==  "mioPresolvedNumintconevar" )  return  ( int )  iinfitem . mio_presolved_numintconevar ;
if  ( v  ==  "mioPresolvedNumcontconevar" )  return  ( int )  iinfitem . mio_presolved_numcontconevar ;
if  ( v  ==  "mioPresolvedNumdjc" )  return  ( int )  iinfitem . mio_presolved_numdjc ;
if  ( v  ==  "mioCliqueTableSize" )  return  ( int )  iinfitem . mio_clique_table_size ;
if  ( v  ==  "mioConstructSolution" )  return  ( int )  iinfitem . mio_construct_solution ;
if  ( v  ==  "mioInitialFeasibleSolution" )  return  ( int )  iinfitem . mio_initial_feasible_solution ;
if  ( v  ==  "mioNumIntSolutions" )  return  ( int )  iinfitem . mio_num_int_solutions ;
if  ( v  ==  "mioObjBoundDefined" )  return  ( int )  iinfitem . mio_obj_bound_defined ;
if  ( v  ==  "mioNumActiveNodes" )  return  ( int )  iinfitem . mio_num_active_nodes ;
if  ( v  ==  "mioNumRelax" )  return  ( int )  iinfitem . mio_num_relax ;
if  ( v  ==  "mioNumBranch" )  return  ( int )  iinfitem . mio_num_branch ;
if  ( v  ==  "mioTotalNumCuts" )  return  ( int )  iinfitem . mio_total_num_cuts ;
if  ( v  ==  "mioNumCmirCuts" )  return  ( int )  iinfitem . mio_num_cmir_cuts ;
if  ( v  ==  "mioNumCliqueCuts" )  return  ( int )  iinfitem . mio_num_clique_cuts ;
if  ( v  ==  "mioNumImpliedBoundCuts" )  return  ( int )  iinfitem . mio_num_implied_bound_cuts ;
if  ( v  ==  "mioNumKnapsackCoverCuts" )  return  ( int )  iinfitem . mio_num_knapsack_cover_cuts ;
if  ( v  ==  "mioNumGomoryCuts" )  return  ( int )  iinfitem . mio_num_gomory_cuts ;
if  ( v  ==  "mioNumLiproCuts" )  return  ( int )  iinfitem . mio_num_lipro_cuts ;
if  ( v  ==  "mioNumRepeatedPresolve" )  return  ( int )  iinfitem . mio_num_repeated_presolve ;
if  ( v  ==  "mioUserObjCut" )  return  ( int )  iinfitem . mio_user_obj_cut ;
if  ( v  ==  "mioRelgapSatisfied" )  return  ( int )  iinfitem . mio_relgap_satisfied ;
if  ( v  ==  "mioAbsgapSatisfied" )  return  ( int )  iinfitem . mio_absgap_satisfied ;
// The rd names here cover constraint, variable and cone counts, while other rd names such as
// "rdNumanz" are resolved only by String_to_liinfitem_value.
if  ( v  ==  "rdProtype" )  return  ( int )  iinfitem . rd_protype ;
if  ( v  ==  "rdNumcon" )  return  ( int )  iinfitem . rd_numcon ;
if  ( v  ==  "rdNumvar" )  return  ( int )  iinfitem . rd_numvar ;
if  ( v  ==  "rdNumbarvar" )  return  ( int )  iinfitem . rd_numbarvar ;
if  ( v  ==  "rdNumintvar" )  return  ( int )  iinfitem . rd_numintvar ;
if  ( v  ==  "rdNumq" )  return  ( int )  iinfitem . rd_numq ;
if  ( v  ==  "simDualDegIter" )  return  ( int )  iinfitem . sim_dual_deg_iter ;
if  ( v  ==  "simDualInfIter" )  return  ( int )  iinfitem . sim_dual_inf_iter ;
if  ( v  ==  "simDualHotstartLu" )  return  ( int )  iinfitem . sim_dual_hotstart_lu ;
if  ( v  ==  "simPrimalIter" )  return  ( int )  iinfitem . sim_primal_iter ;
if  ( v  ==  "simDualIter" )  return  ( int )  iinfitem . sim_dual_iter ;
if  ( v  ==  "intpntNumThreads" )  return  ( int )  iinfitem . intpnt_num_threads ;
if  ( v  ==  "simPrimalInfIter" )  return  ( int )  iinfitem . sim_primal_inf_iter ;
if  ( v  ==  "simPrimalDegIter" )  return  ( int )  iinfitem . sim_primal_deg_iter ;
if  ( v  ==  "simPrimalHotstart" )  return  ( int )  iinfitem . sim_primal_hotstart ;
if  ( v  ==  "simPrimalHotstartLu" )  return  ( int )  iinfitem . sim_primal_hotstart_lu ;
if  ( v  ==  "simDualHotstart" )  return  ( int )  iinfitem . sim_dual_hotstart ;
// Names are matched only within this method's table. For example, "simplexIter", which is listed
// in String_to_liinfitem_value, returns -1 here.
if  ( v  ==  "solItrProsta" )  return  ( int )  iinfitem . sol_itr_prosta ;
if  ( v  ==  "solItrSolsta" )  return  ( int )  iinfitem . sol_itr_solsta ;
if  ( v  ==  "solBasProsta" )  return  ( int )  iinfitem . sol_bas_prosta ;
if  ( v  ==  "solBasSolsta" )  return  ( int )  iinfitem . sol_bas_solsta ;
if  ( v  ==  "solItgProsta" )  return  ( int )  iinfitem . sol_itg_prosta ;
if  ( v  ==  "solItgSolsta" )  return  ( int )  iinfitem . sol_itg_solsta ;
if  ( v  ==  "simNumcon" )  return  ( int )  iinfitem . sim_numcon ;
if  ( v  ==  "simNumvar" )  return  ( int )  iinfitem . sim_numvar ;
if  ( v  ==  "optNumcon" )  return  ( int )  iinfitem . opt_numcon ;
if  ( v  ==  "optNumvar" )  return  ( int )  iinfitem . opt_numvar ;
if  ( v  ==  "stoNumARealloc" )  return  ( int )  iinfitem . sto_num_a_realloc ;
if  ( v  ==  "rdNumcone" )  return  ( int )  iinfitem . rd_numcone ;
if  ( v  ==  "simSolveDual" )  return  ( int )  iinfitem . sim_solve_dual ;
if  ( v  ==  "purifyPrimalSuccess" )  return  ( int )  iinfitem . purify_primal_success ;
if  ( v  ==  "purifyDualSuccess" )  return  ( int )  iinfitem . purify_dual_success  ;
 // -1 signals that no literal matched. Matches are returned as plain ints cast from the
 // enumeration, so the result alone does not record which of the three enumerations it came from.
 return  - 1 ;
}
/// <summary>
/// Same lookup pattern for internal_liinf_item. An exact, case-sensitive match returns the cast
/// member value, and any other input, null included, returns -1.
/// </summary>
private  static   int  String_to_internal_liinf_value ( string  v ) {
if  ( v  ==  "intpntLenbarvar" )  return  ( int )  internal_liinf_item . intpnt_lenbarvar ;
if  ( v  ==  "presolveStackSize" )  return  ( int )  internal_liinf_item . presolve_stack_size ;
// "intpntFactorNumNzBefore" and "intpntFactorNumNzAfter" share a prefix with the liinfitem name
// "intpntFactorNumNz". Because equality is exact, each string resolves only in its own method, and
// "intpntFactorNumNz" returns -1 here.
if  ( v  ==  "intpntFactorNumNzBefore" )  return  ( int )  internal_liinf_item . intpnt_factor_num_nz_before ;
if  ( v  ==  "intpntFactorNumNzAfter" )  return  ( int )  internal_liinf_item . intpnt_factor_num_nz_after ;
if  ( v  ==  "intpntFactorGpOrderSavedNzs" )  return  ( int )  internal_liinf_item . intpnt_factor_gp_order_saved_nzs ;
// "simplexPrimalIter" and "simplexDualIter" belong to this table, while the shorter "simplexIter"
// is resolved by String_to_liinfitem_value; passing it here yields -1.
if  ( v  ==  "simplexPrimalIter" )  return  ( int )  internal_liinf_item . simplex_primal_iter ;
if  ( v  ==  "simplexDualIter" )  return  ( int )  internal_liinf_item . simplex_dual_iter ;
if  ( v  ==  "simplexPrimalNumTicks" )  return  ( int )  internal_liinf_item . simplex_primal_num_ticks ;
if  ( v  ==  "simplexDualNumTicks" )  return  ( int )  internal_liinf_item . simplex_dual_num_ticks ;
if  ( v  ==  "simplexDualNumIllposedCer" )  return  ( int )  internal_liinf_item . simplex_dual_num_illposed_cer  ;
 // Same not-found result as the other two methods, so a caller can try the tables in turn and keep
 // the first result that is not -1.
 return  - 1 ;
}
/// <summary>
/// Lookup for liinfitem names, with the same ordinal matching and -1 fallback as the two methods
/// above. For example, "rdNumanz" returns (int)liinfitem.rd_numanz, while "rdNumcone" returns -1
/// here because it is listed in String_to_iinfitem_value.
/// </summary>
private  static   int  String_to_liinfitem_value ( string  v ) {
// The three scalarized constraint matrix names differ only in their last word (NumRows,
// NumColumns, NumNz), so a typo in that suffix gives -1 rather than a neighbouring item.
if  ( v  ==  "anaProScalarizedConstraintMatrixNumRows" )  return  ( int )  liinfitem . ana_pro_scalarized_constraint_matrix_num_rows ;
if  ( v  ==  "anaProScalarizedConstraintMatrixNumColumns" )  return  ( int )  liinfitem . ana_pro_scalarized_constraint_matrix_num_columns ;
if  ( v  ==  "anaProScalarizedConstraintMatrixNumNz" )  return  ( int )  liinfitem . ana_pro_scalarized_constraint_matrix_num_nz ;
if  ( v  ==  "mioAnz" )  return  ( int )  liinfitem . mio_anz ;
if  ( v  ==  "mioPresolvedAnz" )  return  ( int )  liinfitem . mio_presolved_anz ;
// "mioSimplexIter" and "mioIntpntIter" map here, whereas the similarly named "intpntIter" and
// "simPrimalIter" map to iinfitem members in String_to_iinfitem_value.
if  ( v  ==  "mioSimplexIter" )  return  ( int )  liinfitem . mio_simplex_iter ;
if  ( v  ==  "mioIntpntIter" )  return  ( int )  liinfitem . mio_intpnt_iter ;
if  ( v  ==  "mioNumPrimIllposedCer" )  return  ( int )  liinfitem . mio_num_prim_illposed_cer ;
if  ( v  ==  "mioNumDualIllposedCer" )  return  ( int )  liinfitem . mio_num_dual_illposed_cer ;
// The bi entries come in plain and Clean variants. "biPrimalIter" and "biCleanPrimalIter" are
// separate members, and the Clean form must be spelled in full to reach its own member.
if  ( v  ==  "biPrimalIter" )  return  ( int )  liinfitem . bi_primal_iter ;
if  ( v  ==  "biDualIter" )  return  ( int )  liinfitem . bi_dual_iter ;
if  ( v  ==  "biCleanPrimalIter" )  return  ( int )  liinfitem . bi_clean_primal_iter ;
if  ( v  ==  "biCleanDualIter" )  return  ( int )  liinfitem . bi_clean_dual_iter ;
if  ( v  ==  "biCleanPrimalDegIter" )  return  ( int )  liinfitem . bi_clean_primal_deg_iter ;
if  ( v  ==  "biCleanDualDegIter" )  return  ( int )  liinfitem . bi_clean_dual_deg_iter ;
// Matches only the exact text "intpntFactorNumNz"; the Before and After variants are resolved by
// String_to_internal_liinf_value instead.
if  ( v  ==  "intpntFactorNumNz" )  return  ( int )  liinfitem . intpnt_factor_num_nz ;
if  ( v  ==  "rdNumacc" )  return  ( int )  liinfitem . rd_numacc ;
if  ( v  ==  "rdNumanz" )  return  ( int )  liinfitem . rd_numanz ;
if  ( v  ==  "rdNumdjc" )  return  ( int )  liinfitem . rd_numdjc ;
if  ( v  ==  "rdNumqnz" )  return  ( int )  liinfitem . rd_numqnz ;
if  ( v  ==  "simplexIter" )  return  ( int )  liinfitem . simplex_iter  ;
 // Unmatched input, null included, ends here with -1, consistent with the other two methods.
 return  - 1 ;
}
}
}
