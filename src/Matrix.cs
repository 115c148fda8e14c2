/*
 * Abstract matrix holding its row count Dimi and column count Dimj, with static factories that
 * build DenseMatrix or SparseMatrix instances. The diagonal, block and index-based builders work
 * out (row, column, value) triplets and pass them to the SparseMatrix constructor. Block builders
 * take each part's triplets from GetDataAsTriplets and shift them by the sizes of the parts before
 * it.
 */
using evnerel.fusion.Utils;
using System;

namespace evnerel {
namespace fusion {
/// <summary>
/// Class **Matrix** an immutable representation of a matrix.
/// </summary>
public abstract class Matrix {
  protected internal int Dimj;
  protected internal int Dimi;

  /// <summary>
  /// Gets the value of the entry `(i, j)`.
  /// </summary>
  /// <param name="i">Row index `i`</param>
  /// <param name="j">Column index `j`</param>
  /// <returns>Value of the entry.</returns>
  public abstract double Get(int i, int j);

  /// <summary>
  /// Tells whether the matrix has a sparse representation.
  /// </summary>
  public abstract bool IsSparse();

  /// <summary>
  /// Transforms the data to an array.
  /// </summary>
  public abstract double[] GetDataAsArray();

  /// <summary>
  /// Transforms the data to triplet form.
  /// </summary>
  /// <param name="subi">Row indices of the non-zeros.</param>
  /// <param name="subj">Column indices of the non-zeros.</param>
  /// <param name="val">Values of the non-zeros.</param>
  public abstract void GetDataAsTriplets(int[] subi, int[] subj, double[] val);

  /// <summary>
  /// Matrix transposition.
  /// </summary>
  /// <returns>Matrix transpose.</returns>
  public abstract Matrix Transpose();

  /// <summary>
  /// The number of non-zeros.
  /// </summary>
  /// <returns>The number of non-zeros.</returns>
  public abstract long NumNonzeros();

  /// <summary>
  /// Negative sizes throw DimensionError; zero rows or columns are accepted.
  /// </summary>
  protected internal Matrix(int di, int dj) {
    if (di < 0 || dj < 0)
      throw new DimensionError("Invalid dimensions");
    Dimi = di;
    Dimj = dj;
  }

  public override string ToString() { return ""; }

  /// <summary>
  /// Swaps Dimi and Dimj in place without touching any stored entries.
  /// </summary>
  protected internal virtual void SwitchDims() {
    int tmp = Dimi;
    Dimi = Dimj;
    Dimj = tmp;
  }

  /// <summary>
  /// Repeats the same matrix num times along the diagonal; three copies of a 2x2 matrix give a 6x6
  /// result.
  /// </summary>
  public static Matrix Diag(int num, Matrix mv) {
    Matrix[] res = new Matrix[num];
    for (int i = 0; i < num; ++i)
      res[i] = mv;
    return Matrix.Diag(res);
  }

  /// <summary>
  /// Block-diagonal join: each block's triplets are shifted by the summed rows and columns of the
  /// blocks before it. For blocks 2x3 then 1x1, the second block's entry (0,0) lands at (2,3) and
  /// the result is 3x4.
  /// </summary>
  public static Matrix Diag(Matrix[] md) {
    // Count non-zeros
    long nnz = 0;
    int dimi = 0, dimj = 0;
    for (int i = 0; i < md.Length; ++i) {
      dimi += md[i].Dimi;
      dimj += md[i].Dimj;
      nnz += md[i].NumNonzeros();
    }

    // Make data sparse
    int[] subi = new int[nnz];
    int[] subj = new int[nnz];
    double[] val = new double[nnz];
    int i_ofs = 0;
    int j_ofs = 0;
    long nzofs = 0;
    for (int k = 0; k < md.Length; ++k) {
      long mdk_nnz = md[k].NumNonzeros();

      double[] dvalk = new double[mdk_nnz];
      int[] spari = new int[mdk_nnz];
      int[] sparj = new int[mdk_nnz];
      md[k].GetDataAsTriplets(spari, sparj, dvalk);

      Tools.Arraycopy(dvalk, 0, val, nzofs, mdk_nnz);
      for (long s = 0; s < mdk_nnz; ++s) {
        subi[(int)(nzofs + s)] = spari[s] + i_ofs;
        subj[(int)(nzofs + s)] = sparj[s] + j_ofs;
      }
      nzofs += mdk_nnz;
      i_ofs += md[k].Dimi;
      j_ofs += md[k].Dimj;
    }
    return new SparseMatrix(dimi, dimj, subi, subj, val);
  }

