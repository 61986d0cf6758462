/*
 * Event with no data beyond the occurrence time inherited from DomainEvent.
 */
namespace SeldeVia.StrategyMonitor.Domain.Events;

public sealed record MetaFilesUploadedDomainEvent : DomainEvent;
