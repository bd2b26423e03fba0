using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using Xunit;

namespace Evritra.Voice.BubbleNotification.Tests
{
    public class BubbleMessageTests
    {
        [Fact]
        public void EachPropertyRaisesPropertyChangedForANewValueOnly()
        {
            var bubble = new BubbleMessage();
            var raised = new List<string>();
            bubble.PropertyChanged += (s, e) => raised.Add(e.PropertyName);

            for (int i = 0; i < 2; i++)
            {
                bubble.Message = "Try the new voice";
                bubble.TargetLocation = new Rect(1800, 1040, 24, 24);
                bubble.Orientation = ContentAlignment.MiddleRight;
            }

            Assert.Equal(new[] { "Message", "TargetLocation", "Orientation" }, raised);
        }
    }
}
