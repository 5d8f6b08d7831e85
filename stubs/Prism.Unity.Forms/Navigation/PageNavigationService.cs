// Stand-in for Prism's page navigation service. Each page made by navigation gets its view model by name
// (Views.XPage gives ViewModels.XPageViewModel), built by the container with a navigation service of its own.
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Prism.Ioc;
using Xamarin.Forms;

namespace Prism.Navigation
{
    /// <summary>
    /// Runs each navigation under one lock per application, builds and wires the named pages,
    /// changes the navigation stack and calls the aware pages and view models, navigating-to first
    /// and navigated-to last; an exception comes back inside the result instead of being thrown.
    /// </summary>
    public class PageNavigationService : INavigationService
    {
        // One navigation at a time in an app: one asked for during another waits for it to finish.
        private static readonly ConditionalWeakTable<Application, SemaphoreSlim> _navigationLocks = new ConditionalWeakTable<Application, SemaphoreSlim>();

        private readonly IContainerProvider _container;

        public PageNavigationService(IContainerProvider container)
        {
            _container = container;
        }

        /// <summary>
        /// The page this service navigates from; null for the app's own service.
        /// </summary>
        public Page Page { get; set; }

        protected static NavigationPage MainNavigationPage => (NavigationPage)Application.Current.MainPage;

        public Task<INavigationResult> NavigateAsync(string name) => NavigateAsync(name, null);

        public Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters)
        {
            parameters = parameters ?? new NavigationParameters();
            return RunAsync(async () =>
            {
                // Names are split only at '/': unlike Prism, which reads a leading '/' as an
                // absolute reset and text after '?' as parameters, this stub resolves every
                // segment as it stands, so such names fail.
                var pages = name.Split('/').Select(CreatePage).ToList();
                foreach (var page in pages)
                {
                    OnNavigatingTo(page, parameters);
                }

                if (Page == null)
                {
                    // "A/B" from the app: A becomes the main page, holding B.
                    foreach (var page in pages.Skip(1))
                    {
                        // From the app, a first page that is not a NavigationPage fails the
                        // navigation here when more pages follow, where Prism would push them
                        // modally.
                        await ((NavigationPage)pages[0]).PushAsync(page);
                    }
                    if (pages[0] is NavigationPage navigationPage)
                    {
                        navigationPage.Popped += (sender, e) => OnSystemPopped(e.Page, navigationPage.CurrentPage);
                    }
                    Application.Current.MainPage = pages[0];
                }
                else
                {
                    foreach (var page in pages)
                    {
                        await PushAsync(page);
                    }
                    OnNavigatedFrom(Page, parameters);
                }

                foreach (var page in pages)
                {
                    OnNavigatedTo(page, parameters);
                }
            });
        }

        public Task<INavigationResult> GoBackAsync() => GoBackAsync(null);

        public Task<INavigationResult> GoBackAsync(INavigationParameters parameters)
        {
            parameters = parameters ?? new NavigationParameters();
            return RunAsync(async () =>
            {
                var below = PageBelow(Page) ?? throw new InvalidOperationException("There is no page to go back to.");
                OnNavigatingTo(below, parameters);
                await RemoveAsync(Page);
                OnNavigatedFrom(Page, parameters);
                OnNavigatedTo(below, parameters);
            });
        }

        protected virtual Task PushAsync(Page page) => MainNavigationPage.PushAsync(page);

        protected virtual Page PageBelow(Page page)
        {
            var stack = MainNavigationPage.Navigation.NavigationStack.ToList();
            var index = stack.IndexOf(page);
            return index > 0 ? stack[index - 1] : null;
        }

        protected virtual Task RemoveAsync(Page page)
        {
            if (MainNavigationPage.CurrentPage == page)
            {
                return MainNavigationPage.PopAsync();
            }

            MainNavigationPage.Navigation.RemovePage(page);
            return Task.CompletedTask;
        }

        /// <summary>
        /// A page that left by a back press, not through a navigation service: the same calls, with new
        /// and empty parameters.
        /// </summary>
        protected static void OnSystemPopped(Page popped, Page top)
        {
            if (NavigationLock.CurrentCount == 0)
            {
                return;
            }

            var parameters = new NavigationParameters();
            OnNavigatingTo(top, parameters);
            OnNavigatedFrom(popped, parameters);
            OnNavigatedTo(top, parameters);
        }

        private static SemaphoreSlim NavigationLock => _navigationLocks.GetValue(Application.Current, application => new SemaphoreSlim(1, 1));

        private static async Task<INavigationResult> RunAsync(Func<Task> navigation)
        {
            var navigationLock = NavigationLock;
            await navigationLock.WaitAsync();
            try
            {
                await navigation();
                return new NavigationResult(null);
            }
            catch (Exception ex)
            {
                return new NavigationResult(ex);
            }
            finally
            {
                navigationLock.Release();
            }
        }

        private Page CreatePage(string name)
        {
            var page = (Page)_container.Resolve(typeof(object), name);

            var viewType = page.GetType();
            var viewModelType = viewType.Assembly.GetType(viewType.FullName.Replace(".Views.", ".ViewModels.") + "ViewModel");
            if (viewModelType != null)
            {
                var navigationService = (PageNavigationService)_container.Resolve(typeof(INavigationService));
                navigationService.Page = page;
                page.BindingContext = _container.Resolve(viewModelType, (typeof(INavigationService), navigationService));
            }

            return page;
        }

        private static void OnNavigatingTo(Page page, INavigationParameters parameters) => ForEachAware(page, aware => aware.OnNavigatingTo(parameters));

        private static void OnNavigatedTo(Page page, INavigationParameters parameters) => ForEachAware(page, aware => aware.OnNavigatedTo(parameters));

        private static void OnNavigatedFrom(Page page, INavigationParameters parameters) => ForEachAware(page, aware => aware.OnNavigatedFrom(parameters));

        private static void ForEachAware(Page page, Action<INavigationAware> call)
        {
            if (page is INavigationAware pageAware)
            {
                call(pageAware);
            }
            if (page.BindingContext is INavigationAware viewModelAware)
            {
                call(viewModelAware);
            }
        }

        private sealed class NavigationResult : INavigationResult
        {
            public NavigationResult(Exception exception)
            {
                Exception = exception;
            }

            public bool Success => Exception == null;

            public Exception Exception { get; }
        }
    }
}
