/*
 * Checks start-up and settings: the Harmony postfix on Pawn.GetGizmos exists only when the saved
 * flag is on, the flag survives a save and reload through the config file, and a click on the
 * settings checkbox turns logic off. Tests run serially because they share static host, log and
 * settings state.
 */
using EquipGasMasks;
using HarmonyLib;
using UnityEngine;
using Verse;
using Xunit;
using static Game;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ModStartTests
{
    /// <summary>
    /// True when Harmony has at least one postfix on Pawn.GetGizmos; null patch info compares as
    /// false.
    /// </summary>
    static bool Patched => Harmony.GetPatchInfo(AccessTools.Method(typeof(Pawn), nameof(Pawn.GetGizmos)))?.Postfixes.Count > 0;

    [Fact]
    public void StartPatchesGizmosOnlyWhenFlagIsOn()
    {
        Start(true);
        Assert.True(Patched);
        Assert.Contains("EquipGasMasks: Harmony patches applied.", Log.Lines);

        Start(false);
        Assert.False(Patched);
        Assert.Contains("EquipGasMasks: Custom logic is disabled — skipping Harmony patches.", Log.Lines);
    }

    [Fact]
    public void FlagIsSavedAndReadOnNextStart()
    {
        var mod = Start(true);
        EquipGasMasksMod.settings.enableMaskLogic = false;
        mod.WriteSettings();
        // Nulling settings means the next constructor must read the value back from the written
        // file.
        EquipGasMasksMod.settings = null;
        new EquipGasMasksMod(Content);
        Assert.False(EquipGasMasksMod.settings.enableMaskLogic);
    }

    [Fact]
    public void SettingsPageShowsCheckboxAndNoteAndClickTurnsLogicOff()
    {
        var mod = Start(true);
        Assert.Equal("Equip Gas Masks", mod.SettingsCategory());
        Host.Click = new Vector2(5, 5);
        mod.DoSettingsWindowContents(new Rect(0, 0, 600, 400));
        Assert.False(EquipGasMasksMod.settings.enableMaskLogic);
        Assert.Contains(Log.Lines, l => l.StartsWith("Checkbox [ ] Enable custom gas mask logic"));
        Assert.Contains("Label: Note: Changing this setting requires restarting RimWorld to take effect.", Log.Lines);
    }
}
