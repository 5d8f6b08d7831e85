/*
 * Defines a Xamarin.Forms navigation page whose XAML layout is compiled at build time.
 */
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiriBex.DigiTorque.Presentation.Views
{
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppNavigationPage : NavigationPage
    {
        public AppNavigationPage()
        {
            // Builds the XAML-declared content, so it must run before that content is used.
            InitializeComponent();
        }
    }
}
