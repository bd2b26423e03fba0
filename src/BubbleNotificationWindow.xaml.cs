/*
 * Shows a notification bubble window next to a target screen rectangle, placed against the taskbar
 * edge reported by Taskbar.GetTaskBarInformation, and hides it after five minutes unless it is
 * closed first. ShowBubble writes the text, rectangle and orientation into the BubbleMessage that
 * the constructor sets as DataContext. RepositionWindow then converts the rectangle from device
 * pixels to window units and moves the window. The load, activation, DPI, visibility and size
 * handlers call RepositionWindow again, because placement depends on the window's measured size.
 * ShowBubble and HideBubble hop to the window's dispatcher, so the timer and other threads can
 * call them.
 */
using System;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using Evritra.Voice.Common;
using System.Windows.Forms;

namespace Evritra.Voice.BubbleNotification
{
    public partial class BubbleNotificationWindow : Window
    {
        private static readonly string className = "BubbleNotification";
        /// <summary>
        /// A one-shot timer: AutoReset is false, so each Start yields a single Elapsed after 300
        /// seconds.
        /// </summary>
        private readonly System.Timers.Timer autoHideTimer;

        public BubbleNotificationWindow()
        {
            InitializeComponent();

            autoHideTimer = new System.Timers.Timer
            {
                AutoReset = false,
                Enabled = false,
                Interval = TimeSpan.FromSeconds(300).TotalMilliseconds
            };
            autoHideTimer.Elapsed += AutoHideTimer_Elapsed;

            // RepositionWindow, ShowBubble and SubmitTryItNow_Click act only when DataContext is a
            // BubbleMessage, so replacing it with another type makes them do nothing.
            DataContext = new BubbleMessage();

            Activated += (s, e) =>
            {
                Logger.Instance.Debug(className, "BubbleNotification", "Activated");
                RepositionWindow();
            };
            DpiChanged += (s, e) =>
            {
                Logger.Instance.Debug(className, "BubbleNotification", $"DpiChanged: {e.OldDpi.PixelsPerDip} => {e.NewDpi.PixelsPerDip}");
                RepositionWindow();
            };
            IsVisibleChanged += (s, e) =>
            {
                Logger.Instance.Debug(className, "BubbleNotification", $"IsVisibleChanged: New visibility is {e.NewValue}");
                if (IsVisible)
                {
                    RepositionWindow();
                }
            };
            Loaded += (s, e) =>
            {
                Logger.Instance.Debug(className, "BubbleNotification", "Loaded");
                RepositionWindow();
            };
            SizeChanged += (s, e) =>
            {
                Logger.Instance.Debug(className, "BubbleNotification", $"SizeChanged: New size is {e.NewSize}");
                RepositionWindow();
            };
            // Moves are only logged here, because setting Top and Left in RepositionWindow can
            // itself raise this event.
            LocationChanged += (s, e) =>
            {
                Logger.Instance.Debug(className, "BubbleNotification", $"LocationChanged: New location is ({Left}, {Top})");
            };
        }

        private void RepositionWindow()
        {
            // Before the window is loaded and measured, ActualWidth and ActualHeight are zero, and
            // the subtractions below would misplace it. The Loaded and SizeChanged handlers call
            // this method again once the sizes are known.
            if (!IsLoaded) return;

            if (ActualHeight <= 0) return;

            if (ActualWidth <= 0) return;

            if (DataContext is BubbleMessage bubble)
            {
                // The DPI of the monitor that holds the target gives the factor between its device
                // pixels and WPF units, so at 144 DPI the scale is 1.5.
                NativeHelper.GetDpi(NativeHelper.Rect2RECT(bubble.TargetLocation), NativeHelper.MONITOR_DPI_TYPE.MDT_DEFAULT, out uint dpiX, out uint dpiY);
                var scale = dpiX / 96d;

                Logger.Instance.Debug(className, "RepositionWindow", $"BubbleNotification: Reposition entry. TargetLocation={bubble.TargetLocation}, RenderSize={RenderSize}, ActualSize=({ActualWidth},{ActualHeight}), Position=({Left},{Top}), DPI scale={scale}");

                var x = bubble.TargetLocation.X;
                var y = bubble.TargetLocation.Y;
                var width = bubble.TargetLocation.Width;
                var height = bubble.TargetLocation.Height;
                // This offset is subtracted from the target's centre along the taskbar's axis. It
                // adds the bubble control's corner radius, arrow margin and arrow dimension.
                var margins = bubbleControl.CornerRadius + bubbleControl.ArrowMargin + bubbleControl.ArrowDimension;

                var edge = Taskbar.GetTaskBarInformation().Item1;
                double popupTop;
                double popupLeft;
                // The window is placed on the side of the target away from the taskbar edge, and
                // any edge not listed is placed as Bottom. For example, take Bottom at scale 1.5
                // with a target at x 1500, y 1040 and width 40, and an offset of 20. Left is (1500
                // + 20) / 1.5 - 20 = 993.33, and top is 693.33 - ActualHeight.
                switch (edge)
                {
                    case Taskbar.Edge.Bottom:
                    default:
                        popupTop = ((y / scale) - ActualHeight);
                        popupLeft = ((x + width / 2) / scale - margins);
                        break;
                    case Taskbar.Edge.Top:
                        popupTop = (((y + height) / scale));
                        popupLeft = ((x + width / 2) / scale - margins);
                        break;
                    case Taskbar.Edge.Left:
                        popupTop = ((y + height / 2) / scale - margins);
                        popupLeft = ((x + width) / scale);
                        break;
                    case Taskbar.Edge.Right:
                        popupTop = ((y + height / 2) / scale - margins);
                        popupLeft = ((x / scale) - ActualWidth);
                        break;
                }

                // Each check multiplies back to device pixels to compare with the primary screen's
                // working area, and only the bottom and right sides are checked. At scale 1.5, a
                // top of 700 with a height of 100 reaches 1200, which is past a bottom of 1040.
                // The top then becomes 1040 / 1.5 - 100 = 593.33.
                if ((popupTop + ActualHeight) * scale > Screen.PrimaryScreen.WorkingArea.Bottom)
                {
                    Logger.Instance.Debug(className, "RepositionWindow", $"BubbleNotification: Detected primary screen bottom overflow: Adjusting from {popupTop}");
                    popupTop = (Screen.PrimaryScreen.WorkingArea.Bottom / scale) - ActualHeight;
                }

                if ((popupLeft + ActualWidth) * scale > Screen.PrimaryScreen.WorkingArea.Right)
                {
                    Logger.Instance.Debug(className, "RepositionWindow", $"BubbleNotification: Detected primary screen right overflow: Adjusting from {popupLeft}");
                    popupLeft = (Screen.PrimaryScreen.WorkingArea.Right / scale) - ActualWidth;
                }

                Top = popupTop;
                Left = popupLeft;
                Logger.Instance.Debug(className, "RepositionWindow", $"BubbleNotification: Reposition exit. Position is ({Left}, {Top}) => ({Left * scale},{Top * scale})");
            }
        }

