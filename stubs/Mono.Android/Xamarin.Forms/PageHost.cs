// Stands in for the page display of Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android):
// what the renderers do for the app's pages besides drawing. The page on screen (the main page, a
// modal page on top, Shell's current content) and every element added under it get the platform
// (IsPlatformEnabled), each page is laid out to the screen before it appears, and pages are told when they
// appear and disappear. Shell's current content page is made from its template when Shell shows it,
// as Shell's renderer does for the tab it shows.
using System.ComponentModel;
using Android.OS;
using System.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    sealed class PageHost
    {
        readonly Application application;
        readonly System.Action<Page> onShown;
        Page shown;

        /// <summary>onShown is told of each page put on screen, once it has appeared.</summary>
        public PageHost(Application application, System.Action<Page> onShown)
        {
            this.application = application;
            this.onShown = onShown;
            application.DescendantAdded += (s, e) =>
            {
                EnablePlatform(e.Element);
                if (e.Element is Page page)
                    LayOut(page);
            };
            application.PropertyChanged += OnApplicationPropertyChanged;
            application.ModalPushed += (s, e) => Show(e.Modal);
            application.ModalPopped += (s, e) =>
            {
                e.Modal.SendDisappearing();
                Show(application.NavigationProxy.ModalStack.LastOrDefault() ?? application.MainPage);
            };
        }

        /// <summary>Puts the application's main page on screen.</summary>
        public void Start() => Show(application.MainPage);

        void OnApplicationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // As on a phone, the new main page is put on screen after the code that set it has run.
            if (e.PropertyName == nameof(Application.MainPage) && shown != null)
                new Handler(Looper.MainLooper).Post(() => Show(application.MainPage));
        }

        void Show(Page page)
        {
            if (page == null || page == shown)
                return;
            shown?.SendDisappearing();
            shown = page;
            EnablePlatform(page);
            LayOut(page);
            page.SendAppearing();
            onShown(page);
            if (page is Shell shell)
            {
                shell.PropertyChanged -= OnShellPropertyChanged;
                shell.PropertyChanged += OnShellPropertyChanged;
                ShowCurrentContent(shell);
            }
        }

        static void OnShellPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Shell's state changes once it has moved to another item, section or content (a tab).
            if (e.PropertyName == nameof(Shell.CurrentItem) || e.PropertyName == nameof(Shell.CurrentState))
                ShowCurrentContent((Shell)sender);
        }

        static void ShowCurrentContent(Shell shell)
        {
            if (shell.CurrentItem?.CurrentItem?.CurrentItem is IShellContentController content)
                content.GetOrCreateContent();
        }

        static void EnablePlatform(Element element)
        {
            if (element is VisualElement visual)
                visual.IsPlatformEnabled = true;
            foreach (var descendant in element.Descendants().OfType<VisualElement>())
                descendant.IsPlatformEnabled = true;
        }

        static void LayOut(Page page)
        {
            if (page.Width <= 0 || page.Height <= 0)
            {
                var screen = Device.Info.ScaledScreenSize;
                page.Layout(new Rectangle(0, 0, screen.Width, screen.Height));
            }
        }
    }
}
