using System;
using System.Text;

namespace evnerel
{
    internal class SolverInfo
    {
        /// <summary>
        /// The names must stay sorted in ordinal order, because getdouinf looks them up with
        /// Array.BinarySearch using StringComparer.Ordinal. Ordinal order puts every uppercase
        /// letter before every lowercase one, so "mioNumRepeatedPresolve" comes before "mioNumbin".
        /// An entry out of order can make the search miss names that are present.
        /// </summary>
        static string[] dinfnames = { "anaProScalarizedConstraintMatrixDensity","biCleanDualTime","biCleanPrimalTime","biCleanTime","biDualTime","biPrimalTime","biTime","intpntDualFeas","intpntDualObj","intpntFactorNumFlops","intpntOptStatus","intpntOrderTime","intpntPrimalFeas","intpntPrimalObj","intpntTime","mioCliqueSeparationTime","mioCmirSeparationTime","mioConstructSolutionObj","mioDualBoundAfterPresolve","mioGmiSeparationTime","mioImpliedBoundTime","mioInitialFeasibleSolutionObj","mioKnapsackCoverSeparationTime","mioLiproSeparationTime","mioObjAbsGap","mioObjBound","mioObjInt","mioObjRelGap","mioProbingTime","mioRootCutgenTime","mioRootOptimizerTime","mioRootPresolveTime","mioRootTime","mioTime","mioUserObjCut","optimizerTime","presolveEliTime","presolveLindepTime","presolveTime","presolveTotalPrimalPerturbation","primalRepairPenaltyObj","qcqoReformulateMaxPerturbation","qcqoReformulateTime","qcqoReformulateWorstCholeskyColumnScaling","qcqoReformulateWorstCholeskyDiagScaling","readDataTime","remoteTime","simDualTime","simFeas","simObj","simPrimalTime","simTime","solBasDualObj","solBasDviolcon","solBasDviolvar","solBasNrmBarx","solBasNrmSlc","solBasNrmSlx","solBasNrmSuc","solBasNrmSux","solBasNrmXc","solBasNrmXx","solBasNrmY","solBasPrimalObj","solBasPviolcon","solBasPviolvar","solItgNrmBarx","solItgNrmXc","solItgNrmXx","solItgPrimalObj","solItgPviolacc","solItgPviolbarvar","solItgPviolcon","solItgPviolcones","solItgPvioldjc","solItgPviolitg","solItgPviolvar","solItrDualObj","solItrDviolacc","solItrDviolbarvar","solItrDviolcon","solItrDviolcones","solItrDviolvar","solItrNrmBars","solItrNrmBarx","solItrNrmSlc","solItrNrmSlx","solItrNrmSnx","solItrNrmSuc","solItrNrmSux","solItrNrmXc","solItrNrmXx","solItrNrmY","solItrPrimalObj","solItrPviolacc","solItrPviolbarvar","solItrPviolcon","solItrPviolcones","solItrPviolvar","toConicTime","writeDataTime" };
        /// <summary>
        /// This list also has to stay in ordinal order for getintinf's binary search, and entry i
        /// must name the item at index i of iinfsyms.
        /// </summary>
        static string[] iinfnames = { "anaProNumCon","anaProNumConEq","anaProNumConFr","anaProNumConLo","anaProNumConRa","anaProNumConUp","anaProNumVar","anaProNumVarBin","anaProNumVarCont","anaProNumVarEq","anaProNumVarFr","anaProNumVarInt","anaProNumVarLo","anaProNumVarRa","anaProNumVarUp","intpntFactorDimDense","intpntIter","intpntNumThreads","intpntSolveDual","mioAbsgapSatisfied","mioCliqueTableSize","mioConstructSolution","mioInitialFeasibleSolution","mioNodeDepth","mioNumActiveNodes","mioNumBranch","mioNumCliqueCuts","mioNumCmirCuts","mioNumGomoryCuts","mioNumImpliedBoundCuts","mioNumIntSolutions","mioNumKnapsackCoverCuts","mioNumLiproCuts","mioNumRelax","mioNumRepeatedPresolve","mioNumbin","mioNumbinconevar","mioNumcon","mioNumcone","mioNumconevar","mioNumcont","mioNumcontconevar","mioNumdexpcones","mioNumdjc","mioNumdpowcones","mioNumint","mioNumintconevar","mioNumpexpcones","mioNumppowcones","mioNumqcones","mioNumrqcones","mioNumvar","mioObjBoundDefined","mioPresolvedNumbin","mioPresolvedNumbinconevar","mioPresolvedNumcon","mioPresolvedNumcone","mioPresolvedNumconevar","mioPresolvedNumcont","mioPresolvedNumcontconevar","mioPresolvedNumdexpcones","mioPresolvedNumdjc","mioPresolvedNumdpowcones","mioPresolvedNumint","mioPresolvedNumintconevar","mioPresolvedNumpexpcones","mioPresolvedNumppowcones","mioPresolvedNumqcones","mioPresolvedNumrqcones","mioPresolvedNumvar","mioRelgapSatisfied","mioTotalNumCuts","mioUserObjCut","optNumcon","optNumvar","optimizeResponse","presolveNumPrimalPerturbations","purifyDualSuccess","purifyPrimalSuccess","rdNumbarvar","rdNumcon","rdNumcone","rdNumintvar","rdNumq","rdNumvar","rdProtype","simDualDegIter","simDualHotstart","simDualHotstartLu","simDualInfIter","simDualIter","simNumcon","simNumvar","simPrimalDegIter","simPrimalHotstart","simPrimalHotstartLu","simPrimalInfIter","simPrimalIter","simSolveDual","solBasProsta","solBasSolsta","solItgProsta","solItgSolsta","solItrProsta","solItrSolsta","stoNumARealloc" };
        /// <summary>
        /// This list also has to stay in ordinal order for getlintinf's binary search, and entry i
        /// must name the item at index i of liinfsyms.
        /// </summary>
        static string[] liinfnames = { "anaProScalarizedConstraintMatrixNumColumns","anaProScalarizedConstraintMatrixNumNz","anaProScalarizedConstraintMatrixNumRows","biCleanDualDegIter","biCleanDualIter","biCleanPrimalDegIter","biCleanPrimalIter","biDualIter","biPrimalIter","intpntFactorNumNz","mioAnz","mioIntpntIter","mioNumDualIllposedCer","mioNumPrimIllposedCer","mioPresolvedAnz","mioSimplexIter","rdNumacc","rdNumanz","rdNumdjc","rdNumqnz","simplexIter" };

