using CYVANO.JobApp.Native.Models;
using CYVANO.JobApp.Native.Services;
using CYVANO.JobApp.Native.Telemetry;

namespace CYVANO.JobApp.Native;

// All the XAML files that have been created follow the same pattern: the class name and namespace correspond 
// with the filename and directory, and the class is `partial` to allow the code-behind to be combined with the XAML 
// at compile time.
public partial class TabBar : ContentView
{
    // The custom event that can be consumed in a XAML file to perform actions in the code-behind when a user taps on 
    // the app's tab bar
    public event EventHandler? OnTabBarItemTapped;
    
    private readonly ITelemetryService _telemetryService;
    
    // Called when the object is constructed, this controls the XAML and code-behind, establishing code and style.
    // Anything else that needs to happen when this component is first set up is called here, instead of the header.
    public TabBar()
    {
        // The service is resolved before InitializeComponent so it is already set when the XAML
        // wires up tab handlers; the constructor takes no parameters so XAML can create it.
        _telemetryService = ServiceProviderHelper.GetService<ITelemetryService>();
        InitializeComponent();
    }
    
    // Whenever a user taps an item in the app's tab bar, this code checks to see what item was tapped.
    // It records a telemetry breadcrumb containing the title of the tapped tab item.
    // It then raises OnTabBarItemTapped so the hosting page can react to the tap.
    private void HandleTabBarItemTapped(object sender, EventArgs e)
    {
        // Only a TabBarItem sender gets a breadcrumb, but the event is still forwarded for any
        // sender.
        if (sender is TabBarItem tabBarItem)
        {
            _telemetryService.RecordBreadcrumb("Tab bar item tapped", new Dictionary<string, object>()
            {
                {"item", tabBarItem.Item.Title!},
            });
        }
        
        // The original EventArgs are passed on with this bar as sender, so handlers see the TabBar
        // rather than the tapped item.
        OnTabBarItemTapped?.Invoke(this, e);
    }
}
