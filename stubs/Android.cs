// Stand-in for the Xamarin Android namespaces (Mono.Android) that the library names in using lines
// and in src/Ouya/Resource.Designer.cs. No job uses them; they let the code build for the desktop.
namespace Android.OS { }
namespace Android.Util { }
namespace Android.Views { }

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}
