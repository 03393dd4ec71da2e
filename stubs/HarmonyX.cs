// Stand-in for HarmonyX's UnpatchSelf, which the loader ships and the Lib.Harmony package lacks.
namespace HarmonyLib;

public static class HarmonyXExtensions
{
    public static void UnpatchSelf(this Harmony harmony) => harmony.UnpatchAll(harmony.Id);
}
