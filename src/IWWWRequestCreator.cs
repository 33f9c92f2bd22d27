/*
 * Defines how to build a web request object from a URL, body bytes and headers.
 */
namespace UnityEngine.Cloud.Analytics
{
    public interface IWWWRequestCreator
    {
        object CreateWWWRequest(string url, byte[] body, System.Collections.Generic.Dictionary<string, string> headers);
    }
}
