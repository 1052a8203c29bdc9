/*
 * Two stateless helpers for pages. One fills empty text elements with default strings, pairing
 * them by index. The other plays a rotation transition on the page shown in the root frame when
 * the orientation changes. The caller must pass the previous orientation on every call.
 */
using System.Windows;
using Microsoft.Phone.Controls;
using System.Windows.Controls;

namespace SeldaNex.Classes
{
    public class StaticMethods
    {
        /// <summary>
        /// Only elements whose Text is null or empty are filled, so existing text is kept. For
        /// example, a TextBox holding "" gets defaultStrings[i], but one holding "abc" is left
        /// alone.
        /// </summary>
        public static void SetTextAsDefault(FrameworkElement[] textElements, string[] defaultStrings)
        {
            // Arrays of different lengths fill nothing at all.
            if (textElements.Length != defaultStrings.Length)
                return;
            for (int i = 0; i < textElements.Length; ++i)
            {
                if (textElements[i] is TextBlock)
                {
                    if (string.IsNullOrEmpty((textElements[i] as TextBlock).Text))
                        (textElements[i] as TextBlock).Text = defaultStrings[i];
                }
                else if (textElements[i] is TextBox)
                {
                    if (string.IsNullOrEmpty((textElements[i] as TextBox).Text))
                        (textElements[i] as TextBox).Text = defaultStrings[i];
                }
                else
                {
                    // Any element that is neither TextBlock nor TextBox ends the loop, so later
                    // elements stay unfilled.
                    return;
                }
            }
        }

        public static void ApplyOrientationAnimating(PageOrientation lastOrientation, OrientationChangedEventArgs e)
        {
            PageOrientation currentOrientation = e.Orientation;
            RotateTransition rotateTransition = new RotateTransition();

            // The mode comes from the new and previous orientations. PortraitUp to LandscapeRight
            // gives In90Counterclockwise, and LandscapeRight to LandscapeLeft gives
            // In180Counterclockwise. An orientation matching no case leaves Mode at its default.
            switch (currentOrientation)
            {
                case PageOrientation.Landscape:
                case PageOrientation.LandscapeRight:

                    if (lastOrientation == PageOrientation.PortraitUp)
                        rotateTransition.Mode = RotateTransitionMode.In90Counterclockwise;
                    else
                        rotateTransition.Mode = RotateTransitionMode.In180Clockwise;
                    break;

                case PageOrientation.LandscapeLeft:

                    if (lastOrientation == PageOrientation.LandscapeRight)
                        rotateTransition.Mode = RotateTransitionMode.In180Counterclockwise;
                    else
                        rotateTransition.Mode = RotateTransitionMode.In90Clockwise;
                    break;

                case PageOrientation.Portrait:
                case PageOrientation.PortraitUp:

                    if (lastOrientation == PageOrientation.LandscapeLeft)
                        rotateTransition.Mode = RotateTransitionMode.In90Counterclockwise;
                    else
                        rotateTransition.Mode = RotateTransitionMode.In90Clockwise;
                    break;

                default:
                    break;
            }

            PhoneApplicationPage page
            = (PhoneApplicationPage)((PhoneApplicationFrame)Application.Current.RootVisual).Content;

            var transition = rotateTransition.GetTransition(page);

            transition.Completed += (s, args) => { transition.Stop(); };

            transition.Begin();

            lastOrientation = currentOrientation;
        }
    }
}
