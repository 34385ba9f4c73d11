/*
 * Backs a reminders screen: it loads the user list, tracks a selected user and day, and fetches
 * that user's reminders for the whole selected day through the SOAP client. Each property setter
 * raises PropertyChanged by name so bound controls update. The constructor starts the user load
 * and sets the day to today. Date_Add moves the day and reloads reminders. GenerateSource replaces
 * the reminder collection as a whole rather than adding to it.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using IxriRex.Models;

#pragma warning disable CS0618 // Type or member is obsolete

namespace IxriRex.ViewModels
{
    public class RemindersViewModel : INotifyPropertyChanged
    {
        ObservableCollection<ReminderInfo> reminderInfo;
        ObservableCollection<Users> userDataSource;
        Users selectedUser;
        DateTime selectedDate;
        string selectedDateString;
        SoapServiceClient soapServiceClient;
        private ImageSource _imageSource;

        public RemindersViewModel()
        {
            soapServiceClient = new SoapServiceClient();
            ImageSource = ImageSource.FromFile("leftarrow.png");
            GetUsers();
            // Date keeps only the date part, so the selected day starts at midnight.
            SelectedDate = DateTime.Now.Date;
            SelectedDateString = SelectedDate.ToShortDateString();
        }

        public ImageSource ImageSource
        {
            get { return _imageSource; }
            set { _imageSource = value; OnPropertyChanged("ImageSource"); }
        }

        public ObservableCollection<ReminderInfo> ReminderInfo
        {
            get
            {
                return reminderInfo;
            }
            set
            {
                reminderInfo = value;
                OnPropertyChanged("ReminderInfo");
            }
        }
        public ObservableCollection<Users> UserDataSource
        {
            get
            {
                return userDataSource;
            }
            set
            {
                userDataSource = value;
                OnPropertyChanged("UserDataSource");
            }
        }
        public Users SelectedUser
        {
            get
            {
                return selectedUser;
            }
            set
            {
                selectedUser = value;
                OnPropertyChanged("SelectedUser");
            }
        }

        public DateTime SelectedDate
        {
            get
            {
                return selectedDate;
            }
            set
            {
                selectedDate = value;
                OnPropertyChanged("SelectedDate");
            }
        }

        public string SelectedDateString
        {
            get
            {
                return selectedDateString;
            }
            set
            {
                selectedDateString = value;
                OnPropertyChanged("SelectedDateString");
            }
        }

        public async void GenerateSource(int userID)
        {

            // All three checks must pass or nothing is fetched. userID serves only as this guard;
            // the query uses the selected user's name and LoginID.
            if (SelectedUser != null && userID > 0 && SelectedDateString != null)
            {

                string SqlDB = Preferences.Default.Get("Database", "");
                // Builds a range that covers the whole day. For a selected day formatted as
                // yyyy-MM-dd, the range runs from that day plus 00:00:00 up to the same day plus
                // 23:59:59.
                String fromDate = SelectedDate.ToString("yyyy-MM-dd") + " 00:00:00";
                String toDate = SelectedDate.ToString("yyyy-MM-dd") + " 23:59:59";

                ObservableCollection<ReminderInfo> results = await soapServiceClient.GetReminders(SqlDB, selectedUser.UserName, selectedUser.LoginID.ToString(), fromDate, toDate);

                // Assigning through the property raises ReminderInfo so that the bound list picks
                // up the new collection.
                ReminderInfo = results;

            }
        }


        /// <summary>
        /// A negative days value moves the selection back, a positive one moves it forward, and the
        /// display string is updated to match.
        /// </summary>
        public void Date_Add(int days)
        {
            SelectedDate = SelectedDate.AddDays(days);
            SelectedDateString = SelectedDate.Date.ToShortDateString();

            if (SelectedUser != null && SelectedDateString != null)
            {
                // DoctorID is passed as userID, so a user whose DoctorID is 0 or less gets no
                // reminders loaded.
                GenerateSource(SelectedUser.DoctorID);
            }
        }

        public async void GetUsers()
        {
            string SqlDB = Preferences.Default.Get("Database", "");
            // The whole user collection is replaced, and the bound picker is told through the
            // property setter.
            UserDataSource = await soapServiceClient.GetUsers(SqlDB);
        }




        #region INotifyPropertyChanged implementation

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The name strings passed here must match the property names exactly, or bindings will not
        /// refresh.
        /// </summary>
        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion


    }
}
