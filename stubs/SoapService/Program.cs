// Replacement of the clinic's SOAP web service: dotnet run --project stubs/SoapService -- --urls http://127.0.0.1:5080 [--data FILE]
namespace SoapService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var config = new ConfigurationBuilder().AddCommandLine(args).Build();
            var app = SoapServer.Start(config["urls"] ?? "http://127.0.0.1:5080",
                config["data"] ?? Path.Combine(AppContext.BaseDirectory, "data.json"));
            app.WaitForShutdown();
        }
    }
}
