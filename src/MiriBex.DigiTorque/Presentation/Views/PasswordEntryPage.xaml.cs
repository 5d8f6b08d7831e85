/*
 * Popup page whose content comes entirely from its compiled XAML markup.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace MiriBex.DigiTorque.Presentation.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PasswordEntryPage: PopupPage {
        public PasswordEntryPage() {
            // Builds the XAML-defined controls.
            InitializeComponent();
        }
    }
}
