namespace SeldeVia.SharedKernel.Monads;

/// <summary>
/// The outcome of an operation that gives no value: success, or failure with its error.
/// </summary>
public class Result
{
    protected Result(Error? error)
    {
        Error = error!;
    }

    public static Result Success { get; } = new(null);

    public Error Error { get; }

    public bool IsFailure => Error is not null;

    public bool IsSuccess => !IsFailure;

    public static Result Failure(Error error) =>
        new(error ?? throw new ArgumentNullException(nameof(error)));
}

/// <summary>
/// The outcome of an operation that gives a value on success.
/// </summary>
public sealed class Result<T> : Result
{
    private readonly T _value;

    private Result(T value, Error? error)
        : base(error)
    {
        _value = value;
    }

    /// <summary>
    /// The value of a successful result; reading it from a failure throws.
    /// </summary>
    public T Value => IsSuccess
        ? _value
        : throw new InvalidOperationException($"A failed result has no value: {Error.Message}");

    public static Result<T> With(T value) => new(value, null);

    public static new Result<T> Success(T value) => With(value);

    public static new Result<T> Failure(Error error) =>
        new(default!, error ?? throw new ArgumentNullException(nameof(error)));
}
