/*
 * Stand-in for the shared kernel's Error: a kind and a message.
 */
namespace RichillCapital.SharedKernel;

public enum ErrorType
{
    Invalid,
    NotFound,
    Unexpected,
}

public sealed record Error(ErrorType Type, string Message)
{
    public static Error Invalid(string message) => new(ErrorType.Invalid, message);
    public static Error NotFound(string message) => new(ErrorType.NotFound, message);
    public static Error Unexpected(string message) => new(ErrorType.Unexpected, message);

    public override string ToString() => $"{Type}: {Message}";
}
