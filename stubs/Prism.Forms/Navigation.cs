// Stand-in for Prism.Navigation: navigation by page name within the NavigationPage on screen.
// Each page gets a navigation service of its own, bound to it; its view model is told
// OnNavigatedFrom, then the page shown is told OnNavigatedTo, with one parameters object, also
// when the user goes back with the system back button.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Ioc;
using Xamarin.Forms;

namespace Prism.Navigation
{
    /// <summary>
    /// Prism's navigation parameters also offer TryGetValue, GetValues, Count and Keys, but this
    /// stub has only these four members.
    /// </summary>
    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        void Add(string key, object value);
        bool ContainsKey(string key);
        object this[string key] { get; }
        T GetValue<T>(string key);
    }

    /// <summary>A list of key and value: Add appends even a key already there; reads take the
    /// first; a missing key reads as null (or default).</summary>
    public class NavigationParameters : INavigationParameters
    {
        readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        public void Add(string key, object value) => _entries.Add(new KeyValuePair<string, object>(key, value));

        public bool ContainsKey(string key) => _entries.Any(x => x.Key == key);

        public object this[string key] => _entries.FirstOrDefault(x => x.Key == key).Value;

        public T GetValue<T>(string key)
        {
            var value = this[key];
            if (value == null || value is T)
                return (T)value;
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)(type.IsEnum ? Enum.Parse(type, value.ToString()) : Convert.ChangeType(value, type));
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _entries.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public interface INavigatedAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);
        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface INavigationAware : INavigatedAware
    {
    }

    /// <summary>
    /// Prism's navigation result also reports Success, but this stub keeps only Exception, which is
    /// null when the navigation went through.
    /// </summary>
    public interface INavigationResult
    {
        Exception Exception { get; }
    }

    public class NavigationResult : INavigationResult
    {
        public Exception Exception { get; set; }
    }

    public interface INavigationService
    {
        /// <summary>"/A/B": a new stack, A being the main page (B pushed into A when A is a
        /// NavigationPage); "B": push B; "../B": push B and remove this page; "../../B": also the
        /// page below it.</summary>
        Task<INavigationResult> NavigateAsync(string name);
        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters);
        Task<INavigationResult> GoBackAsync();
        Task<INavigationResult> GoBackAsync(INavigationParameters parameters);
    }

    public static class INavigationServiceExtensions
    {
        public static Task<INavigationResult> GoBackToRootAsync(this INavigationService navigationService, INavigationParameters parameters = null)
            => ((PageNavigationService)navigationService).GoBackToRootAsync(parameters);
    }

    public class PageNavigationService : INavigationService
    {
        readonly IContainerProvider _container;
        Page _page;

        // Set while this service pops, so a NavigationPage's Popped comes from the back button only otherwise.
        static bool _popping;

        public PageNavigationService(IContainerProvider container, Page page)
        {
            _container = container;
            _page = page;
        }

        public Task<INavigationResult> NavigateAsync(string name) => NavigateAsync(name, null);

        public Task<INavigationResult> GoBackAsync() => GoBackAsync(null);

        public async Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters)
        {
            // Prism adds the navigation mode to the parameters it hands to OnNavigatedFrom and
            // OnNavigatedTo, where GetNavigationMode reads it. This stub passes only a copy of the
            // caller's entries, so the mode is never there.
            var shared = Copy(parameters);
            try
            {
                var segments = name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                var current = CurrentPage();
                if (name.StartsWith("/"))
                {
                    var pages = segments.Select(CreatePage).ToList();
                    foreach (var page in pages.Skip(1))
                        await ((NavigationPage)pages[0]).PushAsync(page);
                    Application.Current.MainPage = pages[0];
                    Call(current, x => x.OnNavigatedFrom(shared));
                    foreach (var page in pages)
                        Call(page, x => x.OnNavigatedTo(shared));
                }
                else
                {
                    var navigationPage = current?.Parent as NavigationPage
                        ?? throw new InvalidOperationException($"{current?.GetType().Name} is not in a NavigationPage");
                    var back = segments.TakeWhile(x => x == "..").Count();
                    var pages = segments.Skip(back).Select(CreatePage).ToList();
                    var below = navigationPage.Navigation.NavigationStack.ToList();
                    foreach (var page in pages)
                        await navigationPage.PushAsync(page);
                    for (var i = 0; i < back; i++)
                        navigationPage.Navigation.RemovePage(below[below.IndexOf(current) - i]);
                    Call(current, x => x.OnNavigatedFrom(shared));
                    foreach (var page in pages)
                        Call(page, x => x.OnNavigatedTo(shared));
                }
                return new NavigationResult();
            }
            catch (Exception ex)
            {
                return new NavigationResult { Exception = ex };
            }
        }

        public async Task<INavigationResult> GoBackAsync(INavigationParameters parameters)
        {
            var shared = Copy(parameters);
            var current = CurrentPage();
            if (!(current?.Parent is NavigationPage navigationPage) || navigationPage.Navigation.NavigationStack.Count < 2)
                return new NavigationResult { Exception = new InvalidOperationException("There is no page to go back to") };
            await Pop(navigationPage.PopAsync);
            Call(current, x => x.OnNavigatedFrom(shared));
            Call(navigationPage.CurrentPage, x => x.OnNavigatedTo(shared));
            return new NavigationResult();
        }

        internal async Task<INavigationResult> GoBackToRootAsync(INavigationParameters parameters)
        {
            var shared = Copy(parameters);
            if (!(CurrentPage()?.Parent is NavigationPage navigationPage))
                return new NavigationResult { Exception = new InvalidOperationException("The page is not in a NavigationPage") };
            var popped = navigationPage.Navigation.NavigationStack.Skip(1).Reverse().ToList();
            await Pop(navigationPage.PopToRootAsync);
            foreach (var page in popped)
                Call(page, x => x.OnNavigatedFrom(shared));
            Call(navigationPage.RootPage, x => x.OnNavigatedTo(shared));
            return new NavigationResult();
        }

        /// <summary>The page of this service; for the application's service, the page on screen.</summary>
        Page CurrentPage()
        {
            var page = _page ?? Application.Current?.MainPage;
            while (page is NavigationPage navigationPage)
                page = navigationPage.CurrentPage;
            return page;
        }

        /// <summary>The page registered under the name, with its own navigation service and, if
        /// one is paired with it, its view model.</summary>
        Page CreatePage(string name)
        {
            var service = new PageNavigationService(_container, null);
            var page = (Page)_container.Resolve(typeof(object), name, (typeof(INavigationService), service));
            service._page = page;
            if (IContainerRegistryExtensions.ViewModels.TryGetValue(page.GetType(), out var viewModel))
                page.BindingContext = _container.Resolve(viewModel, null, (typeof(INavigationService), service));
            if (page is NavigationPage navigationPage)
                navigationPage.Popped += OnPopped;
            return page;
        }

        static async Task Pop(Func<Task> pop)
        {
            _popping = true;
            try { await pop(); }
            finally { _popping = false; }
        }

        /// <summary>The system back button popped a page.</summary>
        static void OnPopped(object sender, NavigationEventArgs e)
        {
            if (_popping)
                return;
            var shared = new NavigationParameters();
            Call(e.Page, x => x.OnNavigatedFrom(shared));
            Call(((NavigationPage)sender).CurrentPage, x => x.OnNavigatedTo(shared));
        }

        static NavigationParameters Copy(INavigationParameters parameters)
        {
            var copy = new NavigationParameters();
            foreach (var entry in parameters ?? copy)
                copy.Add(entry.Key, entry.Value);
            return copy;
        }

        static void Call(Page page, Action<INavigatedAware> callback)
        {
            if (page is INavigatedAware aware)
                callback(aware);
            if (page?.BindingContext is INavigatedAware viewModel && viewModel != page)
                callback(viewModel);
        }
    }
}
