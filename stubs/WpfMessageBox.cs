// Stand-in for the WpfMessageBoxLibrary package (a WPF message box), which no registry serves here.
// It writes the header and text to standard output; nobody can click, so it returns None.
using System;
using System.Windows;

namespace WpfMessageBoxLibrary
{
    public class WpfMessageBoxProperties
    {
        public string Header { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public MessageBoxImage Image { get; set; }
        public MessageBoxButton Button { get; set; }
        public string ButtonCancelText { get; set; }
        public string ButtonOkText { get; set; }
        public string ButtonNoText { get; set; }
        public string ButtonYesText { get; set; }
        public bool IsCheckBoxChecked { get; set; }
        public bool IsCheckBoxVisible { get; set; }
        public bool IsTextBoxVisible { get; set; }
        public string TextBoxText { get; set; }
        public string CheckBoxText { get; set; }
        public bool copyButtonVisible { get; set; }
    }

    public static class WpfMessageBox
    {
        public static MessageBoxResult Show(Window owner, ref WpfMessageBoxProperties properties)
        {
            Console.WriteLine("[MessageBox] " + properties.Header + Environment.NewLine + properties.Text);
            return MessageBoxResult.None;
        }
    }
}
