/*
 * Builds the element-wise product of a parameter P and an expression E of the same shape. Each
 * output element is E's element at a position where P has a nonzero, with every term multiplied by
 * that parameter value. Eval evaluates E onto ws, copies P's nonzero positions and parameter
 * indexes into the scratch stack xs, and walks the positions present in both operands once to
 * count elements, terms and code entries, then again to write them into rs. Positions where P is
 * zero are dropped, so the result is stored sparse when fewer elements remain than the shape
 * holds.
 */
namespace evnerel
{
    namespace fusion
    {
        public sealed class ExprMulParamElem : BaseExpression
        {
            private Expression E;
            private Parameter P;

            /// <summary>
            /// The result takes E's shape, and P must match it in dimension count and in every
            /// extent.
            /// </summary>
            public ExprMulParamElem(Parameter p, Expression e) : base(e.GetShape())
            {
                P = p;
                E = e;
                if (p.GetND() != e.GetND())
                    throw new DimensionError("Mismatching operand dimensions");
                for (int d = 0, _end = p.GetND(); d < _end; ++d)
                    if (p.GetDim(d) != e.GetDim(d))
                        throw new DimensionError("Mismatching operand dimensions");
            }

            public override void Eval(WorkStack rs, WorkStack ws, WorkStack xs)
            {
                // E is evaluated onto ws and uses rs as its own work stack, before this method
                // writes anything to rs.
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
                var numpnz = P.GetNumNonzero();
                // P's nonzero positions go to xs.I64 and its parameter indexes to xs.I32, paired
                // by position.
                var prmspv = xs.Alloci64(numpnz);
                P.GetSp(xs.I64, prmspv);
                var prmiv = xs.Alloci32(P.GetNumNonzero());
                var prmi = xs.I32;
                P.GetAllIndexes(prmi, prmiv);
                var prmsp = xs.I64;

                // prnzacc counts terms, prnzdensity counts output elements and prnzdensityk counts
                // code entries.
                var prnzacc = 0;
                var prnzdensity = 0;
                var prnzdensityk = 0;
                // E is sparse: its ascending sparsity list is merged with P's ascending nonzero
                // positions, and each position present in both becomes one output element.
                if (hassp)
                {
                    int k = 0, j = 0;
                    while (k < nelem && j < numpnz)
                        if (longV[spb + k] < prmsp[prmspv + j])
                            k++;
                        else if (longV[spb + k] > prmsp[prmspv + j])
                        {
                            j++;
                        }
                        else
                        {
                            var nzi = intV[ptrb + k + 1] - intV[ptrb + k];
                            prnzacc += nzi;
                            // The cost is 3 codes per term, or the element's atom count plus 4 per
                            // term when code atoms exist.
                            prnzdensityk += ncodeatom > 0 ? intV[codeptrb + intV[ptrb + k + 1]] - intV[codeptrb + intV[ptrb + k]] + 4 * nzi : 3 * nzi;
                            prnzdensity++;
                            k++;
                            j++;
                        }
                }
                else
                {
                    // E is dense, so each of P's nonzeros yields an element, and its linear
                    // position indexes E's ptr array directly.
                    prnzdensity = numpnz;
                    for (var k = 0; k < numpnz; ++k)
                        prnzacc += intV[(int)(ptrb + prmsp[prmspv + k] + 1)] - intV[(int)(ptrb + prmsp[prmspv + k])];
                    if (ncodeatom > 0)
                    {
                        for (var k = 0; k < numpnz; ++k)
                            prnzdensityk += intV[codeptrb + intV[(int)(ptrb + prmsp[prmspv + k] + 1)]] - intV[codeptrb + intV[(int)(ptrb + prmsp[prmspv + k])]] + 4 * (intV[(int)(ptrb + prmsp[prmspv + k] + 1)] - intV[(int)(ptrb + prmsp[prmspv + k])]);
                    }
                    else
                    {
                        for (var k = 0; k < numpnz; ++k)
                            prnzdensityk += 3 * (intV[(int)(ptrb + prmsp[prmspv + k] + 1)] - intV[(int)(ptrb + prmsp[prmspv + k])]);
                    }
                }

                // pref is the total element count of the shape. For example, shape 2×3 gives 6, so
                // a P with 4 nonzeros over a dense E gives a sparse result of 4 elements.
                var pref = 1L;
                for (var i = 0; i < nd; ++i)
                    pref *= intV[shpb + i];

                var issparse = prnzdensity < pref;
                rs.Alloc_expr(nd, prnzdensity, prnzacc, issparse, prnzdensityk);
                var prptrb = rs.Ptr_base;
                var prsubjsb = rs.Nidxs_base;
                // A dense result still has its positions written, into a temporary block allocated
                // on rs and popped at the end.
                var prspb = issparse ? rs.Sp_base : rs.Alloci64(prnzdensity);
                var prcofsb = rs.Cof_base;
                var prhassp = rs.Hassp;
                var prshpb = rs.Shape_base;
                var prcodeptrb = rs.Codeptr_base;
                var prcodesb = rs.Code_base;
                var prccofsb = rs.Cconst_base;

                var prsp = rs.I64;
                var prcof = rs.F64;
                var pri = rs.I32;
                for (int k = 0, _end = nd; k < _end; ++k)
                    pri[prshpb + k] = intV[shpb + k];
                pri[prptrb + 0] = 0;

                if (prnzdensityk > 0)
                {
                    pri[prcodeptrb] = 0;
                }

                if (hassp)
                {
                    var nzij = 0;
                    var nzk = 0;
                    var nzi = 0;
                    int k2 = 0, j2 = 0;
                    while (k2 < nelem && j2 < numpnz)
                        if (longV[spb + k2] < prmsp[prmspv + j2])
                        {
                            k2++;
                        }
                        else if (longV[spb + k2] > prmsp[prmspv + j2])
                        {
                            j2++;
                        }
                        else
                        {
                            for (var k = intV[ptrb + k2]; k < intV[ptrb + k2 + 1]; ++k)
                            {
                                prsp[prsubjsb + nzij] = longV[idxb + k];
                                // The linear coefficient stays 0.0; the value is carried by the
                                // code CONST, optional atoms and ADD, PARAMREF, MUL.
                                prcof[prcofsb + nzij] = 0.0;
                                pri[prcodesb + nzk] = ExprCode.CONST;
                                prcof[prccofsb + nzk] = floatV[cofb + k];
                                ++nzk;
                                if (ncodeatom > 0)
                                {
                                    for (var ncf = intV[codeptrb + k]; ncf < intV[codeptrb + k + 1]; ++ncf)
                                    {
                                        pri[prcodesb + nzk] = intV[codeb + ncf];
                                        prcof[prccofsb + nzk] = floatV[cofbs + ncf];
                                        ++nzk;
                                    }

                                    pri[prcodesb + nzk] = (int)ExprOpCode.ADD;
                                    ++nzk;
                                }

                                pri[prcodesb + nzk] = (int)ExprOpCode.PARAMREF;
                                prcof[prccofsb + nzk] = prmi[prmiv + j2];
                                ++nzk;
                                pri[prcodesb + nzk] = ExprCode.MUL;
                                ++nzk;
                                pri[prcodeptrb + nzij + 1] = nzk;
                                ++nzij;
                            }

                            // The output element keeps E's linear position, and its ptr entry
                            // closes at the number of terms written so far.
                            prsp[prspb + nzi] = longV[spb + k2];
                            pri[prptrb + nzi + 1] = nzij;
                            ++nzi;
                            k2++;
                            j2++;
                        }

                    // Confirms that the write pass reproduced the three counts used to size the
                    // allocation.
                    if (nzi != prnzdensity)
                        throw new UnexpectedError("Internal: broken elmi");
                    if (nzij != prnzacc)
                        throw new UnexpectedError("Internal: broken nzi");
                    if (nzk != prnzdensityk)
                        throw new UnexpectedError("Internal: broken codei");
                }
                else
                {
                    var nzk = 0;
                    var nzij = 0;
                    for (var k = 0; k < numpnz; ++k)
                    {
                        int j;
                        var rc = prmsp[prmspv + k];
                        for (j = intV[(int)(ptrb + rc)]; j < intV[(int)(ptrb + rc + 1)]; ++j)
                        {
                            prsp[prsubjsb + nzij] = longV[idxb + j];
                            prcof[prcofsb + nzij] = 0.0;
                            pri[prcodesb + nzk] = ExprCode.CONST;
                            prcof[prccofsb + nzk] = floatV[cofb + j];
                            ++nzk;
                            if (ncodeatom > 0)
                            {
                                for (var ncf = intV[codeptrb + j]; ncf < intV[codeptrb + j + 1]; ++ncf)
                                {
                                    pri[prcodesb + nzk] = intV[codeb + ncf];
                                    prcof[prccofsb + nzk] = floatV[cofbs + ncf];
                                    ++nzk;
                                }

                                pri[prcodesb + nzk] = (int)ExprOpCode.ADD;
                                ++nzk;
                            }

                            pri[prcodesb + nzk] = (int)ExprOpCode.PARAMREF;
                            prcof[prccofsb + nzk] = prmi[prmiv + k];
                            ++nzk;
                            pri[prcodesb + nzk] = ExprCode.MUL;
                            ++nzk;
                            pri[prcodeptrb + nzij + 1] = nzk;
                            ++nzij;
                        }

                        // In the dense branch, output element k is P's k-th nonzero at linear
                        // position rc.
                        prsp[prspb + k] = rc;
                        pri[prptrb + k + 1] = nzij;
                    }

                    // This branch checks only the code count.
                    if (prnzdensityk != nzk)
                        throw new UnexpectedError("Internal! Invalid code list result");
                }

                // Releases the temporary position block when the result was allocated dense, then
                // clears the scratch.
                if (!prhassp)
                    rs.Popi64(prnzdensity);
                xs.Clear();
            }

            public override string ToString()
            {
                return new Utils.StringBuffer().A("ExprMulParamElem(").A(P.ToString()).A(",").A(E.ToString()).A(")").ToString();
            }
        }
    }
}
