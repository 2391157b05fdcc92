/*
 * Shows modal alerts on the application's current main page, each after a fixed 500 ms wait. The
 * auto-logout variant races a two-button alert against a timer to decide whether to log out.
 */
namespace ValviRel.Mobile.Services.Alerts;

public class AlertService : IAlertService
{
  public AlertService()
  {
  }

  public async Task ShowAlertAsync(string title, string message, string cancel)
  {
    await Task.Delay(500);
    await Application.Current.MainPage.DisplayAlert(title, message, cancel);
  }

  public async Task<bool> ShowAlertAsync(string title, string message, string accept, string cancel)
  {
    await Task.Delay(500);
    return await Application.Current.MainPage.DisplayAlert(title, message, accept, cancel);
  }

  /// <summary>
  /// Uses an action sheet that joins the title and message with a newline, has no destructive
  /// button and offers the two choices. It returns the text of the chosen button.
  /// </summary>
  public async Task<string> ShowAlertAsync(string title, string message, string positive, string negative, string cancel)
  {
    await Task.Delay(500);
    return await Application.Current.MainPage.DisplayActionSheet(
      $"{title}\n{message}",
      cancel,
      null,
      positive,
      negative);
  }

  public async Task<bool> ShowAutoLogoutAlert(string message, string logout, string cancel, TimeSpan duration)
  {
    var answer = ShowAlertAsync(string.Empty, message, logout, cancel);
    // Returns true when the timer finishes first or the user taps logout. If the alert wins the
    // race it has already completed, so reading Result does not block. The 500 ms wait counts
    // against the duration.
    return await Task.WhenAny(answer, Task.Delay(duration)) != answer || answer.Result;
  }
}
