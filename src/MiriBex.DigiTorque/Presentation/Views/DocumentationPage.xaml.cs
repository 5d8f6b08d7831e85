/*
 * A Xamarin.Forms content page whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiriBex.DigiTorque.Presentation.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentationPage : ContentPage
    {
        public DocumentationPage()
        {
            // Builds the XAML-declared elements, which must exist before any named element is
            // used.
            InitializeComponent();
        }
    }
}
