/*
 * Loads appointments from a SOAP service for the scheduler's visible days and an optional doctor
 * filter, and opens an editor popup or a patient picker when cells are tapped. View changes store
 * the visible range as start and end strings, and doctor selection updates doctorid; both then
 * call GetAppointmentsByView, which rebuilds the appointment-type list and fetches. A counter
 * discards responses from superseded fetches. A shared Settings flag makes OnAppearing reload only
 * after an empty-cell tap has pushed the patient list.
 */
using IxriRex.Data;
using IxriRex.Models;
using IxriRex.ViewModels;
using Syncfusion.Maui.Scheduler;
using System.Collections.ObjectModel;
using Syncfusion.Maui.Expander;

namespace IxriRex;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SchedulerPage : ContentPage
{
    private SoapServiceClient soapClient;
    private ObservableCollection<Appointment> apps;
    private SfExpander newcustExpander;
    /// <summary>
    /// Set while a tap is handled so a second tap is ignored until the awaited modal push finishes.
    /// </summary>
    private bool isTapped = false;
    string startDate = "";
    string endDate = "";
    /// <summary>
    /// "-1" means no doctor filter; the value is kept as a string and converted with
    /// Convert.ToInt32 when compared.
    /// </summary>
    string doctorid = "-1";
    /// <summary>
    /// Incremented once per fetch so that only the newest request's result reaches the calendar.
    /// </summary>
    int fetches = 0;
    public SchedulerPage()
    {
        InitializeComponent();
        Color themeColor = Color.FromHex("#395679");
        Microsoft.Maui.Controls.NavigationPage.SetIconColor(this, themeColor);
        // Opens the view on today at 8:00.
        Scheduler.DisplayDate = DateTime.Today.Date.AddHours(8);
    }
    protected override void OnAppearing()
    {
        base.OnAppearing();
        // The flag is false only after Scheduler_Tapped pushed the patient list, so returning from
        // it reloads once and then rearms the flag.
        if (!Settings.bComingFromMainMenu)
        {
            GetAppointmentsByView(startDate, endDate, Scheduler.View);
            Settings.bComingFromMainMenu = true;
        }
    }
    public async void GetAppointmentsByView(string startDate, string endDate, SchedulerView view)
    {
        if (BindingContext is SchedulerViewModel model)
        {
            soapClient = new SoapServiceClient();
            var companyname = Microsoft.Maui.Storage.Preferences.Default.Get<string>("Database", string.Empty);
            var userid = Microsoft.Maui.Storage.Preferences.Default.Get<string>("LoginID", string.Empty);


            // Refills the type list with every type when unfiltered, or only the selected doctor's
            // types, remembering the first match.
            model.AppointmentEditorModel.TypeDataSource.Clear();
            AppointType firsttype = new AppointType();
            int count = 0;
            foreach (AppointType type in model.AppointmentEditorModel.AllTypeDataSource)
            {
                if (type.DoctorId == Convert.ToInt32(doctorid) || doctorid == "-1")
                {
                    if (count == 0)
                    {
                        firsttype = type;
                    }
                    count++;
                    model.AppointmentEditorModel.TypeDataSource.Add(type);
                }
            }
            // With a doctor selected, the editor defaults to that doctor's first type; if none
            // match, it gets a new empty AppointType.
            if (doctorid != "-1")
            {
                model.AppointmentEditorModel.Type = firsttype;
            }
            // If two calls overlap, they take 1 and 2; when the first returns, fetches is already
            // 2, so its result is dropped.
            int fetch = ++fetches;
            apps = await soapClient.GetAppointments(companyname, startDate, endDate, doctorid, userid, view.ToString());
            if (fetch != fetches)
            {
                return;
            }
            // A null result clears the calendar instead of populating it.
            if (apps != null)
            {
                model.PopulateCalendar(apps);
            }
            else
            {
                model.ClearCalendar(apps);
            }
        }

    }
    /// <summary>
    /// Opens the editor straight away for a date, with the patient's name and telephone as the
    /// subject.
    /// </summary>
    public SchedulerPage(Patient patient, DateTime selectedDate)
    {
        InitializeComponent();
        Scheduler.DisplayDate = DateTime.Today.Date.AddHours(8);
        if (BindingContext is SchedulerViewModel model)
        {
            var appointment = new SchedulerAppointment();
            appointment.Subject = patient.FullName + " " + patient.Telephone;
            model.UpdateEditorPatient(appointment, selectedDate, patient);
            sfPopup.Show();
        }
    }
    /// <summary>
    /// Opens the editor for a date with an empty subject and no patient.
    /// </summary>
    public SchedulerPage(DateTime selectedDate, bool addNewCustomer)
    {
        InitializeComponent();
        Scheduler.DisplayDate = DateTime.Today.Date.AddHours(8);
        if (BindingContext is SchedulerViewModel model)
        {
            var appointment = new SchedulerAppointment();
            appointment.Subject = "";
            model.UpdateEditorPatient(appointment, selectedDate, null);
            sfPopup.Show();
        }
    }
    async void Scheduler_Tapped(object sender, SchedulerTappedEventArgs e)
    {
        if (isTapped)
        {
            return;
        }
        isTapped = true;
        if (BindingContext is SchedulerViewModel model)
        {
            if (e.Appointments != null && e.Appointments.Count > 0)
            {
                // Appointment cell tapped.
                SchedulerAppointment? appointment = e.Appointments![0] as SchedulerAppointment;
                DateTime selectedDate = appointment.StartTime;

                // The tapped appointment's start time becomes the editor date.
                model.UpdateEditor(appointment!, selectedDate, doctorid);
                sfPopup.Show();
            }
            else
            {
                // Empty cell tapped.
                SchedulerAppointment? appointment = null;
                DateTime selectedDate = (DateTime)e.Date;
                // Skips the push when a PatientList is already on top of the navigation stack.
                if (Navigation.NavigationStack.Count == 0 || Navigation.NavigationStack.Last().GetType() != typeof(PatientList))
                {
                    model.UpdateEditor(appointment!, selectedDate, doctorid);
                    // Cleared so that OnAppearing reloads appointments when the patient list
                    // closes.
                    Settings.bComingFromMainMenu = false;
                    await Navigation.PushModalAsync(new PatientList(selectedDate), true);
                }
            }
        }
        isTapped = false;
    }
    private void OnSchedulerViewChanged(object sender, SchedulerViewChangedEventArgs e)
    {
        // The range runs from the first visible day at 00:00:00 to the last at 23:59:59, so whole
        // days are covered for any view size.
        startDate = e.NewVisibleDates[0].ToString("yyyy-MM-dd") + " 00:00:00";
        endDate = e.NewVisibleDates[e.NewVisibleDates.Count - 1].ToString("yyyy-MM-dd") + " 23:59:59";
        GetAppointmentsByView(startDate, endDate, e.NewView);
    }
    private async void BackButton_Clicked(System.Object sender, System.EventArgs e)
    {
        await Navigation.PopModalAsync();
    }
    private void selectedDoctorTextFilter_SelectionChanged(object sender, Syncfusion.Maui.Inputs.SelectionChangedEventArgs e)
    {
        Doctor? doctor = selectedDoctorTextFilter.SelectedValue as Doctor;
        if (doctor != null)
        {
            // Reloads only when the doctor actually changes; a null selection keeps the current
            // filter.
            if (doctorid != doctor.DoctorID.ToString())
            {
                doctorid = doctor.DoctorID.ToString();
                GetAppointmentsByView(startDate, endDate, Scheduler.View);
            }
        }
    }
}
