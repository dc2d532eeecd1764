/*
 * Exposes the generated Android resource identifiers under the app's own namespace.
 */
using _Microsoft.Android.Resource.Designer;

namespace EvviRel.PlatformAndroid
{

    public class Resource : _Microsoft.Android.Resource.Designer.Resource
    {
    }
}
