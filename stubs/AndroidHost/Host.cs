// The host: Android's part for the app on the phone stand-in. It installs the expansion files, starts the
// MainLauncher activity, shows the screen as text after each change and carries out a person's input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.Nfc;
using Android.Simulation;
using Rg.Plugins.Popup.Services;
using Syncfusion.SfNumericTextBox.XForms;
using Xamarin.Forms;

namespace AndroidHost
{
    public sealed class Host : IDisposable
    {
        public const string Help =
            "tap N|TEXT        tap a button (or an alert's button)\n" +
            "type N TEXT       type into an entry or numeric field\n" +
            "pick N ITEM       pick an item of a picker\n" +
            "date YYYY-MM-DD   choose a date in the open date dialog\n" +
            "back              the phone's back key\n" +
            "up                the navigation bar's back arrow\n" +
            "tag FILE [N]      hold a tag image to the phone; with N, it is taken away after N commands\n" +
            "tag-other         hold a tag without NFC-A to the phone\n" +
            "remove            take the tag away\n" +
            "nfc absent|off|on switch the phone's NFC\n" +
            "quit";

        private const string AppAssemblyName = "MiriBex.DigiTorque.Android";

        private readonly Dictionary<string, SimulatedTag> _tags = new Dictionary<string, SimulatedTag>();
        private readonly List<View> _inputs = new List<View>();
        private string _lastScreen;

        public Host(string storageFolder, string locale = "en-US", NfcHardware nfc = NfcHardware.On)
        {
            Phone = new Phone(storageFolder) { Locale = locale, Nfc = nfc };
            Phone.Reported += what => Output?.Invoke("(" + what + ")");
            Phone.MainLoop.Ran += error =>
            {
                if (error != null)
                {
                    Output?.Invoke("(the app crashed: " + error + ")");
                }
                var screen = Render();
                if (screen != _lastScreen)
                {
                    _lastScreen = screen;
                    Output?.Invoke(screen);
                }
            };
        }

        public Phone Phone { get; }

        /// <summary>
        /// The screen after each change, and what the phone reports.
        /// </summary>
        public event Action<string> Output;

        public string Screen => Phone.MainLoop.Invoke(Render);

        public void Start()
        {
            var app = Assembly.Load(AppAssemblyName);
            var obbFiles = Path.Combine(AppContext.BaseDirectory, "obb");
            Phone.Install(app);
            Directory.CreateDirectory(Phone.ObbFolder);
            foreach (var file in Directory.GetFiles(obbFiles))
            {
                File.Copy(file, Path.Combine(Phone.ObbFolder, Path.GetFileName(file)), true);
            }
            Phone.Launch();
        }

        /// <summary>
        /// Carries out one line of input; returns what went wrong, or null.
        /// </summary>
        public string Do(string line)
        {
            var words = line.Trim().Split(new[] { ' ' }, 2);
            var rest = words.Length > 1 ? words[1].Trim() : "";
            try
            {
                return Phone.MainLoop.Invoke(() => Execute(words[0], rest));
            }
            catch (InvalidOperationException ex)
            {
                return "error: " + ex.InnerException?.Message;
            }
        }

        public void Dispose() => Phone.Dispose();

        private string Execute(string command, string rest)
        {
            switch (command)
            {
                case "tap": return Tap(rest);
                case "type": return Type(rest);
                case "pick": return Pick(rest);
                case "date":
                    if (Phone.DateDialog == null)
                    {
                        return "No date dialog is open.";
                    }
                    Phone.ChooseDate(DateTime.ParseExact(rest, "yyyy-MM-dd", CultureInfo.InvariantCulture));
                    return null;
                case "back":
                    Phone.PressBack();
                    return null;
                case "up":
                    if (!HasBackArrow(out var navigationPage))
                    {
                        return "The navigation bar shows no back arrow.";
                    }
                    navigationPage.PopAsync();
                    return null;
                case "tag":
                    var parts = rest.Split(' ');
                    var path = Path.GetFullPath(parts[0]);
                    if (!_tags.TryGetValue(path, out var chip))
                    {
                        chip = _tags[path] = SimulatedTag.Load(path);
                    }
                    chip.CommandsUntilRemoved = parts.Length > 1 ? int.Parse(parts[1]) : (int?)null;
                    Phone.PresentTag(new Tag(chip));
                    return null;
                case "tag-other":
                    Phone.PresentTag(new Tag(new byte[] { 0x08, 0x12, 0x34, 0x56 }));
                    return null;
                case "remove":
                    Phone.RemoveTag();
                    return null;
                case "nfc":
                    Phone.Nfc = (NfcHardware)Enum.Parse(typeof(NfcHardware), rest, true);
                    return null;
                default:
                    return Help;
            }
        }

