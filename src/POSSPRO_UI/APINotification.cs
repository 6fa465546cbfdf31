/*
 * Shows WPF toast notifications and custom message boxes for the UI, swallowing any exception so a
 * display failure never reaches the caller.
 */
using Notifications.Wpf;
using System;
using System.Windows;
using WpfMessageBoxLibrary;

namespace POSSPRO_UI
{
    public class APINotification
    {
        public static void ShowNotification(string title, string message, NotificationType type, double expiresAfter = 5)
        {
            try
            {
                // The default of 5 doubles as "not specified": errors then last 15 seconds,
                // warnings and information 10, and success 5. Any other value, such as 8, is kept
                // as given.
                if (expiresAfter == 5)
                {
                    if (type == NotificationType.Error) { expiresAfter = 15; }
                    else if (type == NotificationType.Warning) { expiresAfter = 10; }
                    else if (type == NotificationType.Information) { expiresAfter = 10; }
                    else if (type == NotificationType.Success) { expiresAfter = 5; }
                }
                NotificationManager notificationManager = new NotificationManager();
                // The click callback is the empty DoNothing method.
                notificationManager.Show(new NotificationContent { Title = title, Message = message, Type = type }, "", TimeSpan.FromSeconds(expiresAfter), () => DoNothing(), null);
                if (type == NotificationType.Error || type == NotificationType.Warning) { System.Media.SystemSounds.Asterisk.Play(); }
            }
            catch { }
        }
        public static void DoNothing() { }

        public static string ShowMessageBox(Window owner, string message, string title, MessageBoxButton messageBoxButton, MessageBoxImage messageBoxImage, string okText = "OK", string cancelText = "Cancel", string yesText = "Yes", string noText = "No", bool copyButtonVisible = false)
        {
            try
            {
                // The title goes into Header while Title stays empty, and the checkbox and text
                // box are hidden.
                WpfMessageBoxProperties properties = new WpfMessageBoxProperties { Header = title, Title = "", Text = message, Image = messageBoxImage, Button = messageBoxButton, ButtonCancelText = cancelText, ButtonOkText = okText, ButtonNoText = noText, ButtonYesText = yesText, IsCheckBoxChecked = false, IsCheckBoxVisible = false, IsTextBoxVisible = false, TextBoxText = "", CheckBoxText = "", copyButtonVisible = copyButtonVisible };
                MessageBoxResult result = WpfMessageBox.Show(owner, ref properties);
                // Returns the enum name, such as "Yes" or "Cancel". An empty string is returned
                // only when showing the box threw.
                return result.ToString();
            }
            catch { }

            return String.Empty;
        }
    }
}
