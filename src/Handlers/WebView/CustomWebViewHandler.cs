using System.Text.Json;
using Android.Webkit;
using CYVANO.JobApp.Native.Controls;
using CYVANO.JobApp.Native.Geolocation;
#if ANDROID
using CYVANO.JobApp.Native.Platforms.Android.WebView;
using CYVANO.JobApp.Native.Platforms.Android.WebView.ScriptHandlers;
#endif
using CYVANO.JobApp.Native.Services;
using CYVANO.JobApp.Native.Telemetry;
using Microsoft.Maui.Devices.Sensors;
using System;
using Microsoft.Maui.ApplicationModel;

namespace CYVANO.JobApp.Native.Handlers.WebView;

public class CustomWebViewHandler : Microsoft.Maui.Handlers.WebViewHandler
{
    #region Constructor

    public CustomWebViewHandler()
    {
        _telemetryService = ServiceProviderHelper.GetService<ITelemetryService>();
    }

    #endregion

    /// <summary>
    /// All failures are reported to the page as an error event, so the page always gets one
    /// response for each request.
    /// </summary>
    internal async Task HandleGetCurrentPositionRequest()
    {
        try
        {
            var request = new GeolocationRequest
            {
                RequestFullAccuracy = true,
                Timeout = TimeSpan.FromSeconds(AppConstants.GetCurrentPositionTimeoutInSeconds)
            };
            // Times out after AppConstants.GetCurrentPositionTimeoutInSeconds; a null result is
            // reported as POSITION_UNAVAILABLE.
            var location = await Microsoft.Maui.Devices.Sensors.Geolocation.GetLocationAsync(request);

            if (location == null)
            {
                await PublishOnGeolocationResultEvent(new GeolocationPositionError(ErrorCodes.POSITION_UNAVAILABLE, "The geolocation cannot be determined"));
                _telemetryService.RecordEvent("GetCurrentPosition_GeolocationNotFound");
                return;
            }

            // The timestamp is in Unix milliseconds, the unit that JavaScript Date uses.
            await PublishOnGeolocationResultEvent(new GeolocationPosition(new GeolocationCoordinates(location), location.Timestamp.ToUnixTimeMilliseconds()));
        }
        catch (FeatureNotSupportedException)
        {
            await PublishOnGeolocationResultEvent(new GeolocationPositionError(ErrorCodes.POSITION_UNAVAILABLE, "The geolocation is not supported"));
            _telemetryService.RecordEvent("GetCurrentPosition_FeatureNotSupported");
        }
        catch (FeatureNotEnabledException)
        {
            await PublishOnGeolocationResultEvent(new GeolocationPositionError(ErrorCodes.POSITION_UNAVAILABLE, "The geolocation has not been enabled"));
            _telemetryService.RecordEvent("GetCurrentPosition_FeatureNotEnabled");
        }
        catch (PermissionException)
        {
            await PublishOnGeolocationResultEvent(new GeolocationPositionError(ErrorCodes.PERMISSION_DENIED, "The user has denied access to their location"));
            _telemetryService.RecordEvent("GetCurrentPosition_PermissionDenied");
        }
        catch (Exception ex)
        {
            await PublishOnGeolocationResultEvent(new GeolocationPositionError(ErrorCodes.POSITION_UNAVAILABLE, "Unknown error"));
            _telemetryService.RecordException(ex);
        }
    }

    private async Task PublishOnGeolocationResultEvent(GeolocationPosition result)
    {
        var serializedResult = JsonSerializer.Serialize(result);
        await HandleOnGeolocationResult(serializedResult);
    }

    private async Task PublishOnGeolocationResultEvent(GeolocationPositionError result)
    {
        var serializedResult = JsonSerializer.Serialize(result);
        await HandleOnGeolocationResult(serializedResult);
    }

    private async Task HandleOnGeolocationResult(string customEventDetail)
    {
        // The detail is JSON inserted directly as a JavaScript object literal. Bubbles and
        // composed let listeners outside a shadow root receive the event.
        var jsCmd = $"document.dispatchEvent(new CustomEvent(\"onGeolocationResult\", {{ detail: {customEventDetail}, bubbles: true, composed: true }}));";
        await ((CustomWebView)VirtualView).EvaluateJavaScriptAsync(jsCmd);
    }

    #region Overidden Methods
#if ANDROID
    private static bool _isWebViewClientMapped;

    protected override Android.Webkit.WebView CreatePlatformView()
    {
        var webView = base.CreatePlatformView();

        // The mapper is shared by every web view, so the mapping is appended once; it replaces the
        // client of each view with its own handler's.
        if (_isWebViewClientMapped)
            return webView;
        _isWebViewClientMapped = true;
        Mapper.AppendToMapping("WebViewClient", (handler, view) =>
        {
            // Note handler is not this, it is the handler of the view being mapped
            handler.PlatformView.Settings.UserAgentString = handler.PlatformView.Settings.UserAgentString + " rr-jobapp-webview";
            handler.PlatformView.Settings.JavaScriptEnabled = true;
            
            handler.PlatformView.SetWebViewClient(new CustomWebViewClient((CustomWebViewHandler)handler, _telemetryService));
            // Pages call this object through the name set in
            // AppConstants.CustomGeolocationScriptMessageHandlerName; the call needs JavaScript to
            // be enabled above.
            handler.PlatformView.AddJavascriptInterface(new GeolocationScriptMessageHandler((CustomWebViewHandler)handler), AppConstants.CustomGeolocationScriptMessageHandlerName);
        });
        
        return webView;
    }
#endif
    #endregion

    #region Member Variables

    private readonly ITelemetryService _telemetryService;

    #endregion
}
