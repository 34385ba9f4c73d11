// The device stand-in's start: dotnet run --project stubs/Device [-- --service URL] [--data FILE] [--state FILE]
// Without --service it starts the replacement SOAP service on a free loopback port and points the
// app's ServiceUrl preference at it. Commands come one a line on standard input (see the README).
namespace Device
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var options = args.Chunk(2).ToDictionary(a => a[0].TrimStart('-'), a => a.ElementAtOrDefault(1));
            string state = options.GetValueOrDefault("state") ?? Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "IxriRex.device.json");
            string service = options.GetValueOrDefault("service");
            if (service == null)
            {
                var server = SoapService.SoapServer.Start("http://127.0.0.1:0",
                    options.GetValueOrDefault("data") ?? Path.Combine(AppContext.BaseDirectory, "data.json"));
                service = server.Urls.First() + "/SoapService";
            }
            Phone.SetPreference(state, "ServiceUrl", service);
            var phone = new Phone(state, Console.Out);
            for (string line; (line = Console.ReadLine()) != null;)
            {
                phone.Do(line);
            }
            Environment.Exit(0);
        }
    }
}
