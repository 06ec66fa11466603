using System.Collections.Generic;
using System.IO;
using Microsoft.Data.Sqlite;

namespace Trellis.Core;

public sealed class Db : IDisposable
{
    private readonly SqliteConnection _c;
    /// <summary>
    /// Cached settings object, null until Settings is first read; Import replaces it with the
    /// imported copy.
    /// </summary>
    private Settings? _settings;
    /// <summary>
    /// The C# lock is reentrant, so Put and Import can call Exec while already holding it on the
    /// same thread.
    /// </summary>
    private readonly object _gate = new();

    public Db()
    {
        Paths.EnsureDataDir();
        _c = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = Paths.DbFile }.ToString());
        _c.Open();
        // WAL lets readers proceed alongside a writer, and busy_timeout makes a locked database
        // wait up to 5000 ms before failing.
        Exec("PRAGMA journal_mode=WAL; PRAGMA synchronous=NORMAL; PRAGMA busy_timeout=5000;");
        Exec("""
             CREATE TABLE IF NOT EXISTS layouts (id INTEGER PRIMARY KEY AUTOINCREMENT, json TEXT NOT NULL);
             CREATE TABLE IF NOT EXISTS workspaces (id INTEGER PRIMARY KEY AUTOINCREMENT, json TEXT NOT NULL);
             CREATE TABLE IF NOT EXISTS rules (id INTEGER PRIMARY KEY AUTOINCREMENT, json TEXT NOT NULL);
             CREATE TABLE IF NOT EXISTS profiles (key TEXT PRIMARY KEY, json TEXT NOT NULL);
             CREATE TABLE IF NOT EXISTS assign (profile TEXT NOT NULL, monitor TEXT NOT NULL, layout_id INTEGER NOT NULL, PRIMARY KEY (profile, monitor));
             CREATE TABLE IF NOT EXISTS state (key TEXT PRIMARY KEY, value TEXT NOT NULL);
             """);
        // Seed writes the "seeded" marker only as its last step, so if seeding throws partway the
        // next launch seeds again.
        if (GetState("seeded") == null) Seed();
    }

    public void Dispose() => _c.Dispose();

    /// <summary>
    /// Parameter names carry their "$" prefix as in the SQL text; a null value is sent as DBNull,
    /// which SQLite stores as NULL.
    /// </summary>
    private SqliteCommand Cmd(string sql, params (string, object?)[] args)
    {
        var cmd = _c.CreateCommand();
        cmd.CommandText = sql;
        foreach (var (name, value) in args) cmd.Parameters.AddWithValue(name, value ?? DBNull.Value);
        return cmd;
    }

    private void Exec(string sql, params (string, object?)[] args)
    {
        lock (_gate) { using var c = Cmd(sql, args); c.ExecuteNonQuery(); }
    }

    /// The (id, json) rows of one of the three entity tables.
    private List<(long, string)> Rows(string table)
    {
        lock (_gate)
        {
            var t = new List<(long, string)>();
            // The table name is interpolated into the SQL rather than bound, so callers must pass
            // one of the fixed table names.
            using var c = Cmd($"SELECT id, json FROM {table} ORDER BY id");
            using var r = c.ExecuteReader();
            while (r.Read()) t.Add((r.GetInt64(0), r.GetString(1)));
            return t;
        }
    }

    private long Put(string table, long id, string json)
    {
        lock (_gate)
        {
            // An id of 0 marks a new entity: SQLite picks the id and last_insert_rowid returns it.
            // Any other id is upserted as given, so id 7 is inserted if absent or has its json
            // replaced if present.
            if (id == 0)
            {
                using var c = Cmd($"INSERT INTO {table} (json) VALUES ($j); SELECT last_insert_rowid();", ("$j", json));
                return (long)c.ExecuteScalar()!;
            }
            Exec($"INSERT INTO {table} (id, json) VALUES ($i, $j) ON CONFLICT(id) DO UPDATE SET json = $j", ("$i", id), ("$j", json));
            return id;
        }
    }

    // MARK: - Settings and state

    public string? GetState(string key)
    {
        // Returns null when no row has this key, because the "as" cast of a missing scalar gives
        // null.
        lock (_gate) { using var c = Cmd("SELECT value FROM state WHERE key = $k", ("$k", key)); return c.ExecuteScalar() as string; }
    }

    public void SetState(string key, string value) =>
        Exec("INSERT INTO state (key, value) VALUES ($k, $v) ON CONFLICT(key) DO UPDATE SET value = $v", ("$k", key), ("$v", value));

    /// <summary>
    /// Deserialised once and then served from the cache; with no stored "settings" row, defaults
    /// are used until the next save.
    /// </summary>
    public Settings Settings => _settings ??= GetState("settings") is { } j ? Json.From<Settings>(j) : new Settings();

    /// Change the settings and save them.
    public void Change(Action<Settings> edit)
    {
        // The edit works on the cached instance, and the whole object is then written back as
        // JSON.
        edit(Settings);
        SetState("settings", Json.To(Settings));
    }

    // MARK: - Layouts

    public List<ZoneLayout> Layouts() =>
        Rows("layouts").Select(r => { var l = Json.From<ZoneLayout>(r.Item2); l.Id = r.Item1; return l; }).ToList();

    /// <summary>
    /// The returned id is written back, so a new layout learns its row id and the next save updates
    /// it.
    /// </summary>
    public void Save(ZoneLayout l) => l.Id = Put("layouts", l.Id, Json.To(l));

    public void DeleteLayout(long id)
    {
        // Assignments that point at the removed layout are deleted as well, so Assigned never
        // returns its id.
        Exec("DELETE FROM layouts WHERE id = $i", ("$i", id));
        Exec("DELETE FROM assign WHERE layout_id = $i", ("$i", id));
    }

    // MARK: - Workspaces and rules

    public List<Workspace> Workspaces() =>
        Rows("workspaces").Select(r => { var w = Json.From<Workspace>(r.Item2); w.Id = r.Item1; return w; }).ToList();

    public void Save(Workspace w) => w.Id = Put("workspaces", w.Id, Json.To(w));

    public void DeleteWorkspace(long id) => Exec("DELETE FROM workspaces WHERE id = $i", ("$i", id));

    public List<Rule> Rules() =>
        Rows("rules").Select(r => { var x = Json.From<Rule>(r.Item2); x.Id = r.Item1; return x; }).ToList();

    public void Save(Rule r) => r.Id = Put("rules", r.Id, Json.To(r));

    public void DeleteRule(long id) => Exec("DELETE FROM rules WHERE id = $i", ("$i", id));

    // MARK: - Display profiles and assignments

    public List<DisplayProfile> Profiles()
    {
        lock (_gate)
        {
            var p = new List<DisplayProfile>();
            using var c = Cmd("SELECT json FROM profiles");
            using var r = c.ExecuteReader();
            while (r.Read()) p.Add(Json.From<DisplayProfile>(r.GetString(0)));
            // Ordering happens in memory after deserialising, most recently seen profile first.
            return p.OrderByDescending(x => x.LastSeen).ToList();
        }
    }

    public void Save(DisplayProfile p) =>
        Exec("INSERT INTO profiles (key, json) VALUES ($k, $j) ON CONFLICT(key) DO UPDATE SET json = $j",
             ("$k", p.Key), ("$j", Json.To(p)));

    public void DeleteProfile(string key)
    {
        Exec("DELETE FROM profiles WHERE key = $k", ("$k", key));
        Exec("DELETE FROM assign WHERE profile = $k", ("$k", key));
    }

    public long? Assigned(string profile, string monitor)
    {
        // Returns null when this profile has no layout for this monitor.
        lock (_gate) { using var c = Cmd("SELECT layout_id FROM assign WHERE profile = $p AND monitor = $m", ("$p", profile), ("$m", monitor)); return c.ExecuteScalar() as long?; }
    }

    /// The layout this monitor was on under any setup — for last-resort carry-over only.
    public long? AssignedAnywhere(string monitor)
    {
        // rowid DESC picks the most recently inserted row. An upsert that only updates layout_id
        // keeps its old rowid, so reassigning does not move it up.
        lock (_gate) { using var c = Cmd("SELECT layout_id FROM assign WHERE monitor = $m ORDER BY rowid DESC LIMIT 1", ("$m", monitor)); return c.ExecuteScalar() as long?; }
    }

    public void Assign(string profile, string monitor, long layoutId) =>
        Exec("INSERT INTO assign (profile, monitor, layout_id) VALUES ($p, $m, $l) ON CONFLICT(profile, monitor) DO UPDATE SET layout_id = $l",
             ("$p", profile), ("$m", monitor), ("$l", layoutId));

    /// <summary>
    /// Each row is flattened to three strings, with the layout id as text, the shape
    /// Bundle.Assignments carries and Import parses back.
    /// </summary>
    private List<string[]> Assignments()
    {
        lock (_gate)
        {
            var a = new List<string[]>();
            using var c = Cmd("SELECT profile, monitor, layout_id FROM assign");
            using var r = c.ExecuteReader();
            while (r.Read()) a.Add([r.GetString(0), r.GetString(1), r.GetInt64(2).ToString()]);
            return a;
        }
    }

    // MARK: - Import and export

    public sealed class Bundle
    {
        /// <summary>
        /// Import rejects any bundle whose App differs from this value.
        /// </summary>
        public string App { get; set; } = "Trellis";
        public int Format { get; set; } = 1;
        public string Exported { get; set; } = "";
        public List<ZoneLayout> Layouts { get; set; } = new();
        public List<Workspace> Workspaces { get; set; } = new();
        public List<Rule> Rules { get; set; } = new();
        public List<DisplayProfile> Profiles { get; set; } = new();
        public List<string[]> Assignments { get; set; } = new();
        public Settings? Settings { get; set; }
    }

    /// <summary>
    /// Each table is read under its own lock call, and the settings come from the cache.
    /// </summary>
    public string Export() => System.Text.Json.JsonSerializer.Serialize(new Bundle
    {
        Exported = DateTime.Now.ToString("yyyy-MM-dd HH:mm"),
        Layouts = Layouts(), Workspaces = Workspaces(), Rules = Rules(),
        Profiles = Profiles(), Assignments = Assignments(), Settings = Settings,
    }, Json.Pretty);

    public Bundle Import(string json)
    {
        // Deserialize returns null for a JSON null literal, reported here as an empty file.
        var b = System.Text.Json.JsonSerializer.Deserialize<Bundle>(json) ?? throw new InvalidDataException("The file is empty.");
        // A bundle with no layouts is refused before anything is deleted.
        if (b.App != "Trellis" || b.Layouts.Count == 0) throw new InvalidDataException("This is not a Trellis export.");
        lock (_gate)
        {
            // BEGIN runs while _gate is held, so other threads wait until COMMIT or ROLLBACK. The
            // nested Exec and Put calls re-enter the lock.
            Exec("BEGIN");
            try
            {
                Exec("DELETE FROM layouts; DELETE FROM workspaces; DELETE FROM rules; DELETE FROM assign; DELETE FROM profiles;");
                // Exported ids are kept by Put's upsert, so assignment layout ids still match the
                // restored layouts; an id of 0 gets a fresh one.
                foreach (var l in b.Layouts) Put("layouts", l.Id, Json.To(l));
                foreach (var w in b.Workspaces) Put("workspaces", w.Id, Json.To(w));
                foreach (var r in b.Rules) Put("rules", r.Id, Json.To(r));
                foreach (var p in b.Profiles) Save(p);
                // Rows without exactly three parts, or whose layout id does not parse as a long,
                // are skipped silently.
                foreach (var a in b.Assignments) if (a.Length == 3 && long.TryParse(a[2], out var id)) Assign(a[0], a[1], id);
                // The cache is swapped as well, so Settings returns the imported values without
                // re-reading the database.
                if (b.Settings is { } s) { _settings = s; SetState("settings", Json.To(s)); }
                Exec("COMMIT");
            }
            catch { Exec("ROLLBACK"); throw; }
        }
        return b;
    }

    // MARK: - First run

    /// The starter workspaces, written the first time a copy is launched — against sample zone plans, so
    /// they work before the user has drawn a single zone of their own.
    private void Seed()
    {
        // Builds an item whose target is the given zone indexes within the workspace's layout.
        WorkspaceItem Item(string exe, string name, string args, int[] zones) =>
            new() { Exe = exe, Name = name, Args = args, Target = new() { Zones = [.. zones] } };

        var ids = new Dictionary<string, long>();
        // The ids map each template name to its new layout row. The workspaces below look names up
        // in it and throw KeyNotFoundException if a name is absent.
        foreach (var (name, make) in Templates.All)
        {
            var l = new ZoneLayout { Name = name, Zones = make() };
            Save(l);
            ids[name] = l.Id;
        }
        // The Documents path is passed in quotes as File Explorer's argument for the Writing
        // workspace.
        var docs = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

        Save(new Workspace
        {
            Name = "Coding", Template = true,
            Layouts = { [""] = ids["Main and stack"] },
            Items =
            [
                Item("Code.exe", "Visual Studio Code", "", [0]),
                Item("powershell.exe", "PowerShell", "", [1]),
                Item("msedge.exe", "Microsoft Edge", "", [2, 3]),
            ],
        });
        Save(new Workspace
        {
            Name = "Writing", Template = true,
            Layouts = { [""] = ids["Wide centre"] },
            Items =
            [
                Item("notepad.exe", "Notepad", "", [1]),
                Item("explorer.exe", "File Explorer", $"\"{docs}\"", [0]),
                Item("msedge.exe", "Microsoft Edge", "", [2]),
            ],
        });
        Save(new Workspace
        {
            Name = "Meeting", Template = true, MinimiseOthers = false,
            Layouts = { [""] = ids["Main and stack"] },
            Items =
            [
                Item("msedge.exe", "Microsoft Edge (the call)", "", [0]),
                Item("notepad.exe", "Notepad (notes)", "", [1, 2]),
                Item("calc.exe", "Calculator", "", [3]),
            ],
        });
        // Marked only after all layouts and workspaces are saved.
        SetState("seeded", "1");
    }
}
