/*
 * Update contract: check for a release, download it, then apply the downloaded asset, with each
 * step returning a Result.
 */
using RichillCapital.SharedKernel.Monads;

using Velopack;

namespace CopyTrader.Modules;

public interface IUpdateService
{
    Task<Result<ReleaseInfo>> CheckNewReleaseAsync(CancellationToken cancellationToken = default);
    Task<Result<VelopackAsset>> DownloadReleaseAsync(
        CancellationToken cancellationToken = default);
    Result ApplyRelease(VelopackAsset asset);
}
