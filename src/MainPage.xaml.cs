/*
 * Runs the login screen: on construction it restores a saved login, password and UI language. On a
 * button click it checks the input, calls the SOAP client, saves or clears remembered values and
 * opens the main menu modally on success. The language radio buttons update both the translator
 * and the UI culture. The chosen language is saved only as part of the remember-me save.
 */
using System.Globalization;
using IxriRex.Extensions;

namespace IxriRex;

public partial class MainPage : ContentPage
{
    SoapServiceClient soapClient;
    Color ReleasedColor;
    string languagePicked;

    public MainPage()
	{
		InitializeComponent();

        Init();
	}

    private void Init()
    {
        if (DeviceInfo.Current.Platform == DevicePlatform.Android)
        {
            lblVersion.Text = "VelroBex Ltd v13";
        }
        else
        {
            lblVersion.Text = "VelroBex Ltd v1";
        }
        
        // Captured once for Button_Released, so every button wired to that handler returns to the
        // login button's colour, not its own.
        ReleasedColor = btnLogin.BackgroundColor;

        soapClient = new SoapServiceClient();

        // Off by default, and switched on only when a saved login exists.
        RememberMeID.IsToggled = false;
        #region Getting Preferences
        if (Preferences.Default.ContainsKey("Login"))
        {
            Login.Text = Preferences.Default.Get<string>("Login", "", null);
            RememberMeID.IsToggled = true;
        }

        // Not awaited, so the constructor isn't blocked and the password box may fill in just
        // after the page appears.
        _ = LoadPasswordAsync();

        if (Preferences.Default.ContainsKey("Lang"))
        {

            // A stored value other than the three handled below leaves every language button
            // unchecked, but it still becomes the UI culture at the end of Init.
            languagePicked = Preferences.Default.Get<string>("Lang", "Unknown", null);

            if (languagePicked == "en")
            {
                ENG.IsChecked = true;
            }

            if (languagePicked == "el-GR")
            {
                GR.IsChecked = true;
            }

            if (languagePicked == "ru-RU")
            {
                RU.IsChecked = true;
            }

        }
        else
        {
            languagePicked = "en";
            ENG.IsChecked = true;
        }

        #endregion

        // The program's language.
        CultureInfo.CurrentUICulture = new CultureInfo(languagePicked);
    }

    /// <summary>
    /// Moves a password kept in plain Preferences into SecureStorage and deletes the plain copy, so
    /// later runs read it only from SecureStorage. Any exception is swallowed, which leaves the
    /// password box unchanged.
    /// </summary>
    private async Task LoadPasswordAsync()
    {
        try
        {
            if (Preferences.Default.ContainsKey("Pwd"))
            {
                string stored = Preferences.Default.Get<string>("Pwd", "", null);
                Password.Text = stored;
                await SecureStorage.Default.SetAsync("Pwd", stored);
                Preferences.Default.Remove("Pwd");
                return;
            }

            string pwd = await SecureStorage.Default.GetAsync("Pwd");
            if (pwd != null)
            {
                Password.Text = pwd;
            }
        }
        catch
        {
        }
    }

    void OnLanguagesRadioButtonCheckedChanged(object sender, CheckedChangedEventArgs e)
    {
        // CheckedChanged also fires for the button being unchecked, so returning here applies only
        // the newly selected button's value.
        if (!e.Value)
        {
            return;
        }

        RadioButton rb = sender as RadioButton;
        languagePicked = rb.Value.ToString();

        // Raising the translator's change notification refreshes text bound to it, and
        // CurrentUICulture is set for code that reads the culture directly.
        Translator.Instance.CultureInfo = new CultureInfo(languagePicked);

        Translator.Instance.OnPropertyChanged();

        CultureInfo.CurrentUICulture = new CultureInfo(languagePicked);
    }

    private async void Login_Button_Clicked(System.Object sender, System.EventArgs e)
    {
        try
        {
            btnLogin.IsEnabled = false;
            // Null becomes empty and spaces are trimmed, so a login of only spaces counts as
            // missing.
            string loginValue = (Login.Text ?? "").Trim();
            string pwdValue = (Password.Text ?? "").Trim();

            if (loginValue == "")
            {
                btnLogin.IsEnabled = true;
                await DisplayAlert("Login Failed", "Login is mandatory!", "OK");
                return;
            }

            if(pwdValue == "")
            {
                btnLogin.IsEnabled = true;
                await DisplayAlert("Login Failed", "Password is mandatory!", "OK");
                return;
            }

            this.incIndicator.IsRunning = true;
            // The remembered values are written or cleared below before isUserValid is checked, so
            // the remember-me choice applies whatever the server returns.
            var (isUserValid, dbName, loginId) = await soapClient.GetLoginCredentialsAsync(loginValue, pwdValue);

            //If checked, saves login and password and remember user settings
            if (RememberMeID.IsToggled)
            {
                Preferences.Default.Set("Login", loginValue);
                await SecureStorage.Default.SetAsync("Pwd", pwdValue);
                Preferences.Default.Set("Lang", languagePicked);
            }
            else
            {
                // Clearing keeps any stored language.
                Preferences.Default.Remove("Login");
                SecureStorage.Default.Remove("Pwd");
            }

            if (isUserValid)
            {
                Preferences.Default.Set("Database", dbName);
                Preferences.Default.Set("LoginID", loginId);

                Preferences.Default.Set("GoToPage", "");

                this.incIndicator.IsRunning = false;
                await Navigation.PushModalAsync(new MainMenu(), true);
                // The button is re-enabled only once the push finishes, so a second tap can't
                // start another login during navigation.
                btnLogin.IsEnabled = true;
            }
            else
            {
                this.incIndicator.IsRunning = false; 
                btnLogin.IsEnabled = true;
                await DisplayAlert("Login Failed", "Please check your credentials!", "OK");
            }
        }
        catch (Exception ex)
        {
            this.incIndicator.IsRunning = false;
            btnLogin.IsEnabled = true;
            // A failure from the SOAP call or from storage lands here with the spinner stopped and
            // the button re-enabled.
            await DisplayAlert("Login Failed", ex.Message, "OK");
        }
    }

    private void Button_Pressed(object sender, EventArgs e)
    {
        ((Button)sender).BackgroundColor = Colors.LightGrey;
    }

    private void Button_Released(object sender, EventArgs e)
    {
        ((Button)sender).BackgroundColor = ReleasedColor;
    }
}
