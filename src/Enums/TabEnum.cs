/*
 * Names the app's five tabs: log time, calendar, summary, feed and settings.
 */
namespace ValviRel.Mobile.Enums;

public enum TabEnum
{
    LogTime,
    Calendar,
    Summary,
    Feed,
    Settings
}
