/*
 * Shell subclass whose constructor only loads its XAML-defined layout.
 */
namespace IxriRex
{
    public partial class AppShell : Shell
    {
        public AppShell()
        {
            InitializeComponent();
        }
    }
}
