/*
 * Starts the mod fresh for each test and builds colonists from the patched defs. Start writes a
 * settings file holding the enableMaskLogic flag into a per-process temp folder and points
 * GAME_CONFIG_DIR at it. It then removes Harmony patches left under the mod's id, clears the log
 * and any pending click, and builds the mod before loading defs, so the mod's patches and Keyed
 * strings are in place. Colonist clears the log after setup, so assertions see only the messages
 * that follow.
 */
using System;
using System.IO;
using System.Linq;
using EquipGasMasks;
using HarmonyLib;
using RimWorld;
using Verse;

// Starts the mod as the game would, and makes a colonist with masks from the patched defs.
static class Game
{
    static readonly string Dir = Path.Combine(Path.GetTempPath(), "egm-tests-" + Environment.ProcessId);
    /// <summary>
    /// This is static, so the pack registers in Host.Mods only once however many times Start builds
    /// the mod.
    /// </summary>
    public static readonly ModContentPack Content = new ModContentPack(Path.Combine(AppContext.BaseDirectory, "../../../.."));

    public static EquipGasMasksMod Start(bool logic)
    {
        Environment.SetEnvironmentVariable("GAME_CONFIG_DIR", Dir);
        Directory.CreateDirectory(Dir);
        File.WriteAllText(Path.Combine(Dir, "EquipGasMasksMod.xml"),
            $"<SettingsBlock><enableMaskLogic>{logic}</enableMaskLogic></SettingsBlock>");
        new Harmony("EquipGasMasks.Mod").UnpatchAll("EquipGasMasks.Mod");
        Log.Lines.Clear();
        Host.Click = null;
        var mod = new EquipGasMasksMod(Content);
        Host.LoadDefs();
        return mod;
    }

    public static Pawn Colonist(int worn, int carried, int room = 10)
    {
        var p = (Pawn)Host.Make("Human");
        p.LabelShort = "Ann"; p.Faction = Faction.OfPlayer; p.Map = new Map();
        p.inventory.innerContainer.room = room;
        for (int i = 0; i < worn; i++) p.apparel.Wear(Mask());
        for (int i = 0; i < carried; i++) p.inventory.innerContainer.TryAdd(Mask());
        Log.Lines.Clear();
        return p;
    }

    public static Apparel Mask() => (Apparel)Host.Make("Apparel_GasMask");
    public static Apparel Carried(Pawn p) => p.inventory.innerContainer.OfType<Apparel>().FirstOrDefault();
    public static Apparel Worn(Pawn p) => p.apparel.WornApparel.FirstOrDefault();
    public static Command_Action[] Commands(Thing t) => t.GetGizmos().OfType<Command_Action>().ToArray();
}
