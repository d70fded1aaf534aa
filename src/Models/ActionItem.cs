/*
 * Immutable pair of a title and an ActionType, both set only by the constructor.
 */
namespace CYVANO.JobApp.Native.Models;

public class ActionItem
{
    #region Properties

    public string Title { get; }

    public ActionType Type { get; }
    
    #endregion

    #region Constructor

    public ActionItem(string title, ActionType type)
    {
        Title = title;
        Type = type;
    }

    #endregion
}
