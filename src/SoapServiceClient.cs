/*
 * Sends each operation of a SOAP 1.1 service as an HTTP POST and turns the XML answer into the
 * app's models. Each public method passes its arguments as name/value pairs to CallAsync, either
 * directly or through GetLoginCredentialsAsync. CallAsync wraps them in an envelope, posts it to
 * the ServiceUrl preference, and returns the operation's Response element, or null on any failure.
 * List methods hand that element to List<T>, which fills one model per item by matching field
 * names to property names; the other methods read one result element and turn a null into their
 * failure value.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text;
using System.Xml.Linq;
using IxriRex.Models;

namespace IxriRex
{
    /// <summary>
    /// Client of the clinic's SOAP 1.1 web service, at the address in the preference ServiceUrl.
    /// A call that fails gives null from a list method, "-1" from InsertNewAppointment, false from
    /// DeleteAppointment and not valid from the login.
    /// </summary>
    public class SoapServiceClient : ISoapService
    {
        static readonly HttpClient http = new HttpClient();
        static readonly XNamespace tempuri = "http://tempuri.org/";
        static readonly XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";

        public Task<bool> GetLoginCredentials(string loginame, string pwd, ref string database, ref int intLoginID)
        {
            // An async method can't take ref parameters, so this blocks until the async version
            // finishes and copies its values out; the task it returns is already complete.
            var (isUserValid, dbName, loginId) = GetLoginCredentialsAsync(loginame, pwd).GetAwaiter().GetResult();
            database = dbName;
            // On failure loginId is "-1", giving -1; a reply without intLoginID gives a null
            // string, which Convert.ToInt32 turns into 0.
            intLoginID = Convert.ToInt32(loginId);
            return Task.FromResult(isUserValid);
        }

        public async Task<(bool isUserValid, string dbName, string loginId)> GetLoginCredentialsAsync(string loginame, string pwd)
        {
            // database and intLoginID go out as "" and -1; the service sends their filled values
            // back beside the result.
            XElement response = await CallAsync("GetLoginCredentials", ("loginame", loginame), ("pwd", pwd), ("database", ""), ("intLoginID", -1));
            // The explicit bool conversion accepts true, false, 1 or 0 in any letter case; a reply
            // missing the result element throws ArgumentNullException here, and the exception
            // reaches the caller.
            if (response == null || !(bool)response.Element(tempuri + "GetLoginCredentialsResult"))
            {
                return (false, "", "-1");
            }
            return (true, (string)response.Element(tempuri + "database"), (string)response.Element(tempuri + "intLoginID"));
        }

        public async Task<ObservableCollection<Doctor>> GetDoctors(string database, string loginId) =>
            List<Doctor>(await CallAsync("GetDoctors", (nameof(database), database), (nameof(loginId), loginId)));

        public async Task<ObservableCollection<AppointType>> GetAppointTypes(string database) =>
            List<AppointType>(await CallAsync("GetAppointTypes", (nameof(database), database)));

        public async Task<ObservableCollection<AppointStatus>> GetAppointStatus(string database) =>
            List<AppointStatus>(await CallAsync("GetAppointStatus", (nameof(database), database)));

        public async Task<ObservableCollection<Room>> GetRooms(string database) =>
            List<Room>(await CallAsync("GetRooms", (nameof(database), database)));

        public async Task<ObservableCollection<Models.Location>> GetLocations(string database) =>
            List<Models.Location>(await CallAsync("GetLocations", (nameof(database), database)));

        public async Task<ObservableCollection<SMSTemp>> GetSMSTemp(string database) =>
            List<SMSTemp>(await CallAsync("GetSMSTemp", (nameof(database), database)));

        public async Task<ObservableCollection<Users>> GetUsers(string database) =>
            List<Users>(await CallAsync("GetUsers", (nameof(database), database)));

        public async Task<List<Patient>> GetPatientData(string database, int page, int perPage, string search) =>
            List<Patient>(await CallAsync("GetPatientData", (nameof(database), database), (nameof(page), page),
                (nameof(perPage), perPage), (nameof(search), search)))?.ToList();

        public async Task<ObservableCollection<ReminderInfo>> GetReminders(string database, string userName, string userId, string from, string to) =>
            List<ReminderInfo>(await CallAsync("GetReminders", (nameof(database), database), (nameof(userName), userName),
                (nameof(userId), userId), (nameof(from), from), (nameof(to), to)));

        public async Task<ObservableCollection<Appointment>> GetAppointments(string database, string from, string to, string doctorId, string userId, string view) =>
            List<Appointment>(await CallAsync("GetAppointments", (nameof(database), database), (nameof(from), from), (nameof(to), to),
                (nameof(doctorId), doctorId), (nameof(userId), userId), (nameof(view), view)));

        public async Task<string> InsertNewAppointment(string database, string customerID, string appointmentID, string startDateTime,
            string endDateTime, string appointmentTitle, string appointmentDescription, string appointmentstatusID, string appointmentTypeID,
            string cancelled, string sendsms, string googlecalendarID, string gcallastupdate, string activitydescription, int smsID,
            string newCustomer, string patientbookingref, string doctorid, string login, string logged_in, string gcalint,
            string idNoOrPassport, string dateofbirth, string locationname, string locationroom, string mobile, string isReapeat,
            string mobileNo, string repeatstartdatetime, string repeatenddatetime, string repeathourfrom, string repeathourto,
            string repeatdays, string repeatrooms, string repeatlocations, string apprefeo, string teledocLink)
        {
            object[] values = { database, customerID, appointmentID, startDateTime, endDateTime, appointmentTitle, appointmentDescription,
                appointmentstatusID, appointmentTypeID, cancelled, sendsms, googlecalendarID, gcallastupdate, activitydescription, smsID,
                newCustomer, patientbookingref, doctorid, login, logged_in, gcalint, idNoOrPassport, dateofbirth, locationname,
                locationroom, mobile, isReapeat, mobileNo, repeatstartdatetime, repeatenddatetime, repeathourfrom, repeathourto,
                repeatdays, repeatrooms, repeatlocations, apprefeo, teledocLink };
            // Parameter names are read from this method's own signature, and Zip pairs them with
            // values by position, so values must list the arguments in exactly the signature's
            // order; renaming a parameter renames the element sent.
            var names = typeof(SoapServiceClient).GetMethod(nameof(InsertNewAppointment)).GetParameters().Select(p => p.Name);
            XElement response = await CallAsync("InsertNewAppointment", names.Zip(values).ToArray());
            // No reply or no result element gives "-1"; an empty result element gives an empty
            // string, not "-1".
            return (string)response?.Element(tempuri + "InsertNewAppointmentResult") ?? "-1";
        }

        public async Task<bool> DeleteAppointment(string database, string appointmentId, string doctorId, string googleCalendarId, string login)
        {
            XElement response = await CallAsync("DeleteAppointment", (nameof(database), database), (nameof(appointmentId), appointmentId),
                (nameof(doctorId), doctorId), (nameof(googleCalendarId), googleCalendarId), (nameof(login), login));
            // The nullable conversion turns a missing element into null, so a failed call or an
            // empty reply counts as false.
            return (bool?)response?.Element(tempuri + "DeleteAppointmentResult") ?? false;
        }

        /// <summary>
        /// Posts one operation with its parameters and gives back its OperationResponse element, or
        /// null when the service can't be reached or answers with a fault.
        /// </summary>
        static async Task<XElement> CallAsync(string operation, params (string name, object value)[] parameters)
        {
            try
            {
                // Values are written with the invariant culture, so a double 2.5 becomes 2.5 and
                // never 2,5; a null value becomes an empty element.
                var body = new XElement(tempuri + operation,
                    parameters.Select(p => new XElement(tempuri + p.name, Convert.ToString(p.value, CultureInfo.InvariantCulture))));
                var envelope = new XElement(soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", soap), new XElement(soap + "Body", body));
                // The address is read on every call, so a changed ServiceUrl takes effect on the
                // next request; the default applies only while the preference is unset.
                using var request = new HttpRequestMessage(HttpMethod.Post, Preferences.Default.Get("ServiceUrl", "http://127.0.0.1:5080/SoapService"))
                {
                    Content = new StringContent(envelope.ToString(SaveOptions.DisableFormatting), Encoding.UTF8, "text/xml"),
                };
                // SOAP 1.1 routes by the SOAPAction header: the namespace followed by the
                // operation name, in double quotes.
                request.Headers.Add("SOAPAction", $"\"{tempuri}{operation}\"");
                using var reply = await http.SendAsync(request).ConfigureAwait(false);
                // SOAP 1.1 services send faults with HTTP 500, so faults end here as null along
                // with every other error status.
                if (!reply.IsSuccessStatusCode)
                {
                    return null;
                }
                XDocument document = XDocument.Parse(await reply.Content.ReadAsStringAsync().ConfigureAwait(false));
                // A reply without a Body throws when Element is called on null, which lands in the
                // catch; a Body without the Response element gives null directly.
                return document.Root.Element(soap + "Body").Element(tempuri + operation + "Response");
            }
            catch (Exception)
            {
                // Connection failures, timeouts and unparseable XML all become null, which each
                // public method maps to its failure value.
                return null;
            }
        }

        /// <summary>Reads the items of a list result, each element named after the model class.</summary>
        static ObservableCollection<T> List<T>(XElement response) where T : new()
        {
            // The result element is found by the suffix of its local name, such as GetRoomsResult,
            // whatever its namespace; only the first match is read.
            XElement result = response?.Elements().FirstOrDefault(e => e.Name.LocalName.EndsWith("Result"));
            if (result == null)
            {
                return null;
            }
            var list = new ObservableCollection<T>();
            // Only children named exactly after the class in the tempuri namespace are read, so
            // Models.Location expects Location elements; other children are skipped.
            foreach (XElement item in result.Elements(tempuri + typeof(T).Name))
            {
                T model = new T();
                foreach (XElement field in item.Elements())
                {
                    // Fields are matched to public properties by case-sensitive name, and a field
                    // with no such property is ignored.
                    var property = typeof(T).GetProperty(field.Name.LocalName);
                    // Text that can't convert, such as an empty field for an int property or any
                    // text for a Nullable property, throws out of the public method, because this
                    // runs outside CallAsync's try.
                    property?.SetValue(model, Convert.ChangeType(field.Value, property.PropertyType, CultureInfo.InvariantCulture));
                }
                list.Add(model);
            }
            return list;
        }
    }
}
