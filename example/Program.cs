using System;
using System.Windows;

namespace Evritra.Voice.BubbleNotification.Example
{
    /// <summary>
    /// Does a tray program's part: shows the bubble beside an icon near the bottom right of the
    /// primary screen, shows the message that "Try it now" hands on, and ends when the bubble hides.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            var app = new Application();
            var bubble = new BubbleNotificationWindow();
            bubble.TryNow += (sender, message) => MessageBox.Show(message, "TryNow");
            bubble.IsVisibleChanged += (sender, e) =>
            {
                if (!bubble.IsVisible) app.Shutdown();
            };

            // A tray icon's rectangle, in physical pixels.
            var screen = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
            bubble.ShowBubble("A new voice is ready. Would you like to hear it?", new Rect(screen.Right - 120, screen.Bottom - 32, 24, 24));
            app.Run();
        }
    }
}
