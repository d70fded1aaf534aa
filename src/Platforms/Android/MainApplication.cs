/*
 * Android application entry point whose only work is to build the MAUI app through
 * MauiProgram.CreateMauiApp.
 */
using Android.App;
using Android.OS;

namespace CYVANO.JobApp.Native.Platforms.Android;

[Application]
public class MainApplication : MauiApplication
{
    public MainApplication(nint handle, global::Android.Runtime.JniHandleOwnership ownership)
        : base(handle, ownership)
    {
    }

    protected override MauiApp CreateMauiApp()
    {
        return MauiProgram.CreateMauiApp();
    }
}
