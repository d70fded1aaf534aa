/*
 * Loads the tab layout from the backend's navigation endpoint, turning relative icon paths into
 * absolute URLs. It stores the user's pinned tabs in Preferences as one semicolon-joined string of
 * routes and reads them back.
 */
using CYVANO.JobApp.Native.Extensions;
using CYVANO.JobApp.Native.Models;
using Microsoft.Extensions.Configuration;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace CYVANO.JobApp.Native.Services;

public class NavigationService
{
    private const string PinnedItemsPreferenceKey = "PinnedItemsPreference";
    private const string PinnedItemsPreferenceSeparator = ";";

    private readonly IConfiguration _configuration;
    private readonly HttpClient _httpClient;

    public NavigationService(IConfiguration configuration, IHttpClientFactory httpClientFactory)
    {
        _httpClient = httpClientFactory.CreateClient("HttpClientWithCookieContainer");
        _configuration = configuration;
    }

    /// <summary>
    /// Throws InvalidOperationException for any status other than 200, including other success
    /// codes, and for a null body; the menu order from the response is kept.
    /// </summary>
    public async Task<IEnumerable<NavigationItemViewModel>> GetNavigationItemsAsync()
    {
        var rootUrl = _configuration.GetRootUrl();
        var response = await this._httpClient.SendAsync(
            new HttpRequestMessage(HttpMethod.Get, $"{rootUrl}/navigation"));
        if (response.StatusCode == HttpStatusCode.OK)
        {
            var responseContent =
                await response.Content.ReadFromJsonAsync<NavigationLayoutResponse>();
            if (responseContent is not null)
            {
                var customTabItems = new List<NavigationItemViewModel>();
                foreach (var item in responseContent.MenuItems)
                {
                    // A relative path such as icons/home.png becomes the root URL plus
                    // /icons/home.png, with no trimming, so a leading slash gives a double slash;
                    // a blank path yields an empty string rather than the root URL.
                    var iconUri = !string.IsNullOrWhiteSpace(item.IconUri) 
                        ? $"{rootUrl}/{item.IconUri}"
                        : "";
                    var activeIconUri = !string.IsNullOrWhiteSpace(item.ActiveIconUri)
                        ? $"{rootUrl}/{item.ActiveIconUri}"
                        : "";
                    // A home item without a route gets "/"; other items keep their route even when
                    // it is empty.
                    if (item.IsHomeMenu)
                    {
                        item.Route = !string.IsNullOrEmpty(item.Route) ? item.Route : "/";
                    }
                    customTabItems.Add(new NavigationItemViewModel(item.Title, iconUri, activeIconUri, item.Route, item.IsHomeMenu));
                }

                return customTabItems;
            }
        }

        throw new System.InvalidOperationException("Failed to retrieve the navigation items.");
    }

    /// <summary>
    /// Routes are joined in the given order; a route containing a semicolon would be split into two
    /// entries when read back.
    /// </summary>
    public void UpdatePinnedItemPreference(IEnumerable<NavigationItemViewModel> customTabItems)
    {
        var pinnedItemsPreference = string.Join(PinnedItemsPreferenceSeparator, customTabItems.Select(item => item.Route));
        Preferences.Default.Set(PinnedItemsPreferenceKey, pinnedItemsPreference);
    }

    /// <summary>
    /// Returns null, not an empty list, when nothing was ever saved; a saved empty list comes back
    /// as one empty string.
    /// </summary>
    public IEnumerable<string> GetPinnedItemPreferences()
    {
        var rawPreference = Preferences.Default.Get<string?>(PinnedItemsPreferenceKey, null);
        return rawPreference?.Split(PinnedItemsPreferenceSeparator).ToList();
    }
    
    internal class NavigationLayoutResponse
    {
        public IEnumerable<NavigationItemResponse> MenuItems { get; set; } = new List<NavigationItemResponse>();
    }

    internal class NavigationItemResponse
    {
        public string Title { get; set; }
        public string IconUri { get; set; }
        public string ActiveIconUri { get; set; }
        public string Route { get; set; }
        public bool IsHomeMenu { get; set; }
    }
}
