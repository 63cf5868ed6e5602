/*
 * Loads the settings when the mod starts and, only if the flag is on at that moment, patches the
 * pawn gizmo method through Harmony. The settings page shows the flag as a checkbox. Patching
 * happens once, in the constructor, so changing the flag later only alters the run-time checks
 * that other classes make, not whether the patch exists.
 */
using HarmonyLib;
using Verse;
using UnityEngine;

namespace EquipGasMasks
{
    public class EquipGasMasksMod : Mod
    {
        /// <summary>
        /// Static so that components and tabs can read it without a mod instance; it is set when
        /// the constructor runs.
        /// </summary>
        public static EquipGasMasksSettings settings;

        public EquipGasMasksMod(ModContentPack content) : base(content)
        {
            settings = GetSettings<EquipGasMasksSettings>();

            if (settings.enableMaskLogic)
            {
                var harmony = new Harmony("EquipGasMasks.Mod");
                HarmonyPatches.Apply(harmony);
            }
            else
            {
                Log.Message("EquipGasMasks: Custom logic is disabled — skipping Harmony patches.");
            }
        }

        public override string SettingsCategory() => "Equip Gas Masks";

        public override void DoSettingsWindowContents(Rect inRect)
        {
            Listing_Standard listing = new Listing_Standard();
            listing.Begin(inRect);

            // Writes straight into the shared settings object, so run-time checks see the new
            // value at once.
            listing.CheckboxLabeled(
                "Enable custom gas mask logic (uncheck for vanilla behavior)",
                ref settings.enableMaskLogic,
                "If unchecked, disables all equip/unequip behavior and makes the mask act like normal clothing. Use this if you are experiencing mod conflicts"
            );

            // Note below the checkbox
            listing.Gap(6f);
            listing.Label("Note: Changing this setting requires restarting RimWorld to take effect.");

            listing.End();
        }
    }
}
