// Stand-in for MAUI's Android web view handler: the app's own CustomWebViewHandler whose platform
// view is the phone's browser stand-in. It loads the view's Source, evaluates scripts, goes back and
// reloads, copies the view's Cookies into the browser when it loads the view's Source and takes the
// browser's cookies back after each page, and reports navigation back to the view as MAUI's Android
// web view client and the app's own client do.
using System.Net;
using CYVANO.JobApp.Native;
using CYVANO.JobApp.Native.Controls;
using CYVANO.JobApp.Native.Handlers.WebView;
using Microsoft.Maui;
using Microsoft.Maui.Handlers;
using Browser = Android.Webkit.WebView;

namespace CYVANO.JobApp.Device;

sealed class PhoneWebViewHandler : CustomWebViewHandler, IWebViewDelegate
{
    /// <summary>MAUI's mappers are shared by every web view handler; the phone's entries go in once.</summary>
    internal static void Register()
    {
        WebViewHandler.Mapper.ReplaceMapping<IWebView, IWebViewHandler>(nameof(IWebView.Source), (handler, view) => (handler as PhoneWebViewHandler)?.LoadSource());
        WebViewHandler.CommandMapper[nameof(IWebView.EvaluateJavaScriptAsync)] = (handler, view, argument) =>
        {
            if (handler is PhoneWebViewHandler phone && argument is EvaluateJavaScriptAsyncRequest request)
                phone.Browser?.EvaluateJavascript(request.Script, request.SetResult);
        };
        WebViewHandler.CommandMapper[nameof(IWebView.GoBack)] = (handler, view, argument) => (handler as PhoneWebViewHandler)?.Browser?.GoBack();
        WebViewHandler.CommandMapper[nameof(IWebView.Reload)] = (handler, view, argument) => (handler as PhoneWebViewHandler)?.Browser?.Reload();
    }

    /// <summary>The phone's browser; none once the handler let its view go.</summary>
    public Browser? Browser => ((IElementHandler)this).PlatformView as Browser;

    protected override object CreatePlatformView()
    {
        var browser = new Browser();
        browser.SetWebViewClient(new Client(this));
        browser.AddJavascriptInterface(new GeolocationBridge(this), AppConstants.CustomGeolocationScriptMessageHandlerName);
        return browser;
    }

    void LoadSource() => VirtualView.Source?.Load(this);

    public void LoadUrl(string? url)
    {
        if (string.IsNullOrEmpty(url))
            return;
        SyncCookiesToBrowser(url);
        Browser?.LoadUrl(url);
    }

    public void LoadHtml(string? html, string? baseUrl) => Browser?.LoadDataWithBaseURL(baseUrl, html ?? "", "text/html", "UTF-8", null);

    void SyncCookiesToBrowser(string url)
    {
        if (VirtualView.Cookies is not { } cookies || !Uri.TryCreate(url, UriKind.Absolute, out var uri))
            return;
        foreach (Cookie cookie in cookies.GetCookies(uri))
            Android.Webkit.CookieManager.Instance.SetCookie(url, $"{cookie.Name}={cookie.Value}; path={cookie.Path}");
    }

    /// <summary>The browser's cookies for the address replace those of the view's container.</summary>
    void SyncCookiesFromBrowser(string url)
    {
        if (VirtualView.Cookies is not { } cookies || !Uri.TryCreate(url, UriKind.Absolute, out var uri) || uri.Scheme is not ("http" or "https"))
            return;
        var browserCookies = Android.Webkit.CookieManager.Instance.GetCookie(url)
            .Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Select(pair => pair.Split('=', 2))
            .ToDictionary(pair => pair[0], pair => pair.Length > 1 ? pair[1] : "");
        foreach (Cookie cookie in cookies.GetCookies(uri))
        {
            if (!browserCookies.ContainsKey(cookie.Name))
                cookie.Expired = true;
        }
        foreach (var (name, value) in browserCookies)
            cookies.Add(new Cookie(name, value, "/", uri.Host));
    }

    sealed class Client(PhoneWebViewHandler handler) : Android.Webkit.WebViewClient
    {
        CustomWebView? View => ((IElementHandler)handler).VirtualView as CustomWebView;

        public override void OnPageStarted(Browser view, string url)
        {
            if (View is not { } webView)
                return;
            if (((IWebView)webView).Navigating(WebNavigationEvent.NewPage, url))
                view.StopLoading();
        }

        public override void OnPageFinished(Browser view, string url)
        {
            if (View is not { } webView)
                return;
            handler.SyncCookiesFromBrowser(url);
            ((IWebView)webView).CanGoBack = view.CanGoBack();
            ((IWebView)webView).Navigated(WebNavigationEvent.NewPage, url, WebNavigationResult.Success);
        }

        public override void OnReceivedError(Browser view, string url, string description) =>
            (View as IWebView)?.Navigated(WebNavigationEvent.NewPage, url, WebNavigationResult.Failure);

        public override void DoUpdateVisitedHistory(Browser view, string url, bool isReload)
        {
            if (View is not { } webView)
                return;
            ((IWebView)webView).CanGoBack = view.CanGoBack();
            webView.SendUrlUpdated(url);
        }
    }

    /// <summary>The object pages reach as rr_geolocation; the request runs on the UI thread.</summary>
    public sealed class GeolocationBridge(PhoneWebViewHandler handler)
    {
        public void getCurrentPosition() => SynchronizationContext.Current?.Post(_ => Answer(), null);

        async void Answer() => await handler.HandleGetCurrentPositionRequest();
    }
}
