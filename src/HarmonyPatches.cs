/*
 * Appends a mask button to the gizmos of every living player-faction pawn that wears or carries a
 * gas mask. The button's click runs CompGasMaskToggle.GasMaskUtility.Toggle. The postfix does not
 * read the settings flag itself; it is applied only when the flag was on at startup.
 */
using HarmonyLib;
using Verse;
using RimWorld;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace EquipGasMasks
{
    public static class HarmonyPatches
    {
        public static void Apply(Harmony harmony)
        {
            // Patches Pawn.GetGizmos with a postfix and no prefix or transpiler.
            harmony.Patch(
                original: AccessTools.Method(typeof(Pawn), nameof(Pawn.GetGizmos)),
                postfix: new HarmonyMethod(typeof(HarmonyPatches), nameof(Postfix_GetGizmos))
            );

            Log.Message("EquipGasMasks: Harmony patches applied.");
        }

        /// <summary>
        /// The postfix takes the original sequence as __result and returns a new one, which Harmony
        /// uses as the method's result, so the original gizmos must be passed on first.
        /// </summary>
        public static IEnumerable<Gizmo> Postfix_GetGizmos(IEnumerable<Gizmo> __result, Pawn __instance)
        {
            foreach (Gizmo g in __result)
                yield return g;

            // Only handle player pawns
            if (__instance.Faction != Faction.OfPlayer || __instance.Dead)
                yield break;

            // Defensive null checks
            if (__instance.apparel == null || __instance.inventory == null)
                yield break;

            // When a mask is both worn and carried, the worn case sets the label, matching Toggle,
            // which checks worn apparel first.
            bool worn = __instance.apparel.WornApparel.Any(a => a.def.defName == "Apparel_GasMask");
            bool inInventory = __instance.inventory.innerContainer
                .Any(t => t.def.defName == "Apparel_GasMask");

            if (!worn && !inInventory)
                yield break;

            yield return new Command_Action
            {
                defaultLabel = worn ? "Unequip gas mask" : "Equip gas mask",
                defaultDesc = worn
                    ? "Remove the mask and place it in inventory."
                    : "Equip the gas mask from inventory.",
                icon = ContentFinder<UnityEngine.Texture2D>.Get("UI/Commands/GasMask", true),
                action = () => CompGasMaskToggle.GasMaskUtility.Toggle(__instance)
            };
        }
    }
}
