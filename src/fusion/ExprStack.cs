/*
 * Builds two composite expressions that evaluate on a triple of WorkStacks: ExprStack joins
 * several expressions along one dimension, or stacks them along a new trailing one, and ExprInner
 * reduces one expression to a scalar weighted sum of selected elements. Each Eval evaluates its
 * operands into ws, passing rs as their scratch, pops their headers, and writes exactly one new
 * expression onto rs, with xs holding temporary buffers. Results are laid out as per-element
 * ranges in ptr over nonzero arrays of variable indices (nidxs) and coefficients (cof), plus
 * optional sparsity indices (sp) and optional code atoms (code, codeptr, cconst). Shapes are
 * validated when an object is constructed, and ExprStack checks the evaluated shapes again before
 * copying.
 */
using System.Linq;

namespace evnerel.fusion { 
/// <summary>
/// Joins Exprs along Dim; when Dim equals the operands' number of dimensions, they are stacked
/// along a new last dimension of length Exprs.Length.
/// </summary>
public sealed class ExprStack : BaseExpression {
  /// <summary>
  /// Index of the dimension to join along; the value equal to the operands' dimension count selects
  /// a new trailing dimension.
  /// </summary>
  private int Dim;
  private Expression[] Exprs;
  /// <summary>
  /// Getshape runs in the base initializer, so an empty or mismatching list throws before any field
  /// is set; Exprs receives a new array, so later changes to the caller's array do not reach it.
  /// </summary>
  public ExprStack(Expression[] exprs,int dim) : base(Getshape(exprs,dim)) {Exprs = new System.Collections.Generic.List<Expression>(exprs).ToArray(); Dim = dim;}
  /// <summary>
  /// Dense results are copied block by block in output order; sparse results are either appended
  /// whole (Dim 0) or given computed output indices and radix-sorted.
  /// </summary>
  public override void  Eval(WorkStack rs,WorkStack ws,WorkStack xs) {
    int n = Exprs.Length;
    // A single operand is evaluated straight into rs; Getshape also returns its shape unchanged in
    // that case, so no dimension is added even when Dim equals its dimension count.
    if (n == 1) {{
            Exprs[0].Eval(rs,ws,xs);
          }} else {{
            { int _tmp1 = 0; int _tmp0 = n; for (; _tmp1 < _tmp0; ++_tmp1) { Exprs[n - _tmp1 - 1].Eval(ws,rs,xs); } }
            // Operands were evaluated last to first, so the pops below yield them in index order
            // 0..n-1; these arrays keep each operand's header fields, indexed by operand.
            int[] numd = new int[n];
            int[] shpbase = new int[n];
            int[] numelem = new int[n];
            int[] numnz = new int[n];
            int[] ncode = new int[n];
            int[] hassp = new int[n];
            int[] ptrbase = new int[n];
            int[] nidxbase = new int[n];
            int[] codebase = new int[n];
            int[] cofbase = new int[n];
            int[] spbase = new int[n];
            int[] cconstbase = new int[n];
            int[] cptrbase = new int[n];
            { int _tmp3 = 0; int _tmp2 = n; for (; _tmp3 < _tmp2; ++_tmp3) { ws.Pop_expr();
            numd[_tmp3] = ws.Nd;
            shpbase[_tmp3] = ws.Shape_base;
            numelem[_tmp3] = ws.Nelem;
            numnz[_tmp3] = ws.Nnz;
            ncode[_tmp3] = ws.Ncodeatom;
            hassp[_tmp3] = ws.Hassp ? 1 : 0;
            ptrbase[_tmp3] = ws.Ptr_base;
            spbase[_tmp3] = ws.Sp_base;
            nidxbase[_tmp3] = ws.Nidxs_base;
            cofbase[_tmp3] = ws.Cof_base;
            codebase[_tmp3] = ws.Code_base;
            cptrbase[_tmp3] = ws.Codeptr_base;
            cconstbase[_tmp3] = ws.Cconst_base; } }
            // All operands live in ws's arrays, so the recorded bases index directly into these
            // three arrays.
            int[] I32 = ws.I32;
            long[] I64 = ws.I64;
            double[] F64 = ws.F64;
            int nd = numd[0];
            int shapebase = shpbase[0];
            // alldense stays true only when no operand carries sparsity indices, that is, every
            // operand stores each element of its shape.
            bool alldense = hassp[0] == 0;
            bool mismatch = false;
            { int _4 = 1; int _3 = n; for (; _4 < _3; ++_4) { mismatch = mismatch || (Dim != _4 && numd[_4] != nd);
            // Sizes before and after Dim must equal operand 0's; the size along Dim itself may
            // differ.
            if (!mismatch) {{
                        { int _6 = 0; int _5 = Dim; for (; _6 < _5; ++_6) { mismatch = mismatch || I32[shapebase + _6] != I32[shpbase[_4] + _6]; } }
                      }}
            if (!mismatch) {{
                        { int _8 = Dim + 1; int _7 = nd; for (; _8 < _7; ++_8) { mismatch = mismatch || I32[shapebase + _8] != I32[shpbase[_4] + _8]; } }
                      }}
            alldense = alldense && hassp[_4] == 0; } }
            if (mismatch) {{
                            throw new DimensionError("Mismatching expression dimensions");
                          }}
            // sz is the result's length along Dim: the sum of the operand sizes there, or the
            // operand count for a new dimension. For example, shapes [2,3] and [2,1] with Dim 1
            // give 4.
            int sz = 0;
            if (Dim < nd) {{
                        { int _10 = 0; int _9 = n; for (; _10 < _9; ++_10) { sz += I32[shpbase[_10] + Dim]; } }
                      }} else {{
                        sz = n;
                      }}
            // Joining along an existing dimension keeps nd, while a new dimension adds one; the
            // result must match the shape Getshape computed at construction.
            int rnd = (Dim < nd ? nd : nd + 1);
            if (rnd != GetND()) {{
                            throw new UnexpectedError("Internal: Mismatching dimensions");
                          }}
            // Once any operand has code atoms, every nonzero of the result needs a code range.
            // Operands with code contribute their own atom count, and the others contribute one
            // CONST atom per nonzero, so codelength stays 0 when no operand has code.
            bool longcodelist = false;
            int codelength = 0;
            int numxnz = 0;
            int nelem = 0;
            { int _12 = 0; int _11 = n; for (; _12 < _11; ++_12) { longcodelist = longcodelist || ncode[_12] > 0; } }
            { int _14 = 0; int _13 = n; for (; _14 < _13; ++_14) { numxnz += numnz[_14]; } }
            { int _16 = 0; int _15 = n; for (; _16 < _15; ++_16) { nelem += numelem[_16]; } }
            if (longcodelist) {{
                                { int _18 = 0; int _17 = n; for (; _18 < _17; ++_18) { codelength += (ncode[_18] > 0 ? ncode[_18] : numnz[_18]); } }
                              }}
            // slicesize is the product of the sizes before Dim, and sizeafterins is the product of
            // those after it. An operand's element index splits as (before, along, after) using
            // these as block sizes.
            int slicesize = 1;
            { int _20 = 0; int _19 = Dim; for (; _20 < _19; ++_20) { slicesize *= I32[shapebase + _20]; } }
            bool insert = Dim < nd;
            // concatdim holds each operand's extent along Dim, or 1 each for a new dimension;
            // concatoffs is its starting position in the result. For example, [3,1] gives offsets
            // [0,3] and a totalconcatsize of 4.
            int[] concatdim = (insert ? System.Linq.Enumerable.Range(0, n).Select(_1 => I32[shpbase[_1] + Dim]).ToArray() : System.Linq.Enumerable.Range(0, n).Select(_1 => 1).ToArray());
            int[] concatoffs = new int[n];
            { concatoffs[0] = 0;
            { int _22 = 1; int _21 = n; for (; _22 < _21; ++_22) { concatoffs[_22] = concatoffs[_22 - 1] + concatdim[_22 - 1]; } } }
            int totalconcatsize = 0;
            { int _24 = 0; int _23 = n; for (; _24 < _23; ++_24) { totalconcatsize += concatdim[_24]; } }
            int sizeafterins = 1;
            { int _26 = Dim + 1; int _25 = nd; for (; _26 < _25; ++_26) { sizeafterins *= I32[shapebase + _26]; } }
            // With all operands dense, the result is dense too and is written in output order: for
            // each leading block, each operand in turn contributes its concatdim*sizeafterins
            // consecutive elements.
            if (alldense) {{
                            // The result needs no sparsity indices here, so the sparsity flag is
                            // false.
                            rs.Alloc_expr(rnd,nelem,numxnz,false,codelength);
                            int ptr_base_out = rs.Ptr_base;
                            int shp_base_out = rs.Shape_base;
                            int nidxs_base_out = rs.Nidxs_base;
                            int cof_base_out = rs.Cof_base;
                            int code_base_out = rs.Code_base;
                            int codeptr_base_out = rs.Codeptr_base;
                            int cconst_base_out = rs.Cconst_base;
                            int[] I32_out = rs.I32;
                            long[] I64_out = rs.I64;
                            double[] F64_out = rs.F64;
                            int indxs = codelength > 0 ? xs.Alloci32(nelem + 1) : -9999;
                            int[] xI32 = xs.I32;
                            { int _28 = 0; int _27 = nd; for (; _28 < _27; ++_28) { I32_out[shp_base_out + _28] = I32[shapebase + _28]; } }
                            // Operand 0's shape is copied and its Dim entry replaced by sz; for a
                            // new dimension this writes index nd, the extra last entry.
                            I32_out[shp_base_out + Dim] = sz;
                            int _cnt = 0;
                            int _codeptr = 0;
                            int _slicecnt = 0;
                            // ptr and codeptr are prefix arrays starting at 0; each later entry is
                            // written right after its element or nonzero is filled.
                            I32_out[ptr_base_out + 0] = 0;
                            if (longcodelist) {{
                              I32_out[codeptr_base_out + 0] = 0;
                            }}
                            { int _29 = 0; int _30 = slicesize; for (; _29 < _30; ++_29) {
                        { int _32 = 0; int _31 = n; for (; _32 < _31; ++_32) {
                            { int _33 = 0; int _34 = concatdim[_32]; for (; _33 < _34; ++_33) {
                            { int _35 = 0; int _36 = sizeafterins; for (; _35 < _36; ++_35) {
                            // Linear index of the element inside operand _32. For example, with
                            // concatdim 3 and sizeafterins 1, block 1 at position 2 gives
                            // 1*3*1+2*1+0 = 5.
                            int _ielin = (_29) * (concatdim[_32]) * (sizeafterins) + (_33) * (sizeafterins) + (_35);
                            { int _38 = I32[ptrbase[_32] + _ielin]; int _37 = I32[ptrbase[_32] + _ielin + 1]; for (; _38 < _37; ++_38) {
                            I64_out[nidxs_base_out + _cnt] = I64[nidxbase[_32] + _38];
                            F64_out[cof_base_out + _cnt] = F64[cofbase[_32] + _38];
                            if (ncode[_32] > 0) {{
                              { int _40 = I32[cptrbase[_32] + _38]; int _39 = I32[cptrbase[_32] + _38 + 1]; for (; _40 < _39; ++_40) {
                                I32_out[code_base_out + _codeptr] = I32[codebase[_32] + _40];
                                F64_out[cconst_base_out + _codeptr] = F64[cconstbase[_32] + _40];
                                _codeptr++;
                              }}
                              I32_out[codeptr_base_out + _cnt + 1] = _codeptr;
                            }} else if (longcodelist) {
                              // A placeholder single CONST atom with value 0.0 gives this nonzero
                              // its own code range, so codeptr keeps one entry per nonzero.
                              I32_out[code_base_out + _codeptr] = ExprCode.CONST;
                              F64_out[cconst_base_out + _codeptr] = 0.0;
                              _codeptr++;
                              I32_out[codeptr_base_out + _cnt + 1] = _codeptr;
                            }
                            _cnt++;
                          } }
                          // _slicecnt counts output elements rather than leading blocks, so ptr
                          // gets one entry per element.
                          I32_out[ptr_base_out + _slicecnt + 1] = _cnt;
                          _slicecnt++;
                        } }
                      } }
                      } }
                      } }
                      }} else {{
                            // alloclength is the full size of the result shape. sortneeded is true
                            // when the operands together hold fewer elements than that, in which
                            // case the result keeps sparsity indices.
                            int alloclength = 1;
                            { int _42 = 0; int _41 = Dim; for (; _42 < _41; ++_42) { alloclength *= I32[shapebase + _42]; } }
                            alloclength *= totalconcatsize;
                            { int _42 = Dim + 1; int _41 = nd; for (; _42 < _41; ++_42) { alloclength *= I32[shapebase + _42]; } }
                            bool sortneeded = nelem < alloclength;
                            rs.Alloc_expr(rnd,nelem,numxnz,sortneeded,codelength);
                            int ptr_base_out = rs.Ptr_base;
                            int nidxs_base_out = rs.Nidxs_base;
                            // A dense result has no sparsity field, but the code below still
                            // writes indices, so a temporary I64 block of nelem entries is taken
                            // from rs and released at the end.
                            int sp_base_out = (sortneeded ? rs.Sp_base : rs.Alloci64(nelem));
                            int cof_base_out = rs.Cof_base;
                            int code_base_out = rs.Code_base;
                            int codeptr_base_out = rs.Codeptr_base;
                            int cconst_base_out = rs.Cconst_base;
                            int shp_base_out = rs.Shape_base;
                            { int _44 = 0; int _43 = nd; for (; _44 < _43; ++_44) { rs.I32[shp_base_out + _44] = I32[shapebase + _44]; } }
                            rs.I32[shp_base_out + Dim] = sz;
                            int[] I32_out = rs.I32;
                            long[] I64_out = rs.I64;
                            double[] F64_out = rs.F64;
                            // When joining along dimension 0, appending whole operands one after
                            // another already gives ascending row-major indices, so no sort is
                            // done.
                            if (Dim == 0) {{
                        int _ptridx = 0;
                        int _idxidx = 0;
                        int _sliceidx = 0;
                        // _slicebegin is the current operand's linear offset in the result, the
                        // sum of the full sizes of the earlier operands.
                        long _slicebegin = 0;
                        I32_out[ptr_base_out + 0] = 0;
                        if (codelength > 0) {{
                          I32_out[codeptr_base_out + 0] = 0;
                        }}
                        { int _46 = 0; int _45 = n; for (; _46 < _45; ++_46) {
                            { int _48 = 0; int _47 = numelem[_46]; for (; _48 < _47; ++_48) {
                              { int _50 = I32[ptrbase[_46] + _48]; int _49 = I32[ptrbase[_46] + _48 + 1]; for (; _50 < _49; ++_50) {
                                I64_out[nidxs_base_out + _idxidx] = I64[nidxbase[_46] + _50];
                                F64_out[cof_base_out + _idxidx] = F64[cofbase[_46] + _50];
                                if (ncode[_46] > 0) {{
                                  { int _52 = I32[cptrbase[_46] + _50]; int _51 = I32[cptrbase[_46] + _50 + 1]; for (; _52 < _51; ++_52) {
                                    I32_out[code_base_out + _ptridx] = I32[codebase[_46] + _52];
                                    F64_out[cconst_base_out + _ptridx] = F64[cconstbase[_46] + _52];
                                    _ptridx++;
                                  }}
                                  I32_out[codeptr_base_out + _idxidx + 1] = _ptridx;
                                }} else {{ if (codelength > 0) {{
                                            I32_out[code_base_out + _ptridx] = ExprCode.CONST;
                                            F64_out[cconst_base_out + _ptridx] = 0.0;
                                            _ptridx++;
                                            I32_out[codeptr_base_out + _idxidx + 1] = _ptridx;
                                          }}
                                }}
                                _idxidx++;
                              } }
                              I32_out[ptr_base_out + _sliceidx + 1] = _idxidx;
                              // A sparse operand maps its own sparsity index and a dense one maps
                              // its element position. For example, after an operand of shape
                              // [2,3], the next operand's index 1 becomes 7.
                              if (hassp[_46] != 0) {{
                                I64_out[sp_base_out + _sliceidx] = _slicebegin + I64[spbase[_46] + _48];
                              }} else {{
                                I64_out[sp_base_out + _sliceidx] = _slicebegin + _48;
                              }}
                               _sliceidx++;
                            } }
                            {
                        { long _d_ = 1;
                        { int _54 = 0; int _53 = nd; for (; _54 < _53; ++_54) { _d_ *= I32[shpbase[_46] + _54]; } }
                        // Adds this operand's full size, the product of all its dimensions; for
                        // scalars (nd 0) the product is 1, so each scalar takes one slot.
                        _slicebegin += _d_;
                      }}
                        } }
                      }} else {{
                        // Joining along any later dimension interleaves the operands, so each
                        // element's output index is computed and all elements are sorted by it.
                        // maxdim sizes the counting array for the widest result dimension.
                        int maxdim = 0;
                        { int _56 = 0; int _55 = rnd; for (; _56 < _55; ++_56) { if (maxdim < I32_out[shp_base_out + _56]) {{
                                                              maxdim = I32_out[shp_base_out + _56];
                                                            }}
                        } }
                        // Scratch on xs, one entry per element in arrival order: output index
                        // (ixbase0), source operand (ixbase1) and element within it (ixbase2).
                        // ixbase3 and ixbase4 are alternating permutation buffers.
                        int ixbase0 = xs.Alloci64(nelem);
                        int ixbase1 = xs.Alloci32(nelem);
                        int ixbase2 = xs.Alloci32(nelem);
                        int ixbase3 = xs.Alloci32(nelem);
                        int ixbase4 = xs.Alloci32(nelem);
                        int cntbase = xs.Alloci32(maxdim + 1);
                        int[] xI32 = xs.I32;
                        long[] xI64 = xs.I64;
                        int cnt = 0;
                        { int _58 = 0; int _57 = n; for (; _58 < _57; ++_58) {
                            int d = concatdim[_58];
                            int nextconcatsize = d * sizeafterins;
                            int nextdimsize = sizeafterins;
                            if (hassp[_58] != 0) {{
                              { int _60 = 0; int _59 = numelem[_58]; for (; _60 < _59; ++_60) {
                              // spptr splits into the block before Dim, the position along Dim and
                              // the position after it; the output index places the position along
                              // Dim at concatoffs inside totalconcatsize. For example, with shapes
                              // [2,3] and [2,1] and Dim 1, operand 1's index 1 gives (1*4+0+3)*1+0
                              // = 7, element (1,3) of [2,4].
                              long spptr = I64[spbase[_58] + _60];
                              long ibeforeins = spptr / nextconcatsize;
                              long iins = (spptr / nextdimsize) % d;
                              long iafterins = spptr % sizeafterins;
                              long ixorder = ((ibeforeins * totalconcatsize + iins + concatoffs[_58]) * sizeafterins + iafterins);
                              xI64[ixbase0+cnt] = ixorder;
                              xI32[ixbase1+cnt] = _58;
                              xI32[ixbase2+cnt] = _60;
                              cnt++;
                            } }
                            }} else {{
                              { int _62 = 0; int _61 = numelem[_58]; for (; _62 < _61; ++_62) {
                              // Same mapping as for sparse operands, with the element position
                              // standing in for the sparsity index.
                              long ibeforeins = (long) _62 / nextconcatsize;
                              long iins = ((long) _62 / nextdimsize) % d;
                              long iafterins = (long) _62 % sizeafterins;
                              long ixorder = ((ibeforeins * totalconcatsize + iins + concatoffs[_58]) * sizeafterins + iafterins);
                              xI64[ixbase0+cnt] = ixorder;
                              xI32[ixbase1+cnt] = _58;
                              xI32[ixbase2+cnt] = _62;
                              cnt++;
                            } }
                            }}
                      } }
                        // Row-major strides of the result shape; the digit of an index x in
                        // dimension r is (x / ostrides[r]) % size of r.
                        long[] ostrides = new long[rnd];
                        ostrides[rnd - 1] = 1;
                        { int _64 = 1; int _63 = rnd; for (; _64 < _63; ++_64) {
                            ostrides[rnd - _64 - 1] = ostrides[rnd - _64] * I32_out[shp_base_out + rnd - _64];
                      } }
                        { int _66 = 0; int _65 = nelem; for (; _66 < _65; ++_66) { xI32[ixbase3 + _66] = _66; } }
                        { int _68 = 0; int _67 = rnd; for (; _68 < _67; ++_68) {
                            // LSD radix sort: a stable counting sort for each dimension, last
                            // dimension first, so after every pass ixbase3 lists elements by
                            // ascending output index.
                            int r = rnd - _68 - 1;
                            int dim = I32_out[shp_base_out + r];
                            { int _70 = 0; int _69 = dim + 1; for (; _70 < _69; ++_70) {
                                // cnt[k+1] counts digit k; the prefix sum below turns cnt[k] into
                                // the first free slot for digit k.
                                xI32[cntbase + _70] = 0;
                            } }
                            { int _72 = 0; int _71 = nelem; for (; _72 < _71; ++_72) {
                              int elem = xI32[ixbase3 + _72];
                              long ediv = (xI64[ixbase0 + elem] / ostrides[r]) % dim;
                              xI32[((int)(cntbase + ediv + 1))] = xI32[((int)(cntbase + ediv + 1))] + 1;
                            } }
                            { int _74 = 0; int _73 = dim; for (; _74 < _73; ++_74) {
                              xI32[cntbase + _74 + 1] += xI32[cntbase + _74];
                            } }
                            { int _76 = 0; int _75 = nelem; for (; _76 < _75; ++_76) {
                              int elem = xI32[ixbase3 + _76];
                              long ediv = (xI64[ixbase0 + elem] / ostrides[r]) % dim;
                              // Scatters into ixbase4 in the current order, so equal digits keep
                              // their previous relative order and the sort stays stable.
                              xI32[((ixbase4 + xI32[((int)(cntbase + ediv))]))] = elem;
                              xI32[((int)(cntbase + ediv))] = xI32[((int)(cntbase + ediv))] + 1;
                            } }
                            // The swap keeps ixbase3 pointing at the latest order for the next
                            // pass and for the copy below.
                            int temp = ixbase3;
                            ixbase3 = ixbase4;
                            ixbase4 = temp;
                      } }
                        // Copies in sorted order: element _78 of the result takes its source
                        // element's nonzeros, and its computed output index becomes its sparsity
                        // index.
                        int nidxptr = 0;
                        int cptr = 0;
                        I32_out[ptr_base_out + 0] = 0;
                        if (codelength > 0) {{
                          I32_out[codeptr_base_out + 0] = 0;
                        }}
                        { int _78 = 0; int _77 = nelem; for (; _78 < _77; ++_78) {
                            int elem = xI32[ixbase3 + _78];
                            int nex = xI32[ixbase1 + elem];
                            int nexi = xI32[ixbase2 + elem];
                            { int _80 = I32[ptrbase[nex] + nexi]; int _79 = I32[ptrbase[nex] + nexi + 1]; for (; _80 < _79; ++_80) {
                              I64_out[nidxs_base_out + nidxptr] = I64[nidxbase[nex] + _80];
                              F64_out[cof_base_out + nidxptr] = F64[cofbase[nex] + _80];
                              if (ncode[nex] > 0) {{
                                { int _82 = I32[cptrbase[nex] + _80]; int _81 = I32[cptrbase[nex] + _80 + 1]; for (; _82 < _81; ++_82) {
                                  I32_out[code_base_out + cptr] = I32[codebase[nex] + _82];
                                  F64_out[cconst_base_out + cptr] = F64[cconstbase[nex] + _82];
                                  cptr++;
                                }}
                                I32_out[codeptr_base_out + nidxptr + 1] = cptr;
                              }} else {{
                                if (codelength > 0) {{
                                  I32_out[code_base_out + cptr] = ExprCode.CONST;
                                  F64_out[cconst_base_out + cptr] = 0.0;
                                  cptr++;
                                  I32_out[codeptr_base_out + nidxptr + 1] = cptr;
                                }}
                              }}
                              nidxptr++;
                            } }
                            I32_out[ptr_base_out + _78 + 1] = nidxptr;
                            I64_out[sp_base_out + _78] = xI64[ixbase0 + elem];
                      } }
                      }}
                      // Release the scratch sparsity block taken for sp_base_out when the result is dense.
                      if (!sortneeded) {{
                        rs.Popi64(nelem);
                      }}
            }}
          }}
  }
  /// <summary>
  /// Throws LengthError on an empty list and DimensionError when the lengths differ or any size
  /// outside dim differs from the first shape's; otherwise it returns the joined shape.
  /// </summary>
  private static int[] Getshape(Expression[] es,int dim) {
    if (es.Length == 0) {{
                        throw new LengthError("Cannot stack empty list");
                      }}
    // A single expression's shape is returned unchanged, even when dim equals its length, which
    // matches the n == 1 shortcut in Eval.
    if (es.Length == 1) {{
                        return es[0].GetShape();
                      }} else {{
                        int[][] fshapes = es.Select(_1 => _1.GetShape()).ToArray();
                        int[] shp0 = fshapes[0];
                        int nd = shp0.Length;
                        { int _84 = 1; int _83 = fshapes.Length; for (; _84 < _83; ++_84) {
                            if (nd != fshapes[_84].Length) {{
                                throw new DimensionError("Mismatching expression dimensions");
                              }}
                            { int _86 = 0; int _85 = dim; for (; _86 < _85; ++_86) {
                              if (shp0[_86] != fshapes[_84][_86]) {{
                                throw new DimensionError("mismatching expression dimensions");
                              }}
                        } }
                            { int _88 = dim + 1; int _87 = nd; for (; _88 < _87; ++_88) {
                              if (shp0[_88] != fshapes[_84][_88]) {{
                                throw new DimensionError("mismatching expression dimensions");
                              }}
                        } }
                      } }
                        // A dim equal to nd appends a dimension of length fshapes.Length; for
                        // example, two [2,3] shapes give [2,3,2].
                        if (dim == nd) {{
                            int[] shpcat = new int[nd + 1];
                            { int _90 = 0; int _89 = nd; for (; _90 < _89; ++_90) {
                              shpcat[_90] = shp0[_90];
                        } }
                          shpcat[nd] = fshapes.Length;
                          return shpcat;
                        }} else {{
                            // shp refers to the array returned by the first expression's GetShape
                            // and is updated in place to the summed size along dim; for example,
                            // [2,3] and [2,1] at dim 1 give [2,4].
                            int[] shp = shp0;
                            { int _92 = 1; int _91 = fshapes.Length; for (; _92 < _91; ++_92) {
                              shp[dim] += fshapes[_92][dim];
                            }}
                          return shp;
                        }}
                      }}
  }
  public override string ToString() {
    // Renders as ExprStack(dim=D,[e0,e1,...]); Exprs has at least one entry because the
    // constructor rejects empty lists.
    evnerel.fusion.Utils.StringBuffer res = new evnerel.fusion.Utils.StringBuffer().A("ExprStack(dim=").A(Dim).A(",[").A(Exprs[0].ToString()); { int _94 = 1; int _93 = Exprs.Length; for (; _94 < _93; ++_94) { res.A(",").A(Exprs[_94].ToString()); } }
    res.A("])");
    return res.ToString();
  }
}
} 
namespace evnerel.fusion { 
/// <summary>
/// Scalar expression: each element of Expr selected by Vsub contributes all its terms, scaled by
/// the paired coefficient in Vcof.
/// </summary>
public sealed class ExprInner : BaseExpression {
  private double[] Vcof;
  /// <summary>
  /// Linear row-major element indices into Expr, strictly increasing and paired one-to-one with
  /// Vcof.
  /// </summary>
  private long[] Vsub;
  private Expression Expr;
  /// <summary>
  /// Rejects unequal lengths, subscripts that are not strictly increasing (duplicates included),
  /// and subscripts outside [0, size of Expr's shape). Because the ordering error is thrown first,
  /// checking only the first and last subscript covers the whole range.
  /// </summary>
  public ExprInner(Expression expr3,long[] vsub3,double[] vcof3) : base(new int[0]) {
    this.Expr = expr3;
    Vsub = vsub3;
    Vcof = vcof3;
    if (vsub3.Length != vcof3.Length) {throw new LengthError("Mismatching lengths of vcof and vsub"); }
    int[] shp = expr3.GetShape();
    long size = Set.Size(shp);
    bool nonmono = false;
    bool oorange = false;
    { int _96 = 1; int _95 = vsub3.Length; for (; _96 < _95; ++_96) {
      if (!(vsub3[_96] > vsub3[_96 - 1])) {{ nonmono = true; }}
    } }
    if (vsub3.Length != 0) {{
                          if (vsub3[0] < 0 || vsub3[vsub3.Length - 1] >= size) {{ oorange = true; }}
                        }}
    if (nonmono) {{ throw new IndexError("Unordered coefficcient subscripts"); }}
    if (oorange) {{ throw new IndexError("Coefficient subscript out of bounds"); }}
  }
  /// <summary>
  /// Dense coefficient vector with subscripts 0..n-1. The chained constructor runs first, so for a
  /// 1-D expression shorter than vcof2 its out-of-bounds IndexError comes before this
  /// DimensionError.
  /// </summary>
  public ExprInner(Expression expr2,double[] vcof2) : this(expr2,Range(vcof2.Length),vcof2) {
    int[] eshp = expr2.GetShape();
    if (eshp.Length != 1 || eshp[0] != vcof2.Length) {{ throw new DimensionError("Mismatching dimensions of operands"); }}
  }
  /// <summary>
  /// Each row of vsub1 is a multi-index, which Convert turns into one linear index before the main
  /// constructor validates it.
  /// </summary>
  public ExprInner(Expression expr1,int[,] vsub1,double[] vcof1) : this(expr1,Convert(expr1.GetShape(),vsub1),vcof1) { }
  /// <summary>
  /// Works in two passes over the selected elements: it counts their nonzeros and code atoms,
  /// allocates a 0-dimensional result with one element, then copies every selected nonzero with its
  /// coefficient scaled by Vcof.
  /// </summary>
  public override void  Eval(WorkStack rs,WorkStack ws,WorkStack xs) {
    this.Expr.Eval(ws,rs,xs);
    ws.Pop_expr();
    int nd = ws.Nd;
    int numelem = ws.Nelem;
    int ncode = ws.Ncodeatom;
    bool hassp = ws.Hassp;
    int shpidx = ws.Shape_base;
    int ptridx = ws.Ptr_base;
    int nidxidx = ws.Nidxs_base;
    int spidx = ws.Sp_base;
    int cofidx = ws.Cof_base;
    int codeidx = ws.Code_base;
    int cptridx = ws.Codeptr_base;
    int cconstidx = ws.Cconst_base;
    int[] I32 = ws.I32;
    long[] I64 = ws.I64;
    double[] F64 = ws.F64;
    int nz = 0;
    int nc = 0;
    // First pass counts the nonzeros and code atoms of the selected elements, so the result can be
    // allocated with its exact size.
    if (hassp) {{
                    // Merge join of two ascending sequences, Expr's sparsity indices and Vsub;
                    // only indices present in both contribute. For example, sparsity [0,3,4] and
                    // Vsub [1,3] match only 3.
                    int _a = 0;
                    int _b = 0;
                    while (_b < Vsub.Length && _a < numelem) {
                      if (I64[spidx + _a] < Vsub[_b]) {
                        _a++;
                      } else if (I64[spidx + _a] > Vsub[_b]) {
                        _b++;
                      } else {
                        nz += I32[ptridx + _a + 1] - I32[ptridx + _a];
                        // Code atoms of all nonzeros of element _a, read from codeptr at the
                        // element's first and past-last nonzero.
                        if (ncode > 0) nc += I32[cptridx + I32[ptridx + _a + 1]] - I32[cptridx + I32[ptridx + _a]];
                        _b++;
                        _a++;
                      }
                    }
                  }} else {{
                    { int _102 = 0; int _101 = Vsub.Length; for (; _102 < _101; ++_102) {
                        // A dense Expr stores every element, so each subscript indexes ptr
                        // directly.
                        nz += I32[((int)(ptridx + Vsub[_102] + 1))] - I32[((int)(ptridx + Vsub[_102]))];
                        if (ncode > 0) nc += I32[cptridx + I32[(int)(ptridx + Vsub[_102] + 1)]] - I32[cptridx + I32[(int)(ptridx + Vsub[_102])]];
                  }}
                  }}
    // Each nonzero's copied code gains two more atoms, CONST and MUL, which is where the 2 * nz
    // comes from.
    int codelength = ncode > 0 ? nc + 2 * nz : 0;
    // Zero dimensions and one element holding all nz terms; equal variable indices from different
    // elements are written as separate terms.
    rs.Alloc_expr(0,1,nz,false,codelength);
    int ptridx_out = rs.Ptr_base;
    int nidxidx_out = rs.Nidxs_base;
    int cofidx_out = rs.Cof_base;
    int codeidx_out = rs.Code_base;
    int cptridx_out = rs.Codeptr_base;
    int cconstidx_out = rs.Cconst_base;
    int[] I32_out = rs.I32;
    long[] I64_out = rs.I64;
    double[] F64_out = rs.F64;
    I32_out[ptridx_out + 0] = 0;
    // The single element spans all nz nonzeros.
    I32_out[ptridx_out + 1] = nz;
    if (codelength > 0) {{
                    I32_out[cptridx_out + 0] = 0;
                  }}
    int _nz = 0;
    int _j = 0;
    if (hassp) {{
                    int _a = 0;
                    int _b = 0;
                    while (_b < Vsub.Length && _a < numelem) {
                    if (I64[spidx + _a] < Vsub[_b]) {
                    _a++;
                  } else if (I64[spidx + _a] > Vsub[_b]) {
                    _b++;
                  } else {
                    int p0 = I32[ptridx + _a];
                    int p1 = I32[ptridx + _a + 1];
                    { int _106 = p0; int _105 = p1; for (; _106 < _105; ++_106) {
                      I64_out[nidxidx_out + _j] = I64[nidxidx + _106];
                      // The term's coefficient is the matched Vcof entry times its own
                      // coefficient; for example, Vcof 5 and a coefficient of 2 give 10.
                      F64_out[cofidx_out + _j] = Vcof[_b] * F64[cofidx + _106];
                      if (codelength > 0) {{
                        { int _108 = I32[cptridx + _106]; int _107 = I32[cptridx + _106 + 1]; for (; _108 < _107; ++_108) {
                          I32_out[codeidx_out + _nz] = I32[codeidx + _108];
                          F64_out[cconstidx_out + _nz] = F64[cconstidx + _108];
                          _nz++;
                        }}
                        // Each term's code is extended by CONST carrying Vcof, followed by
                        // MUL.
                        I32_out[codeidx_out + _nz] = ExprCode.CONST;
                        F64_out[cconstidx_out + _nz] = Vcof[_b];
                        _nz++;
                        I32_out[codeidx_out + _nz] = ExprCode.MUL;
                        _nz++;
                        I32_out[cptridx_out + _j + 1] = _nz;
                      }}
                      _j++;
                  } }
                  _b++;
                  _a++;
                  } } }} else {{
                    { int _110 = 0; int _109 = Vsub.Length; for (; _110 < _109; ++_110) {
                      int p0 = I32[((int)(ptridx + Vsub[_110]))];
                      int p1 = I32[((int)(ptridx + Vsub[_110] + 1))];
                      { int _112 = p0; int _111 = p1; for (; _112 < _111; ++_112) {
                        I64_out[nidxidx_out + _j] = I64[nidxidx + _112];
                        F64_out[cofidx_out + _j] = Vcof[_110] * F64[cofidx + _112];
                        if (codelength > 0) {{
                          { int _114 = I32[cptridx + _112]; int _113 = I32[cptridx + _112 + 1]; for (; _114 < _113; ++_114) {
                            I32_out[codeidx_out + _nz] = I32[codeidx + _114];
                            F64_out[cconstidx_out + _nz] = F64[cconstidx + _114];
                            _nz++;
                          }}
                          // Same two-atom extension as in the sparse branch; the codeptr entry
                          // after each term points just past its MUL.
                          I32_out[codeidx_out + _nz] = ExprCode.CONST;
                          F64_out[cconstidx_out + _nz] = Vcof[_110];
                          _nz++;
                          I32_out[codeidx_out + _nz] = ExprCode.MUL;
                          _nz++;
                          I32_out[cptridx_out + _j + 1] = _nz;
                        }}
                        _j++;
                    } }
                  } }
                  }}
  }
  /// <summary>
  /// Subscripts 0..n-1 as longs, used by the dense-vector constructor.
  /// </summary>
  private static long[] Range(int n) { return System.Linq.Enumerable.Range(0, n).Select(_96 => (long)_96).ToArray(); }
  /// <summary>
  /// Turns multi-indices into row-major linear indices, with dims holding the strides. For example,
  /// shape [2,3] gives strides [3,1], and the row (1,2) maps to 1*3+2*1 = 5.
  /// </summary>
  private static long[] Convert(int[] shape,int[,] vsub) {
    int nd = shape.Length;
    long[] dims = new long[nd];
    dims[nd - 1] = 1;
    { int _116 = 1; int _115 = nd; for (; _116 < _115; ++_116) {
      dims[nd - _116 - 1] = dims[nd - _116] * shape[nd - _116];
    } }
    long[] res = new long[vsub.GetLength(0)];
    { int _118 = 0; int _117 = vsub.GetLength(0); for (; _118 < _117; ++_118) {
      { int _120 = 0; int _119 = nd; for (; _120 < _119; ++_120) {
        res[_118] += dims[_120] * vsub[_118,_120];
      } }
    } }
    return res;
  }
  public override string ToString() {
    return "ExprInner()";
  }
}
} 
