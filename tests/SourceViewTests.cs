using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PELMEDEX.LogViewer;
using Xunit;

// The source view (source_view.LoadNewFile): a message's source file from the local path, the
// legacy search paths, the revision cache under trace_path, or the depot through p4.exe (the
// stand-in in stubs/p4, serving a depot folder the test makes).
[Collection("viewer windows")]
public class SourceViewTests : IDisposable
{
    readonly string dir = Path.Combine(Path.GetTempPath(), "sv" + Guid.NewGuid().ToString("N"));
    readonly string id = "sv" + Guid.NewGuid().ToString("N");
    readonly SharedPerforceSettings oldSettings = source_view.s_PerforceSettings.ThreadSafeClone();
    readonly string oldPath = Environment.GetEnvironmentVariable("PATH");

    string CacheDir
    {
        get { return Path.Combine(Path.Combine(Path.Combine(norsavio_interop.trace_path, "PelmedexTraceViewerPerforceFileCache"), "depot"), id); }
    }

    public SourceViewTests()
    {
        Directory.CreateDirectory(Path.Combine(dir, "depot/" + id));
        // source_view runs "p4.exe" by name; it is built beside the tests.
        Environment.SetEnvironmentVariable("PATH", AppDomain.CurrentDomain.BaseDirectory + Path.PathSeparator + oldPath);
        lock (source_view.s_PerforceSettings)
        {
            source_view.s_PerforceSettings.s_Perforce_UsePerforce = true;
            source_view.s_PerforceSettings.s_Perforce_Default_P4PORT = dir;
            source_view.s_PerforceSettings.s_Perforce_Default_P4USER = "tester";
            source_view.s_PerforceSettings.s_Perforce_Default_P4CLIENT = string.Empty;
        }
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("PATH", oldPath);
        lock (source_view.s_PerforceSettings)
        {
            source_view.s_PerforceSettings.s_Perforce_UsePerforce = oldSettings.s_Perforce_UsePerforce;
            source_view.s_PerforceSettings.s_Perforce_Default_P4PORT = oldSettings.s_Perforce_Default_P4PORT;
            source_view.s_PerforceSettings.s_Perforce_Default_P4USER = oldSettings.s_Perforce_Default_P4USER;
            source_view.s_PerforceSettings.s_Perforce_Default_P4CLIENT = oldSettings.s_Perforce_Default_P4CLIENT;
        }
        Directory.Delete(dir, true);
        if (Directory.Exists(CacheDir))
            Directory.Delete(CacheDir, true);
    }

    // Loads a file id into a shown source view and returns the text it ends up showing.
    static string Load(source_view view, string fileId)
    {
        TextBox text = view.Controls.OfType<TextBox>().Single();
        text.Text = string.Empty;
        view.LoadNewFile(fileId, 1);
        DateTime until = DateTime.Now.AddSeconds(30);
        while (text.Text == string.Empty && DateTime.Now < until)
            Application.DoEvents();
        return text.Text;
    }

    static void WithSourceView(Action<source_view> action)
    {
        using (Form form = new Form())
        {
            source_view view = new source_view();
            form.Controls.Add(view);
            form.Show();
            action(view);
        }
    }

    [Fact]
    public void ADepotRevisionIsFetchedWithP4IntoTheCacheWithLineNumbers()
    {
        File.WriteAllText(Path.Combine(dir, "depot/" + id + "/a.cpp#2"), "old\n");
        File.WriteAllText(Path.Combine(dir, "depot/" + id + "/a.cpp#3"), "one\ntwo\n");

        WithSourceView(view => Assert.Equal("1:one\r\n2:two\r\n3:", Load(view, "$Id: //depot/" + id + "/a.cpp#3 $")));

        // The plain copy and the numbered copy, named by revision before the extension.
        Assert.Equal("one\ntwo\n", File.ReadAllText(Path.Combine(CacheDir, "a.rev3.cpp")));
        Assert.True(File.Exists(Path.Combine(CacheDir, "a.rev3.num.cpp")));
    }

    [Fact]
    public void TheCacheIsUsedBeforeTheDepot()
    {
        // The depot has no such file, so only the cached copy can be shown.
        Directory.CreateDirectory(CacheDir);
        File.WriteAllText(Path.Combine(CacheDir, "b.rev5.num.h"), "1:cached");

        WithSourceView(view => Assert.Equal("1:cached", Load(view, "//depot/" + id + "/b.h#5")));
    }

    [Fact]
    public void TheLocalPathComesBeforeTheLegacySearchPathsWithoutTheDrive()
    {
        string local = Path.Combine(dir, "src/c.cpp");
        string legacy = Path.Combine(dir, "legacy");
        Directory.CreateDirectory(Path.GetDirectoryName(local));
        File.WriteAllText(local, "local");
        Directory.CreateDirectory(Path.GetDirectoryName(legacy + local));
        File.WriteAllText(legacy + local, "legacy");

        string settings = Path.Combine(Helpers.get_preferences_path(), "pelmedex_traceviewer_settings.xml");
        byte[] kept = File.Exists(settings) ? File.ReadAllBytes(settings) : null;
        MDIMainForm main = new MDIMainForm(new string[0]);
        try
        {
            main.Show();
            main.m_config.perforceConfig.legacySearchPaths = new List<string> { legacy };
            WithSourceView(view =>
            {
                Assert.Equal("local", Load(view, local));
                // "C:" is not a path here: the name is found under the search path without it.
                Assert.Equal("legacy", Load(view, "C:" + local));
            });
        }
        finally
        {
            main.Close();
            if (kept != null)
                File.WriteAllBytes(settings, kept);
            else if (File.Exists(settings))
                File.Delete(settings);
        }
    }
}
