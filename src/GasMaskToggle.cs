/*
 * A component for a pawn that, on each GUI overlay pass while the flag is on, looks for a carried
 * gas mask and, if it finds one, draws an image button at the window origin. A click runs
 * ToggleGasMask. That method drops a worn mask to the ground through the apparel tracker, or else
 * wears a carried mask and then removes it from the inventory. Every step is logged.
 */
using Verse;
using RimWorld;
using UnityEngine;
using System.Linq;

namespace EquipGasMasks
{
    public class GasMaskToggle : ThingComp
    {
        public override void Initialize(CompProperties props)
        {
            base.Initialize(props);
            Verse.Log.Message("GasMaskToggle: Component initialized.");
        }

        public override void PostExposeData()
        {
            base.PostExposeData();
            Verse.Log.Message("GasMaskToggle: PostExposeData called.");
        }

        public override void DrawGUIOverlay()
        {
            // The flag is checked before the base call, so nothing runs at all while the logic is
            // off.
            if (!EquipGasMasksMod.settings.enableMaskLogic)
                return;

            base.DrawGUIOverlay();

            if (!(parent is Pawn pawn))
            {
                Verse.Log.Message("GasMaskToggle: Parent is not a Pawn.");
                return;
            }

            Verse.Log.Message("GasMaskToggle: DrawGUIOverlay called for pawn " + pawn.LabelShort);

            // The button is offered only when a mask is carried, so a worn mask with no second
            // mask in inventory never reaches the toggle through this path.
            if (HasGasMaskInInventory(pawn))
            {
                Rect buttonRect = new Rect(0f, 0f, 32f, 32f);
                Verse.Log.Message("GasMaskToggle: Button rect defined. Attempting to render button.");

                if (Widgets.ButtonImage(buttonRect, ContentFinder<Texture2D>.Get("Icons/Gasmask"), true))
                {
                    Verse.Log.Message("GasMaskToggle: Toggle Gas Mask button clicked.");
                    ToggleGasMask(pawn);
                }

                TooltipHandler.TipRegion(buttonRect, "Toggle Gas Mask");
                Verse.Log.Message("GasMaskToggle: Button rendered and tooltip set.");
            }
            else
            {
                Verse.Log.Message("GasMaskToggle: No gas mask found in inventory for pawn " + pawn.LabelShort);
            }
        }

        public bool HasGasMaskInInventory(Pawn pawn)
        {
            bool hasGasMask = pawn.inventory.innerContainer.Any(item => item.def.defName == "Apparel_GasMask");
            Verse.Log.Message("GasMaskToggle: Checking if gas mask is in inventory. Result: " + hasGasMask);
            return hasGasMask;
        }

        public void ToggleGasMask(Pawn pawn)
        {
            if (pawn == null)
            {
                Verse.Log.Message("GasMaskToggle: Pawn is null in ToggleGasMask.");
                return;
            }

            Verse.Log.Message("GasMaskToggle: Toggling gas mask for pawn " + pawn.LabelShort);

            var existingMask = pawn.apparel.WornApparel.FirstOrDefault(apparel => apparel.def.defName == "Apparel_GasMask");
            if (existingMask != null)
            {
                Verse.Log.Message("GasMaskToggle: Gas mask is currently equipped. Attempting to unequip.");
                // Unlike GasMaskUtility.Toggle, this drops the mask through the apparel tracker
                // and does not move it into the inventory.
                pawn.apparel.TryDrop(existingMask, out _);
                Verse.Log.Message("GasMaskToggle: Gas mask unequipped.");
            }
            else
            {
                // A carried mask is looked for only when none is worn, so one click never both
                // removes and equips.
                var gasMask = pawn.inventory.innerContainer.FirstOrDefault(item => item.def.defName == "Apparel_GasMask");
                if (gasMask != null)
                {
                    Verse.Log.Message("GasMaskToggle: Gas mask found in inventory. Attempting to equip.");
                    // A first match that is not Apparel is passed as null; dropReplacedApparel
                    // lets a mask that conflicts with worn gear push that gear off.
                    pawn.apparel.Wear(gasMask as Apparel, dropReplacedApparel: true, locked: false);
                    pawn.inventory.innerContainer.Remove(gasMask);
                    Verse.Log.Message("GasMaskToggle: Gas mask equipped.");
                }
                else
                {
                    Verse.Log.Message("GasMaskToggle: No gas mask found in inventory.");
                }
            }
        }
    }
}
