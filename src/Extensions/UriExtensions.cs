/*
 * Compares two strings as absolute URIs.
 */
namespace CYVANO.JobApp.Native.Extensions
{
    public static class UriExtensions
    {
        public static bool Compare(this string uri1, string uri2)
        {
            var isValidUri1 = Uri.TryCreate(uri1, UriKind.Absolute, out Uri uriResult1);
            var isValidUri2 = Uri.TryCreate(uri2, UriKind.Absolute, out Uri uriResult2);

            return isValidUri1
                && isValidUri2
                && Uri.Compare(uriResult1, uriResult2, UriComponents.AbsoluteUri, UriFormat.Unescaped, StringComparison.InvariantCultureIgnoreCase) == 0;
        }
    }
}
