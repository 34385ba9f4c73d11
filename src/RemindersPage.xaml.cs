/*
 * Code-behind for the reminders page that applies the saved language, passes doctor selections and
 * date-step taps to the bound RemindersViewModel, and closes the modal page on back.
 */
using IxriRex.Models;
using IxriRex.ViewModels;

namespace IxriRex;

public partial class RemindersPage : ContentPage
{
	public RemindersPage()
	{
		InitializeComponent();
        string languagePref = Preferences.Default.Get("Lang", "Unknown");
        // The culture must be set before the property-change notification below, so that bindings
        // re-read their text in the new language.
        Extensions.Translator.Instance.CultureInfo = new System.Globalization.CultureInfo(languagePref);
        Extensions.Translator.Instance.OnPropertyChanged(); // updates all the text on objects in our xaml page 
    }


    private void selectedUserReminder_SelectionChanged(object sender, Syncfusion.Maui.Inputs.SelectionChangedEventArgs e)
    {
        // Skips the call when the binding context is not a RemindersViewModel or the selection is
        // empty, as when it is cleared.
        if (BindingContext is RemindersViewModel ViewModel && e.CurrentSelection.Count > 0)
        {
            int selectedDoctorID = ((Users)e.CurrentSelection[0]).DoctorID;
            ViewModel.GenerateSource(selectedDoctorID);
        }
    }


    private void Left_Date_Button_Clicked(object sender, EventArgs e)
    {
        if (BindingContext is RemindersViewModel ViewModel)
        {
            // Left passes -1 and right passes +1.
            ViewModel.Date_Add(-1);
        }
    }

    private void Right_Date_Button_Clicked(object sender, EventArgs e)
    {

        if (BindingContext is RemindersViewModel ViewModel)
        {
            ViewModel.Date_Add(1);
        }
    }

    private async void BackButton_Clicked(object sender, EventArgs e)
    {
        await Navigation.PopModalAsync();
    }

}