        /// <summary>
        /// This array runs parallel to dinfnames: the name found at index i maps to the item at
        /// index i here. Adding, removing or reordering one array without the other makes a lookup
        /// return the wrong item without any error.
        /// </summary>
        static dinfitem[] dinfsyms = { dinfitem.ana_pro_scalarized_constraint_matrix_density,dinfitem.bi_clean_dual_time,dinfitem.bi_clean_primal_time,dinfitem.bi_clean_time,dinfitem.bi_dual_time,dinfitem.bi_primal_time,dinfitem.bi_time,dinfitem.intpnt_dual_feas,dinfitem.intpnt_dual_obj,dinfitem.intpnt_factor_num_flops,dinfitem.intpnt_opt_status,dinfitem.intpnt_order_time,dinfitem.intpnt_primal_feas,dinfitem.intpnt_primal_obj,dinfitem.intpnt_time,dinfitem.mio_clique_separation_time,dinfitem.mio_cmir_separation_time,dinfitem.mio_construct_solution_obj,dinfitem.mio_dual_bound_after_presolve,dinfitem.mio_gmi_separation_time,dinfitem.mio_implied_bound_time,dinfitem.mio_initial_feasible_solution_obj,dinfitem.mio_knapsack_cover_separation_time,dinfitem.mio_lipro_separation_time,dinfitem.mio_obj_abs_gap,dinfitem.mio_obj_bound,dinfitem.mio_obj_int,dinfitem.mio_obj_rel_gap,dinfitem.mio_probing_time,dinfitem.mio_root_cutgen_time,dinfitem.mio_root_optimizer_time,dinfitem.mio_root_presolve_time,dinfitem.mio_root_time,dinfitem.mio_time,dinfitem.mio_user_obj_cut,dinfitem.optimizer_time,dinfitem.presolve_eli_time,dinfitem.presolve_lindep_time,dinfitem.presolve_time,dinfitem.presolve_total_primal_perturbation,dinfitem.primal_repair_penalty_obj,dinfitem.qcqo_reformulate_max_perturbation,dinfitem.qcqo_reformulate_time,dinfitem.qcqo_reformulate_worst_cholesky_column_scaling,dinfitem.qcqo_reformulate_worst_cholesky_diag_scaling,dinfitem.read_data_time,dinfitem.remote_time,dinfitem.sim_dual_time,dinfitem.sim_feas,dinfitem.sim_obj,dinfitem.sim_primal_time,dinfitem.sim_time,dinfitem.sol_bas_dual_obj,dinfitem.sol_bas_dviolcon,dinfitem.sol_bas_dviolvar,dinfitem.sol_bas_nrm_barx,dinfitem.sol_bas_nrm_slc,dinfitem.sol_bas_nrm_slx,dinfitem.sol_bas_nrm_suc,dinfitem.sol_bas_nrm_sux,dinfitem.sol_bas_nrm_xc,dinfitem.sol_bas_nrm_xx,dinfitem.sol_bas_nrm_y,dinfitem.sol_bas_primal_obj,dinfitem.sol_bas_pviolcon,dinfitem.sol_bas_pviolvar,dinfitem.sol_itg_nrm_barx,dinfitem.sol_itg_nrm_xc,dinfitem.sol_itg_nrm_xx,dinfitem.sol_itg_primal_obj,dinfitem.sol_itg_pviolacc,dinfitem.sol_itg_pviolbarvar,dinfitem.sol_itg_pviolcon,dinfitem.sol_itg_pviolcones,dinfitem.sol_itg_pvioldjc,dinfitem.sol_itg_pviolitg,dinfitem.sol_itg_pviolvar,dinfitem.sol_itr_dual_obj,dinfitem.sol_itr_dviolacc,dinfitem.sol_itr_dviolbarvar,dinfitem.sol_itr_dviolcon,dinfitem.sol_itr_dviolcones,dinfitem.sol_itr_dviolvar,dinfitem.sol_itr_nrm_bars,dinfitem.sol_itr_nrm_barx,dinfitem.sol_itr_nrm_slc,dinfitem.sol_itr_nrm_slx,dinfitem.sol_itr_nrm_snx,dinfitem.sol_itr_nrm_suc,dinfitem.sol_itr_nrm_sux,dinfitem.sol_itr_nrm_xc,dinfitem.sol_itr_nrm_xx,dinfitem.sol_itr_nrm_y,dinfitem.sol_itr_primal_obj,dinfitem.sol_itr_pviolacc,dinfitem.sol_itr_pviolbarvar,dinfitem.sol_itr_pviolcon,dinfitem.sol_itr_pviolcones,dinfitem.sol_itr_pviolvar,dinfitem.to_conic_time,dinfitem.write_data_time };

