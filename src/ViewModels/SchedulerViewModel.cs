/*
 * Backs an appointment scheduler screen by keeping two parallel collections in step: the full
 * appointment records and the lighter SchedulerAppointment items shown on the calendar.
 * PopulateCalendar loads records and builds the calendar items from them. UpdateEditor or
 * UpdateEditorPatient then runs when a slot or item is picked; each fills the shared
 * AppointmentEditorModel, and UpdateEditor also records the selection in the appointment and
 * fullAppointment fields. The Add command validates the editor, builds a full record and sends it
 * through the SOAP client, while the Delete command removes the selection on the server and then
 * locally. Both commands share one busy flag, and IsOpen tells the bound editor to close.
 */
using IxriRex.Models;
using Syncfusion.Maui.Scheduler;
using System.Collections.ObjectModel;
using System.ComponentModel;


namespace IxriRex.ViewModels
{
    /// <summary>
    /// Raises PropertyChanged only for NewCustExpanderVisible and IsOpen; the other public
    /// properties are plain auto-properties, so reassigning them is not announced to bindings.
    /// </summary>
    public class SchedulerViewModel : INotifyPropertyChanged
    {
        #region StatusBinding

        /// <summary>
        /// Bound to the editor's save action; runs AddAppointmentDetails, which validates and then
        /// creates or updates depending on whether an appointment is currently selected.
        /// </summary>
        public Command AddAppointment { get; set; }
        /// <summary>
        /// Runs DeleteSchedulerAppointment against the currently selected appointment.
        /// </summary>
        public Command DeleteAppointment { get; set; }
        /// <summary>
        /// Only clears IsOpen; editor fields keep their values until the next UpdateEditor call
        /// overwrites them.
        /// </summary>
        public Command CancelEditAppointment { get; set; }


        /// <summary>
        /// Shared editor state: UpdateEditor and UpdateEditorPatient write into it, and the save
        /// path reads the chosen doctor, type, status, location, room, SMS, patient and times back
        /// out of it.
        /// </summary>
        public AppointmentEditorModel AppointmentEditorModel { get; set; }
        /// <summary>
        /// Calendar items; each Id holds the matching record's AppointmentID, which is how
        /// ExpandToFullAppointment finds the full record again.
        /// </summary>
        public ObservableCollection<SchedulerAppointment> Appointments { get; set; }
        /// <summary>
        /// Full records behind the calendar items, matched to them by AppointmentID.
        /// </summary>
        public ObservableCollection<IxriRex.Models.Appointment> FullAppointments { get; set; }

        /// <summary>
        /// The item selected for editing, or null when the editor is creating a new one;
        /// AppointmentDetails picks its create or edit branch from this value.
        /// </summary>
        SchedulerAppointment? appointment;
        /// <summary>
        /// Full record for the current selection, rebuilt by ExpandToFullAppointment before each
        /// save or delete and read by SaveSchedulerAppointmentAsync.
        /// </summary>
        IxriRex.Models.Appointment? fullAppointment;
        /// <summary>
        /// Slot picked on the calendar, used as the proposed start and end when creating.
        /// </summary>
        DateTime selectedDate;

        /// <summary>
        /// One client instance is created in the constructor and used for every insert and delete.
        /// </summary>
        public SoapServiceClient soapClient;
        private bool newCustExpanderVisible;

        private bool isOpen;
        /// <summary>
        /// Busy flag shared by add and delete: while either is awaiting the server, a second tap on
        /// either command returns at once; each resets it in a finally block.
        /// </summary>
        private bool isClicked;

        /// <summary>
        /// True when preparing an empty slot or a booking without a patient, false when editing an
        /// item or booking a known patient.
        /// </summary>
        public bool NewCustExpanderVisible
        {
            get
            {

                return newCustExpanderVisible;
            }

            set
            {
                newCustExpanderVisible = value;
                this.OnPropertyChanged("NewCustExpanderVisible");
            }
        }

        public bool IsOpen
        {
            get
            {

                return isOpen;
            }

            set
            {
                isOpen = value;
                this.OnPropertyChanged("IsOpen");
            }
        }

