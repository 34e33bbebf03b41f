/*
 * Drives the trace configuration program end to end through its real MainForm on a live message
 * loop. Each test gets a fresh registry folder from the constructor, seeds topics with Seed or the
 * command line, clicks menu and context items, and reads the result back with Stored and Level.
 * Modal dialogs are answered from a timer started by Answering, which fires inside the modal loop
 * that a click opens. Every click that opens a dialog must therefore be wrapped in Answering, or
 * the test blocks. File dialogs are filled through FileName, and Dispose restores the environment
 * variable and removes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using PELMEDEX.TraceConfig;
using Xunit;

// TraceConfig's jobs through its MainForm, driven by its menus and command line, and the topic
// registry (TopicMgr) it keeps under PELMEDEX_TRACE_ROOT, which each test points at a new folder.
[Collection("PELMEDEX_TRACE_ROOT")]
public class TraceConfigTests : IDisposable
{
    /// <summary>
    /// Five topics in three subsystems; CallManager/Timers is the only one whose level differs from
    /// its initialLevel and the only one with an owner, which the reset and round-trip tests depend
    /// on. Database/Queries at 61 differs from the 60 fallback, so an assertion of 61 shows an
    /// imported value rather than a reset.
    /// </summary>
    const string Sample =
        "<PELMEDEXTraceTopics>\n" +
        " <Topic subsystem=\"SIPEngine\" name=\"Calls\" level=\"60\" initialLevel=\"60\"/>\n" +
        " <Topic subsystem=\"SIPEngine\" name=\"Registration\" level=\"40\" initialLevel=\"40\"/>\n" +
        " <Topic subsystem=\"CallManager\" name=\"CallState\" level=\"60\" initialLevel=\"60\"/>\n" +
        " <Topic subsystem=\"CallManager\" name=\"Timers\" level=\"80\" initialLevel=\"0\" owner=\"ops\"/>\n" +
        " <Topic subsystem=\"Database\" name=\"Queries\" level=\"61\" initialLevel=\"61\"/>\n" +
        "</PELMEDEXTraceTopics>\n";

    /// <summary>
    /// A Guid in "N" form gives each test instance its own folder, since xUnit builds a new
    /// instance for every test.
    /// </summary>
    readonly string root = Path.Combine(Path.GetTempPath(), "tc-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Captured before the constructor overwrites the variable, so Dispose can put back whatever
    /// the process had, including null.
    /// </summary>
    readonly string oldRoot = Environment.GetEnvironmentVariable("PELMEDEX_TRACE_ROOT");

    public TraceConfigTests()
    {
        Directory.CreateDirectory(root);
        // The folder exists before the variable points at it; the Collection attribute keeps these
        // tests from running in parallel, because they all share this one process-wide variable.
        Environment.SetEnvironmentVariable("PELMEDEX_TRACE_ROOT", root);
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("PELMEDEX_TRACE_ROOT", oldRoot);
        // Recursive delete because the tests leave sample, export and key files in the folder.
        Directory.Delete(root, true);
    }

    static void Seed(string xml)
    {
        // Stored reads through another new TopicMgr, so the tests count on this assignment
        // followed by persist_topics to reach the stored registry rather than one instance's
        // memory.
        new TopicMgr().topics_from_xml = xml;
        norsavio_interop.persist_topics();
    }

    // The stored registry as read by a new TopicMgr: "subsystem/name" -> the Topic element.
    static Dictionary<string, XmlElement> Stored()
    {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(new TopicMgr().topics_as_xml);
        // Keyed by "subsystem/name", e.g. "CallManager/Timers"; ToDictionary throws on a duplicate
        // key, so a registry holding the same topic twice fails the test here.
        return doc.DocumentElement.ChildNodes.OfType<XmlElement>()
            .ToDictionary(t => t.GetAttribute("subsystem") + "/" + t.GetAttribute("name"));
    }

    static string Level(string topic)
    {
        // Indexing throws KeyNotFoundException when the topic is absent, which also fails the
        // test.
        return Stored()[topic].GetAttribute("level");
    }

    string WriteFile(string name, string text)
    {
        string path = Path.Combine(root, name);
        File.WriteAllText(path, text);
        return path;
    }

    // Shows the form as the program starts it; the posted startup load runs in DoEvents.
    static MainForm Open(params string[] args)
    {
        MainForm form = new MainForm();
        form.set_args(args);
        form.Show();
        // Up to five passes let the posted startup work run; the loop stops early once the form is
        // disposed, as a "-quiet" run does.
        for (int i = 0; i < 5 && !form.IsDisposed; i++)
            Application.DoEvents();
        return form;
    }

    static ListView List(MainForm form)
    {
        // Single throws unless the form holds exactly one ListView.
        return form.Controls.OfType<ListView>().Single();
    }

    static string[] Rows(MainForm form)
    {
        return List(form).Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
    }

    static void Select(MainForm form, string row)
    {
        // Clears every other selection, so the following menu or context action acts on that
        // subsystem alone.
        foreach (ListViewItem item in List(form).Items)
            item.Selected = item.Text == row;
    }

    static ToolStripItem Menu(MainForm form, string menu, string item)
    {
        // Texts include the & mnemonic markers, e.g. "&File"; Single makes a missing or ambiguous
        // item fail the test instead of clicking the wrong one.
        ToolStripMenuItem top = form.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(m => m.Text == menu);
        return top.DropDownItems.OfType<ToolStripItem>().Single(m => m.Text == item);
    }

    static ToolStripItem ContextItem(MainForm form, string item)
    {
        return form.ContextMenuStrip.Items.OfType<ToolStripItem>().Single(m => m.Text == item);
    }

    // Runs open and answers each modal dialog it shows as a user would: fill (when given) fills the
    // dialog in and the button with that text is clicked. Returns the titles of the dialogs answered;
    // a dialog without that button is closed after a few seconds and listed as "unanswered".
    static List<string> Answering(Action open, string button, Action<Form> fill = null)
    {
        List<string> titles = new List<string>();
        int ticks = 0;
        // A WinForms Timer ticks on the UI thread, so its ticks are dispatched by the modal loop
        // that open enters; at 50 ms, 100 idle ticks come to about five seconds.
        Timer timer = new Timer { Interval = 50 };
        timer.Tick += delegate
        {
            // Handles only the first modal form per tick and then returns, so stacked dialogs are
            // answered one per tick; ticks counts idle ticks over the whole call and is never
            // reset, so every dialog shares one grace period.
            foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
            {
                Button b = f.Controls.OfType<Button>().FirstOrDefault(c => c.Text == button);
                if (b != null)
                {
                    titles.Add(f.Text);
                    if (fill != null) fill(f);
                    // fill runs before the click so the dialog closes with the filled-in values.
                    b.PerformClick();
                }
                else if (++ticks > 100)
                {
                    titles.Add("unanswered: " + f.Text);
                    f.Close();
                }
                return;
            }
        };
        timer.Start();
        // Stopping in finally keeps the timer from answering a later test's dialogs when open
        // throws.
        try { open(); } finally { timer.Stop(); }
        return titles;
    }

    // Opens the user's own folder first, from the dialog's places bar: Mono's dialog refuses any name
    // while the folder it shows doesn't exist, as a missing Desktop or last-used folder.
    static Action<Form> FileName(string path)
    {
        return f =>
        {
            // Searches one level of nesting for the places-bar button; OnClick is protected, so it
            // is invoked by reflection to raise the same Click a press would.
            Control personal = f.Controls.Cast<Control>().SelectMany(c => c.Controls.Cast<Control>()).Single(b => b.Text == "Personal");
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(personal, new object[] { EventArgs.Empty });
            // The first editable combo is taken as the file-name box; the path given is absolute.
            f.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
        };
    }

    [Fact]
    public void CommandLineImportQuietListsMissingFilesStoresTheRestAndCloses()
    {
        string file = WriteFile("sample.inintopic", Sample);
        MainForm form = null;
        // Two file arguments after "-quiet": the existing one is imported, and the missing one is
        // reported in the single box answered OK.
        List<string> boxes = Answering(() => form = Open("-quiet", file, Path.Combine(root, "missing.inintopic")), "OK");

        Assert.Equal(new[] { "PELMEDEX Trace Config" }, boxes);
        Assert.True(form.IsDisposed);
        Assert.Equal("61", Level("Database/Queries"));
        // All five topics of Sample arrive; the missing file adds nothing.
        Assert.Equal(5, Stored().Count);
    }

    [Fact]
    public void ListShowsSubsystemsAndFiltersAnywhereOrBySubsystemSlashTopic()
    {
        Seed(Sample);
        MainForm form = Open();
        try
        {
            // Rows are subsystem names in alphabetical order, one per subsystem rather than per
            // topic.
            Assert.Equal(new[] { "CallManager", "Database", "SIPEngine" }, Rows(form));
            // Without a slash the text matches case-insensitively anywhere: "QUERIES" finds only
            // the Queries topic, so only Database stays.
            form.load_topics("QUERIES");
            Assert.Equal(new[] { "Database" }, Rows(form));
            // With a slash the left part matches the subsystem: "sip/" keeps SIPEngine.
            form.load_topics("sip/");
            Assert.Equal(new[] { "SIPEngine" }, Rows(form));
            // "/call" matches topic names: CallState under CallManager and Calls under SIPEngine.
            form.load_topics("/call");
            Assert.Equal(new[] { "CallManager", "SIPEngine" }, Rows(form));
            // Spaces around both parts are ignored, leaving "call" and "tim", which only
            // CallManager/Timers matches.
            form.load_topics(" call / TIM ");
            Assert.Equal(new[] { "CallManager" }, Rows(form));
            // Both parts must match the same topic, and SIPEngine has no Timers topic, so nothing
            // is listed.
            form.load_topics("sip/timers");
            Assert.Empty(Rows(form));
        }
        finally { form.Close(); }
    }

    [Fact]
    public void ContextMenuLevelIsStoredForEveryTopicOfTheSelectedSubsystem()
    {
        Seed(Sample);
        MainForm form = Open();
        try
        {
            Select(form, "SIPEngine");
            // Two levels in a row: only the last, 91 for ultra-verbose, must stick, and it reaches
            // every topic of the subsystem.
            ContextItem(form, "&2) Set Trace Level Error").PerformClick();
            ContextItem(form, "Set Trace Level Ultra-verbose").PerformClick();
        }
        finally { form.Close(); }

        Assert.Equal("91", Level("SIPEngine/Calls"));
        Assert.Equal("91", Level("SIPEngine/Registration"));
        // CallManager was not selected, so its topics keep their seeded levels.
        Assert.Equal("60", Level("CallManager/CallState"));
    }

    [Fact]
    public void ResetSelectedThenAllGoesBackToInitialLevelOr60()
    {
        // Drops the 60 and 80 levels to 5; initialLevel has a capital L, so its values are
        // untouched, and Timers keeps initialLevel 0.
        Seed(Sample.Replace("level=\"60\"", "level=\"5\"").Replace("level=\"80\"", "level=\"5\""));
        MainForm form = Open();
        try
        {
            Select(form, "CallManager");
            Assert.Equal(new[] { "PELMEDEX Trace Config" },
                Answering(() => ContextItem(form, "Reset to &Default Level").PerformClick(), "Yes"));
            // Timers has initialLevel 0 and is reset to 60, while CallState returns to its own
            // initialLevel of 60.
            Assert.Equal("60", Level("CallManager/Timers"));
            Assert.Equal("60", Level("CallManager/CallState"));
            // SIPEngine was not selected, so it stays at 5 until Reset All.
            Assert.Equal("5", Level("SIPEngine/Calls"));

            Answering(() => Menu(form, "&File", "&Reset All to Default Level").PerformClick(), "Yes");
            Assert.Equal("60", Level("SIPEngine/Calls"));
        }
        finally { form.Close(); }
    }

    [Fact]
    public void ImportTranslatesTheOldFormatAndKeepsEachTopicsInitialLevel()
    {
        Seed(Sample);
        // Old format: each topic is one text node "subsystem/name" carrying only a level.
        string old = WriteFile("old.trConfig",
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" +
            "<I3TraceLib_TopicConfiguration>\n" +
            " <Topic level=\"81\">SIPEngine/Calls</Topic>\n" +
            " <Topic level=\"150\">Reporting/Exports</Topic>\n" +
            " <Topic level=\"30\">no separator</Topic>\n" +
            "</I3TraceLib_TopicConfiguration>\n");
        MainForm form = Open();
        try
        {
            // Only the open dialog appears; no box follows for the entry without a separator or
            // for the out-of-range level.
            Assert.Equal(new[] { "Import Topic Settings" },
                Answering(() => Menu(form, "&File", "&Import Topic Configuration...").PerformClick(), "Open", FileName(old)));
            // The new subsystem from the file is listed without reopening the form.
            Assert.Contains("Reporting", Rows(form));
        }
        finally { form.Close(); }

        Dictionary<string, XmlElement> topics = Stored();
        Assert.Equal("81", topics["SIPEngine/Calls"].GetAttribute("level"));
        // An existing topic keeps its initialLevel; only its level is replaced.
        Assert.Equal("60", topics["SIPEngine/Calls"].GetAttribute("initialLevel"));
        // The level 150 from the file is stored as 100.
        Assert.Equal("100", topics["Reporting/Exports"].GetAttribute("level"));
        // Five seeded topics plus Reporting/Exports; "no separator" has no slash and is not
        // imported.
        Assert.Equal(6, topics.Count);
    }

    [Fact]
    public void ExportAllAndSelectedThenImportRoundTrips()
    {
        Seed(Sample);
        string all = Path.Combine(root, "all.inintopic");
        string selected = Path.Combine(root, "selected.inintopic");
        MainForm form = Open();
        try
        {
            // With nothing selected yet, export all writes every topic; the second export runs
            // after Database is selected and holds its only topic.
            Answering(() => Menu(form, "&File", "&Export All Topic Configurations...").PerformClick(), "Save", FileName(all));
            Select(form, "Database");
            Answering(() => Menu(form, "&File", "Export &Selected Topic Configuration...").PerformClick(), "Save", FileName(selected));
        }
        finally { form.Close(); }

        XmlDocument doc = new XmlDocument();
        doc.Load(selected);
        Assert.Equal(new[] { "Queries" }, doc.DocumentElement.ChildNodes.OfType<XmlElement>().Select(t => t.GetAttribute("name")));

        // Changes Timers' level and owner, so the quiet import of the earlier export can be seen
        // to put both back.
        Seed(Sample.Replace("level=\"80\"", "level=\"1\"").Replace("owner=\"ops\"", "owner=\"dev\""));
        form = Open("-quiet", all);
        Assert.True(form.IsDisposed);
        Assert.Equal("80", Level("CallManager/Timers"));
        Assert.Equal("ops", Stored()["CallManager/Timers"].GetAttribute("owner"));

        // An attribute value holding an ampersand is exported as well-formed XML.
        Seed(Sample.Replace("owner=\"ops\"", "owner=\"ops &amp; qa\""));
        // The seed's &amp; is an entity, so the stored owner is "ops & qa", and the export must
        // escape it again for doc.Load to parse the file.
        form = Open();
        string ampersand = Path.Combine(root, "ampersand.inintopic");
        try { Answering(() => Menu(form, "&File", "&Export All Topic Configurations...").PerformClick(), "Save", FileName(ampersand)); }
        finally { form.Close(); }
        doc.Load(ampersand);
        Assert.Equal("ops & qa", ((XmlElement)doc.SelectSingleNode("//*[@owner]")).GetAttribute("owner"));
    }

    [Fact]
    public void ObfuscationFromTheToolsMenuWritesAKeyAndStoresTheSetting()
    {
        // Prepends a "[System]/[System Topic]" entry, which is where the setting is asserted to be
        // stored.
        Seed(Sample.Replace("<PELMEDEXTraceTopics>\n", "<PELMEDEXTraceTopics>\n <Topic subsystem=\"[System]\" name=\"[System Topic]\" level=\"0\" initialLevel=\"0\"/>\n"));
        MainForm form = Open();
        try
        {
            Answering(() => Menu(form, "&Tools", "Personal Data &Obfuscation...").PerformClick(), "Yes");
            // After the confirmation, the key file is in the trace root and the system topic's
            // attribute reads "yes".
            string key = File.ReadAllText(Path.Combine(root, "pelmedex_pii_obfuscation.key"));
            Assert.Equal("yes", Stored()["[System]/[System Topic]"].GetAttribute("piiObfuscationEnabled"));
            Answering(() => Menu(form, "&Tools", "New Obfuscation &Key...").PerformClick(), "Yes");
            // Comparing with the first read shows the new key replaced the file's content.
            Assert.NotEqual(key, File.ReadAllText(Path.Combine(root, "pelmedex_pii_obfuscation.key")));
        }
        finally { form.Close(); }
    }

    [Fact]
    public void SetTraceRootForTheUserIsWhatTracePathReads()
    {
        // Created first so the dialog gets an existing folder; FullName is what trace_path is
        // compared with.
        string newRoot = Directory.CreateDirectory(Path.Combine(root, "new root")).FullName;
        MainForm form = Open();
        try
        {
            Assert.Equal(new[] { "PELMEDEX Tracing Configuration" },
                Answering(() => Menu(form, "&Tools", "Set Trace &Root Path...").PerformClick(), "&OK", f =>
                {
                    // Chooses the per-user scope; Single fails the test if the dialog offers no
                    // such choice.
                    f.Controls.OfType<RadioButton>().Single(r => r.Text.Contains("current &user")).Checked = true;
                    f.Controls.OfType<TextBox>().Single().Text = newRoot;
                }));
        }
        finally { form.Close(); }

        // trace_path reports the folder set for the user, and setting it writes no file into that
        // folder.
        Assert.Equal(newRoot, norsavio_interop.trace_path);
        Assert.Empty(Directory.GetFiles(newRoot));
    }

    [Fact]
    public void AboutShowsAndExitCloses()
    {
        MainForm form = Open();
        Assert.Equal(new[] { "About PELMEDEX Tracing Configuration" },
            Answering(() => Menu(form, "&Help", "&About...").PerformClick(), "&OK"));
        // Exit is not wrapped in Answering, so any dialog it showed would block the test.
        Menu(form, "&File", "E&xit").PerformClick();
        Assert.True(form.IsDisposed);
    }
}
