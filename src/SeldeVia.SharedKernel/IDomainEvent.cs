namespace SeldeVia.SharedKernel;

/// <summary>
/// Marks something that happened in the domain and is sent to whoever listens for it.
/// </summary>
public interface IDomainEvent
{
    DateTimeOffset OccurredTime { get; }
}
