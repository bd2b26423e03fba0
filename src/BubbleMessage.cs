/*
 * Holds the text, target rectangle and optional orientation of one bubble, and raises
 * PropertyChanged by property name whenever a setter stores a new value, so bindings refresh. Each
 * setter returns early on an equal value, so assigning the same text, rectangle or orientation
 * again raises nothing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows;

namespace Evritra.Voice.BubbleNotification
{
    internal class BubbleMessage : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        #region Properties
        string _Message = string.Empty;
        public string Message
        {
            get => _Message;
            set
            {
                // The static string.Equals compares ordinally and accepts null, so setting null
                // over the empty default counts as a change and raises the event.
                if (string.Equals(_Message, value)) return;

                _Message = value;

                OnPropertyChanged(nameof(Message));
            }
        }

        Rect _TargetLocation;
        public Rect TargetLocation
        {
            get => _TargetLocation;
            set
            {
                if (_TargetLocation == value) return;

                _TargetLocation = value;

                OnPropertyChanged(nameof(TargetLocation));
            }
        }

        ContentAlignment? _Orientation;
        public ContentAlignment? Orientation
        {
            get => _Orientation;
            set
            {
                if (_Orientation == value) return;

                _Orientation = value;

                OnPropertyChanged(nameof(Orientation));
            }
        }
        #endregion

        public BubbleMessage()
        {
            this.Message = string.Empty;
        }

        public BubbleMessage(string text)
        {
            this.Message = text;
        }

        /// <summary>
        /// Reads the handler once and does nothing when no one is subscribed.
        /// </summary>
        private void OnPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