        private string Tap(string what)
        {
            if (Phone.Alerts.Count > 0)
            {
                var alert = Phone.Alerts.Last();
                if (string.Equals(what, alert.Accept, StringComparison.OrdinalIgnoreCase))
                {
                    Phone.AnswerAlert(true);
                    return null;
                }
                if (string.Equals(what, alert.Cancel, StringComparison.OrdinalIgnoreCase))
                {
                    Phone.AnswerAlert(false);
                    return null;
                }
                return "Answer the alert first.";
            }

            var button = Find(what) as Button ?? _inputs.OfType<Button>().FirstOrDefault(b => string.Equals(b.Text, what, StringComparison.OrdinalIgnoreCase));
            // Only Clicked and the button's command are raised below, while a tap on a phone also
            // raises Pressed and Released first.
            if (button == null || !button.IsEnabled)
            {
                return $"No button {what} to tap.";
            }
            ((IButtonController)button).SendClicked();
            return null;
        }

        private string Type(string rest)
        {
            var parts = rest.Split(new[] { ' ' }, 2);
            var text = parts.Length > 1 ? parts[1] : "";
            switch (Find(parts[0]))
            {
                // The text replaces the entry's whole text, while typing on a phone's keyboard
                // inserts it at the cursor.
                case Entry entry:
                    // The keyboard stops at the entry's maximum length.
                    entry.Text = text.Length > entry.MaxLength ? text.Substring(0, entry.MaxLength) : text;
                    return null;
                // The value is set directly from invariant-culture text, so it is not typed in for
                // the control to parse in the phone's culture.
                case SfNumericTextBox numeric:
                    numeric.Value = double.Parse(text, CultureInfo.InvariantCulture);
                    return null;
                default:
                    return $"No field {parts[0]} to type into.";
            }
        }

        private string Pick(string rest)
        {
            var parts = rest.Split(new[] { ' ' }, 2);
            if (!(Find(parts[0]) is Picker picker))
            {
                return $"No picker {parts[0]}.";
            }
            var item = picker.ItemsSource.Cast<object>().FirstOrDefault(i => string.Equals(i.ToString(), parts.Length > 1 ? parts[1] : "", StringComparison.OrdinalIgnoreCase));
            if (item == null)
            {
                return "No such item.";
            }
            picker.SelectedItem = item;
            return null;
        }

        private View Find(string number)
        {
            return int.TryParse(number, out var n) && n >= 1 && n <= _inputs.Count ? _inputs[n - 1] : null;
        }

        private bool HasBackArrow(out NavigationPage navigationPage)
        {
            navigationPage = Application.Current?.MainPage as NavigationPage;
            var page = navigationPage?.CurrentPage;
            return page != null && navigationPage.Navigation.NavigationStack.Count > 1 &&
                   NavigationPage.GetHasNavigationBar(page) && NavigationPage.GetHasBackButton(page);
        }

