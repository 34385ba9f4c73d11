using IxriRex.Models;
using SQLite;

namespace IxriRex.Database
{
    /// <summary>
    /// The app's local SQLite file. Opening it creates the file and the Appointment table when missing.
    /// </summary>
    public class SchedulerDatabase
    {
        readonly SQLiteAsyncConnection database;

        public SchedulerDatabase(string dbPath)
        {
            database = new SQLiteAsyncConnection(dbPath);
            database.CreateTableAsync<Appointment>().Wait();
        }
    }
}