        /// <summary>
        /// This array runs parallel to iinfnames, index for index, so both arrays must be edited
        /// together.
        /// </summary>
        static iinfitem[] iinfsyms = { iinfitem.ana_pro_num_con,iinfitem.ana_pro_num_con_eq,iinfitem.ana_pro_num_con_fr,iinfitem.ana_pro_num_con_lo,iinfitem.ana_pro_num_con_ra,iinfitem.ana_pro_num_con_up,iinfitem.ana_pro_num_var,iinfitem.ana_pro_num_var_bin,iinfitem.ana_pro_num_var_cont,iinfitem.ana_pro_num_var_eq,iinfitem.ana_pro_num_var_fr,iinfitem.ana_pro_num_var_int,iinfitem.ana_pro_num_var_lo,iinfitem.ana_pro_num_var_ra,iinfitem.ana_pro_num_var_up,iinfitem.intpnt_factor_dim_dense,iinfitem.intpnt_iter,iinfitem.intpnt_num_threads,iinfitem.intpnt_solve_dual,iinfitem.mio_absgap_satisfied,iinfitem.mio_clique_table_size,iinfitem.mio_construct_solution,iinfitem.mio_initial_feasible_solution,iinfitem.mio_node_depth,iinfitem.mio_num_active_nodes,iinfitem.mio_num_branch,iinfitem.mio_num_clique_cuts,iinfitem.mio_num_cmir_cuts,iinfitem.mio_num_gomory_cuts,iinfitem.mio_num_implied_bound_cuts,iinfitem.mio_num_int_solutions,iinfitem.mio_num_knapsack_cover_cuts,iinfitem.mio_num_lipro_cuts,iinfitem.mio_num_relax,iinfitem.mio_num_repeated_presolve,iinfitem.mio_numbin,iinfitem.mio_numbinconevar,iinfitem.mio_numcon,iinfitem.mio_numcone,iinfitem.mio_numconevar,iinfitem.mio_numcont,iinfitem.mio_numcontconevar,iinfitem.mio_numdexpcones,iinfitem.mio_numdjc,iinfitem.mio_numdpowcones,iinfitem.mio_numint,iinfitem.mio_numintconevar,iinfitem.mio_numpexpcones,iinfitem.mio_numppowcones,iinfitem.mio_numqcones,iinfitem.mio_numrqcones,iinfitem.mio_numvar,iinfitem.mio_obj_bound_defined,iinfitem.mio_presolved_numbin,iinfitem.mio_presolved_numbinconevar,iinfitem.mio_presolved_numcon,iinfitem.mio_presolved_numcone,iinfitem.mio_presolved_numconevar,iinfitem.mio_presolved_numcont,iinfitem.mio_presolved_numcontconevar,iinfitem.mio_presolved_numdexpcones,iinfitem.mio_presolved_numdjc,iinfitem.mio_presolved_numdpowcones,iinfitem.mio_presolved_numint,iinfitem.mio_presolved_numintconevar,iinfitem.mio_presolved_numpexpcones,iinfitem.mio_presolved_numppowcones,iinfitem.mio_presolved_numqcones,iinfitem.mio_presolved_numrqcones,iinfitem.mio_presolved_numvar,iinfitem.mio_relgap_satisfied,iinfitem.mio_total_num_cuts,iinfitem.mio_user_obj_cut,iinfitem.opt_numcon,iinfitem.opt_numvar,iinfitem.optimize_response,iinfitem.presolve_num_primal_perturbations,iinfitem.purify_dual_success,iinfitem.purify_primal_success,iinfitem.rd_numbarvar,iinfitem.rd_numcon,iinfitem.rd_numcone,iinfitem.rd_numintvar,iinfitem.rd_numq,iinfitem.rd_numvar,iinfitem.rd_protype,iinfitem.sim_dual_deg_iter,iinfitem.sim_dual_hotstart,iinfitem.sim_dual_hotstart_lu,iinfitem.sim_dual_inf_iter,iinfitem.sim_dual_iter,iinfitem.sim_numcon,iinfitem.sim_numvar,iinfitem.sim_primal_deg_iter,iinfitem.sim_primal_hotstart,iinfitem.sim_primal_hotstart_lu,iinfitem.sim_primal_inf_iter,iinfitem.sim_primal_iter,iinfitem.sim_solve_dual,iinfitem.sol_bas_prosta,iinfitem.sol_bas_solsta,iinfitem.sol_itg_prosta,iinfitem.sol_itg_solsta,iinfitem.sol_itr_prosta,iinfitem.sol_itr_solsta,iinfitem.sto_num_a_realloc };

        /// <summary>
        /// This array runs parallel to liinfnames, index for index, so both arrays must be edited
        /// together.
        /// </summary>
        static liinfitem[] liinfsyms = { liinfitem.ana_pro_scalarized_constraint_matrix_num_columns,liinfitem.ana_pro_scalarized_constraint_matrix_num_nz,liinfitem.ana_pro_scalarized_constraint_matrix_num_rows,liinfitem.bi_clean_dual_deg_iter,liinfitem.bi_clean_dual_iter,liinfitem.bi_clean_primal_deg_iter,liinfitem.bi_clean_primal_iter,liinfitem.bi_dual_iter,liinfitem.bi_primal_iter,liinfitem.intpnt_factor_num_nz,liinfitem.mio_anz,liinfitem.mio_intpnt_iter,liinfitem.mio_num_dual_illposed_cer,liinfitem.mio_num_prim_illposed_cer,liinfitem.mio_presolved_anz,liinfitem.mio_simplex_iter,liinfitem.rd_numacc,liinfitem.rd_numanz,liinfitem.rd_numdjc,liinfitem.rd_numqnz,liinfitem.simplex_iter };

