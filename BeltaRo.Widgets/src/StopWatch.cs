/*
 * Counts elapsed whole seconds with a one-second DispatcherTimer and exposes them as six digit
 * properties (high and low digits of hours, minutes and seconds) for the control template to bind
 * to. Start, Stop and the start/stop button toggle the timer and raise a change for IsRunning.
 * Each tick increments the counter, and ShowTime then raises changes for all six digits so
 * bindings re-read them. Reset zeroes the counter without changing whether the timer runs.
 * Unloading stops the timer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using BeltaRo.Core;
using System.ComponentModel;

namespace BeltaRo.Widgets
{
    [TemplatePart(Name = "PART_StartStopButton", Type = typeof(Button))]
    [TemplatePart(Name = "PART_ResetButton", Type = typeof(Button))]
    public class StopWatch : SpinningControlContainer, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        DispatcherTimer timer = new DispatcherTimer();
        /// <summary>
        /// Elapsed seconds; changed only by a tick or by Reset.
        /// </summary>
        int counter;

        private Button startStopButton;
        private Button resetButton;

        #region Constructor and Methods. 
        public StopWatch()
        {
            DefaultStyleKey = typeof(StopWatch);

            // A one-second interval makes each tick add exactly one to counter, so the digit
            // properties read it as seconds.
            timer.Interval = new TimeSpan(0, 0, 1);
            timer.Tick += new EventHandler(timer_Tick);

            // Stopping on Unloaded keeps the timer from ticking after the control leaves the tree.
            this.Unloaded += new RoutedEventHandler(StopWatch_Unloaded);
        }

        public void Start()
        {
            timer.Start();
            // IsRunning reads timer.IsEnabled, so the notification must follow the Start or Stop
            // call.
            OnPropertyChanged("IsRunning");
        }

        public void Stop()
        {
            timer.Stop();
            OnPropertyChanged("IsRunning");
        }

        public void Reset()
        {
            counter = 0;
            ShowTime();
        }

        /// <summary>
  	    /// Invoked when the visual tree of a control has been applied.
  	    /// </summary>
  	    public override void OnApplyTemplate()
  	    {
  	        // Always call the base.
  	        base.OnApplyTemplate();

  	        // A missing or non-Button part gives null, which the checks below skip.
  	        startStopButton = GetTemplateChild("PART_StartStopButton") as Button;
  	        resetButton = GetTemplateChild("PART_ResetButton") as Button;

            // Wire up event handlers. 
  	        if (startStopButton != null)
  	        {
                startStopButton.Click += new RoutedEventHandler(startStopButton_Click);
                startStopButton.SizeChanged += new SizeChangedEventHandler(Button_SizeChanged);
  	        }

            if (resetButton != null)
            {
                resetButton.Click += new RoutedEventHandler(resetButton_Click);
                resetButton.SizeChanged += new SizeChangedEventHandler(Button_SizeChanged);
            }
  	    }

        protected virtual void OnPropertyChanged(string info)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Keeps a button at least as wide as it is tall, for example 40 by 60 becomes 60 wide. The
        /// resize raises SizeChanged again, but width then equals height, so the check stops.
        /// </summary>
        private void Button_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var button = sender as Button;
            if (button != null)
            {
                if (button.ActualWidth < button.ActualHeight)
                {
                    button.Width = button.ActualHeight;
                }
            }
        }
        void startStopButton_Click(object sender, RoutedEventArgs e)
        {
            // The timer's own enabled state is the single running flag, so each click flips it.
            if (timer.IsEnabled) Stop();
            else Start();
        }

        void resetButton_Click(object sender, RoutedEventArgs e)
        {
            Reset();
        }

        void timer_Tick(object sender, EventArgs e)
        {
            counter++;
            ShowTime();
        }

        private void StopWatch_Unloaded(object sender, RoutedEventArgs e)
        {
            Stop();
        }

        private void ShowTime()
        {
            // notify that all digits have changed
            OnPropertyChanged("HoursHigh");
            OnPropertyChanged("HoursLow");
            OnPropertyChanged("MinutesHigh");
            OnPropertyChanged("MinutesLow");
            OnPropertyChanged("SecondsHigh");
            OnPropertyChanged("SecondsLow");
        }

        #endregion

        #region Properties

        public int HoursHighMaximum { get { return 9; } }
        public bool HoursHighShowZeroAsBlank { get { return false; } }
        /// <summary>
        /// Each digit divides the seconds by its place value and wraps by its base. For counter
        /// 3725: HoursLow 1, MinutesHigh 0, MinutesLow 2, SecondsHigh 0, SecondsLow 5, giving
        /// 01:02:05. Hours wrap after 99.
        /// </summary>
        public int HoursHigh { get { return (counter / (10 * 3600)) % 10; } }
        public int HoursLow { get { return (counter / 3600) % 10; } }
        public int MinutesHigh { get { return (counter / 600) % 6; } }
        public int MinutesLow { get { return (counter / 60) % 10; } }
        public int SecondsHigh { get { return (counter / 10) % 6; } }
        public int SecondsLow { get { return counter % 10; } }
        /// <summary>
        /// Fixed values give a 24-hour display with no AM/PM indicator.
        /// </summary>
        public int AmPmIndex { get { return 0; } }
        public Visibility AntePostMeridiemVisibility { get { return Visibility.Collapsed; } }
        public Boolean IsRunning { get { return timer.IsEnabled; } }
        public Boolean HasSeconds { get { return true; } }

        #endregion
    }
}
