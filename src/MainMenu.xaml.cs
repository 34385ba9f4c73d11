/*
 * Main menu page. On its first appearance it loads lookup lists (doctors, appointment types,
 * statuses, rooms, locations, SMS templates) from the SOAP service into shared Settings members.
 * On every appearance it fetches today's reminders and switches the bell icon when a reminder id
 * is higher than the one stored in preferences. Buttons open the scheduler, patient list or
 * reminders as modal pages, but only while internet access is reported. A shared isClicked flag
 * stops overlapping taps while a navigation is awaited.
 */
using IxriRex.Data;
using IxriRex.Models;
using System.Collections.ObjectModel;

namespace IxriRex;

public partial class MainMenu : ContentPage
{
    private SoapServiceClient soapClient;
    /// <summary>
    /// Limits InitSettings to the first appearance of this page instance, while the reminder check
    /// runs every time.
    /// </summary>
    bool bFirstTime = true;

    /// <summary>
    /// Set before a modal push is awaited and cleared afterwards, so repeated taps during
    /// navigation are ignored.
    /// </summary>
    bool isClicked = false;

    public MainMenu()
	{
		InitializeComponent();

        if (DeviceInfo.Current.Platform == DevicePlatform.Android)
            lblVersion.Text = "VelroBex Ltd v13";
        else
            lblVersion.Text = "VelroBex Ltd v1";
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();

        if(bFirstTime == true)
        {
            // Cleared before the await, so an OnAppearing that fires while loading is still under
            // way does not start a second load.
            bFirstTime = false;
            await InitSettings();
        }

        //check if there are reminders
        await DisplayAlarmIcon();
    }

    private async Task InitSettings()
    {
        soapClient = new SoapServiceClient();

        string sDatabase = Preferences.Default.Get("Database", "");
        // Falls back to "-1" as the login id when none has been stored yet.
        string sLoginId = Preferences.Default.Get("LoginID", "-1");

        Settings.cDoctor = await soapClient.GetDoctors(sDatabase, sLoginId);

        // Holds cDoctor with a leading entry (id -1, blank name), so three fetched doctors give
        // four items.
        Settings.cDoctorEmpty = new ObservableCollection<Doctor>();
        Doctor cEmpty = new Doctor();
        cEmpty.DoctorID = -1;
        cEmpty.DoctorName = "";
        Settings.cDoctorEmpty.Add(cEmpty);
        foreach (Doctor doctor in Settings.cDoctor)
        {
            Settings.cDoctorEmpty.Add(doctor);
        }

        Settings.cTypes = await soapClient.GetAppointTypes(sDatabase); //appoint types
        // A second collection over the same AppointType items, so adding to or removing from one
        // leaves the other's membership unchanged.
        Settings.cTypesAll = new ObservableCollection<AppointType>();
        foreach (AppointType type in Settings.cTypes)
        {
            Settings.cTypesAll.Add(type);
        }

        Settings.cStatus = await soapClient.GetAppointStatus(sDatabase);

        Settings.cRooms = await soapClient.GetRooms(sDatabase);

        Settings.cLocations = await soapClient.GetLocations(sDatabase);

        Settings.cSMS = await soapClient.GetSMSTemp(sDatabase);
    }


    private async Task DisplayAlarmIcon()
    {
        SoapServiceClient clientSOAP = new SoapServiceClient();

        string sDatabase = Preferences.Default.Get("Database", "");

        // Together these span the whole current local day, from midnight to 23:59:59.
        string fDate = DateTime.Now.ToString("yyyy-MM-dd") + " 00:00:00";
        string tDate = DateTime.Now.ToString("yyyy-MM-dd") + " 23:59:59";
        string sUserName = Preferences.Default.Get("Login", "");
        string sUserIntID = Preferences.Default.Get("LoginID", "");

        ObservableCollection<ReminderInfo> cReminders = await clientSOAP.GetReminders(sDatabase, sUserName, sUserIntID, fDate, tDate);

        //Load Latest Reminder Notification Id
        int iLastNotificationID = 0;
        // An empty stored value means no reminder has been seen yet, so the search starts at 0.
        if (Preferences.Default.Get("LastNotificationID", "") != "")
        {
            iLastNotificationID = Convert.ToInt32(Preferences.Default.Get("LastNotificationID", ""));
        }

        if (cReminders != null && cReminders.Count > 0)
        {
            bool bNewNotification = false;
            // Raises the stored id to the highest AlertId in the list. For example, with 5 stored
            // and ids 3, 7, 6, the stored value becomes 6 and then 7.
            for (int i = cReminders.Count; i > 0; i--)
            {
                ReminderInfo reminder = cReminders[i - 1];
                if(reminder.AlertId > iLastNotificationID)
                {
                    iLastNotificationID = reminder.AlertId;
                    bNewNotification = true;
                    Preferences.Default.Set("LastNotificationID", iLastNotificationID.ToString());
                }
            }

            // Only sets the new-notification image; nothing in this page sets it back.
            if (bNewNotification)
            {
                //Change Bell Icon to Show New Notification
                imgAlarm.Source = "alarmbellsmall";
            }
        }
    }

    private async void Appointments_Clicked(object sender, EventArgs e)
    {
        if (isClicked) return;
        isClicked = true;

        if (CheckInternetConnection() == true)
        {
            Settings.bComingFromMainMenu = true; //will be used to refresh daily list from api
            await Navigation.PushModalAsync(new SchedulerPage());
        }
        // Also reached when there is no connection, so the flag never stays set.
        isClicked = false;
    }

    private async void Patients_Clicked(object sender, EventArgs e)
    {
        if(isClicked) return;
        isClicked=true;
        if (CheckInternetConnection() == true)
        {
            await Navigation.PushModalAsync(new PatientList());
        }
        isClicked = false;
    }

    /// <summary>
    /// Shares isClicked with the other buttons, so a press during another navigation only returns.
    /// </summary>
    private async void ImageButton_Pressed(object sender, EventArgs e)
    {
        if (isClicked) return;
        ImageButton cButton = (ImageButton)sender;
        isClicked = true;
        cButton.Scale = 0.9;

        await LaunchReminders();
        isClicked = false;
    }

    private void ImageButton_Released(object sender, EventArgs e)
    {
        ImageButton cButton = (ImageButton)sender;
        cButton.Scale = 1.0;
    }

    /// <summary>
    /// Does not check isClicked, unlike the other handlers.
    /// </summary>
    private async void Reminders_Clicked(object sender, EventArgs e)
    {
        await LaunchReminders();
    }

    private async Task LaunchReminders()
    {
        if (CheckInternetConnection() == true)
        {
            await Navigation.PushModalAsync(new RemindersPage());
        }
    }

    private bool CheckInternetConnection()
    {
        bool bReturn = false;
        // Constrained or local-only access counts as no connection.
        if (Connectivity.NetworkAccess == NetworkAccess.Internet)
        {
            bReturn = true;
        }
        return bReturn;
    }
}
