/*
 * Builds a vector expression whose entry i is the sum over j of E[i,j]·P[j,i], which is the
 * diagonal of E·P, where E is n×m and the parameter P is m×n. Eval evaluates E onto ws, copies P's
 * nonzero positions and parameter indexes into the scratch stack xs, and counting-sorts P's
 * nonzeros by column so that each column's nonzeros are contiguous. It then matches rows of E
 * against columns of P and, inside a matching pair, E's columns against P's rows. A counting pass
 * sizes rs exactly, and a write pass emits each product term as code. Closing checks confirm that
 * both passes agree.
 */
namespace evnerel
{
    namespace fusion
    {
        public sealed class ExprMulParamDiagRight : BaseExpression
        {
            private Expression E;
            private Parameter P;

            /// <summary>
            /// The result length is E's row count. Both operands must be 2-D, with P's rows equal
            /// to E's columns and P's columns equal to E's rows.
            /// </summary>
            public ExprMulParamDiagRight(Expression e, Parameter p) : base(new int[]{ e.GetDim(0) })
            {
                P = p;
                E = e;
                if (p.GetND() != 2 || !(e.GetND() == 2))
                    throw new DimensionError("Invalid operand dimensions for multiplication");
                if (p.GetDim(1) != e.GetDim(0) || !(p.GetDim(0) == e.GetDim(1)))
                {
                    throw new DimensionError("Invalid operand dimensions for multiplication");
                }
            }

