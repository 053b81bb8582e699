// Mono refuses Marshal.ReleaseComObject on anything that is not a COM wrapper, and every stand-in
// object is plain managed code. This Harmony prefix makes the call return 0 for such objects and
// leaves every other call alone. The Outlook stand-in installs it before it hands out any object.
using System.Runtime.InteropServices;
using HarmonyLib;

namespace Stubs.Office
{
    public static class ReleaseComObjectPatch
    {
        static bool installed;

        public static void Install()
        {
            if (installed)
                return;
            new Harmony("stubs.releasecomobject").Patch(
                typeof(Marshal).GetMethod(nameof(Marshal.ReleaseComObject)),
                prefix: new HarmonyMethod(typeof(ReleaseComObjectPatch).GetMethod(nameof(Prefix))));
            installed = true;
        }

        public static bool Prefix(object o, ref int __result)
        {
            if (o == null || Marshal.IsComObject(o))
                return true;
            __result = 0;
            return false;
        }
    }
}
