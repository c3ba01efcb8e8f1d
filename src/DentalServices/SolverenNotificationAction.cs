using System.Windows.Input;

namespace DentalServices;

/// <summary> A button of a notification: its text, what it does and whether clicking it closes the notification. </summary>
public record SolverenNotificationAction(string Text, ICommand Command, bool ClosesNotification);
