// Stand-in for Syncfusion's MAUI core library (text input layout, hosting, licensing) and its
// expander, which no registry here serves. Only what the app uses, built on MAUI's own controls.
namespace Syncfusion.Maui.Core
{
    public enum ContainerType { Filled, Outlined, None }

    /// <summary>Holds one input view under its Hint.</summary>
    public class SfTextInputLayout : ContentView
    {
        public string Hint { get; set; }
        public ContainerType ContainerType { get; set; }
        public Brush ContainerBackground { get; set; }
        public double OutlineCornerRadius { get; set; }
        public Thickness InputViewPadding { get; set; }
    }
}

namespace Syncfusion.Maui.Core.Hosting
{
    public static class AppHostBuilderExtensions
    {
        public static MauiAppBuilder ConfigureSyncfusionCore(this MauiAppBuilder builder) => builder;
    }
}

namespace Syncfusion.Maui.Expander
{
    public class SfExpander : ContentView
    {
    }
}

namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        /// <summary>No key is accepted here: it warns, as the real library does, and the controls go on working.</summary>
        public static void RegisterLicense(string licenseKey)
        {
            Console.Error.WriteLine("Syncfusion license key is not valid: this application is using an unlicensed copy.");
        }
    }
}
