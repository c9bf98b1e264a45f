/*
 * Creates the daily reset timer: it fires first at the next local midnight, then every 24 hours.
 */
namespace CopyTrader.Desktop.Common;

public sealed class ResetRateLimitTimerFactory
{
    public System.Threading.Timer CreateResetRateLimitTimer(TimerCallback callback)
    {
        var now = DateTime.Now;
        var dueTime = now.Date.AddDays(1) - now;

        return new System.Threading.Timer(callback, null, dueTime, TimeSpan.FromDays(1));
    }
}
