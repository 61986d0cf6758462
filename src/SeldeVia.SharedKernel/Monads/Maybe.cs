namespace SeldeVia.SharedKernel.Monads;

/// <summary>
/// A value that may be absent.
/// </summary>
public readonly struct Maybe<T>
{
    private readonly T? _value;

    private Maybe(T? value, bool hasValue)
    {
        _value = value;
        HasValue = hasValue;
    }

    public static Maybe<T> Null => default;

    public static Maybe<T> With(T value) =>
        value is null ? Null : new Maybe<T>(value, true);

    public bool HasValue { get; }

    public bool IsNull => !HasValue;

    /// <summary>
    /// The value; reading it from an empty Maybe throws.
    /// </summary>
    public T Value => HasValue
        ? _value!
        : throw new InvalidOperationException($"Maybe<{typeof(T).Name}> has no value.");

    public T? ValueOrDefault => _value;

    /// <summary>
    /// Returns this Maybe when it holds a value and throws when it is empty.
    /// </summary>
    public Maybe<T> ThrowIfNull() => HasValue
        ? this
        : throw new InvalidOperationException($"Maybe<{typeof(T).Name}> has no value.");
}
