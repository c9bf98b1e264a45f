/*
 * Wraps the Velopack update manager to check a release feed, download releases and restart into
 * them, turning every caught exception into a failed Result instead of throwing. Each method
 * builds its own UpdateManager from the stored feed address, so calls share no state.
 * CheckNewReleaseAsync only reports what the feed offers; DownloadReleaseAsync returns the asset
 * that ApplyRelease later takes, giving a two-step download-then-apply path.
 */
using CopyTrader.Modules;

using RichillCapital.SharedKernel;
using RichillCapital.SharedKernel.Monads;

using Velopack;

namespace CopyTrader.Infrastructure.Updates;

internal sealed class VelopackUpdateService(string distributionUrl) : IUpdateService
{
    internal string DistributionUrl { get; private init; } = distributionUrl;

    public async Task<Result<ReleaseInfo>> CheckNewReleaseAsync(CancellationToken cancellationToken = default)
    {
        try
        {
            var updateManager = new UpdateManager(DistributionUrl);

            var updateInfo = await updateManager.CheckForUpdatesAsync();

            // A null check result means the feed offers nothing newer, which is reported as
            // success with an empty release rather than as a failure.
            if (updateInfo is null)
            {
                return Result<ReleaseInfo>.With(ReleaseInfo.Empty);
            }

            return Result<ReleaseInfo>.With(new ReleaseInfo
            {
                HasNewVersion = true,
                UpdateInfo = updateInfo,
            });
        }
        catch (Exception ex)
        {
            return Result<ReleaseInfo>.Failure(
                Error.Unexpected(message: $"非預期的檢查更新失敗! {ex.Message}"));
        }
    }

    public async Task<Result<VelopackAsset>> DownloadReleaseAsync(CancellationToken cancellationToken = default)
    {
        try
        {
            var updateManager = new UpdateManager(DistributionUrl);
            var updateInfo = await updateManager.CheckForUpdatesAsync();

            // Unlike the check method, finding no update is a failure here, because there is no
            // asset to hand on to ApplyRelease.
            if (updateInfo is null)
            {
                return Result<VelopackAsset>.Failure(
                    Error.Invalid(message: "更新失敗! 無可用的更新"));
            }

            await updateManager.DownloadUpdatesAsync(updateInfo, cancelToken: cancellationToken);

            return Result<VelopackAsset>.With(updateInfo.TargetFullRelease);
        }
        catch (Exception ex)
        {
            return Result<VelopackAsset>.Failure(
                Error.Unexpected(message: $"非預期的更新失敗! {ex.Message}"));
        }
    }

    public Result ApplyRelease(VelopackAsset asset)
    {
        try
        {
            var updateManager = new UpdateManager(DistributionUrl);
            updateManager.ApplyUpdatesAndRestart(asset);

            return Result.Success;
        }
        catch (Exception ex)
        {
            return Result.Failure(
                Error.Unexpected(message: $"非預期的應用更新失敗! {ex.Message}"));
        }
    }
}
