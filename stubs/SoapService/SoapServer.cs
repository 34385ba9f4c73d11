// Replacement of the clinic's SOAP web service, which can't be had here. It answers the app's
// operations as SOAP 1.1 over HTTP POST (see the README), from a JSON data file, and keeps what the
// app changes in memory. Dates in the file are days from today ("Day") with times of day.
using System.Globalization;
using System.Text.Json.Nodes;
using System.Xml.Linq;

namespace SoapService
{
    public class SoapServer
    {
        static readonly XNamespace tempuri = "http://tempuri.org/";
        static readonly XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
        const string DateFormat = "yyyy-MM-ddTHH:mm:ss";

        readonly JsonObject databases;
        readonly object gate = new object();

        public SoapServer(string dataPath)
        {
            databases = JsonNode.Parse(File.ReadAllText(dataPath))["databases"].AsObject();
            foreach (var db in databases.Select(d => d.Value))
            {
                foreach (var item in db["Appointment"].AsArray().Concat(db["ReminderInfo"].AsArray()))
                {
                    var day = DateTime.Today.AddDays((int)item["Day"]);
                    if (item["From"] != null)
                    {
                        item["From"] = day.Add(TimeSpan.Parse((string)item["From"])).ToString(DateFormat);
                        item["To"] = day.Add(TimeSpan.Parse((string)item["To"])).ToString(DateFormat);
                    }
                    else
                    {
                        item["AlertDate"] = day.ToString("yyyy-MM-dd");
                    }
                    item.AsObject().Remove("Day");
                }
            }
        }

        /// <summary>Starts the service at that address (e.g. http://127.0.0.1:5080) and gives it back running.</summary>
        public static WebApplication Start(string url, string dataPath)
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls(url);
            var app = builder.Build();
            var server = new SoapServer(dataPath);
            app.MapPost("/SoapService", server.HandleAsync);
            app.Start();
            return app;
        }

