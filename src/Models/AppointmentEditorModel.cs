/*
 * Holds the state of an appointment editor form for data binding: the chosen doctor, type, status,
 * location, room, SMS template and patient, the subject and notes, the start and end date and
 * time, and new-customer details. Its lookup collections are taken from the shared Settings
 * properties when an instance is built, so those must be filled first. Selection and field setters
 * raise PropertyChanged through one helper, but the lookup collection setters do not.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using IxriRex.Data;

namespace IxriRex.Models
{
    public class AppointmentEditorModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts true, so a new editor is enabled until IsEditorEnabled is set to false.
        /// </summary>
        private bool isEditorEnabled = true;
        /// <summary>
        /// Field initializers copy the references held in Settings at construction. A later
        /// reassignment of a Settings property does not reach an existing instance, while items
        /// added to the same collection do show here. If Settings was not yet filled, these fields
        /// start null.
        /// </summary>
        private ObservableCollection<Doctor> dataSource = Settings.cDoctor;
        private ObservableCollection<Doctor> dataSourceEmpty = Settings.cDoctorEmpty;
        private ObservableCollection<AppointType> alltypedataSource = Settings.cTypesAll;
        private ObservableCollection<AppointType> typedataSource = Settings.cTypes;
        private ObservableCollection<AppointStatus> statusdataSource = Settings.cStatus;
        private ObservableCollection<Location> locationdataSource = Settings.cLocations;
        private ObservableCollection<Room> roomdataSource = Settings.cRooms;
        private ObservableCollection<SMSTemp> selectSMSdataSource = Settings.cSMS;
        /// <summary>
        /// Current selections; each starts null until set, typically by a binding.
        /// </summary>
        private Doctor doctor;
        private AppointType type;
        private AppointStatus status;
        private Location location;
        private Room room;
        private SMSTemp sms;
        private bool newCustomer;
        private string newcustomermobile;
        private string newcustomerid;
        private bool sendSMS;
        private string subject;
        private string notes;
        /// <summary>
        /// Times of day kept apart from the dates below. This class never combines them, so a
        /// caller must add StartTime to StartDate (for example 09:30 added to a date at midnight)
        /// to get the full start.
        /// </summary>
        private TimeSpan startTime;
        private TimeSpan endTime;
        private DateTime startDate;
        private DateTime endDate;
        /// <summary>
        /// Defaults to DateTime.MinValue until set.
        /// </summary>
        private DateTime newcustomerdob;
        private Patient patient;

        public ObservableCollection<Doctor> DataSource
        {
            get { return dataSource; }
            // Swaps the collection without raising PropertyChanged, so a binding that already read
            // the old collection is not told of the change; editing the items in place does update
            // a bound view.
            set
            {
                dataSource = value;
            }
        }

        public ObservableCollection<Doctor> DataSourceEmpty
        {
            get { return dataSourceEmpty; }
            set
            {
                dataSourceEmpty = value;
            }
        }

        public ObservableCollection<AppointType> AllTypeDataSource
        {
            get { return alltypedataSource; }
            set
            {
                alltypedataSource = value;
            }
        }

        public ObservableCollection<AppointType> TypeDataSource
        {
            get { return typedataSource; }
            set
            {
                typedataSource = value;
            }
        }

        /// <summary>
        /// Builds a new collection on each call and reads neither TypeDataSource nor the shared
        /// lists. Only doctorid 2 yields entries: two types with ids 2 and 3, with no duration,
        /// index or color set. Any other id, including 0 or a negative one, returns an empty
        /// collection.
        /// </summary>
        public ObservableCollection<AppointType> GetAppointTypeByDoctorID(int doctorid)
        {
            ObservableCollection<AppointType> types = new ObservableCollection<AppointType>();

            if (doctorid == 2)
            {
                AppointType apptype = new AppointType();
                apptype.AppointTypeId = 2;
                apptype.Name = "asdasd";
                types.Add(apptype);
                apptype = new AppointType();
                apptype.AppointTypeId = 3;
                apptype.Name = "asdasddfsdfsd";
                types.Add(apptype);
            }

            return types;
        }

        /// <summary>
        /// Like the other lookup collections, replacing this one raises no notification.
        /// </summary>
        public ObservableCollection<AppointStatus> StatusDataSource
        {
            get { return statusdataSource; }
            set
            {
                statusdataSource = value;
            }
        }

        public ObservableCollection<Location> LocationDataSource
        {
            get { return locationdataSource; }
            set
            {
                locationdataSource = value;
            }
        }

        public ObservableCollection<Room> RoomDataSource
        {
            get { return roomdataSource; }
            set
            {
                roomdataSource = value;
            }
        }

        public ObservableCollection<SMSTemp> SelectSMSdataSource
        {
            get { return selectSMSdataSource; }
            set
            {
                selectSMSdataSource = value;
            }
        }

        /// <summary>
        /// Selection setters store the value and raise PropertyChanged every time, even when the
        /// new value equals the old one.
        /// </summary>
        public Doctor Doctor
        {
            get { return doctor; }
            set
            {
                doctor = value;
                this.RaisePropertyChanged("Doctor");
            }
        }

        public Patient Patient
        {
            get { return patient; }
            set
            {
                patient = value;
                this.RaisePropertyChanged("Patient");
            }
        }

        public string Subject
        {
            get { return subject; }
            set
            {
                subject = value;
                this.RaisePropertyChanged("Subject");
            }
        }

        public string Notes
        {
            get { return notes; }
            set
            {
                notes = value;
                this.RaisePropertyChanged("Notes");
            }
        }
        /// <summary>
        /// Each of the four date and time setters notifies on its own, so a listener sees separate
        /// events when both the date and the time change.
        /// </summary>
        public TimeSpan StartTime
        {
            get { return startTime; }
            set
            {
                startTime = value;
                this.RaisePropertyChanged("StartTime");
            }
        }

        public TimeSpan EndTime
        {
            get { return endTime; }
            set
            {
                endTime = value;
                this.RaisePropertyChanged("EndTime");
            }
        }

        public DateTime StartDate
        {
            get { return startDate; }
            set
            {
                startDate = value;
                this.RaisePropertyChanged("StartDate");
            }
        }

        public DateTime EndDate
        {
            get { return endDate; }
            set
            {
                endDate = value;
                this.RaisePropertyChanged("EndDate");
            }
        }

        /// <summary>
        /// Raised by RaisePropertyChanged with the name of the changed property.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public AppointType Type
        {
            get { return type; }
            set
            {
                type = value;
                this.RaisePropertyChanged("Type");
            }
        }

        public AppointStatus Status
        {
            get { return status; }
            set
            {
                status = value;
                this.RaisePropertyChanged("Status");
            }
        }

        public Location Location
        {
            get { return location; }
            set
            {
                location = value;
                this.RaisePropertyChanged("Location");
            }
        }

        public Room Room
        {
            get { return room; }
            set
            {
                room = value;
                this.RaisePropertyChanged("Room");
            }
        }

        public SMSTemp SMS
        {
            get { return sms; }
            set
            {
                sms = value;
                this.RaisePropertyChanged("SMS");
            }
        }

        /// <summary>
        /// Notifies so bound controls can follow a change in enablement.
        /// </summary>
        public bool IsEditorEnabled
        {
            get { return isEditorEnabled; }
            set
            {
                isEditorEnabled = value;
                this.RaisePropertyChanged("IsEditorEnabled");
            }
        }

        /// <summary>
        /// NewCustomer and the three fields after it hold details for a customer who is not picked
        /// as Patient; nothing here clears them when NewCustomer turns false.
        /// </summary>
        public bool NewCustomer
        {
            get { return newCustomer; }
            set
            {
                newCustomer = value;
                this.RaisePropertyChanged("NewCustomer");
            }
        }

        public string NewCustomerMobile
        {
            get { return newcustomermobile; }
            set
            {
                newcustomermobile = value;
                this.RaisePropertyChanged("NewCustomerMobile");
            }
        }

        public string NewCustomerID
        {
            get { return newcustomerid; }
            set
            {
                newcustomerid = value;
                this.RaisePropertyChanged("NewCustomerID");
            }
        }

        public DateTime NewCustomerDoB
        {
            get { return newcustomerdob; }
            set
            {
                newcustomerdob = value;
                this.RaisePropertyChanged("NewCustomerDoB");
            }
        }

        public bool SendSMS
        {
            get { return sendSMS; }
            set
            {
                sendSMS = value;
                this.RaisePropertyChanged("SendSMS");
            }
        }

        /// <summary>
        /// Checks for subscribers before invoking, so with none the change is silent. Each setter
        /// passes its name as a literal, so renaming a property without updating its literal leaves
        /// bindings that listen for the new name without updates.
        /// </summary>
        private void RaisePropertyChanged(string propertyname)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyname));
            }
        }
    }
}
