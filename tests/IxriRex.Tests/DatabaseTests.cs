/*
 * Checks that touching App.Database builds the local SQLite file again, with an Appointment table
 * holding an AppointmentID column.
 */
using SQLite;

namespace IxriRex.Tests
{
    public class DatabaseTests
    {
        [Fact]
        public void AppDatabaseCreatesTheFileWithTheAppointmentTable()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "solderia.db3");
            // The file is deleted first, so the table found below must come from App.Database.
            File.Delete(path);

            Assert.NotNull(App.Database);

            using var connection = new SQLiteConnection(path);
            Assert.Contains(connection.GetTableInfo("Appointment"), column => column.Name == "AppointmentID");
        }
    }
}
