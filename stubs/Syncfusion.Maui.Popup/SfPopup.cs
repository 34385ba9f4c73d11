// Stand-in for Syncfusion's MAUI popup, which no registry here serves: shows its ContentTemplate's
// content, with the popup's BindingContext, while IsOpen.
namespace Syncfusion.Maui.Popup
{
    public enum PopupAutoSizeMode { None, Height, Width, Both }

    public class SfPopup : ContentView
    {
        public static readonly BindableProperty IsOpenProperty =
            BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(SfPopup), false, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((SfPopup)b).OnIsOpenChanged((bool)n));

        public SfPopup()
        {
            IsVisible = false;
        }

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        public DataTemplate ContentTemplate { get; set; }
        /// <summary>
        /// HeaderTitle, ShowHeader and ShowFooter change nothing in this stub, unlike Syncfusion's
        /// popup, which draws a header and footer.
        /// </summary>
        public string HeaderTitle { get; set; }
        public bool ShowHeader { get; set; }
        public bool ShowFooter { get; set; }
        public PopupAutoSizeMode AutoSizeMode { get; set; }

        public void Show() => IsOpen = true;

        void OnIsOpenChanged(bool open)
        {
            if (open && Content == null)
            {
                Content = ContentTemplate?.CreateContent() as View;
            }
            IsVisible = open;
        }
    }
}
