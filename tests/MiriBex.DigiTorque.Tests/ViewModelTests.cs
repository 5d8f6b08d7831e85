/*
 * Exercises view models both on their own and inside a running app. InformationPageViewModel gets
 * a parsed tag through navigation parameters, and Prism's container resolves the navigation
 * service on the phone's main loop to open pages directly. The checks cover how the last setting
 * is formatted for each tool type and unit, that the home page opens nothing without a read tag,
 * and that each page is paired with its view model.
 */
using System.Globalization;
using System.Reflection;
using System.Threading.Tasks;
using MiriBex.DigiTorque.Infrastructure.Nfc.Tag;
using MiriBex.DigiTorque.Presentation.ViewModels;
using Prism.Ioc;
using Prism.Navigation;
using Xamarin.Forms;
using Xunit;

namespace MiriBex.DigiTorque.Tests
{
    public class ViewModelTests
    {
        [Theory]
        [InlineData(MeasureUnits.Metric, 0, 362000u, "36 cNm")]
        [InlineData(MeasureUnits.Metric, 0, 171000u, "17.2 cNm")]
        [InlineData(MeasureUnits.Metric, 1, 290000u, "146 cNm")]
        [InlineData(MeasureUnits.Metric, 1, 130000u, "65 cNm")]
        [InlineData(MeasureUnits.Metric, 2, 412000u, "4.1 Nm")]
        [InlineData(MeasureUnits.Metric, 3, 500000u, "10 Nm")]
        [InlineData(MeasureUnits.Imperial, 0, 362000u, "3.2 lbf*in")]
        [InlineData(MeasureUnits.Imperial, 1, 290000u, "12.8 lbf*in")]
        [InlineData(MeasureUnits.Imperial, 2, 412000u, "3.04 lbf*ft")]
        [InlineData(MeasureUnits.Imperial, 3, 500000u, "7.38 lbf*ft")]
        [InlineData(MeasureUnits.Metric, 4, 500000u, "")]
        public void InformationShowsTheLastSettingInTheToolsStepsAndUnit(MeasureUnits unit, byte type, uint lastSetting, string text)
        {
            // Invariant culture fixes the decimal point, so "17.2" and "3.04" do not depend on the
            // culture of the machine.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            // Only the unit, the type and the last setting differ from the sample; type 4 yields
            // empty text.
            var tag = TagImages.Parse(TagImages.Sample());
            tag.MeasUnit = unit;
            tag.TypeMeas = type;
            tag.LastSetting = lastSetting;
            var viewModel = new InformationPageViewModel(null);

            // The view model reads the tag from the "ReadTag" navigation parameter.
            viewModel.OnNavigatingTo(new NavigationParameters { { "ReadTag", tag } });

            Assert.Equal(text, viewModel.LastSetting);
        }

        [Fact]
        public async Task HomeOpensNoProtectedPageBeforeATagArrives()
        {
            using (var session = new AppSession())
            {
                // Application.Current and Prism navigation are used on the phone's main loop, and
                // HomePage is opened without a read tag.
                await session.Phone.MainLoop.Invoke(() => ((Prism.Unity.PrismApplication)Application.Current).Container.Resolve<INavigationService>().NavigateAsync("AppNavigationPage/HomePage"));

                session.Do("tap Settings");
                // Settings is still on screen, so the tap did not navigate.
                Assert.Contains("[2] button: Settings", session.Screen);
            }
        }

        [Fact]
        public async Task EveryPageIsBuiltFromCompiledXamlWithItsViewModel()
        {
            using (var session = new AppSession())
            {
                var names = new[] { "AppNavigationPage", "StartPage", "ConnectPage", "HomePage", "InformationPage", "SettingsPage", "PasswordPage", "PasswordEntryPage", "AdjustmentPage", "DocumentationPage" };
                foreach (var name in names)
                {
                    var navigation = await session.Phone.MainLoop.Invoke(() => ((Prism.Unity.PrismApplication)Application.Current).Container.Resolve<INavigationService>().NavigateAsync(name));
                    Assert.True(navigation.Success, name + ": " + navigation.Exception);

                    var page = session.Phone.MainLoop.Invoke(() => Application.Current.MainPage);
                    Assert.Equal(name, page.GetType().Name);
                    // Each page type must have the non-public instance method
                    // __InitComponentRuntime, which is how the test tells that its XAML was
                    // compiled.
                    Assert.NotNull(page.GetType().GetMethod("__InitComponentRuntime", BindingFlags.Instance | BindingFlags.NonPublic));
                    // AppNavigationPage is the one page that is not paired with a view model by
                    // name.
                    if (name != "AppNavigationPage")
                    {
                        Assert.Equal(name + "ViewModel", page.BindingContext.GetType().Name);
                    }
                }
            }
        }
    }
}
