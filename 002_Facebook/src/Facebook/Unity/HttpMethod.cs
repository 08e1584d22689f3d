/*
 * HTTP verbs that a Facebook SDK request can use.
 */
namespace Facebook.Unity
{
    public enum HttpMethod
    {
        GET, POST, DELETE
    }
}
