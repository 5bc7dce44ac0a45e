// Stand-in for Xamarin.Forms' Android platform (part of Xamarin.Forms.Platform.Android): the Forms
// activity that loads the app and keeps track of the pages on screen as the renderers would (they
// appear and disappear as the app navigates), and the renderer and effect bases the Android head
// derives from. Nothing renders.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Forms;
using FormsApplication = Xamarin.Forms.Application;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        FormsApplication _application;
        List<Page> _shown = new List<Page>();

        /// <summary>The pages on screen, outermost first: the last is the one the user sees.</summary>
        public IReadOnlyList<Page> ShownPages => _shown;

        protected void LoadApplication(FormsApplication application)
        {
            _application = application ?? throw new ArgumentNullException(nameof(application));
            FormsApplication.SetCurrentApplication(application);
            Looper.MainLooper.Idle += ShowPages;
        }

        /// <summary>The back button goes to the app's page first; when it does not use it, the activity finishes.</summary>
        public override void OnBackPressed()
        {
            if (_application?.MainPage?.SendBackButtonPressed() == true)
                return;
            base.OnBackPressed();
        }

        void ShowPages()
        {
            if (IsFinishing) return;
            var shown = new List<Page>();
            var root = _application.MainPage;
            for (var page = root?.Navigation.ModalStack.LastOrDefault() ?? root; page != null; page = Inner(page))
                shown.Add(page);
            var old = _shown;
            _shown = shown;
            foreach (var page in old.Except(shown).Reverse())
                page.SendDisappearing();
            foreach (var page in shown.Except(old))
                page.SendAppearing();
        }

        static Page Inner(Page page) => page is FlyoutPage flyout ? flyout.Detail : (page as IPageContainer<Page>)?.CurrentPage;
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public class EntryRenderer
    {
        public EntryRenderer(Context context)
        {
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
        }
    }

    public abstract class PlatformEffect : PlatformEffect<global::Android.Views.ViewGroup, global::Android.Views.View>
    {
    }
}
