using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using BeltaRo.Core;


namespace BeltaRo.Widgets
{
    /// <summary>
    /// The ClockBase class provides a basic clock widget.
    /// </summary>
    [TemplateVisualState(Name = "Pulsing", GroupName = "PulseStates")]
    [TemplateVisualState(Name = "NonPulsing", GroupName = "PulseStates")]
    public class ClockBase : SpinningControlContainer
    {
        /// <summary>
        /// Default for Pulse, so a new clock pulses its colon unless told otherwise.
        /// </summary>
        private const bool PULSE_DEFAULT = true;
        
        /// <summary>
        /// Changing Pulse drives the PulseStates visual group through OnPulseChanged; the template
        /// must define states named "Pulsing" and "NonPulsing" or GoToState finds nothing to switch
        /// to.
        /// </summary>
        public static readonly DependencyProperty PulseProperty =
            DependencyProperty.Register("Pulse", typeof(bool), typeof(ClockBase), new PropertyMetadata(PULSE_DEFAULT, new PropertyChangedCallback(OnPulseChanged)));

        /// <summary>
        /// Gets or sets the colon pulse flag.
        /// </summary>
        /// <value>If true the colon will pulse once per second; otherwise it will be displayed as a steady state.</value>
        public bool Pulse
        {
            get { return (bool)GetValue(PulseProperty); }
            set { SetValue(PulseProperty, value); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClockBase"/> class.
        /// </summary>
        public ClockBase()
        {
            // The default style key selects the template keyed by ClockBase, which supplies the
            // pulse states.
            this.DefaultStyleKey = typeof(ClockBase);

            // The property-changed callback only runs when Pulse changes, so a clock left at its
            // default would never enter a state; the Loaded handler applies the current value once
            // the template exists.
            this.Loaded += new RoutedEventHandler(ClockBase_Loaded);
        }

        /// <summary>
        /// Update the visual pulsing state machine one more time after the initial GO occurs.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClockBase_Loaded(object sender, RoutedEventArgs e)
        {
            // Passes empty event args because OnPulseChanged reads only clock.Pulse, never the old
            // or new value in the args.
            OnPulseChanged(this, new DependencyPropertyChangedEventArgs());
        }

        /// <summary>
        /// Shared by the property callback and the Loaded handler; maps true to "Pulsing" and false
        /// to "NonPulsing", with transitions enabled.
        /// </summary>
        private static void OnPulseChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            // A soft cast, so a call with any other object type does nothing rather than throwing.
            ClockBase clock = o as ClockBase;
            if (clock != null)
            {
                if (clock.Pulse)
                    VisualStateManager.GoToState(clock, "Pulsing", true);
                else
                    VisualStateManager.GoToState(clock, "NonPulsing", true);
            }
        }
    }

    /// <summary>
    /// The Clock class provides a simple clock widget.
    /// </summary>
    public class Clock : SpinningControlContainer, INotifyPropertyChanged
    {
        /// <summary>
        /// Seconds are shown by default.
        /// </summary>
        private const bool HAS_SECONDS_DEFAULT = true;
        /// <summary>
        /// Automatic defers the 12/24-hour choice to the current culture, see Show12HoursFormat.
        /// </summary>
        private const ClockTimeFormat TIME_FORMAT_DEFAULT = ClockTimeFormat.Automatic;


        public static readonly DependencyProperty HasSecondsProperty =
            DependencyProperty.Register("HasSeconds", typeof(bool), typeof(Clock), new PropertyMetadata(HAS_SECONDS_DEFAULT, new PropertyChangedCallback(OnHasSecondsChanged)));

        /// <summary>
        /// Changing TimeFormat raises PropertyChanged for "TimeFormat" and
        /// "AntePostMeridiemVisibility"; the digit properties pick up the new format on the next
        /// timer tick, up to a second later.
        /// </summary>
        public static readonly DependencyProperty TimeFormatProperty =
            DependencyProperty.Register("TimeFormat", typeof(ClockTimeFormat), typeof(Clock), new PropertyMetadata(TIME_FORMAT_DEFAULT, new PropertyChangedCallback(OnTimeFormatChanged)));

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets whether the clock widget should show seconds.
        /// </summary>
        /// <value>True to show seconds; otherwise False.</value>
        [Category("BeltaRo")]
        public bool HasSeconds
        {
            get { return (bool)GetValue(HasSecondsProperty); }
            set { SetValue(HasSecondsProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates the time format (12 or 24 hours).
        /// </summary>
        [Category("BeltaRo")]
        public virtual ClockTimeFormat TimeFormat
        {
            get { return (ClockTimeFormat)GetValue(TimeFormatProperty); }
            set { SetValue(TimeFormatProperty, value); }
        }

        /// <summary>
        /// Ticks on the UI dispatcher, so the Tick handler may raise PropertyChanged for bound
        /// elements without marshalling.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();

        /// <summary>
        /// Initializes a new instance of the <see cref="Clock"/> class. 
        /// </summary>
        public Clock()
        {
            this.DefaultStyleKey = typeof(Clock);

            // One-second interval so the seconds digits advance; ticks are not aligned to the
            // wall-clock second, so a change can show up to a second late.
            timer.Interval = new TimeSpan(0, 0, 1);
            timer.Tick += new EventHandler(timer_Tick);

            // The timer runs only while the control is in the visual tree; Unloaded stops it so a
            // removed clock stops ticking.
            this.Loaded += new RoutedEventHandler(Clock_Loaded);
            this.Unloaded += new RoutedEventHandler(Clock_Unloaded);
        }

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        protected virtual void OnPropertyChanged(string info)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }

        /// <summary>
        /// All digit properties are computed from DateTime.Now on every read, so announcing them
        /// every tick is what makes bindings re-read the time. AntePostMeridiemVisibility is not
        /// raised here.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            // Each getter calls DateTime.Now separately, so digits read across a minute or hour
            // boundary can briefly disagree until the next tick.
            OnPropertyChanged("HoursHigh");
            OnPropertyChanged("HoursLow");
            OnPropertyChanged("MinutesHigh");
            OnPropertyChanged("MinutesLow");
            OnPropertyChanged("SecondsHigh");
            OnPropertyChanged("SecondsLow");
            OnPropertyChanged("AmPmIndex");
        }

        private void Clock_Loaded(object sender, RoutedEventArgs e)
        {
            timer.Start();
        }

        private void Clock_Unloaded(object sender, RoutedEventArgs e)
        {
            timer.Stop();
        }

        /// <summary>
        /// Raises "HasSeconds", the name the template binds to.
        /// </summary>
        private static void OnHasSecondsChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            Clock clock = (Clock)dependencyObject;
            clock.OnPropertyChanged("HasSeconds");
        }