        /// <summary>
        /// Looks up a double information item by its camel-case name. Matching is exact and
        /// case-sensitive. Returns false when the name is not in dinfnames.
        /// </summary>
        protected internal static bool getdouinf(string infname, out dinfitem itm)
        {
            // BinarySearch returns a negative value when the name is absent, so only a
            // non-negative position is a valid index into dinfsyms.
            int pos = Array.BinarySearch(dinfnames, infname, StringComparer.Ordinal);
            if (pos >= 0)
            {
                itm = dinfsyms[pos];
                return true;
            }

            // An out parameter must be assigned on every path, so the first item is used here as a
            // placeholder. Callers must check the returned bool before using itm.
            itm = dinfsyms[0];
            return false;
        }

        /// <summary>
        /// Looks up an integer information item by its exact, case-sensitive name. Returns false
        /// when the name is not in iinfnames.
        /// </summary>
        protected internal static bool getintinf(string infname, out iinfitem itm)
        {
            int pos = Array.BinarySearch(iinfnames, infname, StringComparer.Ordinal);
            if (pos >= 0)
            {
                itm = iinfsyms[pos];
                return true;
            }

            // This is only a placeholder to satisfy the out parameter. It is meaningful only when
            // the method returns true.
            itm = iinfsyms[0];
            return false;
        }

        /// <summary>
        /// Looks up a long integer information item by its exact, case-sensitive name. Returns
        /// false when the name is not in liinfnames.
        /// </summary>
        protected internal static bool getlintinf(string infname, out liinfitem itm)
        {
            int pos = Array.BinarySearch(liinfnames, infname, StringComparer.Ordinal);
            if (pos >= 0)
            {
                itm = liinfsyms[pos];
                return true;
            }

            // This is only a placeholder to satisfy the out parameter. It is meaningful only when
            // the method returns true.
            itm = liinfsyms[0];
            return false;
        }
    }
}
namespace evnerel
{
    /// <summary>
    /// Defines utility functions.
    /// </summary>
    public class Utils
    {

        /// <summary>
        /// Encodes s as UTF-8 and appends one zero byte, so the result can be read as a
        /// NUL-terminated string. For example, "é" takes two bytes, giving a three-byte array. A
        /// null s throws from GetByteCount.
        /// </summary>
        public static byte[] String_to_UTF8(string s)
        {
            System.Text.UTF8Encoding utf8 = new System.Text.UTF8Encoding();
            // The extra byte holds the terminator. GetByteCount gives the exact encoded length, so
            // the buffer is never too small.
            byte[] b = new byte[utf8.GetByteCount(s) + 1];
            // p is the number of bytes written, which equals GetByteCount(s). That makes b[p] the
            // last slot, the one reserved for the terminator.
            int p = utf8.GetBytes(s, 0, s.Length, b, 0);
            // If s contains a '\0' character, its zero byte appears before this terminator.
            // UTF8_to_String stops at the first zero byte, so the text would come back cut short
            // at that point.
            b[p] = 0;
            return b;
        }

        /// <summary>
        /// Decodes the bytes before the first zero byte. The array must contain a zero byte:
        /// without one, the scan runs past the end and throws IndexOutOfRangeException. A null
        /// array also throws.
        /// </summary>
        public static string UTF8_to_String(byte[] b)
        {
            int p = 0;
            while (b[p] != 0) p++;
            // The terminator itself is excluded from decoding, because only p bytes are passed.
            return System.Text.Encoding.UTF8.GetString(b, 0, p);
        }
        /// <summary>
        /// Reads a NUL-terminated UTF-8 string from unmanaged memory. The pointer must point at
        /// readable memory that ends in a zero byte, because the scan has no length limit.
        /// </summary>
        unsafe public static string UTF8_to_String(byte* b)
        {
            // A null pointer gives the literal text "(null)" rather than an exception or an empty
            // string.
            if (b == null) return "(null)";
            int p = 0;
            while (b[p] != 0) p++;
            // The copy includes the terminator, so the array overload finds its zero byte inside
            // the array and stops there.
            byte[] bb = new byte[p + 1];
            for (int i = 0; i < p + 1; ++i) bb[i] = b[i];
            return UTF8_to_String(bb);
        }
    }
}
namespace evnerel
{

    /// <summary>
    /// Defines the possible basis identification strategy.
    /// </summary>
    public class basindtype
    {
        /// <summary>
        /// Never do basis identification.
        /// </summary>
        public const int never = 0;
        /// <summary>
        /// Always basis identification.
        /// </summary>
        public const int always = 1;
        /// <summary>
        /// Basis identification in case the status is OPTIMAL/NEAR_OPTIMAL.
        /// </summary>
        public const int no_error = 2;
        /// <summary>
        /// Basis identification if near optimal perferred basic or optimal.
        /// </summary>
        public const int if_feasible = 3;
        /// <summary>
        /// Reserved.
        /// </summary>
        public const int reservered = 4;
    }
}
namespace evnerel
{

    /// <summary>
    /// Defines file access modes.
    /// </summary>
    public class iomode
    {
        /// <summary>
        /// The file is read-only.
        /// </summary>
        public const int read = 0;
        /// <summary>
        /// The file is write-only.
        /// </summary>
        public const int write = 1;
        /// <summary>
        /// The file may be read and written.
        /// </summary>
        public const int readwrite = 2;
    }
}
namespace evnerel
{

