/*
 * Plain holder linking a Rect, a FrameworkElement and an int timestamp; its fields are public, and
 * the empty constructor leaves them at their defaults.
 */
using System.Windows;

namespace SeldaNex.UserControls.HangulKeypad
{
    public class Pair
    {
        public Rect rect;
        public FrameworkElement frameworkElement;
        public int timestamp;

        public Pair() { }
        public Pair(Rect rect, FrameworkElement frameworkElement, int timestamp)
        {
            this.rect = rect;
            this.frameworkElement = frameworkElement;
            this.timestamp = timestamp;
        }
    }
}
