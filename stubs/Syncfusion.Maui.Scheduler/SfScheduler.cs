// Stand-in for Syncfusion's MAUI scheduler, which no registry here serves: a calendar of
// appointments over the visible dates of its view. It raises ViewChanged whenever DisplayDate or
// View changes, and Tapped with the tapped date and the appointments at that time.
using System.Collections;
using System.Globalization;

namespace Syncfusion.Maui.Scheduler
{
    public enum SchedulerView { Day, Week, WorkWeek, Month }

    [Flags]
    public enum SchedulerViews { Day = 1, Week = 2, WorkWeek = 4, Month = 8 }

    public class SchedulerAppointment
    {
        public object Id { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string Subject { get; set; }
        public string Notes { get; set; }
        public Brush Background { get; set; }
    }

    public class SchedulerDaysView
    {
        /// <summary>
        /// StartHour and EndHour limit nothing in this stub, unlike Syncfusion's scheduler, which
        /// shows only those hours in its day and week views.
        /// </summary>
        public double StartHour { get; set; }
        public double EndHour { get; set; }
    }

    public class SchedulerTappedEventArgs : EventArgs
    {
        public DateTime? Date { get; init; }
        public IReadOnlyList<object> Appointments { get; init; }
    }

    public class SchedulerViewChangedEventArgs : EventArgs
    {
        public List<DateTime> OldVisibleDates { get; init; }
        public List<DateTime> NewVisibleDates { get; init; }
        public SchedulerView OldView { get; init; }
        public SchedulerView NewView { get; init; }
    }

    public class SfScheduler : View
    {
        public static readonly BindableProperty AppointmentsSourceProperty =
            BindableProperty.Create(nameof(AppointmentsSource), typeof(IEnumerable), typeof(SfScheduler));

        public static readonly BindableProperty ViewProperty =
            BindableProperty.Create(nameof(View), typeof(SchedulerView), typeof(SfScheduler), SchedulerView.Week,
                propertyChanged: (b, o, n) => ((SfScheduler)b).RaiseViewChanged((SchedulerView)o, ((SfScheduler)b).DisplayDate));

        public static readonly BindableProperty DisplayDateProperty =
            BindableProperty.Create(nameof(DisplayDate), typeof(DateTime), typeof(SfScheduler), DateTime.Now,
                propertyChanged: (b, o, n) => ((SfScheduler)b).RaiseViewChanged(((SfScheduler)b).View, (DateTime)o));

        public IEnumerable AppointmentsSource
        {
            get => (IEnumerable)GetValue(AppointmentsSourceProperty);
            set => SetValue(AppointmentsSourceProperty, value);
        }

        public SchedulerView View
        {
            get => (SchedulerView)GetValue(ViewProperty);
            set => SetValue(ViewProperty, value);
        }

        public DateTime DisplayDate
        {
            get => (DateTime)GetValue(DisplayDateProperty);
            set => SetValue(DisplayDateProperty, value);
        }

        public SchedulerViews AllowedViews { get; set; }
        public bool ShowWeekNumber { get; set; }
        public Brush TodayHighlightBrush { get; set; }
        public SchedulerDaysView DaysView { get; set; } = new SchedulerDaysView();

        public event EventHandler<SchedulerTappedEventArgs> Tapped;
        public event EventHandler<SchedulerViewChangedEventArgs> ViewChanged;

        public List<DateTime> VisibleDates => GetVisibleDates(View, DisplayDate);

        /// <summary>A touch on the cell of that date and time.</summary>
        public void Tap(DateTime date)
        {
            var appointments = AppointmentsSource?.OfType<SchedulerAppointment>()
                .Where(a => a.StartTime <= date && date < a.EndTime).Cast<object>().ToList();
            Tapped?.Invoke(this, new SchedulerTappedEventArgs { Date = date, Appointments = appointments });
        }

        void RaiseViewChanged(SchedulerView oldView, DateTime oldDate)
        {
            ViewChanged?.Invoke(this, new SchedulerViewChangedEventArgs
            {
                OldView = oldView,
                NewView = View,
                OldVisibleDates = GetVisibleDates(oldView, oldDate),
                NewVisibleDates = VisibleDates,
            });
        }

        static List<DateTime> GetVisibleDates(SchedulerView view, DateTime date)
        {
            date = date.Date;
            DateTime StartOfWeek(DateTime d) =>
                d.AddDays(-(((int)d.DayOfWeek - (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek + 7) % 7));
            DateTime first, last;
            switch (view)
            {
                case SchedulerView.Day:
                    first = last = date;
                    break;
                case SchedulerView.WorkWeek:
                    first = date.AddDays(-(((int)date.DayOfWeek + 6) % 7));
                    last = first.AddDays(4);
                    break;
                // Month view here spans only the weeks that hold the month, four to six of them,
                // unlike Syncfusion's scheduler, which shows six weeks by default.
                case SchedulerView.Month:
                    var firstOfMonth = new DateTime(date.Year, date.Month, 1);
                    first = StartOfWeek(firstOfMonth);
                    last = StartOfWeek(firstOfMonth.AddMonths(1).AddDays(-1)).AddDays(6);
                    break;
                default:
                    first = StartOfWeek(date);
                    last = first.AddDays(6);
                    break;
            }
            return Enumerable.Range(0, (last - first).Days + 1).Select(i => first.AddDays(i)).ToList();
        }
    }
}
