using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using Xunit;

namespace Evritra.Voice.BubbleNotification.Tests
{
    public class BubbleMessageTests
    {
        // BubbleMessage is internal. It is reached by reflection, since Mono aborts when a friend
        // assembly touches it: the library's ThemeInfo attribute names PresentationFramework,
        // which Mono lacks.
        private static readonly Type BubbleMessage = Type.GetType("Evritra.Voice.BubbleNotification.BubbleMessage, Evritra.Voice.BubbleNotification", true);

        [Fact]
        public void EachPropertyRaisesPropertyChangedForANewValueOnly()
        {
            var bubble = (INotifyPropertyChanged)Activator.CreateInstance(BubbleMessage);
            var raised = new List<string>();
            bubble.PropertyChanged += (s, e) => raised.Add(e.PropertyName);

            for (int i = 0; i < 2; i++)
            {
                BubbleMessage.GetProperty("Message").SetValue(bubble, "Try the new voice");
                BubbleMessage.GetProperty("TargetLocation").SetValue(bubble, new Rect(1800, 1040, 24, 24));
                BubbleMessage.GetProperty("Orientation").SetValue(bubble, ContentAlignment.MiddleRight);
            }

            Assert.Equal(new[] { "Message", "TargetLocation", "Orientation" }, raised);
        }
    }
}
