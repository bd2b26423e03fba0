using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Evritra.Voice.BubbleNotification.Tests")]
