/*
 * Each created token source cancels itself once Timeout, 30 seconds by default, has passed.
 */
namespace ValviRel.Mobile.Helpers;

public static class CTSHelper
{
    public static TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(30);

    public static CancellationTokenSource CreateCts() => new CancellationTokenSource(Timeout);
}
