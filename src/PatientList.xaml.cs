/*
 * Shows a list of patients bound to a PatientsViewModel and handles the buttons on each row. Add
 * and add-new open a SchedulerPage modally with the page's SelectedDate, call opens the phone
 * dialer, and back closes this modal. A shared isClicked flag lets only one of the add, call and
 * add-new handlers run at a time.
 */
using IxriRex.Models;
using IxriRex.ViewModels;

namespace IxriRex;

public partial class PatientList : ContentPage
{
    /// <summary>
    /// Set at the start of the add, call and add-new handlers and cleared after their awaits, so
    /// taps during that time are ignored.
    /// </summary>
    private bool isClicked = false;
    public PatientList()
    {
        InitializeComponent();
        // Set the BindingContext of the page to the PatientsViewModel.
        BindingContext = new PatientsViewModel();
    }

    /// <summary>
    /// Scheduler pages opened from here get seldate instead of the construction time.
    /// </summary>
    public PatientList(DateTime seldate)
    {
        InitializeComponent();
        SelectedDate = seldate;
        BindingContext = new PatientsViewModel();
    }

    private void OnSearchTextChanged(object sender, TextChangedEventArgs e)
    {
        var searchBar = (SearchBar)sender;
        // Only a cleared search box reaches the view model; other text changes do nothing here.
        if (string.IsNullOrEmpty(searchBar.Text))
        {
            var viewModel = BindingContext as PatientsViewModel;
            if (viewModel != null)
            {

                viewModel.SearchTextClearedCommand();
            }
        }
    }

    private DateTime SelectedDate = DateTime.Now;
    /// <summary>
    /// Add_AppointButton_Clicked
    /// </summary>
    private async void Add_AppointButton_Clicked(object sender, EventArgs e)
    {
        if (isClicked)
            return;
        isClicked = true;
        // CommandParameter must hold the row's Patient, or the cast throws.
        Patient patient = (Patient)((ImageButton)sender).CommandParameter;
        await this.Navigation.PushModalAsync(new SchedulerPage(patient, SelectedDate), true);
        isClicked = false;
    }

    /// <summary>
    /// CallButton_Clicked
    /// </summary>
    private async void CallButton_Clicked(object sender, EventArgs e)
    {
        if (isClicked)
            return;
        isClicked = true;
        string number = ((Patient)((ImageButton)sender).CommandParameter).Telephone;
        if (string.IsNullOrEmpty(number))
        {
            await DisplayAlert("Error", "Invalid telephone number!", "OK");
            // Reset before the early return so the guarded buttons keep working.
            isClicked = false;
            return;
        }

        try
        {
            PhoneDialer.Open(number);
        }
        catch (ArgumentNullException)
        {
            await DisplayAlert("Error", "Invalid telephone number!", "OK");
        }
        catch (FeatureNotSupportedException)
        {
            await DisplayAlert("Error", "Phone Dialer is not supported on this device!", "OK");
        }
        catch (Exception)
        {
            await DisplayAlert("Error", "Invalid telephone number!", "OK");
        }
        isClicked = false;
    }

    /// <summary>
    /// BackButton_Clicked
    /// </summary>
    private async void BackButton_Clicked(object sender, EventArgs e)
    {
        // Not guarded by isClicked.
        await Navigation.PopModalAsync();
    }
    private async void imgAddNew_Clicked(object sender, EventArgs e)
    {
        if (isClicked)
            return;
        isClicked = true;
        // Opens the scheduler with no patient, only the date and a true flag.
        await this.Navigation.PushModalAsync(new SchedulerPage(SelectedDate,true), true);
        isClicked = false;
    }
}
