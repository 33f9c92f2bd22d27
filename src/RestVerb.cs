/*
 * Names the two HTTP methods, GET and POST, with fixed integer values.
 */
namespace UnityEngine.Cloud.Analytics
{
    internal enum RestVerb
    {
        Get = 0,
        Post = 1,
    }
}
