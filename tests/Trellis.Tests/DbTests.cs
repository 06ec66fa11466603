/*
 * Checks that Db keeps layouts, workspaces, rules, settings, display profiles and layout
 * assignments in a data folder, and gives them back when that folder is opened again. Each test
 * first calls Fresh, which must set the folder before a Db is built. A later plain new Db() in the
 * same test reads that same folder back. Snapshot turns the readable state into one JSON string,
 * so the state at two moments can be compared directly.
 */
using System.Text.Json;
using Trellis.Core;
using Xunit;

namespace Trellis.Tests;

/// <summary>Each test opens the database in a fresh data folder of its own.</summary>
public class DbTests
{
    /// <summary>
    /// Points Paths at a new temp folder before constructing the Db. The "N" Guid format gives 32
    /// hex digits without hyphens, so each call gets a folder of its own.
    /// </summary>
    static Db Fresh()
    {
        Paths.Override(Path.Combine(Path.GetTempPath(), "trellis-test-" + Guid.NewGuid().ToString("N")));
        return new Db();
    }

    /// <summary>
    /// Profiles and assignments are not part of the snapshot, so tests that need them check them
    /// one by one.
    /// </summary>
    static string Snapshot(Db db) => JsonSerializer.Serialize(new { l = db.Layouts(), w = db.Workspaces(), r = db.Rules(), s = db.Settings });

    [Fact]
    public void A_first_start_seeds_the_templates_and_example_workspaces_once()
    {
        using (var db = Fresh())
        {
            // Comparing the two sequences checks both the count and the order: one seeded layout
            // per template, in template order.
            Assert.Equal(Templates.All.Select(t => t.Name), db.Layouts().Select(l => l.Name));
            var ws = db.Workspaces();
            Assert.Equal(["Coding", "Writing", "Meeting"], ws.Select(w => w.Name));
            Assert.All(ws, w => Assert.True(w.Template));
            var stack = db.Layouts().Single(l => l.Name == "Main and stack");
            // The first example workspace points at the seeded layout by the id that layout
            // received.
            Assert.Equal(stack.Id, ws[0].Layouts[""]);
            Assert.Equal([2, 3], ws[0].Items[2].Target.Zones);
        }
        // The same data folder opened again is not seeded a second time.
        using var again = new Db();
        // The counts are unchanged, so seeding is skipped when the folder already holds data.
        Assert.Equal(Templates.All.Length, again.Layouts().Count);
        Assert.Equal(3, again.Workspaces().Count);
    }

    [Fact]
    public void Layouts_workspaces_rules_and_settings_are_read_back_as_saved()
    {
        // The ids are kept outside the block because the first Db is disposed before the data is
        // read back.
        long layoutId, workspaceId, ruleId;
        using (var db = Fresh())
        {
            var layout = new ZoneLayout { Name = "Mine", Zones = Templates.Grid(4, 1), Gap = 6, Margin = 2 };
            db.Save(layout);
            layoutId = layout.Id;
            layout.Name = "Mine, renamed";
            // Saving the same object again updates it instead of adding a second layout, so its Id
            // stays the same.
            db.Save(layout);
            Assert.Equal(layoutId, layout.Id);

            var ws = new Workspace { Name = "Work", Hotkey = "Win+Alt+1", Layouts = { ["display-1"] = layoutId } };
            ws.Items.Add(new WorkspaceItem { Exe = @"C:\Tools\app.exe", Args = "x.txt", Target = new Target { Zones = [1, 2] } });
            db.Save(ws);
            workspaceId = ws.Id;

            var rule = new Rule { Exe = "notepad.exe", Title = "notes", Target = new Target { Rect = [10, 20, 300, 200] } };
            db.Save(rule);
            ruleId = rule.Id;

            db.Change(c => { c.SpanDistance = 12; c.Exclusions.Add("game.exe"); c.Hotkeys["Centre"] = "Ctrl+Alt+C"; });
        }

        // There is no Override here, so this Db reads the folder that Fresh chose, after the first
        // Db has been disposed.
        using var again = new Db();
        var l = again.Layouts().Single(x => x.Id == layoutId);
        Assert.Equal(("Mine, renamed", 4, 6, 2), (l.Name, l.Zones.Count, l.Gap, l.Margin));
        var w = again.Workspaces().Single(x => x.Id == workspaceId);
        Assert.Equal(("Work", "Win+Alt+1", layoutId), (w.Name, w.Hotkey, w.Layouts["display-1"]));
        // Zones [1, 2] come back as "2+3", so ZoneText counts zones from one.
        Assert.Equal((@"C:\Tools\app.exe", "x.txt", "2+3"), (w.Items[0].Exe, w.Items[0].Args, w.Items[0].Target.ZoneText));
        var r = again.Rules().Single(x => x.Id == ruleId);
        // Enabled was never set, yet it reads back as true.
        Assert.Equal(("notepad.exe", "notes", true), (r.Exe, r.Title, r.Enabled));
        Assert.Equal([10, 20, 300, 200], r.Target.Rect!);
        Assert.Equal(12, again.Settings.SpanDistance);
        Assert.Equal(["game.exe"], again.Settings.Exclusions);
        // A hotkey stored under the enum member's name is found by HotkeyFor for that member.
        Assert.Equal("Ctrl+Alt+C", again.Settings.HotkeyFor(Act.Centre));
    }

