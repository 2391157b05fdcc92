/*
 * Declares the message types that view models pass to one another through the toolkit messenger;
 * each wraps one value that the sender sets and receivers read as Value. Most carry a string, such
 * as an article id or a navigation tag, while one carries an Appointment, one a feedback result
 * and one a bool. Receivers register by message type, so two types with the same payload stay
 * separate channels.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
using ValviRel.Mobile.Models.Common;
using ValviRel.Mobile.ViewModels;

namespace ValviRel.Mobile.Services.Messages;

/// <summary>
/// LogTimeViewModel rebuilds its shift list on any message of this type and ignores the string it
/// carries.
/// </summary>
public class AppointmentsRefreshedMessage(string value) : ValueChangedMessage<string>(value);
public class AppointmentChangedMessage(Appointment value) : ValueChangedMessage<Appointment>(value);
public class ShiftEndedMessage(string value) : ValueChangedMessage<string>(value);
public class GeoFenceRegionEnterMessage(string value) : ValueChangedMessage<string>(value);
public class ShiftInDataMessenger(string value) : ValueChangedMessage<string>(value);
public class ShiftInTimerMessageService(string value) : ValueChangedMessage<string>(value);
public class SosMessageService(string value) : ValueChangedMessage<string>(value);
public class ShiftNoteMessageService(string value) : ValueChangedMessage<string>(value);
public class FeedBackMessages(FeedbackModalViewModel.FeedbackResult value) : ValueChangedMessage<FeedbackModalViewModel.FeedbackResult>(value);
public class DashBoardMessageService(string value) : ValueChangedMessage<string>(value);
public class TabNavMessageService(string value) : ValueChangedMessage<string>(value);
public class DetailPageDashBoardRefreshedMessage(string value) : ValueChangedMessage<string>(value);
public class PickerMessageService(bool value) : ValueChangedMessage<bool>(value);
public class CalendarViewMessageSerivce(string value) : ValueChangedMessage<string>(value);
public class SummaryMessageService(string value) : ValueChangedMessage<string>(value);
