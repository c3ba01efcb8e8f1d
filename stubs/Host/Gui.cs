// Stand-in for the CAD program's GUI pieces that this library names: translation, icons, commands,
// notifications and the few WPF types. Nothing is drawn; texts are looked up in an in-memory table that tests or
// the host may fill, notifications are kept in memory and written to Trace.
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace DentalConfig
{
    public class Translation
    {
        public Dictionary<string, string> Texts { get; } = new();

        /// <summary> True and the text where the key is known; otherwise false and <paramref name="text"/> unchanged. </summary>
        public bool TryTranslate(string key, ref string text)
        {
            if (!Texts.TryGetValue(key, out var translated))
                return false;
            text = translated;
            return true;
        }

        /// <summary> The translated text; an unknown key stands for itself. </summary>
        public string this[string key] => key != null && Texts.TryGetValue(key, out var translated) ? translated : key;

        /// <summary> The translated format filled with the arguments; an unknown key stands for itself. </summary>
        public string StringFormat(string key, params object[] args)
            => string.Format(Texts.TryGetValue(key, out var format) ? format : key, args);
    }

    public class IconProvider
    {
        public Dictionary<string, BitmapSource> Icons { get; } = new();

        public BitmapSource this[string keyword] => Icons.TryGetValue(keyword, out var icon) ? icon : null;
    }

    public static class I18nProvider
    {
        /// <summary> The universal (American) number of a tooth: 18 is 1, 11 is 8, 21 is 9, 38 is 17, 48 is 32. </summary>
        public static int GetToothNumberUniversal(int fdi) => DentalData.Tooth.TOOTH_NUMBER_TO_EXTENDED(fdi);

        /// <summary> A tooth number as the user reads it; the stand-in shows FDI numbers. </summary>
        public static string GetToothNumberForDisplay(int fdi) => fdi.ToString();
    }

    public static partial class ConfigBase
    {
        public static Translation Translation { get; } = new();
        public static IconProvider Icon { get; } = new();
    }
}

namespace DentalGUIHelper
{
    public class RelayCommand(Action<object> execute, Predicate<object> canExecute = null) : ICommand
    {
        public event EventHandler CanExecuteChanged { add { } remove { } }
        public bool CanExecute(object parameter) => canExecute?.Invoke(parameter) ?? true;
        public void Execute(object parameter) => execute(parameter);
    }

    /// <summary>
    /// A message box: it is recorded in <see cref="Shown"/> and answered with the next of <see cref="Answers"/> that the
    /// caller of the stand-in queued, else with its first option (OK).
    /// </summary>
    public static class SolverenMessageBox
    {
        public record Box(string Text, string Title, System.Windows.MessageBoxButton Button, System.Windows.MessageBoxImage Icon);

        public static System.Collections.Concurrent.ConcurrentQueue<Box> Shown { get; } = new();
        public static System.Collections.Concurrent.ConcurrentQueue<System.Windows.MessageBoxResult> Answers { get; } = new();

        public static System.Windows.MessageBoxResult Show(string text, string title, System.Windows.MessageBoxButton button, System.Windows.MessageBoxImage icon = System.Windows.MessageBoxImage.None)
        {
            Shown.Enqueue(new Box(text, title, button, icon));
            System.Diagnostics.Trace.WriteLine($"[{icon}] {title}: {text}", "MessageBox");
            return Answers.TryDequeue(out var answer) ? answer : System.Windows.MessageBoxResult.OK;
        }
    }

    /// <summary> One choice of a <see cref="MultiMessageBox"/>. </summary>
    public record MultiMessageBoxItemData(string Title, string Text, System.Windows.Media.ImageSource Icon);

    /// <summary>
    /// A message box with a list of choices: it is recorded in <see cref="Shown"/> and answered with the next of
    /// <see cref="Answers"/> (the index of a choice) that the caller of the stand-in queued, else with the first choice (0).
    /// </summary>
    public static class MultiMessageBox
    {
        public record Box(string Title, string Text, IReadOnlyList<MultiMessageBoxItemData> Options, System.Windows.MessageBoxImage Icon);

        public static System.Collections.Concurrent.ConcurrentQueue<Box> Shown { get; } = new();
        public static System.Collections.Concurrent.ConcurrentQueue<int> Answers { get; } = new();

        public static int Show(string title, string text, List<MultiMessageBoxItemData> options, System.Windows.MessageBoxImage icon = System.Windows.MessageBoxImage.None)
        {
            Shown.Enqueue(new Box(title, text, options.ToArray(), icon));
            System.Diagnostics.Trace.WriteLine($"[{icon}] {title}: {text} ({string.Join(" | ", options.Select(o => o.Title))})", "MultiMessageBox");
            return Answers.TryDequeue(out var answer) ? answer : 0;
        }
    }

    /// <summary> The CAD program's notification pop-ups: what would be shown is kept in <see cref="Shown"/> and written to Trace. </summary>
    public static class SolverenNotification
    {
        public record Notification(string Message, string Title, string IconKeyword, bool ForceShow, IReadOnlyList<DentalServices.SolverenNotificationAction> Actions, string QrCodeString);

        public static System.Collections.Concurrent.ConcurrentQueue<Notification> Shown { get; } = new();

        /// <summary> With <paramref name="loggingEnabled"/> the notification also goes to the session log. </summary>
        public static void Show(string message, string title, System.Windows.MessageBoxImage icon, bool forceShow = false, bool loggingEnabled = false)
        {
            if (loggingEnabled)
                DentalConfig.ErrorReporting.AddSessionEvent($"SolverenNotification(Title=\"{title}\", Message=\"{message}\")");
            Show(message, title, MessageBoxImageToIconKeyword(icon), forceShow, [], null);
        }

        public static void Show(string message, string title, string iconKeyword, bool forceShow, List<DentalServices.SolverenNotificationAction> actions, string qrCodeString)
        {
            Shown.Enqueue(new Notification(message, title, iconKeyword, forceShow, actions?.ToArray() ?? [], qrCodeString));
            System.Diagnostics.Trace.WriteLine($"[{iconKeyword}] {title}: {message}{(qrCodeString == null ? "" : " QR=" + qrCodeString)}", "Notification");
        }

        /// <summary> The icon keyword of a message-box image: its name, none for <see cref="System.Windows.MessageBoxImage.None"/>. </summary>
        public static string MessageBoxImageToIconKeyword(System.Windows.MessageBoxImage icon)
            => icon == System.Windows.MessageBoxImage.None ? "" : icon.ToString();
    }
}

namespace System.Windows
{
    public enum MessageBoxImage
    {
        None = 0,
        Error = 16,
        Question = 32,
        Warning = 48,
        Information = 64
    }

    public enum MessageBoxButton
    {
        OK = 0,
        OKCancel = 1
    }

    public enum MessageBoxResult
    {
        None = 0,
        OK = 1,
        Cancel = 2
    }
}

namespace System.Windows.Media
{
    public abstract class ImageSource
    {
    }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapSource : ImageSource
    {
    }
}
