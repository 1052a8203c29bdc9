/*
 * Implements a touch keyboard that switches among key grids (KOR_EASYHANGUL,
 * KOR_QWERTY_LOWER/UPPER, ENG_QWERTY_LOWER/UPPER, SYM_QWERTY_LOWER/UPPER) and turns key presses
 * into text events. KeyboardStateShift picks a grid and moves to its visual state, then SetAllRect
 * records each key Border's rectangle in PairedList. The static Touch.FrameReported handler
 * hit-tests touch points against that list to highlight keys, show a preview overlay, beep and
 * vibrate. A key is committed on finger-up over the last key pressed, when a second finger lands
 * while one key is held, or when the pointer leaves the control. KeyControl_TouchMouseUp then
 * either switches grid for the listed From_ tags or passes the tag to HangulConvertingAdapter and
 * raises HangulTextInputCompleted with InitialString prepended. PairedList, FirstTouchedPair,
 * LastOverlayElement and SelectedGrid are shared by these paths, so every grid change rebuilds
 * PairedList after layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using MergedKorean.UserControls.HangulKeypad;
using SeldaNex;
using SeldaNex.UserControls.HangulKeypad;
using Microsoft.Devices;
using Microsoft.Phone.Controls;
using System.Windows.Threading;
using System.Diagnostics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using Point = System.Windows.Point;

namespace KoreanText
{
    public partial class HanGul_QWERTY : UserControl
    {
        /// <summary>
        /// Prepended to every string this control raises, both from typing and from SetText; a null
        /// value adds nothing, because C# string concatenation treats null as empty.
        /// </summary>
        public string InitialString { get; set; }

        /// <summary>
        /// These four styles are read from the control's resources in Loaded; until then they are
        /// null, and SetHoverVisibility assigns whatever they hold at the time.
        /// </summary>
        private Style OffBorderStyle;
        private Style OnBorderStyle;
        private Style OffTextBlockStyle;
        private Style OnTextBlockStyle;
        /// <summary>
        /// The key under the single finger: it is set on Down and when the finger slides onto
        /// another key, and cleared on Up over that key. MouseLeave commits whatever key it holds.
        /// </summary>
        private Pair FirstTouchedPair;
        /// <summary>
        /// The grid whose keys are currently in PairedList; SetOverlayVisibility reads its Name, so
        /// it must be set before any touch is handled.
        /// </summary>
        public Grid SelectedGrid;
        /// <summary>
        /// The element last pressed or slid onto with one finger. A finger-up commits a key only
        /// when it lands on this element; the two-finger path does not update it.
        /// </summary>
        private FrameworkElement LastOverlayElement;
        /// <summary>
        /// Receives every key tag that is not a grid switch, plus every SetText character, and
        /// returns the string that the event carries.
        /// </summary>
        private HangulConvertingAdapter hangulConvertingAdapter;
        /// <summary>
        /// Loaded once in Loaded; beepInstance is played on each key press while IsSoundOn is true.
        /// </summary>
        private SoundEffect beep;
        private SoundEffectInstance beepInstance;
        private VibrateController vibrateController;

        /// <summary>
        /// Offset added to the preview's Left and Top in SetOverlayVisibility, on top of the
        /// key-based position.
        /// </summary>
        private Point overlayMargin;
        /// <summary>
        /// Holds the tag of the key handled last; it is cleared only when that tag is "Ignore".
        /// </summary>
        string EnteredCharacter = string.Empty;
        string seperatedStringSet = string.Empty;
        /// <summary>
        /// The last string raised by KeyControl_TouchMouseUp: InitialString plus the adapter's
        /// result with NUL characters removed.
        /// </summary>
        string ResultText = string.Empty;
        /// <summary>
        /// Hit-test table with one Pair per key: its rectangle in grid coordinates, its TextBlock
        /// or Image, and a timestamp. A timestamp of -1 means the key is not held. SetAllRect
        /// rebuilds the list on every grid change and resize.
        /// </summary>
        List<Pair> PairedList = new List<Pair>();
        public Point OverlayMargin
        {
            get { return overlayMargin; }
            set { overlayMargin = value; }
        }

        /// <summary>
        /// Read on each key down; when it is false, the click is not played.
        /// </summary>
        bool isSoundOn = true;
        public bool IsSoundOn
        {
            get { return isSoundOn; }
            set { isSoundOn = value; }
        }

        /// <summary>
        /// Read on each key down; when it is false, no 50 ms vibration is started.
        /// </summary>
        bool isVibrationOn = true;
        public bool IsVibrationOn
        {
            get { return isVibrationOn; }
            set { isVibrationOn = value; }
        }

        /// <summary>
        /// Changes only through this setter. The grid shifts in KeyControl_TouchMouseUp change
        /// SelectedGrid but not this value, so their QWERTY tests and the keyboard name passed to
        /// the adapter follow whatever was last set here.
        /// </summary>
        KeyboardName currentKeyboardName = KeyboardName.KOR_EASYHANGUL;
        public KeyboardName CurrentKeyboardName
        {
            get { return currentKeyboardName; }
            set
            {
                currentKeyboardName = value;
                // The grid is applied immediately, even before Loaded has read the hover styles.
                KeyboardStateShift(currentKeyboardName);
            }
        }


        /// <summary>
        /// Chooses which QWERTY grid the next landscape request for KOR_EASYHANGUL gets: true gives
        /// the lower grid, false the upper. KeyboardStateShift flips it on each such request.
        /// </summary>
        bool isKOR_QWERTY_SMALL = true;
        public HanGul_QWERTY()
        {
            InitializeComponent();
            hangulConvertingAdapter = new HangulConvertingAdapter();
            // The touch handler is not attached here but in Loaded, so that it can be paired with
            // its removal in Unloaded.
            SizeChanged += HanGul_QWERTY_SizeChanged;
            Loaded += Han_QWERTY_Loaded;
            Unloaded += HanGul_QWERTY_Unloaded;
            MouseLeave += HanGul_QWERTY_MouseLeave;
        }

        /// <summary>
        /// Key rectangles hold fixed positions and sizes, so a resize rebuilds them. This is
        /// skipped until a grid has been chosen.
        /// </summary>
        void HanGul_QWERTY_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (SelectedGrid != null)
            {
                SetAllRect(SelectedGrid);
            }
        }

        /// <summary>
        /// Leaving the control counts as a release: the held key is committed. If no key is held,
        /// FirstTouchedPair is null, the exception is swallowed and nothing is committed. In every
        /// case all key highlights are cleared afterwards.
        /// </summary>
        void HanGul_QWERTY_MouseLeave(object sender, MouseEventArgs e)
        {
            OverlayCanvas.Visibility = Visibility.Collapsed;
            try
            {
                this.KeyControl_TouchMouseUp(FirstTouchedPair.frameworkElement, FirstTouchedPair.frameworkElement.Tag as string);
                FirstTouchedPair = null;
            }
            catch (Exception)
            {
            }
            foreach (var item in PairedList)
            {
                SetHoverVisibility(item, false);
            }
        }

        void Han_QWERTY_Loaded(object sender, RoutedEventArgs e)
        {
            // The "as" casts give null for a missing or non-Style resource rather than throwing.
            OffBorderStyle = this.Resources["OffBorderStyle"] as Style;
            OnBorderStyle = this.Resources["OnBorderStyle"] as Style;
            OffTextBlockStyle = this.Resources["OffTextBlockStyle"] as Style;
            OnTextBlockStyle = this.Resources["OnTextBlockStyle"] as Style;

            // The grid is applied after the styles are read, so that the hover reset in
            // KeyboardStateShift assigns the real Off styles.
            KeyboardStateShift(CurrentKeyboardName);
            // The null check keeps a repeated Loaded from reloading the sound. If loading throws,
            // beepInstance stays null and the next Loaded tries again.
            if (beepInstance == null)
            {
                try
                {
                    // The click sound is loaded once, whether or not sound is on, so turning sound
                    // on later can play it.
                    using (var stream = TitleContainer.OpenStream("UserControls/Waves/Click.wav"))
                        beep = SoundEffect.FromStream(stream);
                    beepInstance = beep.CreateInstance();
                }
                catch (Exception)
                {
                }
            }

            if (vibrateController == null)
            {
                // The vibration controller is taken whether or not vibration is on at load time.
                vibrateController = VibrateController.Default;
            }
            // TouchEventHandler 저장
            Touch.FrameReported += new TouchFrameEventHandler(Touch_FrameReported);
        }

        // The static touch event lets go of the control when it leaves the screen; Loaded adds
        // the handler again when it comes back.
        void HanGul_QWERTY_Unloaded(object sender, RoutedEventArgs e)
        {
            // A newly built delegate removes the earlier one, because C# delegates compare equal
            // when their target and method match.
            Touch.FrameReported -= new TouchFrameEventHandler(Touch_FrameReported);
        }


        /// <summary>
        /// Feeds each character to the adapter as a KOR_EASYHANGUL key, whatever grid is shown, and
        /// raises the event once per character. For example, "ab" raises two events, each carrying
        /// InitialString plus that call's result. An empty string raises nothing, and a null one
        /// throws at text.Length.
        /// </summary>
        public void SetText(string text)
        {

            for (int i = 0; i < text.Length; i++)
            {
               
                    OnHangulTextInputCompleted(this, InitialString + hangulConvertingAdapter.GetCurrentString(text[i].ToString(), KeyboardName.KOR_EASYHANGUL).Replace("\0", ""));
                  
           
            }
         
        }

        /// <summary>
        /// Rebuilds PairedList from the key Borders of the grid. It relies on layout having run,
        /// since it reads ActualWidth, ActualHeight and visual transforms.
        /// </summary>
        void SetAllRect(Grid grid)
        {
            // A new list is made only when the field is null; otherwise the existing list is
            // cleared.
            if (PairedList == null || PairedList.Count == 0)
            {
                PairedList = new List<Pair>();
            }
            PairedList.Clear();
            // The typed foreach casts every child to Border, so any non-Border child throws
            // InvalidCastException.
            foreach (Border border in grid.Children)
            {
                if (border.Child is TextBlock)
                {
                    // Transforming (0,0) gives the key's top-left corner within the grid. For
                    // example, a 40×60 border placed 80 right and 120 down gives Rect(80, 120, 40,
                    // 60).
                    GeneralTransform gt = border.TransformToVisual(grid);
                    Point relativePoint = gt.Transform(new Point(0, 0));
                    PairedList.Add(new Pair(new Rect(relativePoint.X, relativePoint.Y, border.ActualWidth, border.ActualHeight), border.Child as TextBlock, -1));
                }
                else if (border.Child is Image)
                {
                    GeneralTransform gt = border.TransformToVisual(grid);
                    Point relativePoint = gt.Transform(new Point(0, 0));
                    PairedList.Add(new Pair(new Rect(relativePoint.X, relativePoint.Y, border.ActualWidth, border.ActualHeight), border.Child as Image, -1));
                }
                // Every border and its child get z-index 100, including borders whose child is
                // neither a TextBlock nor an Image and which are not recorded.
                Canvas.SetZIndex(border, 100);
                Canvas.SetZIndex(border.Child, 100);
            }


        }

        /// <summary>
        /// Swaps between the On and Off styles for a key; an Image key only gets its Border
        /// restyled. Elements not directly inside a Border are left untouched.
        /// </summary>
        void SetHoverVisibility(Pair pair, bool IsVisible)
        {
            if (pair.frameworkElement.Parent is Border)
            {
                if (IsVisible)
                {
                    (pair.frameworkElement.Parent as Border).Style = OnBorderStyle;
                    if (pair.frameworkElement is TextBlock)
                    {

                        (pair.frameworkElement as TextBlock).Style = OnTextBlockStyle;
                    }

                }
                else
                {
                    (pair.frameworkElement.Parent as Border).Style = OffBorderStyle;
                    if (pair.frameworkElement is TextBlock)
                    {
                        (pair.frameworkElement as TextBlock).Style = OffTextBlockStyle;
                    }
                }
            }
        }

        /// <summary>
        /// When Ignore is true, nothing is changed and the overlay keeps its current state; callers
        /// collapse it themselves for keys that should have no preview.
        /// </summary>
        void SetOverlayVisibility(Pair pair, bool IsVisible, bool Ignore = false, double HorizontalMargin = 0)
        {
         
            // Grids whose name lacks "QWERTY", such as KOR_EASYHANGUL, never show a preview.
            if (!SelectedGrid.Name.Contains("QWERTY"))//KOR_QWERTY_LOWER,KOR_QWERTY_UPPER,ENG_QWERTY_LOWER,ENG_QWERTY_UPPER,SYM_QWERTY_LOWER,SYM_QWERTY_UPPER 
            {
                return;
            }

            if (!Ignore)
            {
                if (IsVisible && pair.frameworkElement is TextBlock)
                {
                    OverlayTextBlock.Text = (pair.frameworkElement as TextBlock).Text;

                    // The preview is centred on the key's top-left corner, offset by half the key
                    // size, and HorizontalMargin shifts it along X. Example: a key at X=100 that
                    // is 40 wide, with margin 0, gives Left = 100 - 20 + 0 = 80 plus
                    // OverlayMargin.X.
                    Canvas.SetLeft(OverlayCanvas, pair.rect.X - pair.rect.Width / 2 + HorizontalMargin + OverlayMargin.X);
                    // The vertical position uses half the key height and OverlayMargin.Y, with no
                    // extra margin.
                    Canvas.SetTop(OverlayCanvas, pair.rect.Y - pair.rect.Height / 2 + OverlayMargin.Y);

                    OverlayCanvas.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    OverlayCanvas.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
        }

    
        /// <summary>
        /// Runs for every touch frame in the app, and measures point positions relative to this
        /// control. Frames with exactly one point handle press, slide and release; frames with two
        /// points handle rollover; any other count clears all feedback.
        /// </summary>
        void Touch_FrameReported(object sender, TouchFrameEventArgs e)
        {

            // Any exception abandons the rest of this frame without notice, including the
            // remaining keys in the loop.
            try
            {

                if (e.GetTouchPoints(this).Count == 1)
                {

                    foreach (TouchPoint touchPoint in e.GetTouchPoints(this))
                    {


                        foreach (Pair item in PairedList)
                        {
                            // A finger comes down on this key: it gets click, vibration, preview
                            // and highlight, and it becomes the held key.
                            if (item.rect.Contains(touchPoint.Position) && touchPoint.Action == TouchAction.Down)
                            {


                                if (IsSoundOn)
                                {
                                    beepInstance.Play();
                                }
                                if (IsVibrationOn)
                                {
                                    // The 50 ms pulse is queued through the Dispatcher rather than
                                    // started inline.
                                    this.Dispatcher.BeginInvoke(() => { vibrateController.Start(TimeSpan.FromMilliseconds(50)); });
                                }

                                // A timestamp other than -1 marks the key as held; the two-finger
                                // path commits keys marked this way.
                                item.timestamp = e.Timestamp;
                              
                                FirstTouchedPair = item;


                                FrameworkElement fElement = item.frameworkElement;

                                // The cast holds because SetAllRect records only children of
                                // Borders.
                                int column = (int)(fElement.Parent as Border).GetValue(Grid.ColumnProperty);


                                if (fElement is TextBlock)
                                {
                                    // Keys in column 0 shift the preview 20 to the right and keys
                                    // in column 18 shift it 20 to the left. Example: a 40-wide key
                                    // at X=0 in column 0 gives Left = 0 - 20 + 20 = 0 plus
                                    // OverlayMargin.X.
                                    if (column == 0)
                                    {
                                        SetOverlayVisibility(item, true, IsIgrnoredCharacter(fElement.Tag as string), 20);
                                    }
                                    else if (column == 18)
                                    {
                                        SetOverlayVisibility(item, true, IsIgrnoredCharacter(fElement.Tag as string), -20);
                                    }
                                    else
                                    {
                                        SetOverlayVisibility(item, true, IsIgrnoredCharacter(fElement.Tag as string));
                                    }
                                    // These are exactly the tags IsIgrnoredCharacter accepts. For
                                    // them SetOverlayVisibility changed nothing, so this collapse
                                    // hides any preview left over from an earlier key.
                                    if (((fElement.Tag as string).Contains("From"))
                                        || fElement.Tag as string == " " || fElement.Tag as string == "space")
                                    {

                                        OverlayCanvas.Visibility = Visibility.Collapsed;
                                    }
                                
                                }
                                else if (item.frameworkElement is Image)
                                {

                                    OverlayCanvas.Visibility = Visibility.Collapsed;
                                }

                                // Records this element so that a later Up on the same key commits
                                // it.
                                LastOverlayElement = item.frameworkElement;
                                SetHoverVisibility(item, true);
                            }
                            /// timeStamp가 다른값인 새로운 Touch Down이벤트일 경우 발생합니다.
                            else if (item.rect.Contains(touchPoint.Position) && touchPoint.Action == TouchAction.Move)
                            {

                                // Only a slide onto a different key acts; moving within the same
                                // key does nothing. The slide gives no click or vibration, unlike
                                // a fresh Down.
                                if (FirstTouchedPair != item)
                                {
                                    // The key slid away from is no longer held.
                                    if (FirstTouchedPair != null)
                                        FirstTouchedPair.timestamp = -1;
                                    item.timestamp = e.Timestamp;

                                    FirstTouchedPair = item;


                                    FrameworkElement fElement = item.frameworkElement;

                                    int column = (int)(fElement.Parent as Border).GetValue(Grid.ColumnProperty);


                                    if (fElement is TextBlock)
                                    {
                                        if (column == 0)
                                        {
                                            SetOverlayVisibility(item, true, IsIgrnoredCharacter(fElement.Tag as string), 20);
                                        }
                                        else if (column == 18)
                                        {
                                            SetOverlayVisibility(item, true, IsIgrnoredCharacter(fElement.Tag as string), -20);
                                        }
                                        else
                                        {
                                            SetOverlayVisibility(item, true, IsIgrnoredCharacter(fElement.Tag as string));
                                        }
                                        if (((fElement.Tag as string).Contains("From"))
                                            || fElement.Tag as string == " " || fElement.Tag as string == "space")
                                        {

                                            OverlayCanvas.Visibility = Visibility.Collapsed;
                                        }

                                    }
                                    else if (item.frameworkElement is Image)
                                    {

                                        OverlayCanvas.Visibility = Visibility.Collapsed;
                                    }

                                    LastOverlayElement = item.frameworkElement;
                                    SetHoverVisibility(item, true);
                                }
                            }

                            /// TouchUp 이벤트일 경우 발생합니다.
                            else if (item.rect.Contains(touchPoint.Position) && touchPoint.Action == TouchAction.Up)
                            {

                                // An Up over any key other than the last one pressed or slid onto
                                // commits nothing.
                                if (LastOverlayElement == item.frameworkElement)///Touch Down 이후에 Up이벤트일 경우에 발생합니다.
                                {
                                    item.timestamp = -1;

                                    FirstTouchedPair = null;
                                    SetOverlayVisibility(item, false);
                                    SetHoverVisibility(item, false);

                                    this.KeyControl_TouchMouseUp(item.frameworkElement, item.frameworkElement.Tag as string);

                                    // Stops this touch from also being raised as mouse events
                                    // until the finger lifts.
                                    e.SuspendMousePromotionUntilTouchUp();
                                }
                            }
                            else if (!item.rect.Contains(touchPoint.Position)) // 범위에서 벗어났을 경우
                            {
                                // Each frame clears the highlight of every key not under the
                                // finger.
                                SetHoverVisibility(item, false);

                                if (touchPoint.Action == TouchAction.Up)
                                {
                                    // The finger is lifted, so no key away from it is held any more.
                                    item.timestamp = -1;
                                    e.SuspendMousePromotionUntilTouchUp();
                                }
                            }
                        }
                    }
                }
                else if (e.GetTouchPoints(this).Count == 2)
                {
                   
                    foreach (TouchPoint touchPoint in e.GetTouchPoints(this))
                    {

                        foreach (Pair item in PairedList)
                        {
                            // Rollover: a key still marked as held from the one-finger path is
                            // committed when a second finger appears. Example: finger one holds
                            // "a", and finger two lands on "b"; the pass for finger one commits
                            // "a" and sets its timestamp to -1.
                            if (item.rect.Contains(touchPoint.Position) && item.timestamp != -1)
                            {
                               
                                this.KeyControl_TouchMouseUp(item.frameworkElement, item.frameworkElement.Tag as string);

                                item.timestamp = -1;
                            }
                            else
                            {
                                // A key touched in a two-finger frame gets click and vibration
                                // only on Down, plus preview and highlight. It does not get a
                                // timestamp or become LastOverlayElement.
                                if (item.rect.Contains(touchPoint.Position) && (touchPoint.Action == TouchAction.Down || touchPoint.Action == TouchAction.Move))
                                {
                                    if (IsSoundOn && touchPoint.Action == TouchAction.Down)
                                    {
                                        beepInstance.Play();
                                    }
                                    if (IsVibrationOn && touchPoint.Action == TouchAction.Down)
                                    {
                                        this.Dispatcher.BeginInvoke(() => { vibrateController.Start(TimeSpan.FromMilliseconds(50)); });
                                    }

                                    FrameworkElement fElement = item.frameworkElement;

                                    int column = (int)(fElement.Parent as Border).GetValue(Grid.ColumnProperty);

                                    if (fElement is TextBlock)
                                    {
                                        if (column == 0)
                                        {
                                            SetOverlayVisibility(item, true, IsIgrnoredCharacter(fElement.Tag as string), 20);
                                        }
                                        else if (column == 18)
                                        {
                                            SetOverlayVisibility(item, true, IsIgrnoredCharacter(fElement.Tag as string), -20);
                                        }
                                        else
                                        {
                                            SetOverlayVisibility(item, true, IsIgrnoredCharacter(fElement.Tag as string));
                                        }
                                        if (((fElement.Tag as string).Contains("From"))
                                            || fElement.Tag as string == " " || fElement.Tag as string == "space")
                                        {

                                            OverlayCanvas.Visibility = Visibility.Collapsed;
                                        }

                                    }
                                    else if (item.frameworkElement is Image)
                                    {

                                        OverlayCanvas.Visibility = Visibility.Collapsed;
                                    }

                                    SetHoverVisibility(item, true);
                                }
                                else
                                {
                                    // This runs for each point in turn, so a key lit during the
                                    // first point's pass is turned off again during the second
                                    // point's pass. At the end of the frame, only keys under the
                                    // last listed point stay highlighted.
                                    SetHoverVisibility(item, false);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Frames with no points or more than two points hide the preview and clear all
                    // highlights, without committing anything.
                    OverlayCanvas.Visibility = Visibility.Collapsed;

                    foreach (TouchPoint touchPoint in e.GetTouchPoints(this))
                    {
                        foreach (Pair item in PairedList)
                        {
                            SetHoverVisibility(item, false);
                        }
                    }
                }

            }
            catch (Exception)
            {
            }
            
        }

        /// <summary>
        /// Handles a committed key. "Ignore" is dropped, and each listed From_ tag switches grid
        /// and returns before any text is produced. Every other tag, including " " and "space",
        /// goes to the adapter and raises the event.
        /// </summary>
        void KeyControl_TouchMouseUp(object sender, string key)
        {
            EnteredCharacter = key;
            OverlayCanvas.Visibility = Visibility.Collapsed;
            if (EnteredCharacter == "Ignore")
            {
                EnteredCharacter = string.Empty;
                return;
            }
            
            else if(EnteredCharacter=="From_Kor_Lang")
            {
                // Switch tags never reach the adapter, so they produce no text event.
                KeyboardStateShift(ENG_QWERTY_LOWER);
                return;
            }
            else if (EnteredCharacter == "From_Kor_123")
            {
                KeyboardStateShift(SYM_QWERTY_LOWER);
                return;
            }
            else if(EnteredCharacter== "From_KOR_QWERTY_LOWER_Arrow")
            {
                // The QWERTY test reads CurrentKeyboardName rather than the grid now shown. A
                // KOR_EASYHANGUL setting therefore leads back to KOR_EASYHANGUL, which
                // KeyboardStateShift in landscape turns into a QWERTY grid again.
                if(CurrentKeyboardName.ToString().Contains("QWERTY")==true)
                {
                    KeyboardStateShift(KOR_QWERTY_UPPER); 
                }
                else
                {
                    KeyboardStateShift(KOR_EASYHANGUL);
                }
                
                return;
            }
            
            else if (EnteredCharacter == "From_KOR_QWERTY_LOWER_123")
            {
                KeyboardStateShift(SYM_QWERTY_LOWER);
                return;
            }
            else if (EnteredCharacter == "From_KOR_QWERTY_LOWER_Lang")
            {
                KeyboardStateShift(ENG_QWERTY_LOWER);
                return;
            }

            else if (EnteredCharacter == "From_KOR_QWERTY_UPPER_Arrow")
            {
                if (CurrentKeyboardName.ToString().Contains("QWERTY") == true)
                {
                    KeyboardStateShift(KOR_QWERTY_LOWER);
                }
                else
                {
                    KeyboardStateShift(KOR_EASYHANGUL);
                }
               
                return;
            }

            else if (EnteredCharacter == "From_KOR_QWERTY_UPPER_123")
            {
                KeyboardStateShift(SYM_QWERTY_LOWER);
                return;
            }
            else if (EnteredCharacter == "From_KOR_QWERTY_UPPER_Lang")
            {
                KeyboardStateShift(ENG_QWERTY_UPPER);
                return;
            }

            else if (EnteredCharacter == "From_ENG_QWERTY_LOWER_Arrow")
            {
                KeyboardStateShift(ENG_QWERTY_UPPER);
                return;
            }

            else if (EnteredCharacter == "From_ENG_QWERTY_LOWER_123")
            {
                KeyboardStateShift(SYM_QWERTY_LOWER);
                return;
            }
            else if (EnteredCharacter == "From_ENG_QWERTY_LOWER_Lang")
            {
                if (CurrentKeyboardName.ToString().Contains("QWERTY") == true)
                {
                    KeyboardStateShift(KOR_QWERTY_LOWER);
                }
                else
                {
                    KeyboardStateShift(KOR_EASYHANGUL);
                }
                
                return;
            }

            else if (EnteredCharacter == "From_ENG_QWERTY_UPPER_Arrow")
            {
                KeyboardStateShift(ENG_QWERTY_LOWER);
                return;
            }

            else if (EnteredCharacter == "From_ENG_QWERTY_UPPER_123")
            {
                KeyboardStateShift(SYM_QWERTY_LOWER);
                return;
            }
            else if (EnteredCharacter == "From_ENG_QWERTY_UPPER_Lang")
            {
                if (CurrentKeyboardName.ToString().Contains("QWERTY") == true)
                {
                    KeyboardStateShift(KOR_QWERTY_UPPER);
                }
                else
                {
                    KeyboardStateShift(KOR_EASYHANGUL);
                }
                
                return;
            }
            else if (EnteredCharacter == "From_SYM_QWERTY_LOWER_Arrow")
            {
                KeyboardStateShift(SYM_QWERTY_UPPER);
                return;
            }

            else if (EnteredCharacter == "From_SYM_QWERTY_LOWER_123")
            {
                if (CurrentKeyboardName.ToString().Contains("QWERTY") == true)
                {
                    KeyboardStateShift(KOR_QWERTY_LOWER);
                }
                else
                {
                    KeyboardStateShift(KOR_EASYHANGUL);
                }
                
                return;
            }
            else if (EnteredCharacter == "From_SYM_QWERTY_LOWER_Lang")
            {
                if (CurrentKeyboardName.ToString().Contains("QWERTY") == true)
                {
                    KeyboardStateShift(KOR_QWERTY_LOWER);
                }
                else
                {
                    KeyboardStateShift(KOR_EASYHANGUL);
                }
                
                return;
            }

            else if (EnteredCharacter == "From_SYM_QWERTY_UPPER_Arrow")
            {
                KeyboardStateShift(SYM_QWERTY_LOWER);
                return;
            }

            else if (EnteredCharacter == "From_SYM_QWERTY_UPPER_123")
            {
                if (CurrentKeyboardName.ToString().Contains("QWERTY") == true)
                {
                    KeyboardStateShift(KOR_QWERTY_LOWER);
                }
                else
                {
                    KeyboardStateShift(KOR_EASYHANGUL);
                }
                
                return;
            }
            else if (EnteredCharacter == "From_SYM_QWERTY_UPPER_Lang")
            {
                if (CurrentKeyboardName.ToString().Contains("QWERTY") == true)
                {
                    KeyboardStateShift(KOR_QWERTY_LOWER);
                }
                else
                {
                    KeyboardStateShift(KOR_EASYHANGUL);
                }
               
                return;
            }

            

            // NUL characters in the adapter's result are removed before InitialString is
            // prepended.
            ResultText = InitialString + hangulConvertingAdapter.GetCurrentString(key, CurrentKeyboardName).Replace("\0", "");

            // The sender is the touched element, or the key element handed in by MouseLeave.
            OnHangulTextInputCompleted(sender, ResultText);

            // Shift gives one upper-case Korean character, then the lower grid is back.
            CheckKoreanLargeCharacter();
        }

        /// <summary>
        /// Returns true for tags containing "From", a single space, or "space"; these keys get no
        /// preview. A null tag throws, and the touch handler's catch absorbs the exception.
        /// </summary>
        bool IsIgrnoredCharacter(string inputTag)
        {
            if ((inputTag.Contains("From"))
                || inputTag == " " || inputTag == "space")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks the upper grid's Visibility rather than SelectedGrid, and drops back to the lower
        /// Korean QWERTY grid after one character.
        /// </summary>
        void  CheckKoreanLargeCharacter()
        {
            if (KOR_QWERTY_UPPER.Visibility == Visibility.Visible)
            {
                KeyboardStateShift(KOR_QWERTY_LOWER);
            }
        }

        /// <summary>
        /// The grid is looked up by the enum member's name, so each grid's name must match it
        /// exactly. An unknown name gives null, which throws once the Grid overload reads
        /// SelectedGrid.Name.
        /// </summary>
        void KeyboardStateShift(KeyboardName keyboardName)
        {
            SelectedGrid = this.FindName(keyboardName.ToString()) as Grid;

            KeyboardStateShift(SelectedGrid);
        }


        void KeyboardStateShift(Grid grid)
        {
            SelectedGrid = grid;

            // In any landscape orientation, a request for KOR_EASYHANGUL becomes a QWERTY grid,
            // alternating on each request. Example: the first request gives KOR_QWERTY_LOWER and
            // sets the flag to false, and the second gives KOR_QWERTY_UPPER.
            if (SelectedGrid == KOR_EASYHANGUL && 
                (App.Orientation==PageOrientation.Landscape||
                App.Orientation==PageOrientation.LandscapeLeft||
                App.Orientation==PageOrientation.LandscapeRight))
            {
                if (isKOR_QWERTY_SMALL)
                {
                    SelectedGrid = KOR_QWERTY_LOWER;
                }
                else
                {
                    SelectedGrid = KOR_QWERTY_UPPER;
                }
                isKOR_QWERTY_SMALL = !isKOR_QWERTY_SMALL;
            }
            // The visual state's name is "VisualState_" followed by the grid's name, so each grid
            // needs a matching state.
            VisualStateManager.GoToState(this, "VisualState_" + SelectedGrid.Name, false);
            // Layout is forced before SetAllRect so the new grid's key sizes and positions are
            // current; without it, the rectangles would be measured from the previous layout.
            LayoutRoot.UpdateLayout();


            SetAllRect(SelectedGrid);

            // Every key of the new grid starts unhighlighted.
            foreach (var item in PairedList)
            {
                SetHoverVisibility(item, false);
            }
        }


        /// <summary>
        /// Shows KOR_EASYHANGUL, or KOR_QWERTY_LOWER when the argument is false. Unlike
        /// KeyboardStateShift, it skips the landscape redirect, leaves isKOR_QWERTY_SMALL alone and
        /// does not change CurrentKeyboardName.
        /// </summary>
        public void SetKOR_EASYHANGUL(bool toKOR_EASYHANGUL = true)
        {
            if (toKOR_EASYHANGUL)
            {
                SelectedGrid = KOR_EASYHANGUL;
                VisualStateManager.GoToState(this, "VisualState_KOR_EASYHANGUL", false);
                LayoutRoot.UpdateLayout();
                SetAllRect(KOR_EASYHANGUL);
                foreach (var item in PairedList)
                {
                    SetHoverVisibility(item, false);
                }
            }
            else
            {
                SelectedGrid = KOR_QWERTY_LOWER;
                VisualStateManager.GoToState(this, "VisualState_KOR_QWERTY_LOWER", false);
                LayoutRoot.UpdateLayout();
                SetAllRect(KOR_QWERTY_LOWER);
                foreach (var item in PairedList)
                {
                    SetHoverVisibility(item, false);
                }
            }

        }

      
        #region event handlers

        /// <summary>
        /// Raised once per committed text key and once per SetText character, carrying the full
        /// string to show.
        /// </summary>
        public event HangulTextInputCompletedEventHandler HangulTextInputCompleted;

        protected virtual void OnHangulTextInputCompleted(object sender, string input)
        {
            // The handler is copied to a local first, so a subscriber removed between the null
            // check and the call cannot cause a call through null.
            HangulTextInputCompletedEventHandler handler = HangulTextInputCompleted;
            if (handler != null)
            {
                handler(sender, input);
            }
        }
        #endregion
    }
}