        /// <summary>
        /// Collections start empty rather than null, so PopulateCalendar and the commands can call
        /// Clear, Add and Remove straight away.
        /// </summary>
        public SchedulerViewModel()
        {


            isClicked = false;
            AddAppointment = new Command(AddAppointmentDetails);
            DeleteAppointment = new Command(DeleteSchedulerAppointment);
            CancelEditAppointment = new Command(CancelEdit);
            AppointmentEditorModel = new AppointmentEditorModel();
            soapClient = new SoapServiceClient();
            Appointments = new ObservableCollection<SchedulerAppointment>();
            FullAppointments = new ObservableCollection<IxriRex.Models.Appointment>();
        }

        /// <summary>
        /// Replaces the type list for the given doctor. The old list is cleared first, so if
        /// parsing the id or the lookup throws, the exception is discarded and the old list is left
        /// empty.
        /// </summary>
        public void UpdateAppointmentType(string doctorid)
        {
            try
            {
                AppointmentEditorModel.TypeDataSource.Clear();
                AppointmentEditorModel.TypeDataSource = AppointmentEditorModel.GetAppointTypeByDoctorID(Convert.ToInt32(doctorid));
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }


        /// <summary>
        /// Takes the passed collection itself as FullAppointments, not a copy, so later adds and
        /// removes here also change the caller's collection. Appointments is emptied and refilled
        /// in place rather than replaced, so a view bound to it sees the change through collection
        /// notifications.
        /// </summary>
        public void PopulateCalendar(ObservableCollection<IxriRex.Models.Appointment> apps)
        {
            try
            {

                FullAppointments = apps;
                Appointments.Clear();

                for (int y = 0; y < FullAppointments.Count; y++)
                {
                    Appointments.Add(CondenseToScheduler(FullAppointments[y]));
                }
                // Points the selection at the rebuilt item with the same Id, so a later Remove on
                // Appointments finds the instance actually held in the list; when no item matches,
                // the previous selection is kept. Ids are compared with object.Equals, so boxed
                // ids match only when both hold the same value type.
                appointment = Appointments.FirstOrDefault(a => Equals(a.Id, appointment?.Id)) ?? appointment;

            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        /// <summary>
        /// Adopts the passed collection as FullAppointments but leaves the calendar empty; nothing
        /// is built from it and the selection is not touched.
        /// </summary>
        public void ClearCalendar(ObservableCollection<IxriRex.Models.Appointment> apps)
        {
            try
            {

                FullAppointments = apps;
                Appointments.Clear();


            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        /// <summary>
        /// Copies only id, times, title, notes and colour; doctor, type, status, location and the
        /// rest stay on the full record, which is why saves and deletes go back through
        /// ExpandToFullAppointment. The colour string is parsed by Color.FromArgb into the item's
        /// background brush.
        /// </summary>
        private SchedulerAppointment CondenseToScheduler(IxriRex.Models.Appointment fullAppoint)
        {
            SchedulerAppointment appoint = new SchedulerAppointment
            {
                Id = fullAppoint.AppointmentID,
                StartTime = fullAppoint.From,
                EndTime = fullAppoint.To,
                Subject = fullAppoint.AppointmentTitle,
                Notes = fullAppoint.Description,
                Background = new SolidColorBrush(Color.FromArgb(fullAppoint.Color)),
            };
            return appoint;
        }

        /// <summary>
        /// Returns the stored record from FullAppointments when one has the same id, so changes
        /// made to the result alter that stored instance. Otherwise a fresh record carries only the
        /// fields a calendar item has, and every other member keeps its default until the caller
        /// fills it. Example: a new item with Id -1 finds no record with AppointmentID -1 and
        /// yields a fresh record with that id.
        /// </summary>
        private IxriRex.Models.Appointment ExpandToFullAppointment(SchedulerAppointment schedAppoint)
        {
            Models.Appointment app;
            app = FullAppointments.FirstOrDefault(X => X.AppointmentID == Convert.ToInt32(schedAppoint.Id));
            if (app == null)
            {
                app = new IxriRex.Models.Appointment()
                {
                    AppointmentID = Convert.ToInt32(schedAppoint.Id),
                    AppointmentTitle = schedAppoint.Subject,
                    Description = schedAppoint.Notes,
                    From = schedAppoint.StartTime,
                    To = schedAppoint.EndTime,
                };

            }



            return app;
        }

        /// <summary>
        /// These lookups return null when nothing matches, which leaves the corresponding editor
        /// picker empty.
        /// </summary>
        private Doctor GetDoctor(int docID)
        {
            return AppointmentEditorModel.DataSource.FirstOrDefault(X => X.DoctorID == docID);
        }

        private AppointType GetType(int typeID)

        {
            return AppointmentEditorModel.TypeDataSource.FirstOrDefault(X => X.AppointTypeId == typeID);
        }

        private Models.AppointStatus GetStatus(int statusID)
        {
            return AppointmentEditorModel.StatusDataSource.FirstOrDefault(X => X.AppointmentStatusId == statusID);
        }

        /// <summary>
        /// Matched by name, because the full record stores the location and room as names; with
        /// duplicate names the first entry wins.
        /// </summary>
        private Models.Location GetLocation(string locationName)
        {
            return AppointmentEditorModel.LocationDataSource.FirstOrDefault(X => X.LocationName == locationName);
        }

        private Models.Room GetRoom(string roomName)
        {
            return AppointmentEditorModel.RoomDataSource.FirstOrDefault(X => X.RoomName == roomName);
        }

        /// <summary>
        /// With nothing selected it only closes the editor. Otherwise the selection is expanded to
        /// its full record so the server call also gets the doctor and calendar id, and both
        /// collections drop their items only when the server reports success. After a failed call
        /// the editor closes once the alert is dismissed; after an exception the error is shown and
        /// the editor stays open.
        /// </summary>
        private async void DeleteSchedulerAppointment()
        {
            try
            {
                if (appointment == null)
                {
                    IsOpen = false;
                    return;
                }

                if (isClicked)
                {
                    return;
                }

                isClicked = true;

                // Database and login come from app preferences; an unset key yields an empty
                // string, which is passed to the server unchanged.
                string database = Preferences.Default.Get("Database", "");
                string login = Preferences.Default.Get("Login", "");

                fullAppointment = ExpandToFullAppointment(appointment);
                string appointmentID = fullAppointment.AppointmentID.ToString();
                string doctorid = fullAppointment.DoctorID.ToString();
                string gcalID = fullAppointment.GoogleCalendarId.ToString();

                bool result = await soapClient.DeleteAppointment(database, appointmentID, doctorid, gcalID, login);

                if (result)
                {
                    // The removed calendar item is the instance PopulateCalendar pointed the
                    // selection at. fullAppointment is the stored record when
                    // ExpandToFullAppointment found one; a freshly built record is not in the
                    // list, so that Remove finds nothing.
                    Appointments.Remove(appointment);
                    FullAppointments.Remove(fullAppointment);
                }
                else
                {
                    // On failure both collections keep the item and only the alert is shown.
                    await Application.Current.MainPage.DisplayAlert("", "Failed to delete Appointment", "OK");
                }

                IsOpen = false;
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Error:", ex.ToString(), "OK");
            }
            finally
            {
                isClicked = false;
            }
        }

        private void CancelEdit()
        {
            IsOpen = false;
        }

        /// <summary>
        /// Validates editor input before saving; the return statements inside the try still pass
        /// through the finally block, so the busy flag is always reset.
        /// </summary>
        private async void AddAppointmentDetails()
        {
            try
            {
                if (isClicked)
                {
                    return;
                }

                isClicked = true;

                bool isok = false;
                bool datevalid = true;


                // The editor holds dates and times separately, and the full moments are built by
                // adding the time of day to the date part. Example: EndDate on the 5th plus an
                // EndTime of 24:15 gives 00:15 on the 6th.
                DateTime endDate = this.AppointmentEditorModel.EndDate.Date.Add(AppointmentEditorModel.EndTime);
                DateTime startDate = this.AppointmentEditorModel.StartDate.Date.Add(AppointmentEditorModel.StartTime);

                TimeSpan endTime = this.AppointmentEditorModel.EndTime;
                TimeSpan startTime = this.AppointmentEditorModel.StartTime;

                IxriRex.Models.Doctor doc = this.AppointmentEditorModel.Doctor;
                AppointType type = this.AppointmentEditorModel.Type;
                Models.AppointStatus status = this.AppointmentEditorModel.Status;
                bool newcustomer = this.AppointmentEditorModel.NewCustomer;
                string mobile = this.AppointmentEditorModel.NewCustomerMobile;
                string idnumber = this.AppointmentEditorModel.NewCustomerID;


                // Example: 10:00 to 09:00 on the same day fails the first test and shows the date
                // message; 10:00 to 10:00 reaches the second test, where equal times are rejected.
                if (endDate < startDate)
                {
                    Application.Current.MainPage.DisplayAlert("", "End date should be greater than start date", "OK");
                    datevalid = false;
                }
                else if (endDate == startDate)
                {
                    if (endTime <= startTime)
                    {
                        Application.Current.MainPage.DisplayAlert("", "End time should be greater than start time", "OK");
                        datevalid = false;
                    }
                }





                // A save is allowed only when doctor, type and status are chosen and the dates are
                // valid; a new customer also needs both the mobile and the ID number filled in.
                if ((doc != null) && (type != null) && (status != null) && (datevalid == true))
                {
                    if (newcustomer == true)
                    {
                        if (!string.IsNullOrEmpty(mobile) && !string.IsNullOrEmpty(idnumber))
                        {
                            isok = true;
                        }
                    }
                    else
                    {
                        isok = true;
                    }

                }




                if (isok == true)
                {
                    await AppointmentDetails();
                }
                else
                {
                    // Alerts follow a fixed order (type, status, doctor), so only the first
                    // missing choice is reported. If all three are set and the dates were valid,
                    // the only remaining cause is the missing new-customer fields. When the dates
                    // were invalid, their alert has already been shown and nothing more is added.
                    if (type == null)
                    {
                        Application.Current.MainPage.DisplayAlert("", "Please select a type!", "OK");
                        return;
                    }
                    if (status == null)
                    {
                        Application.Current.MainPage.DisplayAlert("", "Please select a status!", "OK");
                        return;
                    }
                    if (doc == null)
                    {
                        Application.Current.MainPage.DisplayAlert("", "Please select a doctor!", "OK");
                        return;
                    }
                    if (datevalid == true)
                    {
                        Application.Current.MainPage.DisplayAlert("", "Please enter the new customer's mobile and ID number!", "OK");
                    }
                }
            }
            finally
            {
                isClicked = false;
            }
        }


        /// <summary>
        /// Builds the full record from the editor and saves it. With no selection it makes a new
        /// calendar item and record, both marked with id -1; with a selection it overwrites the
        /// stored record's fields and builds a replacement calendar item. After the save the
        /// returned id is written onto the item, and the item is put on the calendar only when that
        /// id is not -1.
        /// </summary>
        private async Task AppointmentDetails()
        {
            // Holds the old calendar item while editing, so it can be swapped for the rebuilt one;
            // it stays null for a new appointment, and removing null from the collection simply
            // finds nothing.
            SchedulerAppointment edited = null;
            try
            {

                if (appointment == null)
                {
                    appointment = new SchedulerAppointment();
                    fullAppointment = new IxriRex.Models.Appointment();
                    // Id -1 marks an unsaved appointment; ExpandToFullAppointment copies it to
                    // AppointmentID, and SaveSchedulerAppointmentAsync sends it as "-1".
                    appointment.Id = -1;


                    appointment.Subject = this.AppointmentEditorModel.Subject;
                    appointment.StartTime = this.AppointmentEditorModel.StartDate.Date.Add(this.AppointmentEditorModel.StartTime);
                    appointment.EndTime = this.AppointmentEditorModel.EndDate.Date.Add(this.AppointmentEditorModel.EndTime);
                    appointment.Notes = this.AppointmentEditorModel.Notes;



                    if (Appointments == null)
                    {
                        this.Appointments = new ObservableCollection<SchedulerAppointment>();
                    }

                    if (FullAppointments == null)
                    {
                        this.FullAppointments = new ObservableCollection<IxriRex.Models.Appointment>();
                    }


                    fullAppointment = ExpandToFullAppointment(appointment);
                    // Doctor, status and type are read without a null check; AddAppointmentDetails
                    // calls this method only after confirming that all three are set.
                    fullAppointment.DoctorID = this.AppointmentEditorModel.Doctor.DoctorID;
                    fullAppointment.AppointStatusID = this.AppointmentEditorModel.Status.AppointmentStatusId;
                    fullAppointment.AppointTypeID = this.AppointmentEditorModel.Type.AppointTypeId;

                    // Without a location the id is set to -1 and the name to empty; room, SMS and
                    // patient below follow the same pattern with -1 and empty or false values.
                    if (AppointmentEditorModel.Location == null)
                    {
                        fullAppointment.LocationID = -1;
                        fullAppointment.Location = "";
                    }
                    else
                    {
                        fullAppointment.LocationID = this.AppointmentEditorModel.Location.LocationID;
                        fullAppointment.Location = this.AppointmentEditorModel.Location.LocationName;
                    }

                    if (AppointmentEditorModel.Room == null)
                    {
                        fullAppointment.RoomID = -1;
                        fullAppointment.Room = "";
                    }
                    else
                    {
                        fullAppointment.RoomID = this.AppointmentEditorModel.Room.RoomID;
                        fullAppointment.Room = this.AppointmentEditorModel.Room.RoomName;
                    }




                    fullAppointment.newCustomer = this.AppointmentEditorModel.NewCustomer;


                    if (AppointmentEditorModel.SMS == null)
                    {
                        fullAppointment.SMSID = -1;
                    }
                    else
                    {
                        fullAppointment.SMSID = this.AppointmentEditorModel.SMS.SmsListID;
                    }


                    if (AppointmentEditorModel.Patient == null)
                    {
                        fullAppointment.CustID = -1;
                        fullAppointment.CustomerName = "";
                        fullAppointment.HasPatient = false;
                    }
                    else
                    {
                        fullAppointment.CustID = AppointmentEditorModel.Patient.PatientID;
                        fullAppointment.CustomerName = AppointmentEditorModel.Patient.FullName;
                        fullAppointment.HasPatient = true;
                    }

                    // New-customer details are copied onto a new record, but the save path reads
                    // only the mobile from here and takes the ID number and date of birth straight
                    // from the editor.
                    fullAppointment.Mobile = AppointmentEditorModel.NewCustomerMobile;
                    fullAppointment.CustomerIDNo = AppointmentEditorModel.NewCustomerID;
                    fullAppointment.DateOfBirth = this.AppointmentEditorModel.NewCustomerDoB.ToString("yyyy-MM-dd HH:mm");
                    fullAppointment.GoogleCalendarId = "";


                    fullAppointment.sendSMS = AppointmentEditorModel.SendSMS;
                }
                else if (appointment != null)
                {

                    edited = appointment;


                    // This returns the stored record, so the assignments below change the instance
                    // in FullAppointments before the server has accepted them.
                    fullAppointment = ExpandToFullAppointment(appointment);
                    fullAppointment.DoctorID = this.AppointmentEditorModel.Doctor.DoctorID;
                    fullAppointment.AppointmentTitle = this.AppointmentEditorModel.Subject;
                    fullAppointment.Description = this.AppointmentEditorModel.Notes;
                    fullAppointment.From = this.AppointmentEditorModel.StartDate.Date.Add(this.AppointmentEditorModel.StartTime);
                    fullAppointment.To = this.AppointmentEditorModel.EndDate.Date.Add(this.AppointmentEditorModel.EndTime);
                    fullAppointment.AppointStatusID = this.AppointmentEditorModel.Status.AppointmentStatusId;
                    fullAppointment.AppointTypeID = this.AppointmentEditorModel.Type.AppointTypeId;

                    if (AppointmentEditorModel.Location == null)
                    {
                        fullAppointment.LocationID = -1;
                        fullAppointment.Location = "";
                    }
                    else
                    {
                        fullAppointment.LocationID = this.AppointmentEditorModel.Location.LocationID;
                        fullAppointment.Location = this.AppointmentEditorModel.Location.LocationName;
                    }

                    if (AppointmentEditorModel.Room == null)
                    {
                        fullAppointment.RoomID = -1;
                        fullAppointment.Room = "";
                    }
                    else
                    {
                        fullAppointment.RoomID = this.AppointmentEditorModel.Room.RoomID;
                        fullAppointment.Room = this.AppointmentEditorModel.Room.RoomName;
                    }




                    fullAppointment.newCustomer = this.AppointmentEditorModel.NewCustomer;


                    if (AppointmentEditorModel.SMS == null)
                    {
                        fullAppointment.SMSID = -1;
                    }
                    else
                    {
                        fullAppointment.SMSID = this.AppointmentEditorModel.SMS.SmsListID;
                    }


                    if (AppointmentEditorModel.Patient == null)
                    {
                        fullAppointment.CustID = -1;
                        fullAppointment.CustomerName = "";
                        fullAppointment.HasPatient = false;
                    }
                    else
                    {
                        fullAppointment.CustID = AppointmentEditorModel.Patient.PatientID;
                        fullAppointment.CustomerName = AppointmentEditorModel.Patient.FullName;
                        fullAppointment.HasPatient = true;
                    }


                    fullAppointment.sendSMS = AppointmentEditorModel.SendSMS;
                    // On an edit, the calendar id and new-customer details are blanked rather than
                    // kept from the stored record.
                    fullAppointment.GoogleCalendarId = "";
                    fullAppointment.Mobile = "";
                    fullAppointment.CustomerIDNo = "";
                    fullAppointment.DateOfBirth = "";

                    // A fresh calendar item is built from the updated record, so its colour and
                    // times come from that record; the old item is replaced in the collection only
                    // after a successful save.
                    appointment = CondenseToScheduler(fullAppointment);
                }

                if (appointment != null)
                {
                    appointment.Id = await SaveSchedulerAppointmentAsync();

                    // Example: the server returns 57 for a new booking, so the item gets Id 57,
                    // edited is null, and the item is added; a reply of -1 leaves the calendar
                    // unchanged.
                    if (Convert.ToInt32(appointment.Id) != -1)
                    {
                        Appointments.Remove(edited);
                        Appointments.Add(appointment);
                    }
                }


            }
            catch (Exception ex)
            {
                // Marks the attempt as failed so the finally block reports failure; a format error
                // from a non-numeric server reply also lands here.
                appointment.Id = -1;
                Application.Current.MainPage.DisplayAlert("Error", ex.ToString(), "OK");
            }
            finally
            {
                // Runs in every case: the editor closes, any id above zero is reported as added
                // (edits included), and an id of zero or below reports failure.
                IsOpen = false;


                if (appointment != null)
                {
                    if (Convert.ToInt32(appointment.Id) > 0)
                    {
                        Application.Current.MainPage.DisplayAlert("", "Appointment added", "OK");
                    }
                    else
                    {
                        Application.Current.MainPage.DisplayAlert("", "Failed to add appointment", "OK");
                    }

                }

            }


        }


        /// <summary>
        /// Flattens fullAppointment into the string arguments of the SOAP insert call, stores the
        /// returned id on the record and returns it. The same call serves new and edited
        /// appointments, with appointmentID sent as "-1" for a new record and as the stored id for
        /// an edit.
        /// </summary>
        private async Task<int> SaveSchedulerAppointmentAsync()
        {
            string database = Preferences.Default.Get("Database", "");
            // Example: HasPatient false sends "-1"; HasPatient true with CustID 12 sends "12";
            // HasPatient true with CustID -1 still sends "-1".
            string customerID = "-1";
            if (fullAppointment.HasPatient == true)
            {

                if (fullAppointment.CustID == -1)
                {
                    customerID = "-1";
                }
                else
                {
                    customerID = fullAppointment.CustID.ToString();
                }

            }

            string appointmentID = "";


            if (fullAppointment.AppointmentID == -1)
            {
                appointmentID = "-1";
            }
            else
            {
                appointmentID = fullAppointment.AppointmentID.ToString();
            }

            string startDateTime = fullAppointment.From.ToString("yyyy-MM-dd HH:mm");
            string endDateTime = fullAppointment.To.ToString("yyyy-MM-dd HH:mm");
            string appointmentTitle = fullAppointment.AppointmentTitle;
            string appointmentDescription = fullAppointment.Description;
            string appointmentstatusID = fullAppointment.AppointStatusID.ToString();
            string appointmentTypeID = fullAppointment.AppointTypeID.ToString();
            string cancelled = "N";
            // SMS flags travel as "Y" or "N"; when sending is off, the SMS list id is forced to -1
            // whatever the editor chose.
            string sendsms = "Y";
            int smsID = fullAppointment.SMSID;

            if (fullAppointment.sendSMS == false)
            {
                sendsms = "N";
                smsID = -1;
            }

            string googlecalendarID = "";
            string gcallastupdate = "";
            string activitydescription = "";


            string newCustomer = "false";
            string idnumber = "";
            string dateofbirth = "";
            string mobile = "";

            // The new-customer flag travels as the text "true" or "false", and the date of birth
            // is sent as a yyyy-MM-dd date with a fixed 00:00 time.
            if (fullAppointment.newCustomer == true)
            {
                newCustomer = "true";
                idnumber = AppointmentEditorModel.NewCustomerID;
                dateofbirth = AppointmentEditorModel.NewCustomerDoB.ToString("yyyy-MM-dd") + " 00:00";
                mobile = fullAppointment.Mobile;
            }
            string patientbookingref = "";

            string doctorid = fullAppointment.DoctorID.ToString();
            string login = Preferences.Default.Get("Login", "");
            string logged_in = "false";


            string gcalint = "";

            string idNoOrPassport = idnumber;


            // Null location or room names are sent as empty strings.
            string locationname = "";
            if (fullAppointment.Location != null)
            {
                locationname = fullAppointment.Location;
            }
            string locationroom = "";
            if (fullAppointment.Room != null)
            {
                locationroom = fullAppointment.Room;
            }

            // Repeat arguments are always sent empty, and the remaining flags are sent as fixed
            // values.
            string isReapeat = "";
            string mobileNo = "";
            string repeatstartdatetime = "";
            string repeatenddatetime = "";
            string repeathourfrom = "";
            string repeathourto = "";
            string repeatdays = "";
            string repeatrooms = "";
            string repeatlocations = "";
            string apprefeo = "0";
            string teledocLink = "N";

            // Arguments are positional, so their order must match the client method's parameter
            // list exactly.
            string appointID = await soapClient.InsertNewAppointment(database, customerID, appointmentID, startDateTime, endDateTime, appointmentTitle, appointmentDescription,
                                                                    appointmentstatusID, appointmentTypeID, cancelled, sendsms, googlecalendarID, gcallastupdate,
                                                                    activitydescription, smsID, newCustomer, patientbookingref, doctorid, login, logged_in, gcalint,
                                                                    idNoOrPassport, dateofbirth, locationname, locationroom, mobile, isReapeat, mobileNo, repeatstartdatetime,
                                                                    repeatenddatetime, repeathourfrom, repeathourto, repeatdays, repeatrooms, repeatlocations, apprefeo, teledocLink);




            // Any reply other than "-1" is parsed as the record's id, and a non-numeric reply
            // throws from Convert.ToInt32 into the caller's catch. Contains relies on the record
            // type's equality; an edited record normally is already stored, so it is not added a
            // second time.
            if (appointID != "-1")
            {
                fullAppointment.AppointmentID = Convert.ToInt32(appointID);
                if (!FullAppointments.Contains(fullAppointment))
                {
                    FullAppointments.Add(fullAppointment);
                }
            }



            // A reply of "-1" comes back as -1, which the caller treats as a failed save.
            return Convert.ToInt32(appointID);
        }

        /// <summary>
        /// Prepares the editor for a tapped item or an empty slot and records both as the current
        /// selection. For an existing item the full record supplies every picker; for an empty slot
        /// the editor is reset and a one-hour booking starting at the slot is proposed.
        /// </summary>
        internal void UpdateEditor(SchedulerAppointment appointment, DateTime selectedDate, string doctorid)
        {
            this.appointment = appointment;
            this.selectedDate = selectedDate;
            if (this.appointment != null)
            {

                this.fullAppointment = ExpandToFullAppointment(appointment);


                this.AppointmentEditorModel.Subject = this.fullAppointment.AppointmentTitle;
                // A doctor id of "-1" keeps the appointment's own doctor; any other value
                // overrides it with the given doctor.
                if (Convert.ToInt32(doctorid) == -1)
                {
                    this.AppointmentEditorModel.Doctor = GetDoctor(this.fullAppointment.DoctorID);
                }
                else
                {
                    this.AppointmentEditorModel.Doctor = GetDoctor(Convert.ToInt32(doctorid));
                }
                this.AppointmentEditorModel.Type = GetType(this.fullAppointment.AppointTypeID);

                this.AppointmentEditorModel.Status = GetStatus(this.fullAppointment.AppointStatusID);

                // An empty stored name clears the picker; a name that matches nothing also ends up
                // null through GetLocation.
                if (this.fullAppointment.Location != "")
                {
                    this.AppointmentEditorModel.Location = GetLocation(this.fullAppointment.Location);
                }
                else
                {
                    this.AppointmentEditorModel.Location = null;
                }

                if (this.fullAppointment.Room != "")
                {
                    this.AppointmentEditorModel.Room = GetRoom(this.fullAppointment.Room);
                }
                else
                {
                    this.AppointmentEditorModel.Room = null;
                }

                this.AppointmentEditorModel.SendSMS = this.fullAppointment.sendSMS;
                // The SMS template is always cleared, even when editing, so a save sends -1 unless
                // one is picked again.
                this.AppointmentEditorModel.SMS = null;

                if (this.fullAppointment.Description != "")
                {
                    this.AppointmentEditorModel.Notes = this.fullAppointment.Description;
                }
                else
                {
                    this.AppointmentEditorModel.Notes = "";
                }

                // StartDate keeps the full date and time, but saving uses only its date part and
                // adds StartTime, so the time of day really comes from StartTime.
                this.AppointmentEditorModel.StartDate = this.fullAppointment.From;
                this.AppointmentEditorModel.StartTime = this.fullAppointment.From.TimeOfDay;

                this.AppointmentEditorModel.EndDate = this.fullAppointment.To;
                this.AppointmentEditorModel.EndTime = this.fullAppointment.To.TimeOfDay;
                this.AppointmentEditorModel.IsEditorEnabled = true;
                this.NewCustExpanderVisible = false;




            }
            else
            {
                this.AppointmentEditorModel.Subject = "";
                this.AppointmentEditorModel.Notes = "";



                // Returns null when no doctor has this id, which leaves the doctor unselected.
                this.AppointmentEditorModel.Doctor = GetDoctor(Convert.ToInt32(doctorid));



                this.AppointmentEditorModel.Type = null;

                this.AppointmentEditorModel.Status = null;

                this.AppointmentEditorModel.Location = null;

                this.AppointmentEditorModel.Room = null;


                this.AppointmentEditorModel.SendSMS = true;
                this.AppointmentEditorModel.NewCustomer = false;
                this.AppointmentEditorModel.SMS = null;

                this.AppointmentEditorModel.StartDate = this.selectedDate;
                this.AppointmentEditorModel.StartTime = new System.TimeSpan(this.selectedDate.Hour, this.selectedDate.Minute, this.selectedDate.Second);

                this.AppointmentEditorModel.EndDate = this.selectedDate;

                // Example: a slot at 14:30 gives 14:30 to 15:30. A slot at 23:30 gives an end time
                // of 24:30, which the save path adds to the date part, so the booking ends at
                // 00:30 the next day.
                this.AppointmentEditorModel.EndTime = new System.TimeSpan(this.selectedDate.Hour + 1, this.selectedDate.Minute, this.selectedDate.Second);
                this.AppointmentEditorModel.IsEditorEnabled = true;
                this.NewCustExpanderVisible = true;

            }


        }

        /// <summary>
        /// Prefills the editor for booking a known patient into a slot. It leaves the appointment
        /// field unchanged, so whether a save creates or edits still follows the last UpdateEditor
        /// call. Without a subject or a patient it only resets the text and times and shows the
        /// new-customer section, leaving doctor, patient and pickers as they were.
        /// </summary>
        internal void UpdateEditorPatient(SchedulerAppointment patientAppointment, DateTime patientSelectedDate, IxriRex.Models.Patient patient)
        {

            if ((patientAppointment.Subject != null) && (patient != null))
            {
                this.AppointmentEditorModel.Subject = patientAppointment.Subject;
                this.AppointmentEditorModel.Patient = patient;
                // The patient's default doctor is looked up in the doctor list; no match leaves
                // the doctor empty.
                this.AppointmentEditorModel.Doctor = GetDoctor(patient.DefaultDoctor);
                this.AppointmentEditorModel.Notes = "";
                this.AppointmentEditorModel.StartDate = patientSelectedDate;
                this.AppointmentEditorModel.StartTime = new System.TimeSpan(patientSelectedDate.Hour, patientSelectedDate.Minute, patientSelectedDate.Second);

                this.AppointmentEditorModel.EndDate = patientSelectedDate;

                this.AppointmentEditorModel.EndTime = new System.TimeSpan(patientSelectedDate.Hour + 1, patientSelectedDate.Minute, patientSelectedDate.Second);

                this.AppointmentEditorModel.IsEditorEnabled = true;
                this.NewCustExpanderVisible = false;

            }
            else
            {
                this.AppointmentEditorModel.Subject = "";
                this.AppointmentEditorModel.Notes = "";
                this.AppointmentEditorModel.StartDate = patientSelectedDate;
                this.AppointmentEditorModel.StartTime = new System.TimeSpan(patientSelectedDate.Hour, patientSelectedDate.Minute, patientSelectedDate.Second);
                this.AppointmentEditorModel.EndDate = patientSelectedDate;
                this.AppointmentEditorModel.EndTime = new System.TimeSpan(patientSelectedDate.Hour + 1, patientSelectedDate.Minute, patientSelectedDate.Second);
                this.NewCustExpanderVisible = true;




            }


        }



        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given property name when a handler is attached; with
        /// none attached it does nothing.
        /// </summary>
        public void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion
    }


}