        private string Render()
        {
            _inputs.Clear();
            var text = new StringBuilder();
            var mainPage = Application.Current?.MainPage;
            if (Phone.IsAppClosed)
            {
                return "== the app is closed ==";
            }
            if (Phone.OtherActivity != null)
            {
                return $"== another app shows {Phone.OtherActivity.Data?.ToString() ?? Phone.OtherActivity.Action} (back returns) ==";
            }
            if (mainPage == null)
            {
                return "== starting ==";
            }

            var page = (mainPage as NavigationPage)?.CurrentPage ?? mainPage;
            text.AppendLine("==========");
            if (NavigationPage.GetHasNavigationBar(page))
            {
                text.AppendLine((HasBackArrow(out _) ? "[<] " : "") + page.Title);
                text.AppendLine("----------");
            }
            var popups = PopupNavigation.Instance.PopupStack;
            Describe(page, text, popups.Count == 0);
            if (popups.Count > 0)
            {
                text.AppendLine("--- popup ---");
                Describe(popups[popups.Count - 1], text, true);
            }
            if (Phone.Alerts.Count > 0)
            {
                var alert = Phone.Alerts.Last();
                text.AppendLine($"--- alert: {alert.Title} ---").AppendLine(alert.Message);
                text.AppendLine(string.Join("  ", new[] { alert.Accept, alert.Cancel }.Where(b => b != null).Select(b => $"[{b}]")));
            }
            if (Phone.DateDialog != null)
            {
                text.AppendLine($"--- date dialog: {Phone.DateDialog.Date:yyyy-MM-dd} (date YYYY-MM-DD) ---");
            }
            return text.ToString().TrimEnd();
        }

        /// <summary>
        /// What a person sees of the element and the elements in it; inputs get numbers when they can be used.
        /// </summary>
        private void Describe(Element element, StringBuilder text, bool usable)
        {
            // Views with Opacity 0 are left out here and get no number, although Xamarin.Forms on
            // a phone still passes them taps.
            if (element is VisualElement visual && (!visual.IsVisible || visual.Opacity <= 0))
            {
                return;
            }

            switch (element)
            {
                case Label label when !string.IsNullOrWhiteSpace(label.Text):
                    text.AppendLine(label.Text);
                    break;
                case Image image when image.Source is FileImageSource file:
                    text.AppendLine($"<image {file.File}>");
                    break;
                case WebView webView:
                    text.AppendLine($"<web view {(webView.Source as UrlWebViewSource)?.Url}>");
                    break;
                case Entry entry when entry.InputTransparent:
                    text.AppendLine(entry.Text);
                    break;
                case Entry entry:
                    text.AppendLine($"{Number(entry, usable)}entry: {(string.IsNullOrEmpty(entry.Text) && entry.Placeholder != null ? "(" + entry.Placeholder + ")" : entry.Text)}");
                    break;
                case Picker picker:
                    text.AppendLine($"{Number(picker, usable)}picker {picker.Title}: {picker.SelectedItem} (of {string.Join(", ", picker.ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>())})");
                    break;
                case SfNumericTextBox numeric:
                    text.AppendLine($"{Number(numeric, usable)}number: {numeric.Value.ToString(CultureInfo.InvariantCulture)}");
                    if (numeric.LicenseNotice != null)
                    {
                        text.AppendLine("  " + numeric.LicenseNotice);
                    }
                    break;
                case Button button:
                    text.AppendLine($"{Number(button, usable)}button: {ButtonText(button)}{(button.IsEnabled ? "" : " (disabled)")}");
                    break;
            }

            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                Describe(child, text, usable);
            }
        }

        private string Number(View input, bool usable)
        {
            if (!usable)
            {
                return "    ";
            }
            _inputs.Add(input);
            return $"[{_inputs.Count}] ";
        }

        /// <summary>
        /// A button without text lies over the other views of its grid row; it is named after them.
        /// </summary>
        private static string ButtonText(Button button)
        {
            if (!string.IsNullOrEmpty(button.Text) || !(button.Parent is Grid grid))
            {
                return button.Text;
            }
            var row = Grid.GetRow(button);
            var texts = grid.Children.Where(c => c != button && Grid.GetRow(c) == row)
                .Select(c => (c as Label)?.Text ?? (c as Entry)?.Text).Where(t => !string.IsNullOrWhiteSpace(t));
            return "(" + string.Join(" ", texts) + ")";
        }
    }
}
