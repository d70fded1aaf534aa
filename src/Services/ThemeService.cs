/*
 * Lazily created singleton that persists the chosen theme in Preferences under its AppTheme name
 * and raises change notifications so bound views update.
 */
using CYVANO.JobApp.Native.Models;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace CYVANO.JobApp.Native.Services;

public class ThemeService : INotifyPropertyChanged
{
    const string ThemeKey = "theme";

    private readonly Telemetry.ITelemetryService _telemetryService;

    private static ThemeService? _instance;
    /// <summary>
    /// The constructor resolves telemetry through ServiceProviderHelper, so first access must come
    /// after it is initialized.
    /// </summary>
    public static ThemeService Instance => _instance ??= new ThemeService();

    private ThemeService()
    {
        _telemetryService = ServiceProviderHelper.GetService<Telemetry.ITelemetryService>();
    }

    public Theme SelectedTheme
    {
        // With nothing stored, the Light theme's name is used.
        get => Theme.Get(Preferences.Default.Get(ThemeKey, Theme.Light.AppTheme.ToString()));
        set
        {
            // Assigning null is ignored: nothing is stored or raised.
            if (value != null)
            {
                Preferences.Default.Set(ThemeKey, value.AppTheme.ToString());
                _telemetryService.RecordBreadcrumb("ThemeChanged", new Dictionary<string, object> { { "theme", value.DisplayName } });
                OnPropertyChanged(nameof(SelectedTheme));
                // Every available theme re-raises IsSelected so bindings on each one re-read it
                // after the change.
                Theme.AvailableThemes.ForEach(t => t.OnPropertyChanged(nameof(Theme.IsSelected)));
            }
        }
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
