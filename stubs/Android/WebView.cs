// Stand-in for Android.Webkit (the phone's browser): pages come over HTTP with one cookie store for
// the process (as CookieManager), redirects are followed, a back history is kept, and each page's
// inline scripts and every evaluated script run in Jint with the few browser objects pages use.
using System.Net;
using System.Text.RegularExpressions;
using Jint;
using Jint.Native;
using Acornima;
using Jint.Runtime;

namespace Android.Webkit;

public class CookieManager
{
    public static CookieManager Instance { get; } = new();

    internal CookieContainer Container { get; } = new();

    public void SetCookie(string url, string value) => Container.SetCookies(new Uri(url), value);

    public string GetCookie(string url) => Container.GetCookieHeader(new Uri(url));

    /// <summary>Drops the cookies that have no expiry, such as a sign-in that lasts while the browser runs.</summary>
    public void RemoveSessionCookies()
    {
        foreach (Cookie cookie in Container.GetAllCookies().Where(cookie => cookie.Expires == DateTime.MinValue))
            cookie.Expired = true;
    }

    public void RemoveAllCookies()
    {
        foreach (Cookie cookie in Container.GetAllCookies())
            cookie.Expired = true;
    }
}

public class WebStorage
{
    public static WebStorage Instance { get; } = new();

    /// <summary>
    /// Clears only the localStorage kept by these web views, whereas Android's WebStorage also
    /// deletes the Application Cache and Web SQL databases.
    /// </summary>
    public void DeleteAllData()
    {
        lock (WebView.s_localStorage)
            WebView.s_localStorage.Clear();
    }
}

/// <summary>What a page load tells the app, in the order the phone's browser tells it.</summary>
public class WebViewClient
{
    public virtual void OnPageStarted(WebView view, string url) { }
    public virtual void OnPageFinished(WebView view, string url) { }
    public virtual void OnReceivedError(WebView view, string url, string description) { }
    public virtual void DoUpdateVisitedHistory(WebView view, string url, bool isReload) { }
}

public class WebView : Views.View
{
    const string Prelude = """
        var window = this;
        function __on(type, fn) { var l = this.__l || (this.__l = {}); (l[type] = l[type] || []).push(fn); }
        function __off(type, fn) { var l = (this.__l || {})[type] || []; var i = l.indexOf(fn); if (i >= 0) l.splice(i, 1); }
        function __fire(e) {
            e.target = e.target || this;
            var l = ((this.__l || {})[e.type] || []).slice();
            for (var i = 0; i < l.length; i++) l[i].call(this, e);
            if (e.bubbles && this === document) window.dispatchEvent(e);
            return !e.defaultPrevented;
        }
        window.addEventListener = __on; window.removeEventListener = __off; window.dispatchEvent = __fire;
        class Event {
            constructor(type, init) { this.type = type; this.bubbles = !!(init && init.bubbles); this.composed = !!(init && init.composed); this.defaultPrevented = false; }
            preventDefault() { this.defaultPrevented = true; }
        }
        class CustomEvent extends Event {
            constructor(type, init) { super(type, init); this.detail = init && init.detail !== undefined ? init.detail : null; }
        }
        var document = { title: '', addEventListener: __on, removeEventListener: __off, dispatchEvent: __fire };
        var localStorage = {
            getItem: function (k) { return __host.GetItem(String(k)); },
            setItem: function (k, v) { __host.SetItem(String(k), String(v)); },
            removeItem: function (k) { __host.RemoveItem(String(k)); }
        };
        var history = { pushState: function (state, title, url) { __host.PushState(String(url)); } };
        var location = { get href() { return __host.Url; } };
        function __json(v) { var s = JSON.stringify(v); return s === undefined ? 'null' : s; }
        """;

    static readonly HttpClient s_http = new(new HttpClientHandler { CookieContainer = CookieManager.Instance.Container, AllowAutoRedirect = false });
    internal static readonly Dictionary<string, Dictionary<string, string>> s_localStorage = [];

    readonly List<string> _history = [];
    readonly Dictionary<string, object> _interfaces = [];
    int _index = -1;
    Engine _engine;
    WebViewClient _client = new();
    CancellationTokenSource? _load;

    public WebView() => _engine = NewEngine("about:blank");

    /// <summary>The phone has a network; without one every load fails.</summary>
    public static bool NetworkAvailable { get; set; } = true;

    public string? Url { get; private set; }

    public string? Title => _engine.Evaluate("document.title").ToString();

    /// <summary>A page is being fetched.</summary>
    public bool IsLoading => _load is not null;

    public bool IsDestroyed { get; private set; }

    public void SetWebViewClient(WebViewClient client) => _client = client;

    public void AddJavascriptInterface(object obj, string name)
    {
        _interfaces[name] = obj;
        // The object is usable in the current page at once, unlike Android, where an injected
        // object appears only after the page is next loaded.
        _engine.SetValue(name, obj);
    }

    public void LoadUrl(string url) => _ = LoadAsync(url, addToHistory: true);

    /// <summary>
    /// The MIME type and encoding are ignored, and the base URL, not historyUrl, becomes the
    /// history entry; Android renders the data with the given MIME type and records historyUrl.
    /// </summary>
    public void LoadDataWithBaseURL(string? baseUrl, string data, string? mimeType, string? encoding, string? historyUrl)
    {
        StopLoading();
        Open(baseUrl ?? "about:blank", data, addToHistory: true);
    }

