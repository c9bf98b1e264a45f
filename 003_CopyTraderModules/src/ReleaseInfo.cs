/*
 * Result of an update check; Empty means no new version, with no UpdateInfo attached.
 */
using Velopack;

namespace CopyTrader.Modules;

public sealed record ReleaseInfo
{
    public static readonly ReleaseInfo Empty = new ReleaseInfo
    {
        HasNewVersion = false,
        UpdateInfo = null,
    };

    public required bool HasNewVersion { get; init; }
    public required UpdateInfo UpdateInfo { get; init; }
}
