/*
 * Builds a scalar expression equal to the dot product of a parameter P and an expression E of the
 * same shape. Eval evaluates E onto ws, copies P's nonzero positions and parameter indexes into
 * the scratch stack xs, and walks the positions where both operands are present twice. The first
 * pass counts terms and code entries so rs can be allocated exactly. The second pass writes each
 * term with a zero linear coefficient and a code list that multiplies E's coefficient, plus any
 * code atoms, by the parameter value. Both passes must visit the same positions in the same order,
 * and the closing checks enforce this.
 */
namespace evnerel
{
    namespace fusion
    {
        public sealed class ExprDotParam : BaseExpression
        {
            private Expression E;
            private Parameter P;

            /// <summary>
            /// The result shape is empty, so the result is a scalar. P and E must have the same
            /// number of dimensions and equal extents in each, otherwise a DimensionError is
            /// thrown.
            /// </summary>
            public ExprDotParam(Parameter p, Expression e) : base(new int[0])
            {
                P = p;
                E = e;
                if (p.GetND() != e.GetND())
                    throw new DimensionError("Mismatching operand dimensions");
                for (int d = 0, _end = p.GetND(); d < _end; ++d)
                    if (p.GetDim(d) != e.GetDim(d))
                        throw new DimensionError("Mismatching operand dimensions");
            }

