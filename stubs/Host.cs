// Stand-in for the game's loading (not the game): reads the stand-in defs, applies the mods'
// PatchOperationAdd patches and Keyed files, and makes things with their comps and tabs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace Verse
{
    public static partial class Host
    {
        public static readonly Dictionary<string, ThingDef> Defs = new Dictionary<string, ThingDef>();
        public static readonly Dictionary<string, string> Keyed = new Dictionary<string, string>();

        static Type TypeOf(string name) => AppDomain.CurrentDomain.GetAssemblies()
            .Select(a => a.GetType(name.Trim())).First(t => t != null);

        static IEnumerable<XElement> Files(ModContentPack m, string dir) =>
            Directory.Exists(Path.Combine(m.RootDir, dir))
                ? Directory.GetFiles(Path.Combine(m.RootDir, dir), "*.xml").Select(f => XElement.Load(f))
                : Enumerable.Empty<XElement>();

        public static void LoadDefs()
        {
            var doc = XDocument.Load(typeof(Host).Assembly.GetManifestResourceStream("Stubs.Defs.xml"));
            foreach (var m in Mods)
            {
                // Only PatchOperationAdd entries are applied, with no success check; the game also
                // runs other operation classes, such as PatchOperationReplace and
                // PatchOperationRemove, which this loader skips.
                foreach (var op in Files(m, "Patches").Elements("Operation").Where(o => (string)o.Attribute("Class") == "PatchOperationAdd"))
                    foreach (var target in doc.XPathSelectElements((string)op.Element("xpath")).ToList())
                        target.Add(op.Element("value").Elements());
                foreach (var e in Files(m, "Languages/English/Keyed").Elements()) Keyed[e.Name.LocalName] = e.Value;
            }
            foreach (var d in doc.Root.Elements("ThingDef"))
                Defs[(string)d.Element("defName")] = new ThingDef
                {
                    defName = (string)d.Element("defName"),
                    thingClass = TypeOf((string)d.Element("thingClass")),
                    comps = d.Elements("comps").Elements("li").Select(li =>
                    {
                        var p = li.Attribute("Class") is XAttribute c ? (CompProperties)Activator.CreateInstance(TypeOf(c.Value)) : new CompProperties();
                        if (li.Element("compClass") is XElement cc) p.compClass = TypeOf(cc.Value);
                        return p;
                    }).ToList(),
                    inspectorTabs = d.Elements("inspectorTabs").Elements("li").Select(li => TypeOf(li.Value)).ToList(),
                };
        }

        public static Thing Make(string defName)
        {
            var def = Defs[defName];
            var t = (Thing)Activator.CreateInstance(def.thingClass);
            t.def = def;
            if (t is ThingWithComps tw)
                foreach (var p in def.comps)
                {
                    var c = (ThingComp)Activator.CreateInstance(p.compClass);
                    c.parent = tw; tw.comps.Add(c); c.Initialize(p);
                }
            return t;
        }

        public static List<RimWorld.ITab> Tabs(Thing t) => t.def.inspectorTabs.Select(x => (RimWorld.ITab)Activator.CreateInstance(x)).ToList();
    }
}