    /// <summary>
    /// Defines the possible integer branch directions.
    /// </summary>
    public class branchdir
    {
        /// <summary>
        /// Let the optimizer choose the preferred integer
        /// branch direction.
        /// </summary>
        public const int free = 0;
        /// <summary>
        /// Branch on the up side setting the preferred
        /// branch direction to up.
        /// </summary>
        public const int up = 1;
        /// <summary>
        /// Branch on the down side setting the preferred
        /// branch direction to down.
        /// </summary>
        public const int down = 2;
        /// <summary>
        /// Branch on the side closest to current level setting the
        /// preferred branch direction to near.
        /// </summary>
        public const int near = 3;
        /// <summary>
        /// Branch on the side farthest from current level setting the
        /// preferred branch direction to far.
        /// </summary>
        public const int far = 4;
        /// <summary>
        /// Let the optimizer choose the branch direction that
        /// leads to solving the root node LP faster.
        /// </summary>
        public const int root_lp = 5;
        /// <summary>
        /// Let the optimizer choose the branch direction that
        /// leads to the most promising solution.
        /// </summary>
        public const int guided = 6;
        /// <summary>
        /// Let the optimizer choose the branch direction based on a pseudo-cost heuristic.
        /// </summary>
        public const int pseudocost = 7;
    }
}
namespace evnerel
{

    /// <summary>
    /// Describes the methods for reformulating quadratic problems as conic problems.
    /// </summary>
    public class miqcqoreformmethod
    {
        /// <summary>
        /// The optimizer heuristically chooses the reformulation to apply.
        /// </summary>
        public const int free = 0;
        /// <summary>
        /// Do not reformulate.
        /// </summary>
        public const int none = 1;
        /// <summary>
        /// Reformulate by linearization.
        /// </summary>
        public const int linearization = 2;
        /// <summary>
        /// Shift all eigenvalues to enforce positive definiteness.
        /// </summary>
        public const int eigen_val_method = 3;
        /// <summary>
        /// Use a diagonal perturbation obtained from an SDP.
        /// </summary>
        public const int diag_sdp = 4;
        /// <summary>
        /// Reformulate into an SDP relaxation.
        /// </summary>
        public const int relax_sdp = 5;
    }
}
namespace evnerel
{

    /// <summary>
    /// Parameters defining the strategy for mixed-integer data permutation.
    /// </summary>
    public class miodatapermmethod
    {
        /// <summary>
        /// Do not permute.
        /// </summary>
        public const int none = 0;
        /// <summary>
        /// Apply a random cyclic shift.
        /// </summary>
        public const int cyclic_shift = 1;
        /// <summary>
        /// Apply a random permutation.
        /// </summary>
        public const int random = 2;
    }
}
namespace evnerel
{

    /// <summary>
    /// Defines how mixed-integer rounded solutions should be heuristically constructed.
    /// </summary>
    public class miocontsoltype
    {
        /// <summary>
        /// No rounding heuristic.
        /// </summary>
        public const int none = 0;
        /// <summary>
        /// Round the solution to the root node.
        /// </summary>
        public const int root = 1;
        /// <summary>
        /// Round the solution to all integer variables and fix them.
        /// </summary>
        public const int itg = 2;
        /// <summary>
        /// Round the solution relaxation to all integer variables and fix them.
        /// </summary>
        public const int itg_rel = 3;
    }
}
namespace evnerel
{

    /// <summary>
    /// Describes what properties of the mixed-integer
    /// problem appplies to a parameter.
    /// </summary>
    public class miomode
    {
        /// <summary>
        /// The given integer feature is ignored.
        /// </summary>
        public const int ignored = 0;
        /// <summary>
        /// The given integer feature is always satisfied.
        /// </summary>
        public const int satisfied = 1;
    }
}
namespace evnerel
{

    /// <summary>
    /// Defines how the next node for the mixed-integer optimizer is selected in the cases where a sub-problem is solved.
    /// </summary>
    public class mionodeseltype
    {
        /// <summary>
        /// The optimizer decides which node is chosen.
        /// </summary>
        public const int free = 0;
        /// <summary>
        /// The optimizer chooses the first node generated.
        /// </summary>
        public const int first = 1;
        /// <summary>
        /// The optimizer chooses the node with the best objective bound.
        /// </summary>
        public const int best = 2;
        /// <summary>
        /// The optimizer chooses the node based on a
        /// pseudo cost estimate.
        /// </summary>
        public const int pseudo = 3;
    }
}
namespace evnerel
{

    /// <summary>
    /// Defines possible mps file formats.
    /// </summary>
    public class mpsformat
    {
        /// <summary>
        /// Strict interpretation of the MPS fileformat.
        /// </summary>
        public const int strict = 0;
        /// <summary>
        /// Relaxed interpretation of the MPS fileformat.
        /// </summary>
        public const int relaxed = 1;
        /// <summary>
        /// Free interpretation of the MPS fileformat.
        /// </summary>
        public const int free = 2;
        /// <summary>
        /// It is assumed that the input file satisfies the CPLEX convention.
        /// </summary>
        public const int cplex = 3;
    }
}
namespace evnerel
{

    /// <summary>
    /// A convenience class to toggle parameters that take on values ON or OFF.
    /// </summary>
    public class onoffkey
    {
        /// <summary>
        /// Switch the option off.
        /// </summary>
        public const int off = 0;
        /// <summary>
        /// Switch the option on.
        /// </summary>
        public const int on = 1;
    }
}
namespace evnerel
{

    /// <summary>
    /// Defines the different optimizer types.
    /// </summary>
    public class optimizertype
    {
        /// <summary>
        /// The optimizer for problems having conic constraints.
        /// </summary>
        public const int conic = 0;
        /// <summary>
        /// The dual simplex optimizer is used.
        /// </summary>
        public const int dual_simplex = 1;
        /// <summary>
        /// The optimizer is chosen automatically.
        /// </summary>
        public const int free = 2;
        /// <summary>
        /// One of the simplex optimizers is used.
        /// </summary>
        public const int free_simplex = 3;
        /// <summary>
        /// The interior-point optimizer is used.
        /// </summary>
        public const int intpnt = 4;
        /// <summary>
        /// The mixed-integer optimizer.
        /// </summary>
        public const int mixed_int = 5;
        /// <summary>
        /// The primal simplex optimizer is used.
        /// </summary>
        public const int primal_simplex = 6;
    }
}
namespace evnerel
{

