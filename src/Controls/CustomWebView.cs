/*
 * A MAUI web view that, after every navigation, defines page functions for geolocation and the app
 * version. It also pushes the selected theme into the page's localStorage. Hosts can raise
 * UrlUpdated, and on Android they can clear the cache or tear down the native view.
 */
using Android.Webkit;
using CYVANO.JobApp.Native.Models;
using CYVANO.JobApp.Native.Services;

namespace CYVANO.JobApp.Native.Controls;

public class CustomWebView : Microsoft.Maui.Controls.WebView
{
    /// <summary>
    /// This is the body placed inside the page's getCurrentPosition function, which hands the call
    /// to rr_geolocation.
    /// </summary>
    private const string getCurrentPositionImplementation = "rr_geolocation.getCurrentPosition()";

    public event EventHandler<WebViewUrlUpdatedEventArgs> UrlUpdated;

    public CustomWebView()
    {
        // Applies the theme held by ThemeService at construction.
        ChangeTheme(ThemeService.Instance.SelectedTheme);
        Navigated += OnNavigated;
    }

    ~CustomWebView()
    {
        Navigated -= OnNavigated;
    }

    /// <summary>
    /// Loading a new page discards earlier script definitions, so the functions are defined again
    /// after each navigation.
    /// </summary>
    private async void OnNavigated(object sender, EventArgs e)
    {
        await InjectGeolocationFunction();
        await InjectGetJobAppVersionFunction();
        await PlatformSpecificFunctionInjections();
    }

    private async Task InjectGeolocationFunction()
    {
        await EvaluateJavaScriptAsync($"function getCurrentPosition() {{ {getCurrentPositionImplementation} }}");
    }

    private async Task InjectGetJobAppVersionFunction()
    {
        var rrVersion = AppInfo.Current.VersionString;
        // The version is placed inside a double-quoted JavaScript string literal, so
        // getJobAppVersion returns it as a string.
        await EvaluateJavaScriptAsync($"function getJobAppVersion() {{ return \"{rrVersion}\" }}");
    }

    public void SendUrlUpdated(string url)
    {
        // Null or empty URLs are dropped, so subscribers always get a non-empty Url.
        if (!string.IsNullOrEmpty(url))
        {
            UrlUpdated?.Invoke(this, new WebViewUrlUpdatedEventArgs { Url = url });
        }
    }

    public async Task ChangeTheme(Theme theme)
    {
        // The script stores the theme's WebViewClass under 'theme' and dispatches 'theme-changed'
        // so page scripts can restyle.
        await EvaluateJavaScriptAsync(
            $"(function(){{ localStorage.setItem('theme', '{theme.WebViewClass}'); window.dispatchEvent(new Event('theme-changed')); }})()");
    }

    private async Task PlatformSpecificFunctionInjections()
    {
        await Task.Run(() =>
        {
        });
    }

    public void ClearWebViewCache()
    {
        // The cast yields null when there is no handler or the platform view is not an Android
        // WebView; then the call does nothing.
        var webView = Handler?.PlatformView as Android.Webkit.WebView;
        
        if (webView != null)
        {
            webView.ClearCache(true);
        }
    }

    public void HandlePlatformViewDispose()
    {
        var webView = Handler?.PlatformView as Android.Webkit.WebView;
        
        if (webView != null)
        {
            // The native view is detached from its parent before Destroy.
            var parent = webView.Parent as Android.Views.ViewGroup;
            parent?.RemoveView(webView);
            webView.Destroy();
        }
    }
}

public class WebViewUrlUpdatedEventArgs : EventArgs
{
    public string Url { get; set; }
}
