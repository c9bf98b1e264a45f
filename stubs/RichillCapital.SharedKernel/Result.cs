/*
 * Stand-in for the shared kernel's Result and Result<T>: success, or failure with an Error.
 */
namespace RichillCapital.SharedKernel.Monads;

public class Result
{
    protected Result(Error? error)
    {
        ErrorOrNull = error;
    }

    protected Error? ErrorOrNull { get; }

    public bool IsSuccess => ErrorOrNull is null;
    public bool IsFailure => !IsSuccess;

    public Error Error => ErrorOrNull
        ?? throw new InvalidOperationException("A successful result has no error.");

    public static Result Success { get; } = new(null);

    public static Result Failure(Error error) => new(error);
}

public sealed class Result<TValue> : Result
{
    private readonly TValue? _value;

    private Result(TValue? value, Error? error)
        : base(error)
    {
        _value = value;
    }

    public TValue Value => IsSuccess
        ? _value!
        : throw new InvalidOperationException($"A failed result has no value. {Error.Message}");

    public static Result<TValue> With(TValue value) => new(value, null);

    public static new Result<TValue> Failure(Error error) => new(default, error);
}