  /// <summary>
  /// k must lie strictly between -n and n; the vector has n - |k| copies of val, so the result
  /// stays n x n. For n = 4 and k = 1 it holds 3 values. Any other k, including ±n, throws.
  /// </summary>
  public static Matrix Antidiag(int n, double val, int k) {

    if (k < n && k >= 0)
      return Antidiag(Tools.Makevector(val, n - k), k);
    else if (k > -n && k < 0)
      return Antidiag(Tools.Makevector(val, n + k), k);
    throw new DimensionError("Diagonal index out of bounds");
  }
  public static Matrix Antidiag(int n, double val) {
    return Antidiag(Tools.Makevector(val, n), 0);
  }
  /// <summary>
  /// Same bounds as Antidiag: n = 4 and k = -2 gives two copies of val in a 4x4 matrix.
  /// </summary>
  public static Matrix Diag(int n, double val, int k) {
    if (k < n && k >= 0)
      return Diag(Tools.Makevector(val, n - k), k);
    else if (k > -n && k < 0)
      return Diag(Tools.Makevector(val, n + k), k);
    throw new DimensionError("Diagonal index out of bounds");
  }

  public static Matrix Diag(int n, double val) {
    return Diag(Tools.Makevector(val, n), 0);
  }

  /// <summary>
  /// The result is square with side d.Length + |k|, and columns run backwards. For d of length 3
  /// and k = 1 the side is 4, and the column indices are 3, 2, 1, paired with rows starting at 1.
  /// For k = -1 the columns are 2, 1, 0, with rows starting at 0.
  /// </summary>
  public static Matrix Antidiag(double[] d, int k) {
    int ak = (k > 0) ? k : -k;
    int lda = (d.Length + ak);
    int ld = d.Length;
    if (k >= 0) {
      int[] subj_u = new int[ld];
      for (int i = 0; i < ld; ++i)
        subj_u[i] = ld + k - 1 - i;
      return new SparseMatrix(lda, lda, Tools.Range(k, ld + k), subj_u, d);
    }
    int[] subj_l = new int[ld];
    for (int i = 0; i < ld; ++i)
      subj_l[i] = ld - 1 - i;
    return new SparseMatrix(lda, lda, Tools.Range(0, ld), subj_l, d);
  }

  public static Matrix Antidiag(double[] d) { return Antidiag(d, 0); }

  /// <summary>
  /// For k &gt;= 0 the column indices start at k, placing d above the main diagonal. For k &lt; 0
  /// the row indices start at |k| instead. With d of length 2 and k = -1, the matrix is 3x3 with
  /// rows from 1 and columns from 0.
  /// </summary>
  public static Matrix Diag(double[] d, int k) {
    int ak = (k > 0) ? k : -k;
    int lda = (d.Length + ak);
    int ld = d.Length;
    if (k >= 0)                         // Upper diagonal
      return new SparseMatrix(lda, lda, Tools.Range(0, ld), Tools.Range(ak, ld + ak), d);
    else                                       // Lower diagonal
      return new SparseMatrix(lda, lda, Tools.Range(ak, ld + ak), Tools.Range(0, ld), d);
  }

  public static Matrix Diag(double[] d) {
    return Diag(d, 0);
  }

  public static Matrix Ones(int n, int m) {
    return Dense(n, m, 1);
  }

  public static Matrix Eye(int n) {
    double[] tmp = new double[n];
    for (int i = 0; i < n; ++i)
      tmp[i] = 1.0;
    return Diag(tmp);
  }

  public static Matrix Dense(Matrix other) {
    return new DenseMatrix(other);
  }
  public static Matrix Dense(int dimi, int dimj, double value) {
    return new DenseMatrix(dimi, dimj, value);
  }

  public static Matrix Dense(int dimi, int dimj, double[] data) {
    return new DenseMatrix(dimi, dimj, data);
  }

