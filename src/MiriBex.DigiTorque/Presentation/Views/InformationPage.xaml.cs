/*
 * Code-behind for a Xamarin.Forms page whose XAML markup is compiled at build time.
 */
using MiriBex.DigiTorque.Properties;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiriBex.DigiTorque.Presentation.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InformationPage : ContentPage
    {
        public InformationPage()
        {
            // Builds the controls declared in the XAML; any named elements stay null until this
            // runs.
            InitializeComponent();
        }
    }
}