            /// <summary>
            /// rs receives the result, ws is where E is evaluated, and xs holds scratch data that
            /// is cleared before returning.
            /// </summary>
            public override void Eval(WorkStack rs, WorkStack ws, WorkStack xs)
            {
                // E is evaluated onto ws and uses rs as its own work stack; this method only
                // writes rs after E has finished.
                E.Eval(ws, rs, xs);
                ws.Pop_expr();
                var intV = ws.I32;
                var longV = ws.I64;
                var floatV = ws.F64;
                var nelem = ws.Nelem;
                var hassp = ws.Hassp;
                var ptrb = ws.Ptr_base;
                var ncodeatom = ws.Ncodeatom;
                var spb = ws.Sp_base;
                var idxb = ws.Nidxs_base;
                var cofb = ws.Cof_base;
                var cofbs = ws.Cconst_base;
                var codeptrb = ws.Codeptr_base;
                var codeb = ws.Code_base;
                var numpnz = P.GetNumNonzero();
                // P's nonzero linear positions go to xs.I64 at prmspv and its parameter indexes to
                // xs.I32 at prmiv, numpnz of each; the code pairs them by position, so entry j of
                // one belongs with entry j of the other.
                var prmspv = xs.Alloci64(numpnz);
                P.GetSp(xs.I64, prmspv);
                var prmiv = xs.Alloci32(P.GetNumNonzero());
                var prmi = xs.I32;
                P.GetAllIndexes(prmi, prmiv);
                var prmsp = xs.I64;
                // nzacc counts the output terms and nzdensityk the output code entries; together
                // they size the single result element.
                var nzacc = 0;
                var nzdensityk = 0;
                // E is sparse: its sparsity list is merged with P's nonzero positions by advancing
                // whichever is behind, so only positions present in both contribute. The merge
                // relies on both lists being ascending.
                if (hassp)
                {
                    int kj = 0,
                        j = 0;
                    while (kj < nelem && j < numpnz)
                        if (longV[spb + kj] < prmsp[prmspv + j])
                            kj++;
                        else if (longV[spb + kj] > prmsp[prmspv + j])
                        {
                            j++;
                        }
                        else
                        {
                            var nzi = intV[ptrb + kj + 1] - intV[ptrb + kj];
                            nzacc += nzi;
                            // Without atoms a term costs 3 codes. With atoms it also carries its
                            // atoms and an ADD. For example, an element with 2 terms holding 5
                            // atoms between them costs 5 + 4*2 = 13.
                            nzdensityk += ncodeatom > 0 ? intV[codeptrb + intV[ptrb + kj + 1]] - intV[codeptrb + intV[ptrb + kj]] + 4 * nzi : 3 * nzi;
                            kj++;
                            j++;
                        }
                }
                else
                {
                    // E is dense, so every position exists and P's linear position indexes E's ptr
                    // array directly.
                    for (int k = 0, _end = numpnz; k < _end; ++k)
                        nzacc += intV[(int)(ptrb + prmsp[prmspv + k] + 1)] - intV[(int)(ptrb + prmsp[prmspv + k])];
                    if (ncodeatom > 0)
                        for (var k = 0; k < numpnz; ++k)
                            nzdensityk += intV[codeptrb + intV[(int)(ptrb + prmsp[prmspv + k] + 1)]] - intV[codeptrb + intV[(int)(ptrb + prmsp[prmspv + k])]] + 4 * (intV[(int)(ptrb + prmsp[prmspv + k] + 1)] - intV[(int)(ptrb + prmsp[prmspv + k])]);
                    else
                        for (var k = 0; k < numpnz; ++k)
                            nzdensityk += 3 * (intV[(int)(ptrb + prmsp[prmspv + k] + 1)] - intV[(int)(ptrb + prmsp[prmspv + k])]);
                }

                // Result layout: 0 dimensions, 1 element, nzacc terms, not sparse, nzdensityk code
                // entries.
                rs.Alloc_expr(0, 1, nzacc, false, nzdensityk);
                var prptrb = rs.Ptr_base;
                var prsubjsb = rs.Nidxs_base;
                var prcofsb = rs.Cof_base;
                var prcodeptrb = rs.Codeptr_base;
                var prcodesb = rs.Code_base;
                var prccofsb = rs.Cconst_base;
                var prsp = rs.I64;
                var prcof = rs.F64;
                var pri = rs.I32;
                pri[prptrb] = 0;
                // The single element spans all nzacc terms.
                pri[prptrb + 1] = nzacc;
                // codeptr[0] is written only when code storage exists; with no matched terms
                // nothing else is written either.
                if (nzdensityk > 0)
                {
                    pri[prcodeptrb] = 0;
                }

                // The write pass repeats the counting merge exactly, so terms appear in the order
                // they were counted.
                if (hassp)
                {
                    var nzi = 0;
                    var nzij = 0;
                    int k = 0,
                        j = 0;
                    while (k < nelem && j < numpnz)
                        if (longV[spb + k] < prmsp[prmspv + j])
                        {
                            k++;
                        }
                        else if (longV[spb + k] > prmsp[prmspv + j])
                        {
                            j++;
                        }
                        else
                        {
                            for (var k2 = intV[ptrb + k]; k2 < intV[ptrb + k + 1]; ++k2)
                            {
                                prsp[prsubjsb + nzij] = longV[idxb + k2];
                                // The linear coefficient stays 0.0, and the term's value comes
                                // entirely from its code list.
                                prcof[prcofsb + nzij] = 0.0;
                                pri[prcodesb + nzi] = ExprCode.CONST;
                                prcof[prccofsb + nzi] = floatV[cofb + k2];
                                ++nzi;
                                if (ncodeatom > 0)
                                {
                                    for (var ncf = intV[codeptrb + k2]; ncf < intV[codeptrb + k2 + 1]; ++ncf)
                                    {
                                        pri[prcodesb + nzi] = intV[codeb + ncf];
                                        prcof[prccofsb + nzi] = floatV[cofbs + ncf];
                                        ++nzi;
                                    }

                                    pri[prcodesb + nzi] = (int)ExprOpCode.ADD;
                                    ++nzi;
                                }

                                pri[prcodesb + nzi] = (int)ExprOpCode.PARAMREF;
                                // j is the position in P's nonzero list, and the parameter index
                                // at j is stored as the coefficient for PARAMREF.
                                prcof[prccofsb + nzi] = prmi[prmiv + j];
                                ++nzi;
                                pri[prcodesb + nzi] = ExprCode.MUL;
                                ++nzi;
                                // codeptr works as a running end index: entry nzij+1 holds where
                                // the code of term nzij ends.
                                pri[prcodeptrb + nzij + 1] = nzi;
                                ++nzij;
                            }

                            k++;
                            j++;
                        }

                    // Verifies that the write pass produced exactly the term and code counts used
                    // for the allocation.
                    if (nzij != nzacc)
                        throw new UnexpectedError("Internal: broken nzi");
                    if (nzi != nzdensityk)
                        throw new UnexpectedError("Internal: broken codei");
                }
                else
                {
                    var nzi = 0;
                    var nzij = 0;
                    for (var k = 0; k < numpnz; ++k)
                    {
                        int j;
                        var rc = prmsp[prmspv + k];
                        for (j = intV[(int)(ptrb + rc)]; j < intV[(int)(ptrb + rc + 1)]; ++j)
                        {
                            prsp[prsubjsb + nzij] = longV[idxb + j];
                            prcof[prcofsb + nzij] = 0.0;
                            pri[prcodesb + nzi] = ExprCode.CONST;
                            prcof[prccofsb + nzi] = floatV[cofb + j];
                            ++nzi;
                            if (ncodeatom > 0)
                            {
                                for (var ncf = intV[codeptrb + j]; ncf < intV[codeptrb + j + 1]; ++ncf)
                                {
                                    pri[prcodesb + nzi] = intV[codeb + ncf];
                                    prcof[prccofsb + nzi] = floatV[cofbs + ncf];
                                    ++nzi;
                                }

                                pri[prcodesb + nzi] = (int)ExprOpCode.ADD;
                                ++nzi;
                            }

                            pri[prcodesb + nzi] = (int)ExprOpCode.PARAMREF;
                            // In the dense branch, k walks P's nonzero list directly, so it is
                            // also the index into the parameter indexes.
                            prcof[prccofsb + nzi] = prmi[prmiv + k];
                            ++nzi;
                            pri[prcodesb + nzi] = ExprCode.MUL;
                            ++nzi;
                            pri[prcodeptrb + nzij + 1] = nzi;
                            ++nzij;
                        }
                    }

                    if (nzij != nzacc)
                        throw new UnexpectedError("Internal: invalid nzi");
                    if (nzi != nzdensityk)
                        throw new UnexpectedError("Internal: invalid codei");
                }

                // Releases P's sparsity and index scratch, so xs is empty again for the caller.
                xs.Clear();
            }

            public override string ToString()
            {
                return new Utils.StringBuffer().A("ExprDotParam(").A(P.ToString()).A(",").A(E.ToString()).A(")").ToString();
            }
        }
    }
}
