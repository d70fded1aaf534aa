/*
 * Names the image files for the tab bar menu icon and the navigation item pin icon in their plain,
 * active and disabled states.
 */
namespace CYVANO.JobApp.Native;

/// <summary>
/// Image file names under Resources/Images.
/// </summary>
public static class AssetConstants
{
    public const string TabBar_Menu_Icon = "menu.png";
    public const string TabBar_Menu_Active_Icon = "menu_active.png";
    public const string NavigationItem_Pin_Icon = "pin.png";
    public const string NavigationItem_Pin_Active_Icon = "pin_active.png";
    public const string NavigationItem_Pin_Disabled_Icon = "pin_disabled.png";
}
