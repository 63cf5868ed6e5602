/*
 * Builds a command button with a fixed label, description and icon; its click writes the pawn's
 * short label to the log and toggles the pawn's gas mask through GasMaskUtility.Toggle.
 */
using Verse;

namespace EquipGasMasks
{
    public class Command_ToggleGasMask : Command_Action
    {
        public Command_ToggleGasMask(Pawn pawn)
        {
            defaultLabel = "Toggle mask use";
            defaultDesc = "Toggle the gas mask on or off.";
            icon = ContentFinder<UnityEngine.Texture2D>.Get("UI/Commands/GasMask", true);
            action = delegate
            {
                Verse.Log.Message("Toggled mask for " + pawn.LabelShort);
                CompGasMaskToggle.GasMaskUtility.Toggle(pawn);
            };
        }
    }
}
