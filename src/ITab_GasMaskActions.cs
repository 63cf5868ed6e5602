/*
 * An inspect tab whose whole area is a single text button; a click toggles the gas mask of the
 * selected pawn. The tab re-reads the selected pawn on every draw and keeps it in a field. The
 * toggle drops a worn mask to the ground, or else wears a carried one and removes it from the
 * inventory. While the settings flag is off, the tab draws nothing.
 */
using RimWorld;
using Verse;
using System.Linq;
using UnityEngine;

namespace EquipGasMasks
{
    public class ITab_GasMaskActions : ITab
    {
        /// <summary>
        /// Overwritten from SelPawn on each FillTab call, so it only reflects the selection at the
        /// latest draw.
        /// </summary>
        private Pawn pawn;

        public ITab_GasMaskActions()
        {
            labelKey = "GasMaskActions";
            // The button rect below reuses this size, so the button fills the whole 300 by 500
            // tab.
            size = new Vector2(300f, 500f);
            Log.Message("ITab_GasMaskActions initialized.");
        }

        protected override void FillTab()
        {
            // Returning before any drawing leaves the tab blank rather than hiding it.
            if (!EquipGasMasksMod.settings.enableMaskLogic)
                return;

            pawn = SelPawn;
            if (pawn == null)
            {
                Verse.Log.Message("ITab_GasMaskActions: No pawn selected.");
                return;
            }

            Log.Message("ITab_GasMaskActions: Filling tab for pawn " + pawn.LabelShort);

            Rect rect = new Rect(0f, 0f, size.x, size.y);
            Log.Message("ITab_GasMaskActions: FillTab called.");

            if (Widgets.ButtonText(rect, "Toggle Gas Mask"))
            {
                Log.Message("ITab_GasMaskActions: Toggle Gas Mask button clicked.");
                ToggleGasMask(pawn);
            }
        }

        private void ToggleGasMask(Pawn pawn)
        {
            if (pawn == null)
            {
                Verse.Log.Message("ITab_GasMaskActions: Pawn is null in ToggleGasMask.");
                return;
            }

            Verse.Log.Message("ITab_GasMaskActions: Toggling gas mask for pawn " + pawn.LabelShort);

            var existingMask = pawn.apparel.WornApparel.FirstOrDefault(apparel => apparel.def.defName == "Apparel_GasMask");
            if (existingMask != null)
            {
                Log.Message("ITab_GasMaskActions: Gas mask found. Unequipping.");
                pawn.apparel.TryDrop(existingMask, out _);
                // The early return stops an unequip click from falling through into the equip
                // branch in the same call.
                return;
            }

            var gasMask = pawn.inventory.innerContainer.FirstOrDefault(item => item.def.defName == "Apparel_GasMask");
            if (gasMask != null)
            {
                Log.Message("ITab_GasMaskActions: Gas mask found in inventory. Equipping.");
                // A first match that is not Apparel is passed as null; the container removal runs
                // after Wear whatever Wear does.
                pawn.apparel.Wear(gasMask as Apparel, dropReplacedApparel: true, locked: false);
                pawn.inventory.innerContainer.Remove(gasMask);
            }
            else
            {
                Log.Message("ITab_GasMaskActions: No gas mask found in inventory.");
            }
        }
    }
}
