/*
 * Offers bindable commands, and each one opens one fixed documentation or movie resource through
 * IDocView.OpenMediaFile. The constructor builds each command once and ties it to a private
 * Execute method that passes a single Resources string. Websource holds the URL of the intro
 * movie, which OnNavigatingTo resolves through IDocView.GetMediaUrl, so it is set before the page
 * appears.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using MiriBex.DigiTorque.Infrastructure;
using MiriBex.DigiTorque.Properties;
using System.Windows.Input;

namespace MiriBex.DigiTorque.Presentation.ViewModels
{
    public class DocumentationPageViewModel : BindableBase,
        INavigationAware
    {
        /// <summary>
        /// Seven assortment commands, one for each assortment document resource, created in the
        /// constructor and never replaced.
        /// </summary>
        private readonly DelegateCommand _assortment1Command;
        private readonly DelegateCommand _assortment2Command;
        private readonly DelegateCommand _assortment3Command;
        private readonly DelegateCommand _assortment4Command;
        private readonly DelegateCommand _assortment5Command;
        private readonly DelegateCommand _assortment6Command;
        private readonly DelegateCommand _assortment7Command;

        /// <summary>
        /// Every command and the intro URL go through this object. A null value is not checked
        /// here, so it would first fail when a command runs or the page is navigated to.
        /// </summary>
        private readonly IDocView _docView;

        /// <summary>
        /// Manual commands: 1, 2 and a combined 1_2, each bound to its own document resource.
        /// </summary>
        private readonly DelegateCommand _manual1_2Command;
        private readonly DelegateCommand _manual1Command;
        private readonly DelegateCommand _manual2Command;
        /// <summary>
        /// Three movie commands that open movie resources through the same OpenMediaFile call used
        /// for documents.
        /// </summary>
        private readonly DelegateCommand _movie1Command;
        private readonly DelegateCommand _movie2Command;
        private readonly DelegateCommand _movie3Command;

        private readonly INavigationService _navigationService;

        /// <summary>
        /// Backing field for the bound intro-movie URL. It stays null until OnNavigatingTo runs.
        /// </summary>
        private string _websource;

        /// <summary>
        /// Each command property returns the DelegateCommand typed as ICommand, so bindings can
        /// execute it but cannot raise its can-execute change.
        /// </summary>
        public ICommand Assortment1Command
        {
            get
            {
                return _assortment1Command;
            }
        }

        public ICommand Assortment2Command
        {
            get
            {
                return _assortment2Command;
            }
        }

        public ICommand Assortment3Command
        {
            get
            {
                return _assortment3Command;
            }
        }

        public ICommand Assortment4Command
        {
            get
            {
                return _assortment4Command;
            }
        }

        public ICommand Assortment5Command
        {
            get
            {
                return _assortment5Command;
            }
        }

        public ICommand Assortment6Command
        {
            get
            {
                return _assortment6Command;
            }
        }

        public ICommand Assortment7Command
        {
            get
            {
                return _assortment7Command;
            }
        }

        public ICommand Manual1_2Command
        {
            get
            {
                return _manual1_2Command;
            }
        }

        public ICommand Manual1Command
        {
            get
            {
                return _manual1Command;
            }
        }

        public ICommand Manual2Command
        {
            get
            {
                return _manual2Command;
            }
        }

        public ICommand Movie1Command
        {
            get
            {
                return _movie1Command;
            }
        }

        public ICommand Movie2Command
        {
            get
            {
                return _movie2Command;
            }
        }

        public ICommand Movie3Command
        {
            get
            {
                return _movie3Command;
            }
        }

        /// <summary>
        /// SetProperty raises a change notification only when the new URL is different, so the
        /// bound view reloads only on a real change.
        /// </summary>
        public string Websource
        {
            get
            {
                return _websource;
            }
            set
            {
                SetProperty(ref _websource, value);
            }
        }

        /// <summary>
        /// No command has a can-execute predicate, so every button is always enabled.
        /// </summary>
        public DocumentationPageViewModel(INavigationService navigationService, IDocView docView)
        {
            _navigationService = navigationService;

            _docView = docView;

            // Each DelegateCommand wraps a parameterless method, so any command parameter from the
            // view is ignored.
            _manual1Command = new DelegateCommand(ExecuteManual1Command);
            _manual1_2Command = new DelegateCommand(ExecuteManual1_2Command);
            _manual2Command = new DelegateCommand(ExecuteManual2Command);
            _movie1Command = new DelegateCommand(ExecuteMovie1Command);
            _movie2Command = new DelegateCommand(ExecuteMovie2Command);
            _movie3Command = new DelegateCommand(ExecuteMovie3Command);

            _assortment1Command = new DelegateCommand(ExecuteAssortment1Command);
            _assortment2Command = new DelegateCommand(ExecuteAssortment2Command);
            _assortment3Command = new DelegateCommand(ExecuteAssortment3Command);
            _assortment4Command = new DelegateCommand(ExecuteAssortment4Command);
            _assortment5Command = new DelegateCommand(ExecuteAssortment5Command);
            _assortment6Command = new DelegateCommand(ExecuteAssortment6Command);
            _assortment7Command = new DelegateCommand(ExecuteAssortment7Command);
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
            // Resolved on every navigation to the page rather than once in the constructor, so
            // each visit asks IDocView again for the intro movie URL.
            Websource = _docView.GetMediaUrl(Resources.DocumentationPage_IntroMovie);
        }

        /// <summary>
        /// Each Execute method is a single call with a fixed resource key. Adding an entry takes a
        /// field, a property, a line in the constructor and a method like this one.
        /// </summary>
        private void ExecuteAssortment1Command()
        {
            _docView.OpenMediaFile(Resources.DocumentationPage_Assortment1Doc);
        }

        private void ExecuteAssortment2Command()
        {
            _docView.OpenMediaFile(Resources.DocumentationPage_Assortment2Doc);
        }

        private void ExecuteAssortment3Command()
        {
            _docView.OpenMediaFile(Resources.DocumentationPage_Assortment3Doc);
        }

        private void ExecuteAssortment4Command()
        {
            _docView.OpenMediaFile(Resources.DocumentationPage_Assortment4Doc);
        }

        private void ExecuteAssortment5Command()
        {
            _docView.OpenMediaFile(Resources.DocumentationPage_Assortment5Doc);
        }

        private void ExecuteAssortment6Command()
        {
            _docView.OpenMediaFile(Resources.DocumentationPage_Assortment6Doc);
        }

        private void ExecuteAssortment7Command()
        {
            _docView.OpenMediaFile(Resources.DocumentationPage_Assortment7Doc);
        }

        /// <summary>
        /// The combined manual opens its own resource and not the two single manuals.
        /// </summary>
        private void ExecuteManual1_2Command()
        {
            _docView.OpenMediaFile(Resources.DocumentationPage_Manual1_2Doc);
        }

        private void ExecuteManual1Command()
        {
            _docView.OpenMediaFile(Resources.DocumentationPage_Manual1Doc);
        }

        private void ExecuteManual2Command()
        {
            _docView.OpenMediaFile(Resources.DocumentationPage_Manual2Doc);
        }

        /// <summary>
        /// Movies open through OpenMediaFile like documents; only the intro movie goes through
        /// Websource.
        /// </summary>
        private void ExecuteMovie1Command()
        {
            _docView.OpenMediaFile(Resources.DocumentationPage_Movie1Movie);
        }

        private void ExecuteMovie2Command()
        {
            _docView.OpenMediaFile(Resources.DocumentationPage_Movie2Movie);
        }

        private void ExecuteMovie3Command()
        {
            // Last of the thirteen commands; none of them return a result or report failure here.
            _docView.OpenMediaFile(Resources.DocumentationPage_Movie3Movie);
        }
    }
}