  public static Matrix Dense(double[,] data) {

    return new DenseMatrix(data);
  }

  /// <summary>
  /// Copies any matrix into triplet form, with the arrays sized by its NumNonzeros.
  /// </summary>
  public static Matrix Sparse(Matrix mx) {
    int[] subi = new int[mx.NumNonzeros()];
    int[] subj = new int[mx.NumNonzeros()];
    double[] val = new double[mx.NumNonzeros()];
    mx.GetDataAsTriplets(subi, subj, val);
    return new SparseMatrix(mx.NumRows(), mx.NumColumns(), subi, subj, val);
  }

  /// <summary>
  /// First pass: each block row's height and each block column's width come from its non-null
  /// blocks, and a mismatch throws SparseFormatError. A value of 0 means not yet set, so a row or
  /// column holding only nulls keeps size 0.
  /// </summary>
  public static Matrix Sparse(Matrix[][] blocks) {

    int block_rows = blocks.Length;
    int block_cols = blocks[0].Length;

    int[] block_dimi = new int[block_rows];
    int[] block_dimj = new int[block_cols];

    long cnt = 0;

    for (int ii = 0; ii < block_rows; ++ii)
      for (int ij = 0; ij < block_cols; ++ij) {
        Matrix curr_block = blocks[ii][ij];
        if (curr_block != null) {
          if (block_dimj[ij] == 0)
            block_dimj[ij] = curr_block.Dimj;
          else if (block_dimj[ij] != curr_block.Dimj) {
            throw new SparseFormatError(
               "Sparse matrix construction blocks are not aligned");
          }

          if (block_dimi[ii] == 0)
            block_dimi[ii] = curr_block.Dimi;
          else if (block_dimi[ii] != curr_block.Dimi) {
            throw new SparseFormatError(
              "Sparse matrix construction blocks are not aligned");
          }

          cnt += curr_block.NumNonzeros();
        }
      }
    double[] val = new double[cnt];
    int[] subi = new int[cnt];
    int[] subj = new int[cnt];

    int curr_nz = 0, i_ofs = 0;
    for (int bi = 0; bi < block_rows; ++bi) {
      // Per block column, the read position inside that block's storage. It is reset for each
      // block row, so the blocks are consumed row by row.
      int[] j_ofs = new int[block_cols];

      for (int ri = 0; ri < block_dimi[bi]; ++ri) {
        int block_j_ofs = 0;
        for (int bj = 0; bj < block_cols; ++bj) {
          Matrix curr_block = blocks[bi][bj];
          if (curr_block != null) {
            {
              // A dense block emits all Dimj stored values for the current row, reading Data
              // consecutively.
              if (curr_block is DenseMatrix) {
                DenseMatrix bm = (DenseMatrix)curr_block;
                int j_ofs_loc = j_ofs[bj];

                for (int j = 0; j < bm.Dimj; ++j) {
                  val[curr_nz] = bm.Data[j_ofs_loc];
                  subi[curr_nz] = i_ofs + ri;
                  subj[curr_nz] = block_j_ofs + j;
                  j_ofs_loc++;
                  curr_nz++;
                }
                j_ofs[bj] = j_ofs_loc;
              } else if (curr_block is SparseMatrix) {
                // Order-preserving-sparse gives O(d) element reconstruction
                SparseMatrix bm = (SparseMatrix)curr_block;
                int j_ofs_loc = j_ofs[bj];
                // Reads only while Subi equals the current row, so a sparse block's triplets must
                // be grouped by ascending row. Otherwise later entries are never reached.
                for (; j_ofs_loc < bm.Nnz && bm.Subi[j_ofs_loc] == ri; ++j_ofs_loc) {
                  val[curr_nz] = bm.Val[j_ofs_loc];
                  subj[curr_nz] = bm.Subj[j_ofs_loc] + block_j_ofs;
                  subi[curr_nz] = i_ofs + ri;
                  curr_nz++;
                }
                j_ofs[bj] = j_ofs_loc;
              } else {
                throw new MatrixError("Unknown matrix type.");
              }

            }
          } else {
            // Nothing to do (zero block)
          }
          // Advances even past null blocks, so later blocks in the row keep their column offset.
          block_j_ofs += block_dimj[bj];
        }

      }
      i_ofs += block_dimi[bi];
    }

    int mtx_dimi = 0, mtx_dimj = 0;
    for (int bi = 0; bi < block_rows; ++bi)
      mtx_dimi += block_dimi[bi];
    for (int bj = 0; bj < block_cols; ++bj)
      mtx_dimj += block_dimj[bj];

    return new SparseMatrix(mtx_dimi, mtx_dimj, subi, subj, val);
  }

