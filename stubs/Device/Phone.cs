// Stand-in for the phone the app runs on: it boots the app as MainApplication does
// (MauiProgram.CreateMauiApp), gives its window and pages handlers, shows them on a text screen,
// delivers touches, the back button, links, notifications and lifecycle events, and plays the
// network, mail and GPS. What the phone's own apps and dialogs show is kept in Reports.
using System.Reflection;
using System.Text;
using CommunityToolkit.Mvvm.Messaging;
using CYVANO.JobApp.Native;
using CYVANO.JobApp.Native.Components;
using CYVANO.JobApp.Native.Controls;
using CYVANO.JobApp.Native.Models;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Animations;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace CYVANO.JobApp.Device;

public sealed class Phone : IDisposable
{
    const string DisplayAlertServiceKey = "Microsoft.Maui.Controls.DisplayAlert";
    static readonly MethodInfo s_sendTapped = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic)!;

    readonly UiThread _ui = new();
    readonly PhoneDispatcher _dispatcher;
    readonly PhoneConnectivity _connectivity = new();
    readonly PhoneGeolocation _geolocation = new();
    readonly PhoneApps _apps;
    readonly Queue<bool> _answers = new();
    (TaskCompletionSource<bool> Answer, AlertArguments Alert)? _openAlert;
    readonly List<string> _reports = [];
    readonly List<PhoneWebViewHandler> _webViews = [];
    MauiContext? _context;

    public Phone()
    {
        _dispatcher = new PhoneDispatcher(_ui);
        _apps = new PhoneApps(Report);
        _ui.IsWorking = () => _webViews.Any(handler => handler.Browser?.IsLoading == true);
        _ui.Invoke(() =>
        {
            DispatcherProvider.SetCurrent(_dispatcher);
            SetEssential(typeof(Preferences), "SetDefault", new PhonePreferences());
            SetEssential(typeof(Connectivity), "SetCurrent", _connectivity);
            SetEssential(typeof(AppInfo), "SetCurrent", new PhoneAppInfo());
            SetEssential(typeof(DeviceInfo), "SetCurrent", new PhoneDeviceInfo());
            SetEssential(typeof(Browser), "SetDefault", _apps);
            SetEssential(typeof(Launcher), "SetDefault", _apps);
            SetEssential(typeof(Email), "SetDefault", _apps);
            SetEssential(typeof(Geolocation), "SetDefault", _geolocation);
        });
        Android.Webkit.WebView.NetworkAvailable = true;
        Android.Webkit.CookieManager.Instance.RemoveAllCookies();
        Android.Webkit.WebStorage.Instance.DeleteAllData();
        Firebase.Messaging.FirebaseMessaging.Instance.Token = FcmToken;
        PhoneWebViewHandler.Register();
        DependencyService.Register<IFontNamedSizeService, PhoneFontSizes>();
    }

    public string FcmToken { get; } = Guid.NewGuid().ToString("N");

    public App App { get; private set; } = null!;

    public Window Window { get; private set; } = null!;

    public MauiApp MauiApp { get; private set; } = null!;

    /// <summary>The page the screen shows now.</summary>
    public Page Page => _ui.Invoke(() => Window.Page is Shell shell ? shell.CurrentPage : Window.Page!);

    /// <summary>The web view of the page shown, if it has one.</summary>
    public CustomWebView? WebView => _ui.Invoke(() => Visible(Page).OfType<CustomWebView>().FirstOrDefault());

    public Android.Webkit.WebView? Browser => _ui.Invoke(() => (WebView?.Handler as PhoneWebViewHandler)?.Browser);

    public bool MailEnabled { get => _apps.MailEnabled; set => _apps.MailEnabled = value; }

    /// <summary>What the phone's browser, launcher, mail app and dialogs showed, oldest first.</summary>
    public IReadOnlyList<string> Reports { get { lock (_reports) return [.. _reports]; } }

    public event Action<string>? Reported;

    /// <summary>Starts the app as the phone does, with the storage the phone already has.</summary>
    public void Start()
    {
        _ui.Invoke(() =>
        {
            MauiApp = MauiProgram.CreateMauiApp();
            _context = new MauiContext(new PhoneServices(MauiApp.Services, this));
            App = (App)MauiApp.Services.GetRequiredService<IApplication>();
            var appHandler = new PhoneApplicationHandler();
            appHandler.SetMauiContext(_context);
            App.Handler = appHandler;
            Window = (Window)((IApplication)App).CreateWindow(null);
            var windowHandler = new PhoneWindowHandler();
            windowHandler.SetMauiContext(_context);
            Window.Handler = windowHandler;
            Window.DescendantAdded += (_, e) => Attach(e.Element);
            AttachAll(Window);
            ((IWindow)Window).Created();
            ((IWindow)Window).Activated();
        });
        WaitIdle();
    }

    /// <summary>The app is closed and started again on the same phone.</summary>
    public void Restart()
    {
        _ui.Invoke(() =>
        {
            ((IWindow)Window).Deactivated();
            ((IWindow)Window).Stopped();
            ((IWindow)Window).Destroying();
            WeakReferenceMessenger.Default.UnregisterAll(App);
            _webViews.Clear();
        });
        Start();
    }

    public void WaitIdle() => _ui.WaitIdle();

    public T Run<T>(Func<T> func) => _ui.Invoke(func);

    public void Run(Action action) => _ui.Invoke(action);

    /// <summary>Taps what shows the text (or the image file of an icon): a button, tab, row or label.</summary>
    public void Tap(string text)
    {
        Act(() =>
        {
            var visible = Visible(Page).ToList();
            // A button found here only gets Clicked, without the Pressed and Released a real touch
            // raises first and without a check of IsEnabled, so a disabled button still reacts.
            Action? tap = visible.OfType<Button>().FirstOrDefault(button => button.Text == text) is { } button ? () => ((IButton)button).Clicked()
                : visible.OfType<TabBarItem>().FirstOrDefault(tab => tab.Item?.Title == text) is { } tab ? () => RaiseTap(tab)
                : visible.OfType<ListView>().FirstOrDefault(list => IndexOf(list.ItemsSource, text) >= 0) is { } list ? () => list.NotifyRowTapped(IndexOf(list.ItemsSource, text), null)
                : visible.OfType<CollectionView>().FirstOrDefault(c => c.ItemsSource?.OfType<Theme>().Any(theme => theme.DisplayName == text) == true) is { } collection
                    ? () => collection.SelectedItem = collection.ItemsSource.OfType<Theme>().First(theme => theme.DisplayName == text)
                : visible.FirstOrDefault(e => e is Icon icon && icon.IconSource == text || e is Label label && label.Text == text) is { } element ? () => RaiseTap(element)
                : null;
            (tap ?? throw new InvalidOperationException($"Nothing to tap shows '{text}'."))();
        });
    }

    /// <summary>Taps the pin of a menu row.</summary>
    public void Pin(string title)
    {
        Act(() =>
        {
            var list = Visible(Page).OfType<ListView>().FirstOrDefault(list => IndexOf(list.ItemsSource, title) >= 0)
                ?? throw new InvalidOperationException($"No menu row '{title}' shows.");
            var cell = (ViewCell)((ITemplatedItemsView<Cell>)list).TemplatedItems[IndexOf(list.ItemsSource, title)];
            RaiseTap(Descendants(cell.View).OfType<View>().First(view => view.GestureRecognizers.Count > 0));
        });
    }

    /// <summary>The phone's back button.</summary>
    public void Back()
    {
        Act(() =>
        {
            // When the app leaves the back press unhandled, only a report is written; the window
            // gets no Deactivated or Stopped, which Android's pause and stop of the activity would
            // raise.
            if (!((IWindow)Window).BackButtonClicked())
                Report("back: the app went to the background");
        });
    }

    /// <summary>The user follows a link in the web view shown.</summary>
    public void Open(string url) => Act(() => (Browser ?? throw new InvalidOperationException("No web view shows.")).LoadUrl(url));

    /// <summary>The page shown calls getCurrentPosition().</summary>
    public void Locate() => Act(() => Browser?.EvaluateJavascript("getCurrentPosition()", null));

    /// <summary>A link to the app is opened, as MainActivity.OnNewIntent passes it on.</summary>
    public void Link(string url) => Act(() => WeakReferenceMessenger.Default.Send(new NavigateFromDeeplink(new Uri(url).Segments.Last())));

    /// <summary>A notification is tapped, as MainActivity.OnNewIntent passes it on.</summary>
    public void Notification(string? category) => Act(() => WeakReferenceMessenger.Default.Send(new NavigateFromPushNotification(category!)));

    /// <summary>A background-update message arrives, stored as MessagingService stores it.</summary>
    public void BackgroundUpdate() => Run(() => Preferences.Default.Set(Constants.RequireWebViewRefresh, DateTime.UtcNow));

    public void Offline() => Act(() =>
    {
        Android.Webkit.WebView.NetworkAvailable = false;
        _connectivity.NetworkAccess = NetworkAccess.None;
    });

    public void Online() => Act(() =>
    {
        Android.Webkit.WebView.NetworkAvailable = true;
        _connectivity.NetworkAccess = NetworkAccess.Internet;
    });

    public void SetPosition(double latitude, double longitude)
    {
        _geolocation.PermissionDenied = false;
        _geolocation.Position = new Location(latitude, longitude);
    }

    public void DenyPosition() => _geolocation.PermissionDenied = true;

    /// <summary>The user answers the open alert, or the next one: accept or cancel.</summary>
    public void Answer(bool accept) => Act(() =>
    {
        lock (_answers)
        {
            if (_openAlert is not var (answer, alert))
            {
                _answers.Enqueue(accept);
                return;
            }
            _openAlert = null;
            _ui.Waiting--;
            Close(answer, alert, accept);
        }
    });

    public void Sleep() => Act(() =>
    {
        ((IWindow)Window).Deactivated();
        ((IWindow)Window).Stopped();
    });

    public void Resume() => Act(() =>
    {
        ((IWindow)Window).Resumed();
        ((IWindow)Window).Activated();
    });

    /// <summary>The screen as text, once the app is idle.</summary>
    public string Screen()
    {
        WaitIdle();
        return _ui.Invoke(() =>
        {
            var page = Page;
            var screen = new StringBuilder($"[{page.GetType().Name}]\n");
            if (_openAlert is var (_, alert))
                screen.AppendLine($"alert: {alert.Title}: {alert.Message}");
            var visible = Visible(page).ToList();
            var texts = visible.Select(element => element switch
            {
                Label label when !Ancestors(label).Any(a => a is TabBarItem or ListView) => label.Text,
                Button button => $"({button.Text})",
                _ => null
            }).Where(text => !string.IsNullOrEmpty(text)).ToList();
            if (texts.Count > 0)
                screen.AppendLine($"texts: {string.Join(" | ", texts)}");
            if (visible.OfType<CustomWebView>().FirstOrDefault()?.Handler is PhoneWebViewHandler { Browser: { } browser })
                screen.AppendLine($"web: {browser.Url} \"{browser.Title}\"");
            var tabs = visible.OfType<TabBarItem>().Select(tab => tab.Item).OrderBy(item => item.Index).ToList();
            if (tabs.Count > 0)
                screen.AppendLine($"tabs: {string.Join(" | ", tabs.Select(item => item.IsActive ? $"[{item.Title}]" : item.Title))}");
            foreach (var list in visible.OfType<ListView>())
            {
                var rows = list.ItemsSource.Cast<object>().Select(item => item switch
                {
                    NavigationItemViewModel row => $"{row.Title}{(row.IsPinned ? " (pinned)" : row.IsPinnable ? " (pinnable)" : "")}",
                    ActionItem action => action.Title,
                    _ => item.ToString()
                });
                screen.AppendLine($"list: {string.Join(" | ", rows)}");
            }
            foreach (var collection in visible.OfType<CollectionView>())
                screen.AppendLine($"themes: {string.Join(" | ", collection.ItemsSource.OfType<Theme>().Select(theme => theme.IsSelected ? $"[{theme.DisplayName}]" : theme.DisplayName))}");
            return screen.ToString();
        });
    }

    void Act(Action action)
    {
        _ui.Invoke(action);
        WaitIdle();
    }

    void Report(string report)
    {
        lock (_reports)
            _reports.Add(report);
        Reported?.Invoke(report);
    }

    /// <summary>An alert stays open until the user answers it, unless an answer is already waiting.</summary>
    Task<bool> ShowAlert(Page page, AlertArguments alert)
    {
        // No native dialog opens: the alert is reported and settled by an answer already queued by
        // Answer, or kept open until Answer is called.
        var buttons = string.Join("/", new[] { alert.Accept, alert.Cancel }.Where(b => b is not null));
        Report($"alert \"{alert.Title}\": {alert.Message} [{buttons}]");
        var answer = new TaskCompletionSource<bool>();
        lock (_answers)
        {
            if (_answers.Count > 0)
                Close(answer, alert, _answers.Dequeue());
            else
            {
                _openAlert = (answer, alert);
                _ui.Waiting++;
            }
        }
        return answer.Task;
    }

    void Close(TaskCompletionSource<bool> answer, AlertArguments alert, bool accept)
    {
        // An alert with no accept button always answers false: Answer(true) on an alert whose only
        // button is a Cancel of OK reports OK and returns false.
        accept &= alert.Accept is not null;
        Report($"answered {(accept ? alert.Accept : alert.Cancel)}");
        answer.SetResult(accept);
    }

    void AttachAll(Element element)
    {
        Attach(element);
        foreach (var child in Descendants(element).OfType<Element>())
            Attach(child);
    }

    /// <summary>Pages and web views get handlers when they join the window, as on the phone.</summary>
    void Attach(Element element)
    {
        if (element is CustomWebView { Handler: null } webView)
        {
            var handler = new PhoneWebViewHandler();
            handler.SetMauiContext(_context!);
            webView.Handler = handler;
            _webViews.Add(handler);
        }
        else if (element is Page { Handler: null } page)
        {
            var handler = new PhonePageHandler();
            handler.SetMauiContext(_context!);
            page.Handler = handler;
        }
    }

    static void RaiseTap(Element element)
    {
        for (var current = element; current is not null; current = current.Parent)
        {
            if (current is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList() is { Count: > 0 } taps)
            {
                foreach (var tap in taps)
                    s_sendTapped.Invoke(tap, [view, null]);
                return;
            }
        }
        throw new InvalidOperationException("That element does not react to a tap.");
    }

    static int IndexOf(System.Collections.IEnumerable? items, string title) =>
        items?.Cast<object>().ToList().FindIndex(item => item switch
        {
            NavigationItemViewModel row => row.Title == title,
            ActionItem action => action.Title == title,
            _ => false
        }) ?? -1;

    static IEnumerable<Element> Ancestors(Element element)
    {
        for (var parent = element.Parent; parent is not null; parent = parent.Parent)
            yield return parent;
    }

    static IEnumerable<IVisualTreeElement> Descendants(IVisualTreeElement element)
    {
        foreach (var child in element.GetVisualChildren())
        {
            yield return child;
            foreach (var descendant in Descendants(child))
                yield return descendant;
        }
    }

    /// <summary>The elements of a page that show: each one and all its parents are visible.</summary>
    static IEnumerable<Element> Visible(IVisualTreeElement element)
    {
        // Only IsVisible of the element and its parents decides here; opacity, size, clipping and
        // scroll position are not checked, so an element outside the screen's view still counts as
        // shown.
        foreach (var child in element.GetVisualChildren())
        {
            if (child is VisualElement { IsVisible: false })
                continue;
            if (child is Element e)
                yield return e;
            foreach (var descendant in Visible(child))
                yield return descendant;
        }
    }

    static void SetEssential(Type essential, string setter, object implementation) =>
        essential.GetMethod(setter, BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, [implementation]);

    public void Dispose()
    {
        _ui.Invoke(() => WeakReferenceMessenger.Default.UnregisterAll(App));
        _ui.Dispose();
    }

    sealed class PhoneServices(IServiceProvider services, Phone phone) : IServiceProvider, IKeyedServiceProvider
    {
        readonly IAnimationManager _animations = new AnimationManager(new PhoneTicker(phone._ui));
        /// <summary>
        /// Alerts that pages ask for under the display-alert key resolve to ShowAlert, replacing
        /// MAUI's native dialog.
        /// </summary>
        readonly Func<Page, AlertArguments, Task<bool>> _alert = phone.ShowAlert;

        public object? GetService(Type serviceType) =>
            serviceType == typeof(IAnimationManager) ? _animations
            : serviceType == typeof(IDispatcher) ? phone._dispatcher
            : services.GetService(serviceType);

        public object? GetKeyedService(Type serviceType, object? serviceKey) =>
            serviceKey is DisplayAlertServiceKey && serviceType == _alert.GetType() ? _alert
            : (services as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey);

        public object GetRequiredKeyedService(Type serviceType, object? serviceKey) =>
            GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException($"No {serviceType} under {serviceKey}.");
    }

    /// <summary>The phone's text sizes for named font sizes such as Micro.</summary>
    sealed class PhoneFontSizes : IFontNamedSizeService
    {
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small or NamedSize.Default => 14,
            NamedSize.Caption => 12,
            NamedSize.Body or NamedSize.Subtitle => 16,
            NamedSize.Medium => 18,
            NamedSize.Large => 22,
            NamedSize.Title => 24,
            NamedSize.Header => 96,
            _ => 14
        };
    }

    /// <summary>
    /// These handlers create a plain object as their platform element, so no native view exists for
    /// the application, window or pages.
    /// </summary>
    sealed class PhoneApplicationHandler() : ElementHandler<IApplication, object>(ElementMapper)
    {
        protected override object CreatePlatformElement() => new();
    }

    sealed class PhoneWindowHandler() : ElementHandler<IWindow, object>(ElementMapper)
    {
        protected override object CreatePlatformElement() => new();
    }

    sealed class PhonePageHandler() : ViewHandler<IView, object>(ViewMapper)
    {
        protected override object CreatePlatformView() => new();
    }
}