    /// <summary>
    /// Defines what ordering strategy should be used.
    /// </summary>
    public class orderingtype
    {
        /// <summary>
        /// The ordering strategy is chosen automatically.
        /// </summary>
        public const int free = 0;
        /// <summary>
        /// Use approximate minimum local fill-in ordering.
        /// </summary>
        public const int appminloc = 1;
        /// <summary>
        /// Use an experimental ordering strategy.
        /// </summary>
        public const int experimental = 2;
        /// <summary>
        /// Try a graph partitioning based ordering strategy.
        /// </summary>
        public const int try_graphpar = 3;
        /// <summary>
        /// Enforce a graph partitioning based ordering strategy.
        /// </summary>
        public const int force_graphpar = 4;
        /// <summary>
        /// No ordering is used.
        /// </summary>
        public const int none = 5;
    }
}
namespace evnerel
{

    /// <summary>
    /// Controls the presolve level.
    /// </summary>
    public class presolvemode
    {
        /// <summary>
        /// Disable presolve.
        /// </summary>
        public const int off = 0;
        /// <summary>
        /// Enable presolve.
        /// </summary>
        public const int on = 1;
        /// <summary>
        /// Automatically decide whether to apply presolve.
        /// </summary>
        public const int free = 2;
    }
}
namespace evnerel
{

    /// <summary>
    /// Controls problem scaling.
    /// </summary>
    public class scalingtype
    {
        /// <summary>
        /// The optimizer chooses how much scaling to use.
        /// </summary>
        public const int free = 0;
        /// <summary>
        /// no scaling is performed.
        /// </summary>
        public const int none = 1;
    }
}
namespace evnerel
{

    /// <summary>
    /// Controls the problem scaling methodology.
    /// </summary>
    public class scalingmethod
    {
        /// <summary>
        /// Scale only by powers of 2.
        /// </summary>
        public const int pow2 = 0;
        /// <summary>
        /// The optimizer chooses the scaling method.
        /// </summary>
        public const int free = 1;
    }
}
namespace evnerel
{

    /// <summary>
    /// Defines different types of sensitivity analysis to be performed.
    /// </summary>
    public class sensitivitytype
    {
        /// <summary>
        /// Basis sensitivity analysis is performed.
        /// </summary>
        public const int basis = 0;
    }
}
namespace evnerel
{

    /// <summary>
    /// Defines the simplex selection strategy
    /// </summary>
    public class simseltype
    {
        /// <summary>
        /// The optimizer chooses the pricing strategy.
        /// </summary>
        public const int free = 0;
        /// <summary>
        /// The optimizer uses full pricing.
        /// </summary>
        public const int full = 1;
        /// <summary>
        /// The optimizer uses approximate steepest-edge pricing.
        /// </summary>
        public const int ase = 2;
        /// <summary>
        /// The optimizer uses devex steepest-edge pricing.
        /// </summary>
        public const int devex = 3;
        /// <summary>
        /// The optimizer uses steepest-edge selection pricing.
        /// </summary>
        public const int se = 4;
        /// <summary>
        /// The optimizer uses a partial selection approach. The approach is usually
        /// beneficial if the constraint matrix is very sparse.
        /// </summary>
        public const int partial = 5;
    }
}
namespace evnerel
{

    /// <summary>
    /// Defines the form the optimizer should pass the problem to the optimizer
    /// executing the optimization.
    /// </summary>
    public class solveform
    {
        /// <summary>
        /// The optimizer selects the form of the problem it believes is fastest to optimize.
        /// </summary>
        public const int free = 0;
        /// <summary>
        /// The optimizer should solve the primal problem.
        /// </summary>
        public const int primal = 1;
        /// <summary>
        /// The optimizer should solve the dual problem.
        /// </summary>
        public const int dual = 2;
    }
}
namespace evnerel
{

    /// <summary>
    /// Starting point strategies
    /// </summary>
    public class startpointtype
    {
        /// <summary>
        /// Let the optimizer choose the starting point.
        /// </summary>
        public const int free = 0;
        /// <summary>
        /// The starting point is chosen by Evnerel using a heuristic.
        /// </summary>
        public const int guess = 1;
        /// <summary>
        /// The starting point is set to a constant value.
        /// </summary>
        public const int constant = 2;
        /// <summary>
        /// The starting point is set to a value that satisfies bound constraints and with complementary slack values.
        /// </summary>
        public const int satisfy_bounds = 3;
    }
}
namespace evnerel
{

