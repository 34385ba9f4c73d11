// Stand-in for Syncfusion's MAUI button, which no registry here serves: a MAUI Button with an icon size.
namespace Syncfusion.Maui.Buttons
{
    public class SfButton : Button
    {
        public double ImageSize { get; set; }
        public bool ShowIcon { get; set; }
    }
}
