using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Collections.Generic;
using System.Globalization;
using BeltaRo.Core;


namespace BeltaRo.Widgets
{
    /// <summary>
    /// Implements a date picker widget.
    /// </summary>
    [TemplateVisualState(Name = "Valid", GroupName = "ValidityStates")]
    [TemplateVisualState(Name = "Invalid", GroupName = "ValidityStates")]
    [TemplatePart(Name = "PART_JogDial", Type = typeof(BeltaRo.Core.JogDial))]
    public class DatePicker : SpinningControlContainer, INotifyPropertyChanged
    {
        private const int DEFAULT_YEAR_RANGE = 10;
        private const Visibility DEFAULT_YEAR_VISIBILITY = Visibility.Visible;
        private const Visibility DEFAULT_JOGDIAL_VISIBILITY = Visibility.Visible;
     
		/// <summary>
        /// Identifies the SelectedDate dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedDateProperty =
            DependencyProperty.Register("SelectedDate", typeof(DateTime?), typeof(DatePicker), new PropertyMetadata(DateTime.Now, new PropertyChangedCallback(OnSelectedDateChanged)));

        /// <summary>
        /// Identifies the DisplayDateStart dependency property.
        /// </summary>
        public static readonly DependencyProperty DisplayDateStartProperty =
            DependencyProperty.Register("DisplayDateStart", typeof(DateTime), typeof(DatePicker), new PropertyMetadata(DateTime.Now.AddYears(-DEFAULT_YEAR_RANGE), new PropertyChangedCallback(OnStartEndChanged)));

        /// <summary>
        /// Identifies the DisplayDateEnd dependency property.
        /// </summary>
        public static readonly DependencyProperty DisplayDateEndProperty =
            DependencyProperty.Register("DisplayDateEnd", typeof(DateTime), typeof(DatePicker), new PropertyMetadata(DateTime.Now.AddYears(DEFAULT_YEAR_RANGE), new PropertyChangedCallback(OnStartEndChanged)));

        /// <summary>
        /// Identifies the YearVisibility dependency property.
        /// </summary>
        public static readonly DependencyProperty YearVisibilityProperty =
            DependencyProperty.Register("YearVisibility", typeof(Visibility), typeof(DatePicker), new PropertyMetadata(DEFAULT_YEAR_VISIBILITY));

        /// <summary>
        /// Identifies the JogDialVisibility dependency property.
        /// </summary>
        public static readonly DependencyProperty JogDialVisibilityProperty =
            DependencyProperty.Register("JogDialVisibility", typeof(Visibility), typeof(DatePicker), new PropertyMetadata(DEFAULT_JOGDIAL_VISIBILITY));

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private event EventHandler _SelectedDateChanged;
        /// <summary>
        /// Occurs when the <see cref="SelectedDate"/> property changes.
        /// </summary>
        public event EventHandler SelectedDateChanged
        {
            add { _SelectedDateChanged += value; }
            remove { _SelectedDateChanged -= value; }
        }

        /// <summary>
        /// Gets or sets the currently selected date.
        /// </summary>
        /// <value>A <see cref="System.DateTime"/> object that represents the selected date.</value>
        [Category("BeltaRo")]
        [Description("Gets or sets the currently selected date.")]
        public DateTime? SelectedDate
        {
            get { return (DateTime?)GetValue(SelectedDateProperty); }
            set 
            {
                // Null compares false against both bounds, so null always passes this check and
                // marks the picker Invalid.
                if (value < DisplayDateStart || value > DisplayDateEnd)
                    throw new ArgumentOutOfRangeException("Date is not with min/max bounds!");
                SetValue(SelectedDateProperty, value); 
            }
        }

