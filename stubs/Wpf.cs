// Stand-in for the few WPF types of PresentationCore that the view models touch and that Mono does not have.
// They only hold values: nothing is drawn. (Mono's own WindowsBase serves Dispatcher.)
using System;

namespace System.Windows
{
    /// <summary>A visual element; the library only stores it.</summary>
    public class UIElement
    {
    }
}

namespace System.Windows.Media
{
    /// <summary>An sRGB colour.</summary>
    public struct Color
    {
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromRgb(byte r, byte g, byte b)
        {
            return new Color { R = r, G = g, B = b };
        }
    }

    /// <summary>Paints an area.</summary>
    public abstract class Brush
    {
    }

    /// <summary>Paints an area with one colour.</summary>
    public sealed class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color)
        {
            this.Color = color;
        }

        public Color Color { get; private set; }
    }
}

namespace System.Windows.Input
{
    /// <summary>Tells commands to ask again whether they can run.</summary>
    public static class CommandManager
    {
        public static event EventHandler RequerySuggested;

        public static void InvalidateRequerySuggested()
        {
            EventHandler handler = RequerySuggested;
            if (handler != null)
            {
                handler(null, EventArgs.Empty);
            }
        }
    }
}