    [Fact]
    public void Deleting_a_layout_drops_the_displays_assigned_to_it()
    {
        using var db = Fresh();
        var gone = db.Layouts()[0].Id;
        var kept = db.Layouts()[1].Id;
        db.Assign("p1", "left", gone);
        db.Assign("p1", "right", kept);
        // Two profiles have "left" set to the same layout, so the delete has to clear both of
        // them.
        db.Assign("p2", "left", gone);

        db.DeleteLayout(gone);

        Assert.DoesNotContain(db.Layouts(), l => l.Id == gone);
        Assert.Null(db.Assigned("p1", "left"));
        // Null here means the "left" assignment is gone for p1 and for p2 alike.
        Assert.Null(db.AssignedAnywhere("left"));
        Assert.Equal(kept, db.Assigned("p1", "right"));
    }

    [Fact]
    public void An_export_imported_again_gives_back_the_same_data()
    {
        using var db = Fresh();
        var layoutId = db.Layouts()[2].Id;
        db.Assign("p1", "left", layoutId);
        db.Save(new DisplayProfile { Key = "p1", Name = "Desk", Summary = "2 displays", LastSeen = 5 });
        db.Save(new Rule { Exe = "calc.exe", Target = new Target { Zones = [0] } });
        db.Change(c => c.Theme = "dark");
        var before = Snapshot(db);
        var file = db.Export();

        // Everything changes after the export...
        db.DeleteLayout(layoutId);
        // After the export, every kind of data is changed: a layout, a workspace, a rule, a
        // profile and a setting.
        db.DeleteWorkspace(db.Workspaces()[0].Id);
        db.Save(new Rule { Exe = "other.exe" });
        db.DeleteProfile("p1");
        db.Change(c => c.Theme = "light");

        // ...and the import puts it back as it was, ids and assignments included.
        var bundle = db.Import(file);

        // The bundle holds every template layout again, including the one deleted above.
        Assert.Equal(Templates.All.Length, bundle.Layouts.Count);
        Assert.Equal(before, Snapshot(db));
        Assert.Equal(layoutId, db.Assigned("p1", "left"));
        Assert.Equal("Desk", Assert.Single(db.Profiles()).Name);
    }

    [Theory]
    [InlineData("""{ "App": "Other", "Layouts": [ { "Name": "x" } ] }""")]
    [InlineData("""{ "Rules": [] }""")]
    public void Import_refuses_a_file_that_is_not_a_Trellis_export_and_keeps_the_data(string json)
    {
        using var db = Fresh();
        db.Assign("p1", "left", db.Layouts()[0].Id);
        var before = Snapshot(db);

        // The first file names another app, and the second has no app field at all. Both are
        // refused before anything is written, as the two checks below show.
        Assert.Throws<InvalidDataException>(() => db.Import(json));

        Assert.Equal(before, Snapshot(db));
        Assert.Equal(db.Layouts()[0].Id, db.Assigned("p1", "left"));
    }
}
