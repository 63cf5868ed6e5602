/*
 * Checks the mod's gas mask actions through every entry point: the pawn gizmo, gizmos on the mask
 * item, the GUI overlay button, the inspect tab, the toggle command and the toggle utility. Each
 * test starts with logic on, then checks the label text, where the mask ends up (worn, in
 * inventory or on the map) and the logged messages. Several tests turn the flag off after start
 * and expect nothing to happen.
 */
using System.Linq;
using EquipGasMasks;
using RimWorld;
using UnityEngine;
using Verse;
using Xunit;
using static Game;

public class JobTests
{
    [Fact]
    public void PawnGizmoOffersEquipOrUnequipAndClickToggles()
    {
        Start(true);
        var p = Colonist(0, 1);
        var c = Assert.Single(Commands(p));
        Assert.Equal("Equip gas mask", c.defaultLabel);
        c.action();
        Assert.NotNull(Worn(p));
        Assert.Equal("Unequip gas mask", Assert.Single(Commands(p)).defaultLabel);

        // A pawn of another faction, a dead pawn and a colonist with no mask each get no commands.
        var other = Colonist(1, 0); other.Faction = new Faction();
        var dead = Colonist(1, 0); dead.Dead = true;
        Assert.Empty(Commands(other));
        Assert.Empty(Commands(dead));
        Assert.Empty(Commands(Colonist(0, 0)));
    }

    [Fact]
    public void ToggleMovesWornMaskToInventoryOrMapAndWearsCarried()
    {
        Start(true);
        var p = Colonist(1, 0);
        var m = Worn(p);
        CompGasMaskToggle.GasMaskUtility.Toggle(p);
        Assert.Same(m, Carried(p));
        Assert.Contains("[TaskCompletion] Gas mask moved to inventory.", Log.Lines);

        CompGasMaskToggle.GasMaskUtility.Toggle(p);
        Assert.Same(m, Worn(p));
        Assert.Null(Carried(p));
        Assert.Contains(m, p.outfits.forcedHandler.forced);

        // With room 0 the inventory refuses the mask, so it is dropped onto the pawn's map with no
        // holder.
        var full = Colonist(1, 0, room: 0);
        m = Worn(full);
        CompGasMaskToggle.GasMaskUtility.Toggle(full);
        Assert.Same(full.Map, m.Map);
        Assert.Null(m.ParentHolder);
        Assert.Contains("[NegativeEvent] Inventory full — gas mask dropped to ground.", Log.Lines);

        Log.Lines.Clear();
        CompGasMaskToggle.GasMaskUtility.Toggle(Colonist(0, 0));
        Assert.Empty(Log.Lines);
    }

    [Fact]
    public void MaskItemGizmoWhenWornOrCarriedOnly()
    {
        Start(true);
        var p = Colonist(1, 1);
        Assert.Equal("Unequip gas mask", Assert.Single(Commands(Worn(p))).defaultLabel);
        Assert.Equal("Equip gas mask", Assert.Single(Commands(Carried(p))).defaultLabel);
        Assert.Empty(Commands(Mask()));
        // The flag is flipped after start, so this checks that item gizmos read the setting live.
        EquipGasMasksMod.settings.enableMaskLogic = false;
        Assert.Empty(Commands(Worn(p)));
    }

    [Fact]
    public void OverlayButtonWearsCarriedOrDropsWorn()
    {
        Start(true);
        var p = Colonist(0, 2);
        Host.Click = new Vector2(16, 16);
        p.DrawGUIOverlay();
        Assert.NotNull(Worn(p));
        Assert.Contains("Toggle Gas Mask", TooltipHandler.Tips);

        var m = Worn(p);
        // The second click, with one mask worn and one carried, drops the worn mask to the map
        // rather than stowing it.
        Host.Click = new Vector2(16, 16);
        p.DrawGUIOverlay();
        Assert.Same(p.Map, m.Map);
        Assert.Empty(p.apparel.WornApparel);

        var none = Colonist(1, 0);
        Host.Click = new Vector2(16, 16);
        none.DrawGUIOverlay();
        // The colonist carries no mask, so no button is drawn and the click stays unconsumed.
        Assert.NotNull(Host.Click);

        EquipGasMasksMod.settings.enableMaskLogic = false;
        Log.Lines.Clear();
        p.DrawGUIOverlay();
        Assert.Empty(Log.Lines);
    }

    [Fact]
    public void InspectTabTogglesSelectedPawnsMask()
    {
        Start(true);
        var p = Colonist(0, 1);
        var tab = Assert.Single(Host.Tabs(p));
        Assert.Equal("Gas mask", tab.Label);
        Host.Selected = p;
        Host.Click = new Vector2(1, 1);
        tab.Draw();
        Assert.NotNull(Worn(p));
        Host.Click = new Vector2(1, 1);
        tab.Draw();
        // Clicking the tab again leaves nothing worn or carried, so the tab drops the mask rather
        // than stowing it.
        Assert.Empty(p.apparel.WornApparel);
        Assert.Null(Carried(p));

        Host.Selected = null;
        tab.Draw();
        Assert.Contains("ITab_GasMaskActions: No pawn selected.", Log.Lines);

        EquipGasMasksMod.settings.enableMaskLogic = false;
        Host.Selected = Colonist(0, 1);
        Host.Click = new Vector2(1, 1);
        tab.Draw();
        Assert.NotNull(Host.Click);
        Host.Selected = null;
    }

    [Fact]
    public void ToggleCommandWearsThenStowsMask()
    {
        Start(true);
        var p = Colonist(0, 1);
        var cmd = new Command_ToggleGasMask(p);
        cmd.action();
        Assert.NotNull(Worn(p));
        // The command, unlike the tab and overlay, stows the worn mask back into inventory.
        cmd.action();
        Assert.Null(Worn(p));
        Assert.NotNull(Carried(p));
        Assert.Contains("Toggled mask for Ann", Log.Lines);
    }
}
