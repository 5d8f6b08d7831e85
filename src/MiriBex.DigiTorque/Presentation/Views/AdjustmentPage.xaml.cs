/*
 * Builds a Xamarin.Forms page entirely from its compiled XAML markup, with no behavior of its own.
 */
using MiriBex.DigiTorque.Presentation.ViewModels;
using MiriBex.DigiTorque.Properties;
using Syncfusion.SfNumericTextBox.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiriBex.DigiTorque.Presentation.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdjustmentPage : ContentPage
    {
        public AdjustmentPage()
        {
            // This must run first because it builds the controls declared in the XAML, and named
            // elements stay null until it does.
            InitializeComponent();
        }
    }
}