    public void Reload()
    {
        if (Url is not null)
            _ = LoadAsync(Url, addToHistory: false);
    }

    public bool CanGoBack() => _index > 0;

    public void GoBack()
    {
        if (CanGoBack())
            _ = LoadAsync(_history[--_index], addToHistory: false);
    }

    public void StopLoading()
    {
        _load?.Cancel();
        _load = null;
    }

    /// <summary>
    /// Does nothing here; Android's ClearCache empties the web view's resource cache, and its disk
    /// files too when the flag is true.
    /// </summary>
    public void ClearCache(bool includeDiskFiles) { }

    public void Destroy()
    {
        StopLoading();
        IsDestroyed = true;
    }

    /// <summary>Runs a script in the current page and hands its value on as JSON ("null" when it fails).</summary>
    public void EvaluateJavascript(string script, Action<string>? resultCallback)
    {
        string json;
        try
        {
            json = _engine.Invoke("__json", _engine.Evaluate(script)).AsString();
        }
        catch (Exception e) when (e is JavaScriptException or ExecutionCanceledException or ParseErrorException)
        {
            json = "null";
        }
        resultCallback?.Invoke(json);
    }

    async Task LoadAsync(string url, bool addToHistory)
    {
        StopLoading();
        var load = _load = new CancellationTokenSource();
        var current = url;
        try
        {
            for (var hop = 0; hop < 10; hop++)
            {
                _client.OnPageStarted(this, current);
                if (load.IsCancellationRequested)
                    return;
                if (!NetworkAvailable)
                    throw new HttpRequestException("net::ERR_INTERNET_DISCONNECTED");
                using var response = await s_http.GetAsync(current, load.Token);
                if ((int)response.StatusCode is >= 300 and < 400 && response.Headers.Location is { } location)
                {
                    current = new Uri(new Uri(current), location).ToString();
                    continue;
                }
                var html = await response.Content.ReadAsStringAsync(load.Token);
                if (_load != load)
                    return;
                _load = null;
                Open(current, html, addToHistory);
                return;
            }
            throw new HttpRequestException("Too many redirects.");
        }
        catch (Exception e) when (e is HttpRequestException or InvalidOperationException)
        {
            if (_load == load)
            {
                _load = null;
                _client.OnReceivedError(this, current, e.Message);
            }
        }
        catch (OperationCanceledException)
        {
        }
    }

    void Open(string url, string html, bool addToHistory)
    {
        if (addToHistory)
            Push(url);
        Url = url;
        _engine = NewEngine(url);
        var title = Regex.Match(html, "<title>(.*?)</title>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        _engine.SetValue("__title", WebUtility.HtmlDecode(title.Groups[1].Value));
        _engine.Execute("document.title = __title;");
        // Only bare script tags with inline code run; scripts with attributes or a src are not
        // loaded, unlike in Android's browser.
        foreach (Match script in Regex.Matches(html, "<script>(.*?)</script>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
        {
            try
            {
                _engine.Execute(script.Groups[1].Value);
            }
            catch (Exception e) when (e is JavaScriptException or ParseErrorException)
            {
                Console.Error.WriteLine($"[browser] script error on {url}: {e.Message}");
            }
        }
        _client.DoUpdateVisitedHistory(this, url, !addToHistory);
        _client.OnPageFinished(this, url);
    }

    void Push(string url)
    {
        _history.RemoveRange(_index + 1, _history.Count - _index - 1);
        _history.Add(url);
        _index = _history.Count - 1;
    }

    Engine NewEngine(string url)
    {
        var engine = new Engine(options => options.TimeoutInterval(TimeSpan.FromSeconds(5)));
        engine.SetValue("__host", new PageHost(this, url));
        engine.Execute(Prelude);
        foreach (var (name, obj) in _interfaces)
            engine.SetValue(name, obj);
        return engine;
    }

    /// <summary>What a page's script reaches of the browser: its address, storage and history.</summary>
    public class PageHost(WebView view, string url)
    {
        readonly string _origin = Uri.TryCreate(url, UriKind.Absolute, out var uri) ? uri.GetLeftPart(UriPartial.Authority) : url;

        public string Url => view.Url ?? url;

        Dictionary<string, string> Storage
        {
            get
            {
                lock (s_localStorage)
                {
                    if (!s_localStorage.TryGetValue(_origin, out var storage))
                        s_localStorage[_origin] = storage = [];
                    return storage;
                }
            }
        }

        public string? GetItem(string key) => Storage.GetValueOrDefault(key);

        public void SetItem(string key, string value) => Storage[key] = value;

        public void RemoveItem(string key) => Storage.Remove(key);

        public void PushState(string path)
        {
            var target = new Uri(new Uri(Url), path).ToString();
            view.Push(target);
            view.Url = target;
            var context = SynchronizationContext.Current;
            if (context is null)
                view._client.DoUpdateVisitedHistory(view, target, false);
            else
                context.Post(_ => view._client.DoUpdateVisitedHistory(view, target, false), null);
        }
    }
}
