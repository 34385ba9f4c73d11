/*
 * Builds the app host: it registers the Syncfusion core handlers, sets App as the root
 * application, and registers three font files under alias names that XAML can use instead of file
 * names.
 */
using Syncfusion.Maui.Core.Hosting;


namespace IxriRex
{
    public static class MauiProgram
    {
        public static MauiApp CreateMauiApp()
        {
            var builder = MauiApp.CreateBuilder();
            builder
                .ConfigureSyncfusionCore() //Syncfusion
                .UseMauiApp<App>()
                .ConfigureFonts(fonts =>
                {
                    fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
                    fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold");
                    fonts.AddFont("InputLayoutIcons.ttf", "InputLayoutIcons");
                });

            return builder.Build();
        }
    }

}
