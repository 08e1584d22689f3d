// Stands in for the Facebook SDK's callback handler interface: the base of 002's IMobileFacebookCallbackHandler; no member of it is called.
namespace Facebook.Unity
{
    public interface IFacebookCallbackHandler
    {
    }
}
