/*
 * Builds and keeps the tab bar and the navigation menu. Initialize loads the items from
 * NavigationService, puts home first and the menu last, and pins saved or default items between
 * them. The TogglePinnedItem command pins or unpins an item, refreshes the pinnable flags and tab
 * indices, and saves the pinned items in tab order. ToggleNavigation switches between the menu and
 * the web view, and UpdateActiveTabBarItem highlights the matching tab. Initialize must run before
 * pinning, because PinItem inserts before the last tab, which is assumed to be the menu.
 */
using CYVANO.JobApp.Native.Services;
using CYVANO.JobApp.Native.Telemetry;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace CYVANO.JobApp.Native.Models;

public class NavigationViewModel : INotifyPropertyChanged
{
    #region Constructor

    public NavigationViewModel(NavigationService navigationService, ITelemetryService telemetryService)
    {
        _navigationService = navigationService;
        _telemetryService = telemetryService;

        TogglePinnedItem = _togglePinnedItemCommand;
    }

    #endregion

    #region Public Methods
    
    /// <summary>
    /// All state is reset first, so a second call rebuilds the lists instead of appending. Single
    /// throws if the service returns no home item or more than one.
    /// </summary>
    public async Task Initialize()
    {
        _lastActiveRoute = null;
        _navigationItems.Clear();
        _tabBarItems.Clear();
        _showNavigation = false;

        // Populate the list of navigation items
        var allNavigationItems = await _navigationService.GetNavigationItemsAsync();
        foreach (var item in allNavigationItems.Where(item => !item.IsHomeItem))
        {
            _navigationItems.Add(item);
        }

        // The home tab bar item should alway be present
        var home = allNavigationItems.Single(item => item.IsHomeItem);
        home.IsActive = true;
        _tabBarItems.Add(home);

        // the menu tab bar item should always be present
        _tabBarItems.Add(NavigationItemViewModel.CreateMenuItem());
        
        // Select the pinned navigation items
        var preferences = _navigationService.GetPinnedItemPreferences();
        // With no saved preference, the first three non-home items are pinned by default; saved
        // ones keep their saved tab order.
        var pinnedItems = allNavigationItems
            .Where(item => !item.IsHomeItem && (preferences is null || preferences.Contains(item.Route)))
            .OrderBy(item => preferences?.ToList().IndexOf(item.Route))
            .Take(MaxCustomTabItemCount).ToList();
        // Each PinItem inserts just before the menu, so the sorted order is kept; e.g. routes A,
        // B, C give Home, A, B, C, Menu.
        foreach (var item in pinnedItems)
        {
            PinItem(item);
        }
        // Runs after all pins so that CanPinMoreItems sees the final count; the indices are then
        // renumbered from 0.
        RefreshPinnableStatus();
        RefreshTabBarIndices();
    }

    #endregion

    #region UI Actions

    /// <summary>
    /// Opening the menu highlights only the menu tab. Closing restores the last non-empty route
    /// given to UpdateActiveTabBarItem. ShowWebView is derived, so both properties are announced.
    /// </summary>
    public void ToggleNavigation()
    {
        if (_showNavigation == false)
        {
            _showNavigation = true;
            
            // Navigation Items aren't associated to web views so should never be shown as the active tab bar item.
            UpdateActiveTabBarItem(route: string.Empty);
        }
        else
        {
            _showNavigation = false;
            UpdateActiveTabBarItem(_lastActiveRoute);
        }
        
        OnPropertyChanged(nameof(ShowNavigation));
        OnPropertyChanged(nameof(ShowWebView));

        _telemetryService.RecordBreadcrumb("Navigation menu toggled",
            new Dictionary<string, object> { { nameof(ShowNavigation), _showNavigation.ToString() } });
    }

    /// <summary>
    /// Every tab whose route equals the argument is highlighted and the rest are cleared. Only a
    /// non-empty route is remembered, so the empty route used while the menu is open never replaces
    /// the page to return to.
    /// </summary>
    public void UpdateActiveTabBarItem(string route)
    {
        foreach (var item in _tabBarItems)
        {
            var isActiveItem = item.Route == route;
            item.IsActive = isActiveItem;
        }

        if (!string.IsNullOrEmpty(route))
        {
            _lastActiveRoute = route;
        }
    }

