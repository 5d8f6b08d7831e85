/*
 * Code-behind for a compiled-XAML Xamarin.Forms start page; construction only loads its XAML
 * content.
 */
using Prism.Ioc;
using Prism.Services;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiriBex.DigiTorque.Presentation.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StartPage : ContentPage
    {
        public StartPage()
        {
            InitializeComponent();
        }
    }
}