        public void ShowBubble(string msg, Rect loc)
        {
            // Sets the orientation from the same taskbar edge that RepositionWindow uses, then
            // positions the window before showing it. If the window is not loaded yet,
            // RepositionWindow returns early and the Loaded handler positions it later.
            void ShowBubbleAction()
            {
                if (DataContext is BubbleMessage bubble)
                {
                    bubble.Message = msg;
                    bubble.TargetLocation = loc;
                    var edge = Taskbar.GetTaskBarInformation().Item1;
                    switch (edge)
                    {
                        case Taskbar.Edge.Top:
                            bubble.Orientation = System.Drawing.ContentAlignment.TopCenter;
                            break;
                        case Taskbar.Edge.Bottom:
                        default:
                            bubble.Orientation = System.Drawing.ContentAlignment.BottomCenter;
                            break;
                        case Taskbar.Edge.Right:
                            bubble.Orientation = System.Drawing.ContentAlignment.MiddleRight;
                            break;
                        case Taskbar.Edge.Left:
                            bubble.Orientation = System.Drawing.ContentAlignment.MiddleLeft;
                            break;
                    }
                    RepositionWindow();
                    Show();
                    // Start alone keeps a running timer's old deadline, so it is stopped first and
                    // each show gets the full five minutes.
                    autoHideTimer.Stop();
                    autoHideTimer.Start();
                }
            }

            if (Dispatcher.CheckAccess())
            {
                ShowBubbleAction();
            }
            else
            {
                Logger.Instance.Debug(className, "ShowBubble", "Invoke ShowBubbleAction");
                // Dispatcher.Invoke blocks the calling thread until the action has run on the
                // window's thread.
                Dispatcher.Invoke(ShowBubbleAction);
            }
        }

        private void AutoHideTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Elapsed fires on a thread-pool thread, so hiding goes through HideBubble's
            // dispatcher check. The Stop call acts on a timer that already does not repeat.
            HideBubble();
            autoHideTimer.Stop();
        }

        public void HideBubble()
        {
            void HideBubbleAction()
            {
                Logger.Instance.Debug(className, "HideBubble", "BubbleNotification: Hiding");
                Hide();
            }

            if (Dispatcher.CheckAccess())
            {
                HideBubbleAction();
            }
            else
            {
                Dispatcher.Invoke(HideBubbleAction);
            }
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // Dragging moves the window only until the next activation, size or DPI change,
                // because those events call RepositionWindow.
                DragMove();
            }
        }

        #region Events
        public event EventHandler<string> TryNow;
        #endregion

        private void SubmitTryItNow_Click(object sender, RoutedEventArgs e)
        {
            Logger.Instance.Debug(className, "SubmitTryItNow_Click", "Try it now button clicked!");
            if (DataContext is BubbleMessage bubble)
            {
                // TryNow is raised before the window hides, and the auto-hide timer is not stopped
                // here, so it still calls HideBubble when it elapses.
                TryNow?.Invoke(this, bubble.Message);
            }
            Hide();
        }

        private void SubmitNoThanks_Click(object sender, RoutedEventArgs e)
        {
            Logger.Instance.Debug(className, "SubmitNoThanks_Click", "No thanks button clicked!");
            Hide();
        }
    }
}
