/*
 * Builds a navigation menu whose constructor fills a fixed list of four action entries. Both lists
 * are sized to fit all their rows, and the navigation list is sized once the binding context, a
 * NavigationViewModel, is set. Taps on either list are re-raised as events with this menu as
 * sender.
 */
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Mvvm.ComponentModel;
using CYVANO.JobApp.Native.Components;
using CYVANO.JobApp.Native.Models;
using CYVANO.JobApp.Native.Resources.Strings;

namespace CYVANO.JobApp.Native;

public partial class NavMenu : ContentView
{
    public event EventHandler? OnNavigationItemTapped;

    public event EventHandler? OnActionItemTapped;

    private NavigationViewModel viewModel => (NavigationViewModel)BindingContext;

    public NavMenu()
    {
        InitializeComponent();

        var actionItems = new List<ActionItem>
        {
            new(AppResources.Label_Preferences, ActionType.Preferences),
            new(AppResources.Label_Faq, ActionType.FAQ),
            new(AppResources.Label_Feedback, ActionType.Feedback),
            new(AppResources.Label_Logout, ActionType.Logout)
        };

        ActionListView.ItemsSource = actionItems;
        // Each row adds its row height plus one unit, so 4 rows of height 50 give 204.
        ActionListView.HeightRequest = (ActionListView.RowHeight * actionItems.Count) + actionItems.Count;
    }

    protected override void OnBindingContextChanged()
    {
        // The count is read only when the context changes, so items added later don't resize the
        // list.
        MenuItemListView.HeightRequest = (MenuItemListView.RowHeight * viewModel.NavigationItems.Count) + viewModel.NavigationItems.Count;
        base.OnBindingContextChanged();
    }

    protected override void OnPropertyChanging(string? propertyName = null)
    {
        // Runs before IsVisible changes; while ShowNavigation is set, the menu jumps back to the
        // top without animation.
        if (propertyName == nameof(IsVisible) && viewModel.ShowNavigation)
        {
            NavMenuScrollView.ScrollToAsync(0, 0, false);
        }

        base.OnPropertyChanging(propertyName);
    }

    private void HandleNavigationItemTapped(object sender, ItemTappedEventArgs e)
    {
        OnNavigationItemTapped?.Invoke(this, e);
    }

    private void HandleActionItemTapped(object sender, ItemTappedEventArgs e)
    {
        OnActionItemTapped?.Invoke(this, e);
    }
}
