// Stand-in for Xamarin.Forms.Platform.Android (only what the app calls): Forms.Init gives Xamarin.Forms its
// platform services (main thread, timers, links, sizes) and registers the app's renderers and dependencies;
// LoadApplication shows the app like a phone: every page that comes into view is laid out at a phone's size and
// gets SendAppearing (SendDisappearing when it leaves), the app's renderers are created for their elements, and an
// alert is answered as a user tapping its button.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public static class Forms
    {
        static readonly object alerts = new object();

        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            // Unsubscribing first keeps a single answerer even when Init runs again, as it does
            // each time MainActivity is created. With both buttons, the accept text is printed and
            // the result is true; with only a cancel button, the result is false. A real device
            // waits for the user's tap.
            MessagingCenter.Unsubscribe<Page, AlertArguments>(alerts, Page.AlertSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(alerts, Page.AlertSignalName, (page, args) =>
            {
                Launcher.Show("alert \"" + args.Title + "\": " + args.Message + " [" + (args.Accept ?? args.Cancel) + "]");
                args.SetResult(args.Accept != null);
            });
        }

        class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources()
            {
                return new ResourceDictionary();
            }
        }

        class AndroidDeviceInfo : DeviceInfo
        {
            /// <summary>
            /// Fixed at 360 by 640 units at a scale of 3, so 1080 by 1920 pixels on any machine;
            /// real Forms reads the device's display.
            /// </summary>
            public override Size PixelScreenSize => new Size(Phone.Width * ScalingFactor, Phone.Height * ScalingFactor);

            public override Size ScaledScreenSize => new Size(Phone.Width, Phone.Height);

            public override double ScalingFactor => 3;
        }

        class AndroidPlatformServices : IPlatformServices
        {
            static readonly HttpClient http = new HttpClient();

            public bool IsInvokeRequired => Thread.CurrentThread != Looper.MainLooper.Thread;

            public string RuntimePlatform => Device.Android;

            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action)
            {
                new Handler(Looper.MainLooper).Post(action);
            }

            public Ticker CreateTicker()
            {
                return new LooperTicker();
            }

            public Assembly[] GetAssemblies()
            {
                return AppDomain.CurrentDomain.GetAssemblies();
            }

            public string GetHash(string input)
            {
                return GetMD5Hash(input);
            }

            public string GetMD5Hash(string input)
            {
                return string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            }

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 12;
                    case NamedSize.Medium: return 16;
                    case NamedSize.Large: return 20;
                    default: return 14;
                }
            }

            public Color GetNamedColor(string name)
            {
                return Color.Default;
            }

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                // The cancellation token is ignored here, so a cancelled image load still runs to
                // its end.
                return http.GetStreamAsync(uri);
            }

            public IIsolatedStorageFile GetUserStoreForApplication()
            {
                return new IsolatedStorageFile();
            }

            public void OpenUriAction(Uri uri)
            {
                // Prints the link rather than opening a browser.
                Launcher.Show("link opened: " + uri);
            }

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Looper.MainLooper.StartTimer(interval, interval, callback);
            }

            public void QuitApplication()
            {
                global::Android.OS.Process.KillProcess(global::Android.OS.Process.MyPid());
            }

            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                // Every native measure is the constraint capped at the phone's width and at 40
                // units high: an unconstrained label gets 360 by 40 whatever its text, where real
                // renderers measure their native view.
                return new SizeRequest(new Size(Math.Min(widthConstraint, Phone.Width), Math.Min(heightConstraint, 40)));
            }
        }

        /// <summary>The app's own storage (Forms keeps its image cache there): a folder in the machine's temp folder.</summary>
        class IsolatedStorageFile : IIsolatedStorageFile
        {
            readonly string root = Path.Combine(Path.GetTempPath(), "eldadex-isolated-storage");

            string Full(string path) => Path.Combine(root, path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
                return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
            }
        }

        class LooperTicker : Ticker
        {
            Timer timer;

            protected override void EnableTimer()
            {
                // Ticks about every 16 ms from a thread-pool timer, each tick posted to the main
                // looper, instead of following the display's frames.
                timer = new Timer(_ => new Handler(Looper.MainLooper).Post(() => SendSignals()), null, 16, 16);
            }

            protected override void DisableTimer()
            {
                timer?.Dispose();
                timer = null;
            }
        }
    }

    public class FormsAppCompatActivity : Activity
    {
        public void LoadApplication(Application application)
        {
            // Nothing is rendered: a Phone drives the app's pages, layout and lifecycle calls and
            // prints what comes into view.
            new Phone(application);
        }
    }

    /// <summary>The phone's screen: the main page under the modal pages, each shown page laid out at the phone's size.</summary>
    class Phone : INavigation
    {
        internal const double Width = 360, Height = 640;
        readonly Application application;
        readonly List<Page> modals = new List<Page>();
        readonly HashSet<Page> visible = new HashSet<Page>();
        readonly HashSet<Page> watched = new HashSet<Page>();
        readonly HashSet<VisualElement> rendered = new HashSet<VisualElement>();
        Page main;

        public Phone(Application application)
        {
            this.application = application;
            application.NavigationProxy.Inner = this;
            application.DescendantAdded += (sender, e) => Enable(e.Element);
            application.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    ShowMain();
            };
            ShowMain();
        }

        Page Top => modals.Count > 0 ? modals[modals.Count - 1] : main;

        void ShowMain()
        {
            for (int i = modals.Count - 1; i >= 0; i--)
                Hide(modals[i]);
            modals.Clear();
            if (main != null)
                Hide(main);
            main = application.MainPage;
            Show(main);
        }

        static IEnumerable<Page> Inner(Page page)
        {
            if (page is FlyoutPage flyout)
                return new[] { flyout.Flyout, flyout.Detail };
            if (page is IPageContainer<Page> container && container.CurrentPage != null)
                return new[] { container.CurrentPage };
            return Enumerable.Empty<Page>();
        }

        void Show(Page page)
        {
            if (page == null || !visible.Add(page))
                return;
            Watch(page);
            Enable(page);
            page.Layout(new Rectangle(0, 0, Width, Height));
            Launcher.Show("page: " + page.GetType().Name + (string.IsNullOrEmpty(page.Title) ? "" : " \"" + page.Title + "\""));
            foreach (var inner in Inner(page))
                Show(inner);
            page.SendAppearing();
        }

        void Hide(Page page)
        {
            if (page == null || !visible.Remove(page))
                return;
            foreach (var inner in Inner(page))
                Hide(inner);
            page.SendDisappearing();
        }

        /// <summary>A container's inner page that changes while the container is shown leaves or comes into view.</summary>
        void Watch(Page page)
        {
            if (!watched.Add(page) || !(page is FlyoutPage || page is IPageContainer<Page>))
                return;
            var innerProperties = new[] { "CurrentPage", "Flyout", "Detail" };
            page.PropertyChanging += (sender, e) =>
            {
                if (visible.Contains(page) && innerProperties.Contains(e.PropertyName))
                    foreach (var inner in Inner(page))
                        Hide(inner);
            };
            page.PropertyChanged += (sender, e) =>
            {
                if (visible.Contains(page) && innerProperties.Contains(e.PropertyName))
                    foreach (var inner in Inner(page))
                        Show(inner);
            };
        }

        void Enable(Element element)
        {
            if (element is VisualElement visual && rendered.Add(visual))
            {
                var renderer = Registrar.Registered.GetHandlerType(visual.GetType());
                if (renderer != null && typeof(IVisualElementRenderer).IsAssignableFrom(renderer))
                    ((IVisualElementRenderer)Activator.CreateInstance(renderer)).SetElement(visual);
                // Only the app's registered renderers are created; other elements get no native
                // view, but IsPlatformEnabled is still set, so measuring and layout go through
                // GetNativeSize.
                visual.IsPlatformEnabled = true;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                Enable(child);
        }

        public IReadOnlyList<Page> ModalStack => modals.ToList();

        public IReadOnlyList<Page> NavigationStack => new List<Page>();

        public Task PushModalAsync(Page page) => PushModalAsync(page, true);

        /// <summary>
        /// animated is ignored and the returned task is already complete; the page below gets
        /// SendDisappearing before the new one appears.
        /// </summary>
        public Task PushModalAsync(Page page, bool animated)
        {
            var below = Top;
            modals.Add(page);
            Hide(below);
            Show(page);
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync() => PopModalAsync(true);

        public Task<Page> PopModalAsync(bool animated)
        {
            if (modals.Count == 0)
                throw new InvalidOperationException("PopModalAsync failed because there are no modal pages");
            var page = modals[modals.Count - 1];
            modals.RemoveAt(modals.Count - 1);
            Hide(page);
            Show(Top);
            return Task.FromResult(page);
        }

        static Exception Global() => new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");

        public void InsertPageBefore(Page page, Page before) => throw Global();

        public Task<Page> PopAsync() => throw Global();

        public Task<Page> PopAsync(bool animated) => throw Global();

        public Task PopToRootAsync() => throw Global();

        public Task PopToRootAsync(bool animated) => throw Global();

        public Task PushAsync(Page page) => throw Global();

        public Task PushAsync(Page page, bool animated) => throw Global();

        public void RemovePage(Page page) => throw Global();
    }

    public interface IVisualElementRenderer
    {
        void SetElement(VisualElement element);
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

    public abstract class ViewRenderer<TView, TNativeView> : global::Android.Views.ViewGroup, IVisualElementRenderer
        where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer() : base(Forms.Context)
        {
        }

        public TView Element { get; private set; }

        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
        }

        void IVisualElementRenderer.SetElement(VisualElement element)
        {
            var oldElement = Element;
            Element = (TView)element;
            // Only OnElementChanged runs here; later property changes of the element never reach
            // the renderer, unlike Xamarin.Forms.
            OnElementChanged(new ElementChangedEventArgs<TView>(oldElement, Element));
        }
    }

    public class FormsEditText : EditText
    {
        public FormsEditText(Context context) : base(context)
        {
        }
    }

    public class EntryRenderer : ViewRenderer<Entry, FormsEditText>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            // The native control gets none of the entry's text, placeholder or colors in this
            // stub.
            if (Control == null && e.NewElement != null)
                SetNativeControl(new FormsEditText(Context));
        }
    }

    public class EditorRenderer : ViewRenderer<Editor, FormsEditText>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            if (Control == null && e.NewElement != null)
                SetNativeControl(new FormsEditText(Context));
        }
    }
}
