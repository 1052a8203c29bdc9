/*
 * Main page code-behind; its constructor only loads the layout defined in XAML through
 * InitializeComponent, with no state or handlers of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

using SeldaNex.Classes;
using KoreanText;
using System.Windows.Threading;
using Microsoft.Phone.Shell;
using System.IO.IsolatedStorage;

namespace SeldaNex
{
    public partial class MainPage : PhoneApplicationPage
    {
        

        // 생성자
        public MainPage()
        {
            InitializeComponent();
        }
    }
}