    public class value
    {
        public const int license_buffer_length = 21;
        public const int max_str_len = 1024;
    }
}
namespace evnerel
{
    /// <summary>
    /// Represents all EVNEREL-related problems.
    /// </summary>
    /// <remarks>
    /// The class <c>EvnerelException</c> implements the:
    /// EVNEREL-specific exception. Exceptions related to other sources
    /// of errors have their own classes which are not subclasses of this.
    /// </remarks>
    public class EvnerelException : System.Exception
    {
        /// <summary>
        /// Construct an instance with a custom message.
        /// </summary>
        /// <param name="msg">The error message.</param>
        public EvnerelException(string msg) : base(msg) { }
        /// <summary>
        /// Construct an instance of EvnerelException.
        /// </summary>
        /// <remarks>
        /// Constructs an instance of the class <c>EvnerelException</c> with no message.
        /// </remarks>
        public EvnerelException() { }
    }
}
namespace evnerel
{
    /// <summary>
    /// Base class for Evnerel exceptions for returned error codes.
    /// </summary>
    public class Exception : EvnerelException
    {
        /// <summary>
        /// Response code causing the exception.
        /// </summary>
        protected rescode code;
        /// <summary>
        /// Message describing the error.
        /// </summary>
        protected string msg;
        /// <summary>
        /// Builds the exception text as the code name, then its numeric value in parentheses, then
        /// the description. For example, a code whose name is X and whose value is 1000, with msg
        /// "bad", gives "X(1000): bad". With a null msg, only the name is used and the number is
        /// left out.
        /// </summary>
        static private string makemessage(rescode res, string msg)
        {
            // Only null selects the short form. An empty msg still produces the name, the number
            // and a trailing ": ".
            if (msg != null)
                return res.ToString() + "(" + (int)res + "): " + msg;
            else
                return res.ToString();
        }
        /// <summary>
        /// Create an exception with a given response code and a description.
        /// </summary>
        /// <param name="code">Response code of the exception.</param>
        /// <param name="msg">A description of the error</param>
        public Exception(rescode code, string msg)
            : base(makemessage(code, msg))
        {
            // The code is stored separately so that Code and Name stay available to callers
            // without parsing Message.
            this.code = code;
            // The message is kept as given and may be null. Message itself holds the formatted
            // text from makemessage.
            this.msg = msg;
        }
        /// <summary>
        /// Get the response code for this exception.
        /// </summary>
        public rescode Code { get { return code; } }
        /// <summary>
        /// Get the name of the response code for this exception.
        /// </summary>
        public string Name { get { return code.ToString(); } }
    };
    /// <summary>
    /// An error response. These will usually require some change in code or input.
    /// </summary>
    public class Error : Exception
    {
        /// <summary>
        /// Create an Error with a given response code.
        /// </summary>
        /// <param name="_code">Response code of the exception.</param>
        public Error(rescode _code)
            : base(_code, null)
        { }

        /// <summary>
        /// Create an exception with a given response code and a description.
        /// </summary>
        /// <param name="_code">Response code of the exception.</param>
        /// <param name="msg">A description of the error</param>
        public Error(rescode _code, string msg)
            : base(_code, msg)
        { }
    }
    /// <summary>
    /// A warning response. They are not necessarily fatal, but may indicate
    /// potential issues.
    /// </summary>
    public class Warning : Exception
    {
        /// <summary>
        /// Create a warning with a given response code.
        /// </summary>
        /// <param name="_code">Response code of the exception.</param>
        public Warning(rescode _code)
            : base(_code, null)
        { }

        /// <summary>
        /// Create an exception with a given response code and a description.
        /// </summary>
        /// <param name="_code">Response code of the exception.</param>
        /// <param name="msg">A description of the error</param>
        public Warning(rescode _code, string msg)
            : base(_code, msg)
        { }
    }
}
namespace evnerel
{
    /// <summary>
    /// Represents all EVNEREL-related problems.
    /// </summary>
    /// <remarks>
    /// The class <c>NullArrayException</c> implements the:
    /// EVNEREL-specific exception. Thrown to indicate that an
    /// attempt was made to access a member of a non-initialised
    /// array.
    /// </remarks>
    public class NullArrayException : EvnerelException
    {
        /// <summary>
        /// Construct an instance with a custom message.
        /// </summary>
        /// <param name="msg">The error message.</param>
        public NullArrayException(string msg) : base(msg) { }
    }
}
namespace evnerel
{
    /// <summary>
    /// Represents all EVNEREL-related problems.
    /// </summary>
    /// <remarks>
    /// The class <c>ArrayLengthException</c> implements the:
    /// EVNEREL-specific exception. Thrown to indicate that an
    /// indexed array is shorter than the accompanying length parameter.
    /// </remarks>
    public class ArrayLengthException : EvnerelException
    {
        /// <summary>
        /// These fields are the only inputs to the text built by ToString and Message. No base
        /// message is set, because the parameterless base constructor is used.
        /// </summary>
        private string _funcname;
        private string _parmname;

        /// <summary>
        /// Create a length exception with a given parameter name and function name.
        /// </summary>
        /// <param name="funcname">The function which was called.</param>
        /// <param name="parmname">The name of the parameter which is too short.</param>
        public ArrayLengthException(string funcname, string parmname)
        {
            // Either name may be null. String concatenation turns null into empty text, so the
            // message still forms.
            _funcname = funcname;
            _parmname = parmname;
        }
        /// <summary>
        /// Create a string representation of the exception.
        /// </summary>
        /// <returns>A string describing the error.</returns>
        override public string ToString()
        {
            // ToString is overridden, so the default exception formatting is replaced rather than
            // added to. StackTrace is null until the exception has been thrown, and then this part
            // is simply empty.
            return "The array '" + _parmname + "' is too short in call to function '" + _funcname + "'\n" + StackTrace;
        }
        /// <summary>
        /// A string describing the error.
        /// </summary>
        public override string Message
        {
            get
            {
                // This returns the same text as ToString, including the stack trace. Any change to
                // the wording should be made in both places.
                return "The array '" + _parmname + "' is too short in call to function '" + _funcname + "'\n" + StackTrace;
            }
        }
    }
}
namespace evnerel
{
    /// <summary>
    /// Throw when an object is connect to different tasks.
    /// </summary>
    public class CallbackConnectException : EvnerelException
    {

        /// <summary>
        /// Construct an instance.
        /// 
        /// Construct an exception describing an already connected callback.
        /// </summary>
        public CallbackConnectException()
        {
        }
        /// <summary>
        /// A detailed description of the exception.
        /// </summary>
        /// <returns>A message.</returns>
        public override string ToString()
        {
            // This text is fixed, and it must be kept in step with Message.
            return "Callback object already connected to a different object.";
        }

