/*
 * Pairs a public path with an internal path; MatchesPublicPath tests by substring rather than
 * equality.
 */
namespace CYVANO.JobApp.Native.Models;

public class Deeplink
{
    #region Properties

    public string PublicPath { get; }

    public string InternalPath { get; }

    #endregion

    #region Methods

    public bool MatchesPublicPath(string publicPath)
    {
        // Ordinal substring test, so a shorter argument also matches, e.g. "jobs" matches
        // "/jobs/list".
        return PublicPath.Contains(publicPath);
    }

    #endregion

    #region Constructor

    public Deeplink(string publicPath, string internalPath)
    {
        PublicPath = publicPath;
        InternalPath = internalPath;
    }

    #endregion
}
