/*
 * Builds a small WPF window entirely in code: a StackPanel holding the message text above a single
 * OK button, sized to its content and centered on screen.
 */
using System.Windows;
using System.Windows.Controls;

namespace CoreResources
{
    //程序的消息窗口: 标题, 文本和一个确定按钮;
    public class CommonMessageBox : Window
    {
        public CommonMessageBox(EMsgType type, string caption, string text, MessageBoxButton button)
        {
            Title = caption;
            // The window grows to fit the text, and the TextBlock does not wrap by default, so
            // long text gives a wide window.
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            // IsDefault lets Enter press OK, and its click closes the window.
            Button ok = new Button() { Content = "OK", Width = 80, Margin = new Thickness(10), IsDefault = true };
            ok.Click += (sender, e) => Close();

            StackPanel panel = new StackPanel();
            panel.Children.Add(new TextBlock() { Text = text, Margin = new Thickness(20) });
            panel.Children.Add(ok);
            Content = panel;
        }
    }
}