            public override void Eval(WorkStack rs, WorkStack ws, WorkStack xs)
            {
                E.Eval(ws, rs, xs);
                ws.Pop_expr();
                var intV = ws.I32;
                var longV = ws.I64;
                var floatV = ws.F64;
                var nd = ws.Nd;
                var nelem = ws.Nelem;
                var hassp = ws.Hassp;
                var ptrb = ws.Ptr_base;
                var ncodeatom = ws.Ncodeatom;
                var shpb = ws.Shape_base;
                var spb = ws.Sp_base;
                var idxb = ws.Nidxs_base;
                var cofb = ws.Cof_base;
                var cofbs = ws.Cconst_base;
                var codeptrb = ws.Codeptr_base;
                var codeb = ws.Code_base;
                // Repeats the dimension check against the shape E actually produced.
                if (nd != 2 || intV[shpb] != P.GetDim(1) || !(intV[shpb + 1] == P.GetDim(0)))
                {
                    throw new DimensionError("Invalid operand dimensions for multiplication");
                }
                var numpnz = P.GetNumNonzero();
                var prmspv = xs.Alloci64(numpnz);
                var prmsp = xs.I64;
                var prmiv = xs.Alloci32(P.GetNumNonzero());
                var prmi = xs.I32;
                P.GetAllIndexes(prmi, prmiv);
                P.GetSp(prmsp, prmspv);
                // pdims is P's column count, and edimf and edims are E's row and column counts.
                // Positions are treated as row-major, so position / columns gives the row and
                // position % columns gives the column.
                var pdims = P.GetDim(1);
                var edimf = intV[shpb];
                var edims = intV[shpb + 1];
                // psp holds a permutation of P's nonzeros and eptr holds pdims+1 bucket counters.
                // Both are offsets into xs.I32, which is why they are read through eptrs.
                var psp = xs.Alloci32(numpnz);
                var eptr = xs.Alloci32(pdims + 1);
                var eptrs = xs.I32;
                for (int k = 0, _end = pdims + 1; k < _end; ++k)
                    eptrs[eptr + k] = 0;
                // Counts the nonzeros of each column c into slot c+1, which leaves slot 0 at zero.
                for (int i = 0, _end_i = numpnz; i < _end_i; ++i)
                    eptrs[(int)(eptr + prmsp[prmspv + i] % pdims + 1)]++;
                // Turns the counts into bucket starts, so slot c then holds the first sorted
                // position of column c.
                for (var k = 1; k < pdims; ++k)
                    eptrs[eptr + k] += eptrs[eptr + k - 1];
                // Places each nonzero into its column's bucket and advances that bucket's start.
                // The scan follows P's own order, so if P's positions are ascending, rows stay
                // ascending within a column, which the inner merges need. For example, P 2×3 with
                // nonzeros at 1, 3, 4 has starts 0, 1, 3 and gives psp = [1, 0, 2], that is column
                // 0 then column 1 twice.
                for (int ki = 0, _end_ki = numpnz; ki < _end_ki; ++ki)
                {
                    var c = (int)(prmsp[prmspv + ki] % pdims);
                    eptrs[psp + eptrs[eptr + c]] = ki;
                    ++eptrs[eptr + c];
                }

                // E is sparse, so this is the counting pass: nzi counts terms, nze counts code
                // entries and nel counts output elements.
                if (hassp)
                {
                    var nze = 0;
                    var nel = 0;
                    var nzi = 0;
                    var pk = 0;
                    var ei = 0;
                    // Outer merge: E's ascending positions give ascending rows, and the sorted
                    // order of P gives ascending columns. A row of E only pairs with the column of
                    // P that has the same number.
                    while (ei < nelem && pk < numpnz)
                    {
                        var erow = longV[spb + ei] / edims;
                        var pcol = prmsp[prmspv + eptrs[psp + pk]] % pdims;
                        if (erow < pcol)
                        {
                            ++ei;
                        }
                        else if (erow > pcol)
                        {
                            ++pk;
                        }
                        else
                        {
                            // On a match, [ei0, ei) covers all of E's entries in that row and
                            // [pk0, pk) covers all of P's nonzeros in that column, and both
                            // cursors move past these groups.
                            var ei0 = ei++;
                            var pk0 = pk++;
                            while (ei < nelem && longV[spb + ei] / edims == erow) ++ei;
                            while (pk < numpnz && prmsp[prmspv + eptrs[psp + pk]] % pdims == pcol) ++pk;

                            var found = false;
                            // The inner merge pairs E's column j with P's row j, the index being
                            // summed over.
                            for (int ej = ei0, pj = pk0; ej < ei && pj < pk;)
                            {
                                var ecol = longV[spb + ej] % edims;
                                var prow = prmsp[prmspv + eptrs[psp + pj]] / pdims;
                                if (ecol < prow)
                                {
                                    ++ej;
                                }
                                else if (ecol > prow)
                                {
                                    ++pj;
                                }
                                else
                                {
                                    found = true;
                                    var cnt = intV[ptrb + ej + 1] - intV[ptrb + ej];
                                    nzi += cnt;
                                    // Each term costs 3 codes (CONST, PARAMREF, MUL). With code atoms it costs
                                    // their count plus 4, adding the closing 3.
                                    nze += ncodeatom > 0 ? intV[codeptrb + intV[ptrb + ej + 1]] - intV[codeptrb + intV[ptrb + ej]] + cnt * 4 : cnt * 3;
                                    ++ej;
                                    ++pj;
                                }
                            }

                            // A row yields an output element only if at least one pair matched, so
                            // nel can be smaller than the number of row and column matches.
                            if (found)
                                ++nel;
                        }
                    }

                    // The result is stored sparse when some of E's rows produce no element.
                    var nonfull = nel < edimf;
                    rs.Alloc_expr(1, nel, nzi, nonfull, nze);
                    var prtrs = rs.Ptr_base;
                    var prsubjs = rs.Nidxs_base;
                    // When the result is dense, the row numbers are still written, into a
                    // temporary block allocated on rs and popped again below.
                    var prsps = nonfull ? rs.Sp_base : rs.Alloci64(nel);
                    var prcofs = rs.Cof_base;
                    var prhassp = rs.Hassp;
                    var prshp = rs.Shape_base;
                    var prcodeptrs = rs.Codeptr_base;
                    var prcodes = rs.Code_base;
                    var prccofs = rs.Cconst_base;

                    var prsp = rs.I64;
                    var prcof = rs.F64;
                    var pri = rs.I32;

                    pri[prtrs] = 0;
                    pri[prshp] = edimf;
                    // With no output elements, only ptr[0] and the shape are written.
                    if (nel > 0)
                    {
                        if (nze > 0)
                        {
                            pri[prcodeptrs] = 0;
                        }

                        var nzo = 0;
                        var li = 0;
                        var nzzo = 0;
                        var k = 0;
                        var i = 0;
                        // Write pass: this is the same matching as the counting pass, but a
                        // mismatch skips a whole row or column group at once, which reaches the
                        // same matches in the same order.
                        while (i < nelem && k < numpnz)
                        {
                            var erow = longV[spb + i] / edims;
                            var pcol = prmsp[prmspv + eptrs[psp + k]] % pdims;
                            if (erow < pcol)
                            {
                                while (i < nelem && longV[spb + i] / edims == erow)
                                {
                                    ++i;
                                }
                            }
                            else if (erow > pcol)
                            {
                                while (k < numpnz && prmsp[prmspv + eptrs[psp + k]] % pdims == pcol)
                                {
                                    ++k;
                                }
                            }
                            else
                            {
                                var bni = i++;
                                var bnk = k++;
                                while (i < nelem && longV[spb + i] / edims == erow) ++i;
                                while (k < numpnz && prmsp[prmspv + eptrs[psp + k]] % pdims == pcol) ++k;

                                var ncol = 0;
                                // ncol counts the matched pairs in this row; terms are appended
                                // continuously through nzzo for terms and nzo for code entries.
                                for (int ej = bni, pj = bnk; ej < i && pj < k;)
                                {
                                    var ecol = longV[spb + ej] % edims;
                                    var prow = prmsp[prmspv + eptrs[psp + pj]] / pdims;
                                    if (ecol < prow)
                                    {
                                        ++ej;
                                        continue;
                                    }
                                    if (ecol > prow)
                                    {
                                        ++pj;
                                        continue;
                                    }
                                    for (var j = intV[ptrb + ej]; j < intV[ptrb + ej + 1]; j++)
                                    {
                                        prsp[prsubjs + nzzo] = longV[idxb + j];
                                        prcof[prcofs + nzzo] = 0.0;
                                        // Code per term: CONST pushes E's coefficient, the optional
                                        // atoms run, ADD closes them, PARAMREF pushes the parameter
                                        // value, and MUL multiplies.
                                        pri[prcodes + nzo] = ExprCode.CONST;
                                        prcof[prccofs + nzo] = floatV[cofb + j];
                                        ++nzo;
                                        if (ncodeatom > 0)
                                        {
                                            for (var ncf = intV[codeptrb + j]; ncf < intV[codeptrb + j + 1]; ++ncf)
                                            {
                                                pri[prcodes + nzo] = intV[codeb + ncf];
                                                prcof[prccofs + nzo] = floatV[cofbs + ncf];
                                                ++nzo;
                                            }

                                            pri[prcodes + nzo] = (int)ExprOpCode.ADD;
                                            ++nzo;
                                        }

                                        pri[prcodes + nzo] = (int)ExprOpCode.PARAMREF;
                                        // PARAMREF's coefficient is the parameter index of the P
                                        // nonzero at sorted position pj, found through the
                                        // permutation psp.
                                        prcof[prccofs + nzo] = eptrs[prmiv + eptrs[psp + pj]];
                                        ++nzo;
                                        pri[prcodes + nzo] = ExprCode.MUL;
                                        ++nzo;
                                        pri[prcodeptrs + nzzo + 1] = nzo;
                                        ++nzzo;
                                    }
                                    ++ncol;
                                    ++ej;
                                    ++pj;
                                }

                                // Only rows with a match get a sparsity entry and a ptr boundary,
                                // mirroring the found test of the counting pass so that li ends
                                // equal to nel.
                                if (ncol > 0)
                                {
                                    prsp[prsps + li] = erow;
                                    pri[prtrs + li + 1] = nzzo;
                                    ++li;
                                }
                            }
                        }

                        // These checks require the write pass to reproduce exactly the element and
                        // term counts that sized the allocation.
                        if (nel > pri[prshp])
                            throw new UnexpectedError("Internal: Invalid shape");
                        if (li != nel)
                            throw new UnexpectedError("Internal: Invalid num elements");
                        if (nzzo != nzi)
                            throw new UnexpectedError("Internal: Invalid num nonzeros");
                    }

                    // Releases the temporary row-number block when the result was allocated dense.
                    if (!prhassp)
                        rs.Popi64(nel);
                    xs.Clear();
                }
                else
                {
                    // E is dense, so every position exists. A nonzero of P at row ro, column cf
                    // reads E's element at row cf, column ro, whose linear index is cf * edims +
                    // ro. For example, with edims 3, a P nonzero at row 2, column 1 reads E
                    // position 1*3+2 = 5.
                    var nze = 0;
                    var nel = 0;
                    var nli = 0;
                    var k = 0;
                    while (k < numpnz)
                    {
                        var cf = prmsp[prmspv + eptrs[psp + k]] % pdims;
                        var j = k++;
                        while (k < numpnz && prmsp[prmspv + eptrs[psp + k]] % pdims == cf) ++k;

                        for (; j < k; j++)
                        {
                            var ro = prmsp[prmspv + eptrs[psp + j]] / pdims;
                            var ix = cf * edims + ro;
                            var nelemi = intV[(int)(ptrb + ix + 1)] - intV[(int)(ptrb + ix)];
                            nli += nelemi;
                            nze += ncodeatom > 0 ? intV[codeptrb + intV[(int)(ptrb + ix + 1)]] - intV[codeptrb + intV[(int)(ptrb + ix)]] + nelemi * 4 : nelemi * 3;
                        }

                        // Each column of P holding a nonzero yields one output element, even when
                        // the E entries it reads have no terms.
                        nel++;
                    }

                    var nonfull = nel < edimf;
                    rs.Alloc_expr(1, nel, nli, nonfull, nze);

                    var prtrs = rs.Ptr_base;
                    var prsubjs = rs.Nidxs_base;
                    // Same rule as the sparse branch: a dense result writes its row numbers to a
                    // temporary block that is popped at the end.
                    var prsps = nonfull ? rs.Sp_base : rs.Alloci64(nel);
                    var prcofs = rs.Cof_base;
                    var prhassp = rs.Hassp;
                    var prshp = rs.Shape_base;
                    var prcodeptrs = rs.Codeptr_base;
                    var prcodes = rs.Code_base;
                    var prccofs = rs.Cconst_base;

                    var prsp = rs.I64;
                    var prcof = rs.F64;
                    var pri = rs.I32;

                    pri[prtrs] = 0;
                    if (nze > 0)
                    {
                        pri[prcodeptrs] = 0;
                    }

                    pri[prshp] = edimf;
                    var nzo = 0;
                    var nzi = 0;
                    var nzzo = 0;
                    // The write pass walks the column groups in the same order as the counting
                    // loop above.
                    k = 0;
                    while (k < numpnz)
                    {
                        var ci = prmsp[prmspv + eptrs[psp + k]] % pdims;
                        var j = k++;
                        while (k < numpnz && prmsp[prmspv + eptrs[psp + k]] % pdims == ci) ++k;

                        for (; j < k; j++)
                        {
                            var ro = prmsp[prmspv + eptrs[psp + j]] / pdims;
                            var ix = ci * edims + ro;
                            for (var j1 = intV[(int)(ptrb + ix)]; j1 < intV[(int)(ptrb + ix + 1)]; ++j1)
                            {
                                prsp[prsubjs + nzzo] = longV[idxb + j1];
                                prcof[prcofs + nzzo] = 0.0;
                                pri[prcodes + nzo] = ExprCode.CONST;
                                prcof[prccofs + nzo] = floatV[cofb + j1];
                                ++nzo;
                                if (ncodeatom > 0)
                                {
                                    for (var ncoff = intV[codeptrb + j1]; ncoff < intV[codeptrb + j1 + 1]; ++ncoff)
                                    {
                                        pri[prcodes + nzo] = intV[codeb + ncoff];
                                        prcof[prccofs + nzo] = floatV[cofbs + ncoff];
                                        ++nzo;
                                    }

                                    pri[prcodes + nzo] = (int)ExprOpCode.ADD;
                                    ++nzo;
                                }

                                pri[prcodes + nzo] = (int)ExprOpCode.PARAMREF;
                                prcof[prccofs + nzo] = eptrs[prmiv + eptrs[psp + j]];
                                ++nzo;
                                pri[prcodes + nzo] = ExprCode.MUL;
                                ++nzo;
                                pri[prcodeptrs + nzzo + 1] = nzo;
                                ++nzzo;
                            }
                        }

                        // Output element nzi is E's row ci, and its terms end at nzzo.
                        prsp[prsps + nzi] = ci;
                        pri[prtrs + nzi + 1] = nzzo;
                        nzi++;
                    }

                    // Verifies that the element and term counts of the write pass equal those used
                    // for the allocation.
                    if (nel > pri[prshp])
                        throw new UnexpectedError("Internal: Invalid shape");
                    if (nzi != nel)
                        throw new UnexpectedError("Internal: Invalid num elements");
                    if (nzzo != nli)
                        throw new UnexpectedError("Internal: Invalid num nonzeros");

                    if (!prhassp)
                        rs.Popi64(nel);
                    // Clears the scratch holding P's positions, indexes, the permutation and the
                    // bucket counters.
                    xs.Clear();
                }
            }

            public override string ToString()
            {
                return new Utils.StringBuffer().A("ExprMulParamDiagRight(").A(E.ToString()).A(",").A(P.ToString()).A(")").ToString();
            }
        }
    }
}
