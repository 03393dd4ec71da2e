using HarmonyLib;
using TMPro;
using UnityEngine;

namespace WorldSeed;

/// <summary>
/// The seed on the map, under the biome name and styled like it. The label is a copy of the
/// big map's own biome label, which the game builds and lays out itself.
/// </summary>
[HarmonyPatch(typeof(Minimap))]
internal static class MapLabel
{
    private static TMP_Text s_label;
    private static float s_nextRefresh;

    [HarmonyPostfix]
    [HarmonyPatch("Start")]
    private static void Create(Minimap __instance)
    {
        TMP_Text biome = __instance.m_biomeNameLarge;

        if (biome == null)
        {
            return;
        }

        // Parented beside the biome label, so it shows and hides with the big map and inherits its
        // font and style.
        GameObject copy = Object.Instantiate(biome.gameObject, biome.transform.parent);
        copy.name = "WorldSeedLabel";

        Animator animator = copy.GetComponent<Animator>();

        if (animator != null)
        {
            // The copy's animator would keep driving it like the biome label, so it is removed to
            // leave the text under this code's control.
            Object.Destroy(animator);
        }

        RectTransform rect = (RectTransform)copy.transform;
        RectTransform biomeRect = (RectTransform)biome.transform;

        // Moved down by 60% of the biome label's height plus 6 units; a 40-unit label gives a
        // 30-unit shift.
        rect.anchoredPosition = biomeRect.anchoredPosition -
            new Vector2(0f, biomeRect.rect.height * 0.6f + 6f);

        s_label = copy.GetComponent<TMP_Text>();
        s_label.fontSize = biome.fontSize * 0.55f;
        s_label.text = "";
    }

    [HarmonyPostfix]
    [HarmonyPatch("Update")]
    private static void Refresh()
    {
        if (s_label == null)
        {
            return;
        }

        // While the big map is hidden, reset the timer so the label is refreshed as soon as the
        // map shows again.
        if (!s_label.isActiveAndEnabled)
        {
            s_nextRefresh = 0f;

            return;
        }

        if (Time.time < s_nextRefresh)
        {
            return;
        }

        // At most one refresh a second, since the lock check walks every profile stat.
        s_nextRefresh = Time.time + 1f;

        string text = "";

        if (WorldSeedPlugin.ShowOnMap.Value && WorldSeedPlugin.Seed != null)
        {
            text = WorldSeedPlugin.Unlocked ? "Seed: " + WorldSeedPlugin.Seed : "Seed: ???";
        }

        // Setting the text only when it differs avoids a fresh TextMeshPro layout each second.
        if (s_label.text != text)
        {
            s_label.text = text;
        }
    }
}
