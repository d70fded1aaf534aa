using CYVANO.JobApp.Native.Models;
using Microsoft.Extensions.Configuration;

namespace CYVANO.JobApp.Native.Services;

/// <summary>
/// Maps the public path of a link to the portal route it opens, from the "Deeplinks" settings.
/// </summary>
public class DeeplinkService
{
    private readonly IReadOnlyList<Deeplink> _deeplinks;

    public DeeplinkService(IConfiguration configuration)
    {
        _deeplinks = configuration.GetSection("Deeplinks").GetChildren()
            .Select(section => new Deeplink(section[nameof(Deeplink.PublicPath)] ?? "", section[nameof(Deeplink.InternalPath)] ?? ""))
            .ToList();
    }

    /// <summary>
    /// The first entry whose public path matches wins; null when none does.
    /// </summary>
    public string? GetInternalPath(string publicPath) =>
        _deeplinks.FirstOrDefault(deeplink => deeplink.MatchesPublicPath(publicPath))?.InternalPath;
}
