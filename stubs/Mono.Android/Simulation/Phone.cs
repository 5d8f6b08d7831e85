// Stand-in for the phone the app runs on: its main loop, NFC hardware and field, storage, locale, the app
// that is installed (its assembly, manifest and resources) and what it reports: sounds, vibration, other
// apps' activities, alerts and the date dialog. A device is not rebuilt; this lets the app's code run.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Nfc;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Android.Simulation
{
    public enum NfcHardware
    {
        Absent,
        Off,
        On
    }

    public sealed class Phone : IDisposable
    {
        public static readonly XNamespace AndroidNamespace = "http://schemas.android.com/apk/res/android";

        private readonly List<AlertArguments> _alerts = new List<AlertArguments>();
        private NfcAdapter.IReaderCallback _readerCallback;
        private Tag _tagInField;

        public Phone(string storageFolder)
        {
            StorageFolder = Path.GetFullPath(storageFolder);
            Current?.Dispose();
            Current = this;
        }

        public static Phone Current { get; private set; }

        public MainLoop MainLoop { get; } = new MainLoop();

        public NfcHardware Nfc { get; set; } = NfcHardware.On;

        /// <summary>
        /// The phone's language setting, as a language tag such as en-US.
        /// </summary>
        public string Locale { get; set; } = "en-US";

        public string StorageFolder { get; }

        public Assembly AppAssembly { get; private set; }

        public XDocument Manifest { get; private set; }

        public string PackageName => Manifest.Root.Attribute("package").Value;

        public string ExternalCacheFolder => Path.Combine(StorageFolder, "Android", "data", PackageName, "cache");

        public string ObbFolder => Path.Combine(StorageFolder, "Android", "obb", PackageName);

        public Activity ForegroundActivity { get; private set; }

        /// <summary>
        /// The other app's activity in front of this app's, if one was started.
        /// </summary>
        public Intent OtherActivity { get; private set; }

        public bool IsAppClosed { get; private set; }

        public IReadOnlyList<AlertArguments> Alerts => _alerts;

        /// <summary>
        /// The date picker whose dialog is open, asking for a date.
        /// </summary>
        public DatePicker DateDialog { get; private set; }

        public bool IsReaderModeOn => _readerCallback != null;

        /// <summary>
        /// Sound, vibration and activities, as the phone would play, buzz or open them.
        /// </summary>
        public event Action<string> Reported;

        public void Report(string what) => Reported?.Invoke(what);

        /// <summary>
        /// The app's assembly, with its manifest and resources beside it.
        /// </summary>
        public void Install(Assembly app)
        {
            AppAssembly = app;
            Manifest = XDocument.Load(AppFile("Properties", "AndroidManifest.xml"));
        }

        /// <summary>
        /// Starts the installed app's MainLauncher activity: OnCreate, then OnResume.
        /// </summary>
        public void Launch()
        {
            var launcher = AppAssembly.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            MainLoop.Post(() =>
            {
                // As on Xamarin.Android, the app's main thread starts in the culture of the phone's locale.
                CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo(Locale);
                // A started app shows no popup of an earlier run.
                PopupNavigation.Instance.PopAllAsync();
                Android.App.Application.Context = new Android.App.Application();
                ForegroundActivity = (Activity)Activator.CreateInstance(launcher);
                ForegroundActivity.Create(null);
                ForegroundActivity.Resume();
            });
        }

        /// <summary>
        /// A file of the installed app: the manifest or a resource, by its path in the app's folder.
        /// </summary>
        public string AppFile(params string[] path) => Path.Combine(new[] { Path.GetDirectoryName(AppAssembly.Location) }.Concat(path).ToArray());

        /// <summary>
        /// The name of a resource of the app by its id, such as raw/error.
        /// </summary>
        public string ResourceName(int id)
        {
            var fields = AppAssembly.GetTypes().Where(t => t.DeclaringType?.Name == "Resource").SelectMany(t => t.GetFields());
            var field = fields.FirstOrDefault(f => f.IsLiteral && Equals(f.GetRawConstantValue(), id));
            return field == null ? null : field.DeclaringType.Name.ToLowerInvariant() + "/" + field.Name.ToLowerInvariant();
        }

        public void StartActivity(Intent intent)
        {
            Report(string.Join(" ", new object[] { "activity:", intent.Action, intent.Data, intent.Type }.Where(o => o != null)));
            if (ForegroundActivity != null && OtherActivity == null)
            {
                OtherActivity = intent;
                ForegroundActivity.Pause();
            }
        }

        /// <summary>
        /// The back key: it cancels an open date dialog, else the top alert, else leaves another app's
        /// activity, else goes to the app's.
        /// </summary>
        public void PressBack()
        {
            if (DateDialog != null)
            {
                DateDialog = null;
            }
            else if (_alerts.Count > 0)
            {
                AnswerAlert(false);
            }
            else if (OtherActivity != null)
            {
                OtherActivity = null;
                ForegroundActivity.Resume();
            }
            else
            {
                ForegroundActivity?.OnBackPressed();
            }
        }

        internal void Finish(Activity activity)
        {
            activity.Pause();
            ForegroundActivity = null;
            IsAppClosed = true;
        }

        /// <summary>
        /// Shows the app's pages as the platform does: shown pages are platform-enabled, so their alerts
        /// arrive here, and a date picker that asks for focus opens its dialog.
        /// </summary>
        internal void Show(Xamarin.Forms.Application application)
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) => _alerts.Add(alert));
            application.DescendantAdded += (sender, e) => ShowElement(e.Element);
            ShowElement(application.MainPage);
        }

        public void AnswerAlert(bool accept)
        {
            var alert = _alerts.Last();
            _alerts.Remove(alert);
            alert.SetResult(accept);
        }

        public void ChooseDate(DateTime date)
        {
            DateDialog.Date = date;
            DateDialog = null;
        }

        public void PresentTag(Tag tag)
        {
            RemoveTag();
            _tagInField = tag;
            if (tag.Chip != null)
            {
                tag.Chip.IsInField = true;
            }
            DiscoverTag();
        }

        public void RemoveTag()
        {
            if (_tagInField?.Chip != null)
            {
                _tagInField.Chip.IsInField = false;
            }
            _tagInField = null;
        }

        internal void SetReaderMode(NfcAdapter.IReaderCallback readerCallback)
        {
            _readerCallback = readerCallback;
            DiscoverTag();
        }

        public void Dispose()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MainLoop.Dispose();
        }

        /// <summary>
        /// A tag in the field reaches the reader callback on a background thread, as on a phone; polling
        /// finds it only after the main thread's current work.
        /// </summary>
        private void DiscoverTag()
        {
            var tag = _tagInField;
            var readerCallback = _readerCallback;
            if (tag != null && (tag.Chip == null || tag.Chip.IsInField) && readerCallback != null && Nfc == NfcHardware.On)
            {
                MainLoop.Post(() => Task.Run(() => readerCallback.OnTagDiscovered(tag)));
            }
        }

        private void ShowElement(Element element)
        {
            if (element is VisualElement visualElement)
            {
                ((IVisualElementController)visualElement).IsPlatformEnabled = true;
            }
            if (element is DatePicker datePicker)
            {
                ((IVisualElementController)datePicker).FocusChangeRequested += (sender, e) =>
                {
                    DateDialog = e.Focus ? datePicker : DateDialog;
                    e.Result = e.Focus;
                };
            }
            foreach (var child in ((IElementController)element)?.LogicalChildren ?? Enumerable.Empty<Element>())
            {
                ShowElement(child);
            }
        }
    }
}
