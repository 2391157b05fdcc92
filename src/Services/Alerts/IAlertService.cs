/*
 * Alert dialogs, with overloads by button count: one button returns nothing, two return a bool and
 * three return a string, and the auto-logout alert takes a duration.
 */
using System;
using System.Threading.Tasks;

namespace ValviRel.Mobile.Services.Alerts;
public interface IAlertService
{
    Task ShowAlertAsync(string title, string message, string cancel);
    Task<bool> ShowAlertAsync(string title, string message, string accept, string cancel);
    Task<string> ShowAlertAsync(string title, string message, string positive, string negative, string cancel);
    Task<bool> ShowAutoLogoutAlert(string message, string logout, string cancel, TimeSpan duration);
}
