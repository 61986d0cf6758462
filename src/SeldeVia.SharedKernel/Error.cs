namespace SeldeVia.SharedKernel;

/// <summary>
/// The kind of failure an <see cref="Error"/> stands for.
/// </summary>
public enum ErrorType
{
    Invalid,
    Unauthorized,
    AccessDenied,
    Forbidden,
    NotFound,
    Conflict,
    Timeout,
    Unavailable,
    Unexpected,
}

/// <summary>
/// A failure with its kind, a code and a message. A factory given only a message uses the kind's
/// name as the code.
/// </summary>
public sealed record Error(ErrorType Type, string Code, string Message)
{
    public static Error Invalid(string message) => Invalid(nameof(Invalid), message);

    public static Error Invalid(string? code, string? message) => Create(ErrorType.Invalid, code, message);

    public static Error Unauthorized(string message) => Unauthorized(nameof(Unauthorized), message);

    public static Error Unauthorized(string? code, string? message) => Create(ErrorType.Unauthorized, code, message);

    public static Error AccessDenied(string message) => AccessDenied(nameof(AccessDenied), message);

    public static Error AccessDenied(string? code, string? message) => Create(ErrorType.AccessDenied, code, message);

    public static Error Forbidden(string message) => Forbidden(nameof(Forbidden), message);

    public static Error Forbidden(string? code, string? message) => Create(ErrorType.Forbidden, code, message);

    public static Error NotFound(string message) => NotFound(nameof(NotFound), message);

    public static Error NotFound(string? code, string? message) => Create(ErrorType.NotFound, code, message);

    public static Error Conflict(string message) => Conflict(nameof(Conflict), message);

    public static Error Conflict(string? code, string? message) => Create(ErrorType.Conflict, code, message);

    public static Error Timeout(string message) => Timeout(nameof(Timeout), message);

    public static Error Timeout(string? code, string? message) => Create(ErrorType.Timeout, code, message);

    public static Error Unavailable(string message) => Unavailable(nameof(Unavailable), message);

    public static Error Unavailable(string? code, string? message) => Create(ErrorType.Unavailable, code, message);

    public static Error Unexpected(string message) => Unexpected(nameof(Unexpected), message);

    public static Error Unexpected(string? code, string? message) => Create(ErrorType.Unexpected, code, message);

    private static Error Create(ErrorType type, string? code, string? message) =>
        new(type, string.IsNullOrEmpty(code) ? type.ToString() : code, message ?? string.Empty);
}
