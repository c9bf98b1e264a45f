/*
 * Stand-in for the shared kernel's Maybe<T>: a value that may be absent.
 */
namespace RichillCapital.SharedKernel.Monads;

public readonly struct Maybe<TValue>
{
    private readonly TValue? _value;

    private Maybe(TValue? value)
    {
        _value = value;
    }

    public static Maybe<TValue> Null => default;

    public static Maybe<TValue> With(TValue? value) => new(value);

    public bool IsNull => _value is null;

    public TValue Value => _value
        ?? throw new InvalidOperationException($"{typeof(TValue).Name} has no value.");
}

public static class MaybeExtensions
{
    public static Maybe<TValue> ThrowIfNull<TValue>(this Maybe<TValue> maybe) =>
        maybe.IsNull
            ? throw new InvalidOperationException($"{typeof(TValue).Name} is required but has no value.")
            : maybe;
}
