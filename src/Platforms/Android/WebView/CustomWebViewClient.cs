/*
 * Web view client that forwards each history update URL to the CustomWebView. Two
 * InvalidOperationException messages, raised when the handler's virtual or platform view is gone,
 * are caught and recorded to telemetry.
 */
using Android.Webkit;
using Microsoft.Maui.Platform;
using CYVANO.JobApp.Native.Controls;
using CYVANO.JobApp.Native.Telemetry;
using WebViewHandler = Microsoft.Maui.Handlers.WebViewHandler;

namespace CYVANO.JobApp.Native.Platforms.Android.WebView;

public class CustomWebViewClient: MauiWebViewClient
{
    private readonly WebViewHandler _handler;
    private readonly ITelemetryService _telemetryService;

    public CustomWebViewClient(WebViewHandler handler, ITelemetryService telemetryService) : base(handler)
    {
        _handler = handler;
        _telemetryService = telemetryService;
    }

    // Urls visited are set in the CustomWebView
    public override void DoUpdateVisitedHistory(global::Android.Webkit.WebView view, string url, bool isReload)
    {
        try
        {
            ((CustomWebView)_handler.VirtualView).SendUrlUpdated(url);
            base.DoUpdateVisitedHistory(view, url, isReload);
        }
        catch (InvalidOperationException e)
        {
            // Only this message is recorded; other InvalidOperationExceptions are caught without a
            // record.
            if (e.Message.Equals("VirtualView cannot be null here"))
            {
                _telemetryService.RecordException(e);
            }
        }
    }

    public override void OnReceivedError(global::Android.Webkit.WebView view, IWebResourceRequest request, WebResourceError error)
    {
        try
        {
            base.OnReceivedError(view, request, error);
        }
        catch (InvalidOperationException e)
        {
            // Only this message is recorded; other InvalidOperationExceptions end here without a
            // record.
            if (e.Message.Equals("PlatformView cannot be null here"))
            {
                _telemetryService.RecordException(e);
            }
        }
    }
}
