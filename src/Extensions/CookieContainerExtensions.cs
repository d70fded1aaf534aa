/*
 * Checks a cookie container for the web auth cookie by name prefix.
 */
using System.Net;

namespace CYVANO.JobApp.Native.Extensions
{
    public static class CookieContainerExtensions
    {
        public static bool JobAppWebAuthCookieExists(this CookieContainer cookieContainer)
        {
            var cookies = cookieContainer.GetAllCookies();
            // A null collection counts as no cookie.
            if (cookies == null)
            {
                return false;
            }

            // Names that only begin with the prefix also match.
            var jobAppWebAuthCookies = cookies
                .Where(i => i.Name.StartsWith("jobapp-web-auth"));

            return jobAppWebAuthCookies.Any();
        }
    }
}
