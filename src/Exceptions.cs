using System;

namespace evnerel {
namespace fusion {

public class UnimplementedError: System.Exception {

  public UnimplementedError(string msg) : base(msg) { }
}

public class FatalError: System.Exception {
  public FatalError(string msg) : base(msg) { }
}

/// <summary>
/// Wraps a checked FusionException as an unchecked failure, keeping its text as the message.
/// </summary>
public class UnexpectedError : System.Exception {
  public UnexpectedError(FusionException e) : base(e.ToString()) { }
  public UnexpectedError(string msg) : base(msg) { }
}

/// <summary>
/// Exception :class:`SparseFormatError`
///
/// Used when trying to create a sparse matrix using misaligned data.
/// </summary>
public class SparseFormatError : FusionRuntimeException {
  public SparseFormatError(string msg) : base(msg) { }
}

/// <summary>
/// Exception :class:`SolutionError`
///
/// Used when a requested solution is invalid or undefined.
/// </summary>
public class SolutionError : FusionException {
  public SolutionError() : base("Solution is invalid or undefined") { }
  public SolutionError(string msg) : base(msg) { }
}

/// <summary>
/// Exception :class:`SliceError`
///
/// Used when a range or set is invalid.
/// </summary>
public class SliceError : FusionRuntimeException {
  public SliceError() : base("Invalid slice range") { }
  public SliceError(string msg) : base(msg) { }
}

/// <summary>
/// Exception :class:`UpdateError`
///
/// Thrown when an item cannot be updated.
/// </summary>
public class UpdateError : FusionRuntimeException {
  public UpdateError() : base("Cannot update parameterized item") { }
  public UpdateError(string msg) : base(msg) { }
}

/// <summary>
/// Exception :class:`SetDefinitionError`
///
/// Used when constructing a set.
/// </summary>
public class SetDefinitionError : FusionRuntimeException {
  public SetDefinitionError(string msg) : base(msg) { }
}

/// <summary>
/// Exception :class:`OptimizeError`
///
/// Used when solving a problem fails.
/// </summary>
public class OptimizeError : FusionRuntimeException {
  public OptimizeError(string msg) : base(msg) { }
}

/// <summary>
/// Exception :class:`NameError`
///
/// Trying to insert conflicting items.
/// </summary>
public class NameError : FusionRuntimeException {
  public NameError(string msg) : base(msg) { }
}

/// <summary>
/// Exception :class:`DeletionError`
///
/// Thrown when deleting an item that does not exist or cannot be deleted.
/// </summary>
public class DeletionError : FusionRuntimeException {
  public DeletionError(string msg) : base(msg) { }
}

/// <summary>
/// Exception :class:`ModelError`
///
/// Model is not valid for the instance.
/// </summary>
public class ModelError : FusionRuntimeException {
  public ModelError(string msg) : base(msg) { }
}

/// <summary>
/// Exception :class:`MatrixError`
///
/// Used when constructing or using an invalid matrix.
/// </summary>
public class MatrixError : FusionRuntimeException {
  public MatrixError(string msg) : base(msg) { }
}

/// <summary>
/// Exception :class:`DimensionError`
///
/// Used when constructing or using an invalid shape.
/// </summary>
public class DimensionError : FusionRuntimeException {
  public DimensionError(string msg) : base(msg) { }
}

/// <summary>
/// Exception `LengthError`
///
/// Thrown when a list-like object gets shorter or longer than an expected
/// value.
/// </summary>
public class LengthError : FusionRuntimeException {
  public LengthError(string msg) : base(msg) { }
}

/// <summary>
/// Exception :class:`RangeError`
///
/// Similar to an IndexError, but thrown when a range has invalid bounds.
/// </summary>
public class RangeError : FusionRuntimeException {
  public RangeError(string msg) : base(msg) { }
}

/// <summary>
/// Exception :class:`IndexError`
///
/// Used when accessing an item by an index that is out of bounds.
/// </summary>
public class IndexError : FusionRuntimeException {
  public IndexError(string msg) : base(msg) { }
}

/// <summary>
/// Exception :class:`DomainError`
///
/// Models an attempt to create a variable or constraint in a wrong domain.
/// </summary>
public class DomainError : FusionRuntimeException {
  public DomainError(string msg) : base(msg) { }
}

/// <summary>
/// Exception :class:`ValueConversionError`
///
/// Thrown when a value cannot be converted.
/// </summary>
public class ValueConversionError : FusionRuntimeException {
  public ValueConversionError(string msg) : base(msg) { }
}

/// <summary>
/// Exception :class:`ParameterError`
///
/// Models an incorrectly specified parameter.
/// </summary>
public class ParameterError : FusionRuntimeException {
  public ParameterError(string msg) : base(msg) { }
}

/// <summary>
/// Exception :class:`ExpressionError`
///
/// Used when constructing or modifying an expression.
/// </summary>
public class ExpressionError : FusionRuntimeException {
  public ExpressionError(string msg) : base(msg) { }
}

/// <summary>
/// Exception :class:`IOError`
///
/// Errors related to file/stream reading and writing.
/// </summary>
public class IOError : FusionRuntimeException {
  public IOError(string msg) : base(msg) { }
}

/// <summary>
/// Base of the runtime-side errors. ToString returns only the message, without the type name or
/// stack trace.
/// </summary>
public class FusionRuntimeException : System.Exception {
  string Msg;
  public FusionRuntimeException(string msg_) : base(msg_) {
    Msg = msg_;
  }
  public override string ToString() {
    return Msg;
  }

}

/// <summary>
/// A separate base from FusionRuntimeException, so catching one hierarchy does not catch the other.
/// SolutionError derives from this one.
/// </summary>
public class FusionException : System.Exception {
  string Msg;
  public FusionException      (string msg_)
  : base             (msg_)   {
    Msg = msg_;
  }
  public override string ToString() {
    return Msg;
  }
}



} // namespace fusion
 } // namespace evnerel
