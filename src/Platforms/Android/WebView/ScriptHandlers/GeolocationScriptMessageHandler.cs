/*
 * JavaScript-facing object whose getCurrentPosition call is posted to the web view's UI thread.
 * There the handler requests a position and dispatches the result to the page as an event.
 */
using Java.Interop;
using Android.Webkit;
using CYVANO.JobApp.Native.Handlers.WebView;

namespace CYVANO.JobApp.Native.Platforms.Android.WebView.ScriptHandlers;

public sealed class GeolocationScriptMessageHandler : Java.Lang.Object
{
    private readonly CustomWebViewHandler _handler;

    public GeolocationScriptMessageHandler(CustomWebViewHandler handler)
    {
        _handler = handler ?? throw new ArgumentNullException(nameof(handler));
    }

    [JavascriptInterface]
    [Export("getCurrentPosition")]
    public void GetCurrentPosition()
    {
        _handler.PlatformView.Post(async () => { await _handler.HandleGetCurrentPositionRequest(); });
    }
}
