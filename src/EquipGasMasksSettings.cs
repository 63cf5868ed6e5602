/*
 * Stores one flag that turns the mask logic on or off, saved with the mod settings and defaulting
 * to on.
 */
using Verse;

namespace EquipGasMasks
{
    public class EquipGasMasksSettings : ModSettings
    {
        public bool enableMaskLogic = true;

        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Values.Look(ref enableMaskLogic, "enableMaskLogic", true);
        }
    }
}