        /// <summary>
        /// Gets or sets that lower limit of the dates that can be selected.
        /// </summary>
        /// <value>A <see cref="System.DateTime"/> object that represents the first date that can be selected in the DatePicker.</value>
        [Description("Gets or sets the first date to be displayed.")]
        [Category("BeltaRo")]
        public DateTime DisplayDateStart
        {
            get { return (DateTime)GetValue(DisplayDateStartProperty); }
            set
            {
                // The end is pushed forward before the start is stored, so DisplayDateEnd's own
                // setter still sees the old start and does not call back into this one.
                if (DisplayDateEnd < value)
                    DisplayDateEnd = value;
                // The selected date is clamped before the start is stored, so the range check in
                // SelectedDate uses the old start; a value past the old end throws there.
                if(SelectedDate < value)
                    SelectedDate = value;
                SetValue(DisplayDateStartProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets that upper limit of the dates that can be selected.
        /// </summary>
        /// <value>A <see cref="System.DateTime"/> object that represents the last date that can be selected in the DatePicker.</value>
        [Category("BeltaRo")]
        [Description("Gets or sets the last date to be displayed.")]
        public DateTime DisplayDateEnd
        {
            get { return (DateTime)GetValue(DisplayDateEndProperty); }
            set
            {
                // Mirrors DisplayDateStart: the start is pulled back first, and the selected date
                // is clamped before the new end is stored.
                if (DisplayDateStart > value)
                    DisplayDateStart = value;
                if (SelectedDate > value)
                    SelectedDate = value;
                SetValue(DisplayDateEndProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the year visibility.
        /// Show the year search aspect of the datepicker
        /// </summary>
        /// <value>The year visibility.</value>
        /// <remarks>The default value is Visibility.Visible</remarks>
        [Category("BeltaRo")]
        [Description("Gets or sets the year visibility.")]
        public Visibility YearVisibility
        {
            get { return (Visibility)GetValue(YearVisibilityProperty); }
            set { SetValue(YearVisibilityProperty, value); }
        }

        /// <summary>
        /// Gets or sets the jogdial visibility.
        /// </summary>
        [Category("BeltaRo")]
        [Description("Gets or sets the jogdial visibility.")]
        public Visibility JogDialVisibility
        {
            get { return (Visibility)GetValue(JogDialVisibilityProperty); }
            set { SetValue(JogDialVisibilityProperty, value); }
        }

        /// <summary>
        /// The spinner collections and digit fields are a view model of SelectedDate, kept in step
        /// by SetModelValues and SetSelectedDate.
        /// </summary>
        private IList<string> dayNames;
        private IList<string> monthNames;
        private JogDial jogDial;
        private int dayHigh;
        private int dayLow;
        private int monthNameIndex;
        private int year;

        /// <summary>
        /// Initializes a new instance of the <see cref="DatePicker"/> class.
        /// </summary>
        public DatePicker()
        {
            this.DefaultStyleKey = typeof(DatePicker);

            dayNames = new List<string>();
            // DayNames is ordered from Sunday, matching the DayOfWeek numbers used by
            // DayNameIndex.
            foreach (string dayName in CultureInfo.CurrentCulture.DateTimeFormat.DayNames)
            {
                dayNames.Add(dayName);
            }

            monthNames = new List<string>();
            foreach (string monthName in CultureInfo.CurrentCulture.DateTimeFormat.MonthNames)
            {
                // MonthNames holds 13 entries with a trailing empty one in most cultures; empty
                // entries are dropped so indices 0..11 map to the months.
                if (monthName.Length > 0)
                    monthNames.Add(monthName);
            }

            this.GotFocus += new RoutedEventHandler(DatePicker_GotFocus);
            this.LostFocus += new RoutedEventHandler(DatePicker_LostFocus);

            // The default SelectedDate does not raise OnSelectedDateChanged, so the spinner fields
            // are filled here.
            SetModelValues();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            jogDial = GetTemplateChild("PART_JogDial") as JogDial;
        }

        /// <summary>
        /// Raises the SelectedDateChanged event.
        /// </summary>
        protected virtual void OnSelectedDateChanged()
        {
            if (_SelectedDateChanged != null)
                _SelectedDateChanged(this, EventArgs.Empty);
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
        /// Focus bubbles up from child spinners; the one that got focus is bound to the jog dial,
        /// so one dial steers whichever spinner is active.
        /// </summary>
        private void DatePicker_GotFocus(object sender, RoutedEventArgs e)
        {
            UpDownBase sourceControl = e.OriginalSource as UpDownBase;
            if (sourceControl != null && jogDial != null)
            {
                sourceControl.BindToDragControl(jogDial);
            }
        }

        /// <summary>
        /// Unbinds on focus loss so the dial does not keep driving a spinner that has lost focus.
        /// </summary>
        private void DatePicker_LostFocus(object sender, RoutedEventArgs e)
        {
            UpDownBase sourceControl = e.OriginalSource as UpDownBase;
            if (sourceControl != null && jogDial != null)
            {
                sourceControl.UnbindDragControl();
            }
        }

        private static void OnSelectedDateChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            DatePicker datePicker = (DatePicker)o;
            // SelectedDateChanged is raised before the spinner fields are refreshed, so handlers
            // reading DayHigh or Year may still see old values.
            datePicker.OnSelectedDateChanged();
            // A null date, from an impossible combination like 31 February, keeps the spinner
            // fields as the user set them and switches to the "Invalid" visual state.
            if (datePicker.SelectedDate != null)
            {
                datePicker.SetModelValues();

                datePicker.OnPropertyChanged("DayNameIndex");
                datePicker.OnPropertyChanged("DayHigh");
                datePicker.OnPropertyChanged("DayLow");
                datePicker.OnPropertyChanged("MonthNameIndex");
                datePicker.OnPropertyChanged("Year");

                VisualStateManager.GoToState(datePicker, "Valid", true);
            }
            else
                VisualStateManager.GoToState(datePicker, "Invalid", true);
        }

        /// <summary>
        /// YearMinimum and YearMaximum are derived from the bounds, so the year spinner range
        /// follows them.
        /// </summary>
        private static void OnStartEndChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            DatePicker datePicker = (DatePicker)o;
            datePicker.OnPropertyChanged("YearMinimum");
            datePicker.OnPropertyChanged("YearMaximum");
        }

        /// <summary>
        /// gets the collection of day names used to display the day of the week in the datepicker.
        /// </summary>
        public IList<string> DayNames
        {
            get { return dayNames; }
        }

        /// <summary>
        /// gets the index to the day of the week in the collection of day names.
        /// </summary>
        public int DayNameIndex
        {
            // Reading this while SelectedDate is null throws InvalidOperationException; it is
            // raised only when the date is non-null.
            get { return (int)SelectedDate.Value.DayOfWeek; }
        }

        /// <summary>
        /// gets the value of the day number in the month (first digit).
        /// </summary>
        public int DayHigh 
        {
            get { return dayHigh; }
            // Every spinner write rebuilds the whole date, so spinning through an impossible day
            // makes the date null until a valid combination is reached.
            set { dayHigh = value; SetSelectedDate(); }
        }

        /// <summary>
        /// gets the value of the day number in the month (second digit).
        /// </summary>
        public int DayLow 
        {
            get { return dayLow; }
            set { dayLow = value; SetSelectedDate(); }
        }

        /// <summary>
        /// gets the collection of month names used to display the month in the datepicker.
        /// </summary>
        public IList<string> MonthNames
        {
            get { return monthNames; }
        }

        /// <summary>
        /// gets the index to the month in the collection of month names.
        /// </summary>
        public int MonthNameIndex
        {
            get { return monthNameIndex; }
            set { monthNameIndex = value; SetSelectedDate(); }
        }
       
        /// <summary>
        /// gets the low range in the year search.
        /// </summary>
        public int YearMinimum
        {
            get { return DisplayDateStart.Year; }
        }

        /// <summary>
        /// gets the year number.
        /// </summary>
        public int Year
        {
            get { return year; }
            set { year = value; SetSelectedDate(); }
        }

        /// <summary>
        /// gets the high range in the year search.
        /// </summary>
        public int YearMaximum
        {
            get { return DisplayDateEnd.Year; }
        }

        private void SetModelValues()
        {
            if (SelectedDate != null)
            {
                // Splits the day into tens and units; example: day 27 gives 2 and 7.
                dayHigh = SelectedDate.Value.Day / 10;
                dayLow = SelectedDate.Value.Day % 10;
                monthNameIndex = SelectedDate.Value.Month - 1;
                year = SelectedDate.Value.Year;
            }
            else
            {
                // With no date the spinners show 1 January of the current year.
                dayHigh = 0;
                dayLow = 1;
                monthNameIndex = 0;
                year = DateTime.Now.Year;
            }
        }

        private void SetSelectedDate()
        {
            try
            {
                // Example: year 2020, index 1, digits 2 and 9 give 29 February 2020; with 2021 the
                // constructor throws and the date becomes null.
                SelectedDate = new DateTime(year, monthNameIndex + 1, dayHigh * 10 + dayLow);
            }
            catch(ArgumentOutOfRangeException)
            {
                // An out-of-range date from the SelectedDate setter is also an
                // ArgumentOutOfRangeException, so a date past the display bounds becomes null too.
                SelectedDate = null;
            }
        }
    }
}