    #endregion

    #region Member methods

    /// <summary>
    /// Inserts before the last tab, the menu; e.g. Home, A, Menu gives index 2 and Home, A, B,
    /// Menu.
    /// </summary>
    private void PinItem(NavigationItemViewModel navigationItem)
    {
        var insertionIndex = _tabBarItems.Count - 1;
        navigationItem.IsPinned = true;
        navigationItem.Index = insertionIndex;
        _tabBarItems.Insert(insertionIndex, navigationItem);
    }

    /// <summary>
    /// Removal shifts later tabs, so callers renumber the indices afterwards.
    /// </summary>
    private void UnpinItem(NavigationItemViewModel navigationItem)
    {
        navigationItem.IsPinned = false;
        navigationItem.Index = null;
        _tabBarItems.Remove(navigationItem);
    }

    /// <summary>
    /// When three items are pinned, every unpinned menu item becomes unpinnable and shows the
    /// disabled icon.
    /// </summary>
    private void RefreshPinnableStatus()
    {
        foreach (var item in _navigationItems)
        {
            item.IsPinnable = CanPinMoreItems() && !item.IsPinned;
        }
    }

    private void RefreshTabBarIndices()
    {
        for (var i = 0; i < _tabBarItems.Count; i++)
        {
            _tabBarItems[i].Index = i;
        }
    }

    private bool CanPinMoreItems()
    {
        // The home and menu buttons are not in the collection of pinnable Items to don't count them towards the max
        var customTabCount = _tabBarItems.Count - 2;
        // e.g. Home, A, B, Menu gives 2 custom tabs, so one more may be pinned.
        return customTabCount < MaxCustomTabItemCount;
    }

    #endregion

    #region Member variables

    private const int MaxCustomTabItemCount = 3;
    private readonly NavigationService _navigationService;
    private readonly ITelemetryService _telemetryService;
    private ObservableCollection<NavigationItemViewModel> _navigationItems = new ObservableCollection<NavigationItemViewModel>();
    private ObservableCollection<NavigationItemViewModel> _tabBarItems = new ObservableCollection<NavigationItemViewModel>();
    private string _lastActiveRoute;

    /// <summary>
    /// A new Command is built on each read; the constructor reads it once. When the bar is full, a
    /// pin request changes nothing, but the refresh, save and breadcrumb still run.
    /// </summary>
    private Command<NavigationItemViewModel> _togglePinnedItemCommand => new Command<NavigationItemViewModel>(navigationItem =>
    {
        if (navigationItem.IsPinned) UnpinItem(navigationItem);
        else if (!navigationItem.IsPinned && CanPinMoreItems()) PinItem(navigationItem);
        
        RefreshPinnableStatus();
        RefreshTabBarIndices();

        // Skipping the first and last tabs drops home and menu, so only the pinned items are
        // passed, in tab order.
        _navigationService.UpdatePinnedItemPreference(_tabBarItems.Skip(1).SkipLast(1));
        _telemetryService.RecordBreadcrumb(
            "Navigation item pinned",
            new Dictionary<string, object>
            {
                { "Item", navigationItem.Title },
                { nameof(navigationItem.IsPinned), navigationItem.IsPinned.ToString() }
            });
    });

    private bool _showNavigation;
    public bool ShowNavigation => _showNavigation;
    public bool ShowWebView => !_showNavigation;
    
    #endregion

    #region Properties

    public ICommand TogglePinnedItem { get; private set; }

    /// <summary>
    /// Replacing the collection is announced here; changes inside it are announced by
    /// ObservableCollection itself.
    /// </summary>
    public ObservableCollection<NavigationItemViewModel> TabBarItems
    {
        get => _tabBarItems;
        set
        {
            if (_tabBarItems != value)
            {
                _tabBarItems = value;
                OnPropertyChanged(nameof(TabBarItems));
            }
        }
    }

    public ObservableCollection<NavigationItemViewModel> NavigationItems
    {
        get => _navigationItems;
        set
        {
            if (_navigationItems != value)
            {
                _navigationItems = value;
                OnPropertyChanged(nameof(NavigationItems));
            }
        }
    }
    
    #endregion

    #region Update Notifications

    public event PropertyChangedEventHandler? PropertyChanged;

    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    #endregion
}