        async Task HandleAsync(HttpContext context)
        {
            XElement reply;
            try
            {
                XElement call = (await XDocument.LoadAsync(context.Request.Body, LoadOptions.None, context.RequestAborted)).Root.Element(soap + "Body").Elements().First();
                var args = call.Elements().ToDictionary(e => e.Name.LocalName, e => e.Value);
                lock (gate)
                {
                    reply = new XElement(tempuri + call.Name.LocalName + "Response", Answer(call.Name.LocalName, args));
                }
            }
            catch (Exception e)
            {
                context.Response.StatusCode = 500;
                reply = new XElement(soap + "Fault", new XElement("faultcode", "soap:Server"), new XElement("faultstring", e.Message));
            }
            context.Response.ContentType = "text/xml; charset=utf-8";
            var envelope = new XElement(soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", soap), new XElement(soap + "Body", reply));
            await context.Response.WriteAsync(envelope.ToString(SaveOptions.DisableFormatting));
        }

        IEnumerable<XElement> Answer(string operation, Dictionary<string, string> args)
        {
            XElement Result(params object[] content) => new XElement(tempuri + operation + "Result", content);
            JsonArray Table(string name) => databases[args["database"]]?[name]?.AsArray() ?? new JsonArray();
            switch (operation)
            {
                case "GetLoginCredentials":
                    var login = databases.SelectMany(d => d.Value["Users"].AsArray().Select(u => (database: d.Key, user: u)))
                        .FirstOrDefault(l => (string)l.user["UserName"] == args["loginame"] && (string)l.user["Password"] == args["pwd"]);
                    return login.user == null
                        ? [Result(false), new XElement(tempuri + "database", ""), new XElement(tempuri + "intLoginID", -1)]
                        : [Result(true), new XElement(tempuri + "database", login.database), new XElement(tempuri + "intLoginID", (int)login.user["LoginID"])];
                case "GetDoctors": return [Result(Items("Doctor", Table("Doctor")))];
                case "GetAppointTypes": return [Result(Items("AppointType", Table("AppointType")))];
                case "GetAppointStatus": return [Result(Items("AppointStatus", Table("AppointStatus")))];
                case "GetRooms": return [Result(Items("Room", Table("Room")))];
                case "GetLocations": return [Result(Items("Location", Table("Location")))];
                case "GetSMSTemp": return [Result(Items("SMSTemp", Table("SMSTemp")))];
                case "GetUsers": return [Result(Items("Users", Table("Users"), "Password"))];
                case "GetPatientData":
                    int page = int.Parse(args["page"]), perPage = int.Parse(args["perPage"]);
                    var patients = Table("Patient")
                        .Where(p => ((string)p["FullName"] + " " + (string)p["Telephone"]).Contains(args["search"], StringComparison.OrdinalIgnoreCase))
                        .OrderBy(p => (string)p["FullName"]).Skip((page - 1) * perPage).Take(perPage);
                    return [Result(Items("Patient", patients))];
                case "GetReminders":
                    DateTime from = Date(args["from"]), to = Date(args["to"]);
                    var user = Table("Users").FirstOrDefault(u => u["LoginID"].ToString() == args["userId"]);
                    var reminders = Table("ReminderInfo").Where(r => (string)r["ToUser"] == (string)user?["UserName"])
                        .Where(r => Date((string)r["AlertDate"] + " " + (string)r["AlertTime"]) is var at && at >= from && at <= to);
                    return [Result(Items("ReminderInfo", reminders))];
                case "GetAppointments":
                    return [Result(Items("Appointment", Table("Appointment")
                        .Where(a => Date((string)a["From"]) >= Date(args["from"]) && Date((string)a["From"]) <= Date(args["to"]))
                        .Where(a => args["doctorId"] == "-1" || a["DoctorID"].ToString() == args["doctorId"])
                        .Select(a => Joined(Table, a))))];
                case "InsertNewAppointment": return [Result(Save(Table, args))];
                case "DeleteAppointment":
                    var appointment = Table("Appointment").FirstOrDefault(a => a["AppointmentID"].ToString() == args["appointmentId"]);
                    return [Result(appointment != null && Table("Appointment").Remove(appointment))];
                default:
                    throw new InvalidOperationException("Unknown operation " + operation);
            }
        }

        static DateTime Date(string text) => DateTime.Parse(text, CultureInfo.InvariantCulture);

        static IEnumerable<XElement> Items(string name, IEnumerable<JsonNode> items, string hidden = null) =>
            items.Select(item => new XElement(tempuri + name,
                item.AsObject().Where(p => p.Key != hidden).Select(p => new XElement(tempuri + p.Key, p.Value?.ToString()))));

        /// <summary>An appointment with the names of its doctor, type, status and customer, and its type's colour.</summary>
        static JsonNode Joined(Func<string, JsonArray> table, JsonNode appointment)
        {
            JsonNode Find(string name, string key, JsonNode value) => table(name).FirstOrDefault(r => r[key].ToString() == value?.ToString());
            var joined = appointment.DeepClone();
            var type = Find("AppointType", "AppointTypeId", appointment["AppointTypeID"]);
            joined["DoctorName"] = (string)Find("Doctor", "DoctorID", appointment["DoctorID"])?["DoctorName"];
            joined["AppointmentType"] = (string)type?["Name"];
            joined["Color"] = (string)type?["Color"] ?? "#395679";
            joined["AppointmentStatus"] = (string)Find("AppointStatus", "AppointmentStatusId", appointment["AppointStatusID"])?["AppointmentStatus"];
            joined["CustomerName"] = (string)Find("Patient", "PatientID", appointment["CustID"])?["FullName"] ?? "";
            joined["GoogleCalendarId"] = (string)appointment["GoogleCalendarId"] ?? "";
            return joined;
        }

        /// <summary>Adds (id "-1") or updates an appointment, first recording a new customer when asked; "-1" when refused.</summary>
        static string Save(Func<string, JsonArray> table, Dictionary<string, string> args)
        {
            var appointments = table("Appointment");
            if (appointments.Parent == null)
            {
                return "-1";
            }
            int NextId(JsonArray rows, string key) => rows.Select(r => (int)r[key]).DefaultIfEmpty(0).Max() + 1;
            JsonObject appointment;
            if (args["appointmentID"] == "-1")
            {
                appointment = new JsonObject { ["AppointmentID"] = NextId(appointments, "AppointmentID"), ["CustID"] = -1 };
            }
            else
            {
                appointment = appointments.FirstOrDefault(a => a["AppointmentID"].ToString() == args["appointmentID"])?.AsObject();
                if (appointment == null)
                {
                    return "-1";
                }
            }
            if (args["newCustomer"] == "true")
            {
                var patients = table("Patient");
                var patient = new JsonObject
                {
                    ["PatientID"] = NextId(patients, "PatientID"),
                    ["FullName"] = args["appointmentTitle"],
                    ["Telephone"] = args["mobile"],
                    ["DefaultDoctor"] = int.Parse(args["doctorid"]),
                    ["IDNumber"] = args["idNoOrPassport"],
                    ["DateOfBirth"] = args["dateofbirth"],
                };
                patients.Add(patient);
                args["customerID"] = patient["PatientID"].ToString();
            }
            if (args["customerID"] != "-1")
            {
                appointment["CustID"] = int.Parse(args["customerID"]);
            }
            appointment["DoctorID"] = int.Parse(args["doctorid"]);
            appointment["AppointTypeID"] = int.Parse(args["appointmentTypeID"]);
            appointment["AppointStatusID"] = int.Parse(args["appointmentstatusID"]);
            appointment["From"] = Date(args["startDateTime"]).ToString(DateFormat);
            appointment["To"] = Date(args["endDateTime"]).ToString(DateFormat);
            appointment["AppointmentTitle"] = args["appointmentTitle"];
            appointment["Description"] = args["appointmentDescription"];
            appointment["Location"] = args["locationname"];
            appointment["Room"] = args["locationroom"];
            appointment["sendSMS"] = args["sendsms"] == "Y";
            appointment["SMSID"] = int.Parse(args["smsID"]);
            if (appointment.Parent == null)
            {
                appointments.Add(appointment);
            }
            return appointment["AppointmentID"].ToString();
        }
    }
}
