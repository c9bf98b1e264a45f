/*
 * Stand-in for the shared kernel's domain event marker.
 */
namespace RichillCapital.SharedKernel;

public interface IDomainEvent
{
}