        /// <summary>
        /// A detailed description of the exception.
        /// </summary>
        public override string Message
        {
            get
            {
                // This text is fixed and carries no details about the objects involved.
                return "Callback object already connected to a different object.";
            }
        }
    }
}
namespace evnerel
{
    /// <summary>
    /// Abstract base class for a EVNEREL callback.
    /// </summary>
    public abstract class Callback
    {
        /// <summary>
        /// Type constructor. Should only be used by subclases.
        /// </summary>
        protected Callback()
        {
        }
    }
}
namespace evnerel
{
    /// <summary>
    /// Abstract response listener which can receive error messages.
    /// </summary>
    /// <remarks>
    /// This class is the parent class for user-provided response listeners.
    /// </remarks>
    public abstract class Response
    {
        /// <summary>
        /// User provided receiver of response messages.
        /// </summary>
        /// <param name="r">Response code.</param>
        /// <param name="msg">Error message.</param>
        public abstract rescode responseCB(rescode r, string msg);
        /// <summary>
        /// Type constructor. Should only be used by subclases.
        /// </summary>
        protected Response()
        {
        }
        /// <summary>
        /// Connect this listener to a task.
        /// </summary>
        /// <param name="task">Target task.</param>
        public virtual void connect(Task task) { }
        /// <summary>
        /// Disconnect the listener if it is currently connected.
        /// </summary>
        public virtual void disconnect() { }
    }
}
namespace evnerel
{
    /// <summary>
    /// Abstract response listener which can receive messages.
    /// </summary>
    /// <remarks>
    /// This class is the parent class for user-provided stream listeners.
    /// </remarks>
    public abstract class Stream : Callback
    {
        /// <summary>
        /// User provided receiver of stream messages.
        /// </summary>
        /// <param name="msg">A message.</param>
        public abstract void streamCB(string msg);
        /// <summary>
        /// Connect this listener to a task.
        /// </summary>
        /// <remarks>
        /// Connect the stream receiver to a task stream.
        /// </remarks>
        /// <param name="task">Target task.</param>
        /// <param name="whichstream">Target stream.</param>
        public virtual void connect(Task task, streamtype whichstream) { }

        /// <summary>
        /// Connect this listener to an environment.
        /// </summary>
        /// <remarks>
        /// Connect the stream receiver to an environment stream.
        /// </remarks>
        /// <param name="env">Target environment.</param>
        /// <param name="whichstream">Target stream.</param>
        public virtual void connect(Env env, streamtype whichstream) { }

        /// <summary>
        /// Connect this listener to a stream.
        /// </summary>
        /// <param name="whichstream">Target stream.</param>
        public virtual void connect(streamtype whichstream) { }
        /// <summary>
        /// Disconnect the listener if it is currently connected.
        /// </summary>
        public virtual void disconnect() { }
    }
}
namespace evnerel
{

    /// <summary>
    /// Dummy stream which can be toggled to discard stream messages.
    /// </summary>
    /// <remarks>
    /// This stream receiver is generally useful as a template for development activities.
    /// </remarks>
    public class StreamPrinter : Stream
    {
        /// <summary>
        /// When this is false, every message is discarded. It is set once in the constructor and
        /// never changed afterward.
        /// </summary>
        private bool do_print;

        /// <summary/>
        /// <param name="do_print">Whether the stream should be printed.</param>
        public StreamPrinter(bool do_print)
        {
            // The flag can only be set here, so choosing between printing and discarding means
            // creating a separate instance.
            this.do_print = do_print;
        }
        /// <summary/>
        public override void streamCB(string msg)
        {
            // The "{0}" format keeps braces inside msg from being read as format items, which
            // would otherwise throw a FormatException. Write adds no newline, so line breaks
            // appear only where msg contains them.
            if (do_print)
                Console.Write("{0}", msg);
        }
    }
}
namespace evnerel
{
    /// <summary>
    /// This abstract class can be subclassed to implement a progress callback
    /// method.
    /// </summary>
    /// <remarks>
    /// Progress notifications are used to tell the interface about the optimizer status.
    /// To use the class one must implement a subclass
    /// implementing the <c>progressCB</c> method.
    /// </remarks>
    public abstract class Progress : Callback
    {
        /// <summary>
        /// User provided progress callback.
        /// </summary>
        /// <param name="caller">The type of progress notification. See <see cref="evnerel.callbackcode"/>.</param>
        /// <returns>Continuation code.</returns>
        public abstract int progressCB(callbackcode caller);
        /// <summary>
        /// Type constructor. Should only be used by subclases.
        /// </summary>
        protected Progress()
        {
        }
    }
}
namespace evnerel
{
    /// <summary>
    /// This abstract class can be subclassed to implement a data callback
    /// method.
    /// </summary>
    public abstract class DataCallback : Callback
    {
        /// <summary>
        /// User provided data callback receiving the current double, integer
        /// and long integer information items.
        /// </summary>
        /// <param name="caller">The caller of the data callback.</param>
        /// <param name="dinf">Double information items.</param>
        /// <param name="iinf">Integer information items.</param>
        /// <param name="liinf">Long integer information items.</param>
        /// <returns>Continuation code.</returns>

        public abstract int callback(
            callbackcode caller,
            double[] dinf,
            int[] iinf,
            long[] liinf);
        /// <summary>
        /// Type constructor. Should only be used by subclases.
        /// </summary>
        protected DataCallback()
        {
        }
    }
}
namespace evnerel
{
    /// <summary>
    /// This abstract class can be subclassed to implement a callback method
    /// for retrieving solutions in the course of several mixed-integer solves.
    /// </summary>
    public abstract class ItgSolutionCallback : Callback
    {
        /// <summary>
        /// User-provided callback for retrieving new solutions.
        /// </summary>
        /// <param name="xx">The current values of xx.</param>
        public abstract void callback(
            double[] xx);
        /// <summary>
        /// Type constructor. Should only be used by subclases.
        /// </summary>
        protected ItgSolutionCallback()
        {
        }
    }
}
