/*
 * Tab bar view that holds a navigation item in a bindable property and re-raises taps from its
 * markup as OnItemTapped, with itself as the sender.
 */
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Maui.Converters;
using CYVANO.JobApp.Native.Models;

namespace CYVANO.JobApp.Native;

public partial class TabBarItem : ContentView
{
    /// <summary>
    /// One-way, so changes flow only from the binding source into Item.
    /// </summary>
    public static readonly BindableProperty ItemProperty = BindableProperty.Create(
        nameof(Item),
        typeof(NavigationItemViewModel),
        typeof(TabBarItem),
        default,
        BindingMode.OneWay);
    
    public NavigationItemViewModel Item
    {
        get => (NavigationItemViewModel)GetValue(ItemProperty);
        set => SetValue(ItemProperty, value);
    }
    
    public event EventHandler OnItemTapped; 

    public TabBarItem()
    {
        InitializeComponent();
        BindingContext = Item;
    }

    private void HandleItemTapped(object sender, TappedEventArgs e)
    {
        // Passes this rather than the gesture's sender, so listeners receive the TabBarItem
        // itself.
        OnItemTapped?.Invoke(this, e);
    }
}
