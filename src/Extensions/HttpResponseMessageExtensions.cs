using System.Net.Http;

namespace CYVANO.JobApp.Native.Extensions
{
    public static class HttpResponseMessageExtensions
    {
        // The cookie is set after authenticating on BP. This extension retrieves the cookie
        // which we then store on persistent app storage so that we can use it for
        // our other web API calls. When the user is logged out of BP, then it means we will
        // need to reauthenticate again to get a new cookie to use for our other web API calls, and
        // this is done when an empty cookie is set.
        public static string GetJobAppWebAuthCookie(this HttpResponseMessage response)
        {
            // GetValues throws when the response has no Set-Cookie header at all; an empty string
            // is returned only when headers exist but none match.
            var cookieHeaders = response.Headers
                .GetValues("Set-Cookie")
                .Where(header => header.StartsWith("jobapp-web-auth"));

            // Several matching headers are joined with commas, for example "jobapp-web-auth=a;
            // path=/" and "jobapp-web-auth.1=b" become one string.
            return string.Join(',', cookieHeaders);
        }
    }
}
