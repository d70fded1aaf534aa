/*
 * Bindable state of one navigation entry. The constructor fixes the title, the icons, the route
 * and the home flag. Index, IsActive, IsPinned and IsPinnable raise PropertyChanged only when
 * their value actually changes. PinIcon is derived from the two pin flags, so both of their
 * setters also announce PinIcon. CreateMenuItem builds the menu entry, which has an empty route
 * and is flagged as a navigation button.
 */
using CYVANO.JobApp.Native.Resources.Strings;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace CYVANO.JobApp.Native.Models;

public class NavigationItemViewModel : INotifyPropertyChanged
{
    #region Constructor

    public NavigationItemViewModel(string title, string iconUri, string activeIconUri, string route, bool isHomeItem)
    {
        Title = title;
        IconUri = iconUri;
        ActiveIconUri = activeIconUri;
        Route = route;
        IsHomeItem = isHomeItem;
    }

    /// <summary>
    /// The empty route matches no real route, so the menu tab is highlighted only when
    /// UpdateActiveTabBarItem gets an empty route, as ToggleNavigation passes when opening the
    /// menu.
    /// </summary>
    public static NavigationItemViewModel CreateMenuItem()
    {
        return new NavigationItemViewModel(
            title: AppResources.Label_Menu,
            iconUri: AssetConstants.TabBar_Menu_Icon,
            activeIconUri: AssetConstants.TabBar_Menu_Active_Icon,
            route: string.Empty,
            isHomeItem: false) { IsNavigationButton = true };
    }

    #endregion

    #region Properties

    public string Title { get; private set; }

    public string IconUri { get; private set; }

    public string ActiveIconUri { get; private set; }

    public string Route { get; private set; }

    public bool IsHomeItem { get; private set; }

    /// <summary>
    /// Set only by CreateMenuItem; it marks the menu entry rather than a routed item.
    /// </summary>
    public bool IsNavigationButton { get; private set; }

    /// <summary>
    /// Position in the tab bar, or null once NavigationViewModel unpins the item.
    /// </summary>
    public int? Index
    {
        get => _index;
        set
        {
            if (_index != value)
            {
                _index = value;
                OnPropertyChanged(nameof(Index));
            }
        }
    }

    public bool IsActive
    {
        get => _isActive;
        set
        {
            if (_isActive != value)
            {
                _isActive = value;
                OnPropertyChanged(nameof(IsActive));
            }
        }
    }

    public bool IsPinned
    {
        get => _isPinned;
        set
        {
            if (_isPinned != value)
            {
                _isPinned = value;
                OnPropertyChanged(nameof(IsPinned));
                OnPropertyChanged(nameof(PinIcon));
            }
        }
    }

    public bool IsPinnable
    {
        get => _isPinnable;
        set
        {
            if (_isPinnable != value)
            {
                _isPinnable = value;
                OnPropertyChanged(nameof(IsPinnable));
                OnPropertyChanged(nameof(PinIcon));
            }
        }
    }

    /// <summary>
    /// Pinned takes precedence: a pinned item shows the active icon even when IsPinnable is false;
    /// otherwise pinnable gives the normal icon and not pinnable gives the disabled one.
    /// </summary>
    public string PinIcon
    {
        get
        {
            if (_isPinned) return AssetConstants.NavigationItem_Pin_Active_Icon;

            return _isPinnable ? AssetConstants.NavigationItem_Pin_Icon : AssetConstants.NavigationItem_Pin_Disabled_Icon;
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

    #region Member variables

    private int? _index = null;
    private bool _isActive = false;
    private bool _isPinned = false;
    private bool _isPinnable = false;

    #endregion
}
