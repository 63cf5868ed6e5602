// The game's part, played by hand: loads the mod from the repo root, makes a colonist with masks
// and another pawn, then runs one command a line from standard input.
// Start: dotnet run --project example -- [worn] [carried] [room]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EquipGasMasks;
using RimWorld;
using UnityEngine;
using Verse;

// Gives args[i] parsed as an int, or d when fewer arguments were given; a non-numeric argument
// throws FormatException.
int Arg(int i, int d) => args.Length > i ? int.Parse(args[i]) : d;
// The ModContentPack constructor adds the pack to Host.Mods, so it must run before Host.LoadDefs,
// which reads patches and Keyed strings only from registered mods; the root is four directories
// above the build output.
var mod = new EquipGasMasksMod(new ModContentPack(Path.Combine(AppContext.BaseDirectory, "../../../..")));
Host.LoadDefs();
var map = new Map();
Pawn MakePawn(string name, Faction f)
{
    var p = (Pawn)Host.Make("Human");
    p.LabelShort = name; p.Faction = f; p.Map = map; p.Position = new IntVec3 { x = 10, z = 10 };
    return p;
}
var colonist = MakePawn("Ann", Faction.OfPlayer);
var other = MakePawn("Bob", new Faction());
colonist.inventory.innerContainer.room = Arg(2, 10);
var masks = new List<Apparel>();
// The first Arg(0) masks are worn and the rest carried. With arguments 0 3 2, masks 0 and 1 go
// into inventory, and mask 2 is refused by the full inventory but stays listed and prints as
// nowhere.
for (int i = 0; i < Arg(0, 0) + Arg(1, 1); i++)
{
    var m = (Apparel)Host.Make("Apparel_GasMask");
    masks.Add(m);
    if (i < Arg(0, 0)) colonist.apparel.Wear(m); else colonist.inventory.innerContainer.TryAdd(m);
}
// The tab type comes from the Human def's inspectorTabs after the mod's patches are applied; First
// throws InvalidOperationException if no ITab_GasMaskActions is among them.
var tab = Host.Tabs(colonist).OfType<ITab_GasMaskActions>().First();
var listed = new List<Command_Action>();
Host.Selected = colonist;
Console.WriteLine("commands: select colonist|other|none, gizmos, mask gizmos, click N, tick, tab, command, settings, checkbox, save");

for (string line; (line = Console.ReadLine()) != null;)
{
    Console.WriteLine("> " + line);
    var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    var pawn = Host.Selected as Pawn;
    switch (w.FirstOrDefault())
    {
        case "select":
            Host.Selected = w[1] == "colonist" ? colonist : w[1] == "other" ? other : null;
            Console.WriteLine("selected: " + ((Host.Selected as Pawn)?.LabelShort ?? "nobody"));
            break;
        case "gizmos":
        case "mask":
            // gizmos lists the pawn's own gizmos; mask lists those of its first worn apparel or,
            // with none worn, its first carried apparel. With no pawn selected or no mask, the
            // list is empty.
            Thing owner = w[0] == "gizmos" ? pawn
                : pawn?.apparel.WornApparel.FirstOrDefault() ?? pawn?.inventory.innerContainer.OfType<Apparel>().FirstOrDefault();
            listed = owner?.GetGizmos().OfType<Command_Action>().ToList() ?? new List<Command_Action>();
            for (int i = 0; i < listed.Count; i++) Console.WriteLine($"{i}: {listed[i].defaultLabel} ({listed[i].defaultDesc})");
            if (listed.Count == 0) Console.WriteLine("no gizmos");
            break;
        case "click":
            // N indexes the list from the latest gizmos or mask command.
            if (int.TryParse(w.ElementAtOrDefault(1), out var n) && n >= 0 && n < listed.Count) listed[n].action();
            else Console.WriteLine("no such gizmo");
            break;
        case "tick":
            // A pending click is taken by the first widget whose rect contains it
            // (Host.TakeClick); JobTests clicks the overlay button at this same point.
            Host.Click = new Vector2(16, 16);
            pawn?.DrawGUIOverlay();
            break;
        case "tab":
            Console.WriteLine("tab: " + tab.Label);
            Host.Click = new Vector2(1, 1);
            tab.Draw();
            break;
        case "command":
            if (pawn != null) new Command_ToggleGasMask(pawn).action();
            break;
        case "settings":
        case "checkbox":
            Console.WriteLine("settings: " + mod.SettingsCategory());
            // settings draws with no click; checkbox clicks at (5,5), which lies in the first
            // 24-high row a Listing_Standard hands out when it begins at this rect.
            Host.Click = w[0] == "checkbox" ? new Vector2(5, 5) : null;
            mod.DoSettingsWindowContents(new Rect(0, 0, 600, 400));
            break;
        case "save":
            mod.WriteSettings();
            Console.WriteLine("settings saved");
            break;
        default:
            Console.WriteLine("unknown command");
            break;
    }
    // Clears a click that no widget took, so it cannot fire during a later command.
    Host.Click = null;
    for (int i = 0; i < masks.Count; i++)
    {
        var m = masks[i];
        // A carried mask's holder is the inventory's ThingOwner, whose own holder is the
        // Pawn_InventoryTracker; the checks run in this order: worn, carried, on the map, then
        // nowhere.
        var carrier = (m.ParentHolder as ThingOwner)?.ParentHolder as Pawn_InventoryTracker;
        Console.WriteLine($"  mask {i}: " + (m.Wearer != null ? "worn by " + m.Wearer.LabelShort
            : carrier != null ? "carried by " + carrier.pawn.LabelShort
            : m.Map != null ? "on the map at " + m.Position : "nowhere"));
    }
}