  /// <summary>
  /// Stores every entry, zeros included: a 2x3 array yields six triplets.
  /// </summary>
  public static Matrix Sparse(double[,] data) {
    int rn = data.GetLength(0);
    int cn = data.GetLength(1);

    long nnz = rn * cn;

    int cnt = 0;
    int[] subi = new int[nnz];
    int[] subj = new int[nnz];
    double[] val = new double[nnz];

    for (int i = 0; i < rn; ++i)
      for (int j = 0; j < cn; ++j) {
        subi[cnt] = i;
        subj[cnt] = j;
        val[cnt] = data[i, j];
        ++cnt;
      }

    return new SparseMatrix(rn, cn, subi, subj, val);
  }


  /// <summary>
  /// An nrow x ncol matrix with no stored entries.
  /// </summary>
  public static Matrix Sparse(int nrow, int ncol) {
    return new SparseMatrix(nrow, ncol, new int[0], new int[0], new double[0], 0);
  }

  /// <summary>
  /// Every position gets the same value. The count comes from subi, or from subj when subi is null,
  /// and is 0 when both are null.
  /// </summary>
  public static Matrix Sparse(int nrow, int ncol, int[] subi, int[] subj, double val) {
    int num = 0;
    if (subi != null)
      num = subi.Length;
    else {
      if (subj != null)
        num = subj.Length;
    }
    return Sparse(nrow, ncol, subi, subj, Tools.Makevector(val, num));
  }
  /// <summary>
  /// The size is inferred as the largest index plus one, over the shorter of the two arrays. For
  /// subi {0,2} and subj {1,0} the result is 3x2, and empty arrays still give 1x1.
  /// </summary>
  public static Matrix Sparse(int[] subi, int[] subj, double val) {
    int ncol = 0;
    int nrow = 0;
    int aind = subi.Length;
    if (aind > subj.Length) aind = subj.Length;
    else {}

    for (int i = 0, n = aind; i < n; ++i) {
      if (nrow < subi[i]) nrow = subi[i];
      else {}
      if (ncol < subj[i]) ncol = subj[i];
      else {}
    }

    return Matrix.Sparse(nrow + 1, ncol + 1, subi, subj, val);
  }

  public static Matrix Sparse(int[] subi, int[] subj, double[] val) {
    int ncol = 0;
    int nrow = 0;
    int aind = subi.Length;
    if (aind > subj.Length) aind = subj.Length;
    else {}

    // The values array also limits how many positions are scanned for the inferred size.
    if (aind > val.Length) aind = val.Length;
    else {}

    for (int i = 0, n = aind; i < n; ++i) {
      if (nrow < subi[i]) nrow = subi[i];
      else {}
      if (ncol < subj[i]) ncol = subj[i];
      else {}
    }

    return Matrix.Sparse(nrow + 1, ncol + 1, subi, subj, val);
  }

  /// <summary>
  /// Null arrays are treated as empty, and the three lengths must match or SparseFormatError is
  /// thrown.
  /// </summary>
  public static Matrix Sparse(int nrow, int ncol, int[] subi, int[] subj, double[] val) {
    double[] val_c = (val != null) ? val : new double[0];
    int[] subj_c = (subj != null) ? subj : new int[0];
    int[] subi_c = (subi != null) ? subi : new int[0];

    long anz = subi_c.Length;
    if (subj_c.Length != anz || val_c.Length != anz)
      throw new SparseFormatError(
        "Arrays defining sparse data have different lengths");
    return new SparseMatrix(nrow, ncol, subi_c, subj_c, val_c, anz);
  }

    public virtual int NumColumns() {
      return this.Dimj;
    }

    public virtual int NumRows() {
      return this.Dimi;
    }
  } // class Matrix
 } // namespace fusion
} // namespace evnerel
