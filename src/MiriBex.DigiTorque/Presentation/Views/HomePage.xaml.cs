/*
 * Code-behind for a page whose constructor only builds the UI declared in its XAML.
 */
using MiriBex.DigiTorque.Presentation.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiriBex.DigiTorque.Presentation.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HomePage : ContentPage
	{
		public HomePage() {

			// Creates the XAML-declared elements; code using them must come after this call.
			this.InitializeComponent();
		}
	}
}
