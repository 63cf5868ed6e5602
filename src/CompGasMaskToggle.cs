/*
 * Adds a swap button to a gas mask item and carries out the swap between a colonist's worn apparel
 * and carried inventory. The properties class tells the game which component type to create. The
 * component, while the settings flag is on and its parent is apparel that is worn or held in a
 * pawn's inventory, yields a command whose click calls the nested static Toggle with that pawn.
 * Toggle checks worn apparel first and takes off a matching mask, moving it to inventory or
 * placing it near the pawn. Only when no mask is worn does it put on a carried one. The Harmony
 * postfix calls the same Toggle.
 */
using System.Collections.Generic;
using RimWorld;
using Verse;
using System.Linq;


namespace EquipGasMasks
{
    public class CompProperties_GasMaskToggle : CompProperties
    {
        public CompProperties_GasMaskToggle()
        {
            compClass = typeof(CompGasMaskToggle);
        }
    }

    public class CompGasMaskToggle : ThingComp
    {
        public static class GasMaskUtility
        {
            public static void Toggle(Pawn pawn)
            {
                // Matches by def name, so only that exact def counts, and only the first match is
                // handled.
                Apparel existingMask = pawn.apparel.WornApparel
                    .FirstOrDefault(a => a.def.defName == "Apparel_GasMask");

                if (existingMask != null)
                {
                    // The mask leaves the worn list before the inventory add, so if the add fails
                    // nothing holds it until it is placed near the pawn.
                    pawn.apparel.Remove(existingMask);
                    if (pawn.inventory.innerContainer.TryAdd(existingMask, false))
                    {
                        Messages.Message("Gas mask moved to inventory.", MessageTypeDefOf.TaskCompletion, true);
                    }
                    else
                    {
                        // Drop it on the ground
                        if (pawn.Map != null)
                        {
                            GenPlace.TryPlaceThing(existingMask, pawn.Position, pawn.Map, ThingPlaceMode.Near);
                        }
                        Messages.Message("Inventory full — gas mask dropped to ground.", MessageTypeDefOf.NegativeEvent, true);
                    }
                    // Returning here keeps the equip branch below from putting the just-removed
                    // mask straight back on.
                    return;
                }

                // A first match that is not Apparel casts to null; with no carried mask the call
                // ends without a message.
                Apparel carriedMask = pawn.inventory.innerContainer
                    .FirstOrDefault(t => t.def.defName == "Apparel_GasMask") as Apparel;

                if (carriedMask != null)
                {
                    pawn.inventory.innerContainer.Remove(carriedMask);
                    pawn.apparel.Wear(carriedMask, true, false);
                    // Marking it forced keeps outfit management from taking it off again; the null
                    // checks cover pawns without outfit tracking.
                    pawn.outfits?.forcedHandler?.SetForced(carriedMask, true);
                    Messages.Message("Gas mask equipped.", MessageTypeDefOf.TaskCompletion, true);
                }
            }

        }
        public override IEnumerable<Gizmo> CompGetGizmosExtra()
        {
            // Bypass mod logic if disabled
            if (!EquipGasMasksMod.settings.enableMaskLogic)
            {
                yield break;
            }

            // Return all vanilla/mod gizmos first
            foreach (Gizmo gizmo in base.CompGetGizmosExtra())
            {
                yield return gizmo;
            }

            // Only apparel gets a button. The pawn is the wearer, or else the owner of the
            // inventory tracker found two levels up the holder chain.
            if (parent is not Apparel apparel)
                yield break;

            Pawn wearer = apparel.Wearer;

            bool isWorn = wearer != null;
            Pawn pawnFromInventory = null;
            bool inInventory = false;

            if (!isWorn)
            {
                if (apparel.ParentHolder?.ParentHolder is Pawn_InventoryTracker inv)
                {
                    pawnFromInventory = inv.pawn;
                    inInventory = true;
                }
            }

            if (!isWorn && !inInventory)
                yield break;

            Pawn pawn = isWorn ? wearer : pawnFromInventory;

            string label = isWorn ? "Unequip gas mask" : "Equip gas mask";
            string desc = isWorn ? "Remove the mask and place it in inventory." : "Equip the gas mask from inventory.";

            yield return new Command_Action
            {
                defaultLabel = label,
                defaultDesc = desc,
                icon = ContentFinder<UnityEngine.Texture2D>.Get("UI/Commands/GasMask", true),
                action = () => GasMaskUtility.Toggle(pawn)
            };
        }
    }
}