        private static void OnTimeFormatChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            Clock clock = (Clock)dependencyObject;
            clock.OnPropertyChanged("TimeFormat");
            clock.OnPropertyChanged("AntePostMeridiemVisibility");
        }

        /// <summary>
        /// Gets the maximim digit allowed to display on the clock.
        /// </summary>
        /// <value>Always 2.</value>
        public int HoursHighMaximum
        {
            // The hour's tens digit never exceeds 2 in 24-hour format (23) and is at most 1 in
            // 12-hour format.
            get { return 2; }
        }

        /// <summary>
        /// Gets a value that whether or not the value 0 will be displayed as a blank or hollow.
        /// </summary>
        /// <value>Always true.</value>
        public bool HoursHighShowZeroAsBlank
        {
            // Lets the template hide the leading zero of the hour, for example "9:05" rather than
            // "09:05".
            get { return true; }
        }

        /// <summary>
        /// gets the high order value of the hour displayed on the clock.
        /// </summary>
        public int HoursHigh
        {
            // In 12-hour format the hour maps to 1..12: hour 0 shows as 12, 1..12 stay as is,
            // 13..23 subtract 12. Example: 15 gives 3, tens digit 0.
            get
            {
                int hour = DateTime.Now.Hour;
                if (Show12HoursFormat())
                {
                    // Midnight (hour 0) displays as 12, tens digit 1.
                    if (hour == 0)
                        return 1;
                    else if (hour <= 12)
                        return hour / 10;
                    else
                        return (hour - 12) / 10;
                }
                else
                    return hour / 10;
            }
        }

        /// <summary>
        /// gets the low order value of the hour displayed on the clock.
        /// </summary>
        public int HoursLow
        {
            get
            {
                // Low digit follows the same 12-hour mapping as HoursHigh; example: 22 gives 10,
                // so HoursLow is 0 and HoursHigh is 1.
                int hour = DateTime.Now.Hour;
                if (Show12HoursFormat())
                {
                    // Midnight (hour 0) displays as 12, units digit 2.
                    if (hour == 0)
                        return 2;
                    else if (hour <= 12)
                        return hour % 10;
                    else
                        return (hour - 12) % 10;
                }
                else
                    return hour % 10;
            }
        }

        /// <summary>
        /// gets the high order value of the minute displayed on the clock.
        /// </summary>
        public int MinutesHigh
        {
            get { return DateTime.Now.Minute / 10; }
        }

        /// <summary>
        /// gets the low order value of the minute displayed on the clock.
        /// </summary>
        public int MinutesLow
        {
            get { return DateTime.Now.Minute % 10; }
        }

        /// <summary>
        /// gets the high order value of the second displayed on the clock.
        /// </summary>
        public int SecondsHigh
        {
            get { return DateTime.Now.Second / 10; }
        }

        /// <summary>
        /// gets the low order value of the second displayed on the clock.
        /// </summary>
        public int SecondsLow
        {
            get { return DateTime.Now.Second % 10; }
        }

        /// <summary>
        /// gets the value that determines whether the clock is in 'am' or 'pm'.
        /// </summary>
        /// <remarks>This value matches an index into a bitmap.</remarks>
        public int AmPmIndex
        {
            get
            {
                // Index 0 is ante meridiem (hours 0..11), 1 is post meridiem (12..23); computed
                // even in 24-hour format, where the indicator is collapsed.
                if (DateTime.Now.Hour < 12)
                    return 0;
                else
                    return 1;
            }
        }

        /// <summary>
        /// gets the visualbility value that controls the displayed ante/post meridiem image.
        /// </summary>
        public Visibility AntePostMeridiemVisibility
        {
            // Not raised by the timer, only when TimeFormat changes.
            get
            {
                if (Show12HoursFormat())
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Explicit formats win; Automatic uses 12-hour format exactly when the current culture has
        /// a non-empty AM designator.
        /// </summary>
        private bool Show12HoursFormat()
        {
            if (TimeFormat == ClockTimeFormat.TwelveHours)
                return true;
            else if (TimeFormat == ClockTimeFormat.TwentyfourHours)
                return false;
            else
            {
                // Read on every call, so a change of CurrentCulture on the UI thread is picked up
                // at the next tick.
                System.Globalization.DateTimeFormatInfo dateTimeFormat = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat;
                if (dateTimeFormat.AMDesignator.Length == 0)
                    return false;
                else
                    return true;
            }
        }

        /// <summary>
        /// Defines the available time format values.
        /// </summary>
        public enum ClockTimeFormat : int
        {
            Automatic = 0,
            TwelveHours = 1,
            TwentyfourHours = 2
        }
    }
}
