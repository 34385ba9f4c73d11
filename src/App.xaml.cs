/*
 * Boots the app: registers the Syncfusion license, loads XAML, sets the translator's culture from
 * the saved language, and opens MainPage in a navigation stack. Database lazily creates one shared
 * SchedulerDatabase on first access.
 */
using IxriRex.Database;
using IxriRex.Extensions;
using System.Globalization;
using Syncfusion.Licensing;

namespace IxriRex
{
    public partial class App : Application
    {
        static SchedulerDatabase database;

        public App()
        {
            SyncfusionLicenseProvider
                     .RegisterLicense("YOUR-SYNCFUSION-LICENSE-KEY");
            InitializeComponent();

            // Uses "en" when no language preference was saved.
            var languagePref = Preferences.Default.Get<string>("Lang", "en");

            Translator.Instance.CultureInfo = new CultureInfo(languagePref);

            MainPage = new NavigationPage(new MainPage());
            
        }

        public static SchedulerDatabase Database
        {
            get
            {
                if (database == null)
                {
                    // Stored under the local application data folder.
                    database = new SchedulerDatabase(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                        "solderia.db3"));
                }
                return database;
            }
        }
    }
}
