/*
 * Supplies two update errors, an unexpected one and a not-found one, each created afresh on every
 * property read.
 */
using RichillCapital.SharedKernel;

namespace CopyTrader.Infrastructure.Updates;

internal static class UpdateErrors
{
    internal static Error NotInstalled =>
        Error.Unexpected("應用程式未安裝");

    internal static Error NoUpdates =>
        Error.NotFound("沒有可用的更新");
}
