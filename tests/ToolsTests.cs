using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PELMEDEX.LogViewer;
using Xunit;

// The viewer's tools over the sample log: decryption keys, the histogram, the context-attribute,
// dangling-object and profile reports, and the Options pages.
[Collection("viewer windows")]
public class ToolsTests
{
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    static string Sample(string name)
    {
        return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "samples", name);
    }

    static object Field(object o, string name)
    {
        return o.GetType().GetField(name, Any).GetValue(o);
    }

    // The first encrypted message of the sample under the key instance, read through the context.
    static LogMessage Encrypted(LogReaderContext context, string instance)
    {
        LogReader log = new LogReader(context);
        log.open_log(Sample("sample.ininlog"), new LogProperties());
        LogMessage msg = new LogMessage();
        ReaderControl rc = new ReaderControl();
        for (bool ok = log.seek_first(msg, rc); ok; ok = log.next(msg, rc))
        {
            if (msg.is_encrypted() && msg.crypto_key_id().instance() == instance)
                return msg;
            msg = new LogMessage();
        }
        throw new Exception("no message encrypted for " + instance);
    }

    // Answers the first open dialog of type T as a user would; message boxes it raises are
    // counted and closed.
    static Timer Answer<T>(Action<T> answer) where T : Form
    {
        Timer timer = new Timer();
        timer.Interval = 100;
        timer.Tick += delegate
        {
            foreach (Form f in Application.OpenForms)
            {
                if (f is T && f.Visible)
                {
                    timer.Stop();
                    answer((T)f);
                    return;
                }
            }
        };
        timer.Start();
        return timer;
    }

    internal static int s_messageBoxes;

    internal static Timer CloseMessageBoxes()
    {
        s_messageBoxes = 0;
        Timer timer = new Timer();
        timer.Interval = 100;
        timer.Tick += delegate
        {
            foreach (Form f in Application.OpenForms)
            {
                if (f.GetType().DeclaringType == typeof(MessageBox) && f.Visible)
                {
                    s_messageBoxes++;
                    f.Close();
                    return;
                }
            }
        };
        timer.Start();
        return timer;
    }

    static Control Find(Form f, string name)
    {
        return f.Controls.Find(name, true)[0];
    }

    static void Ok(Form f)
    {
        ((Button)Find(f, "buttonOk")).PerformClick();
    }

    [Fact]
    public void KeysDecryptTheSampleAndComeBackAfterARestart()
    {
        LogReaderContext context = new LogReaderContext();
        KeyManager keys = new KeyManager(context);
        LogMessage pii = Encrypted(context, "PII");
        LogMessage card = Encrypted(context, "9b29bdc4dfede96d");

        using (Answer<enter_passphrase_dialog>(d =>
        {
            Find(d, "textPassphrase").Text = "sample passphrase";
            ((CheckBox)Find(d, "checkPersist")).Checked = true;
            Ok(d);
        }))
            Assert.NotNull(keys.prompt_for_message_key(null, pii));
        Assert.True(pii.is_decrypted());

        // The private key dialog refuses corrupt key data and a missing password before it
        // takes the key with its password.
        bool refusedTwice = false;
        using (CloseMessageBoxes())
        using (Answer<private_key_dialog>(d =>
        {
            TextBox keyData = (TextBox)Find(d, "textKeyData");
            keyData.Text = "-----BEGIN ININ RSA PRIVATE KEY-----\n%%%\n-----END ININ RSA PRIVATE KEY-----";
            Find(d, "textPassword").Text = "sample password";
            Ok(d);
            keyData.Text = File.ReadAllText(Sample("sample_private_key.txt"));
            Find(d, "textPassword").Text = "";
            Ok(d);
            refusedTwice = d.Visible && s_messageBoxes == 2;
            Find(d, "textPassword").Text = "sample password";
            ((CheckBox)Find(d, "checkPersist")).Checked = true;
            Ok(d);
        }))
            Assert.NotNull(keys.prompt_for_message_key(null, card));
        Assert.True(refusedTwice);
        Assert.True(card.is_decrypted());

        Configuration cfg = new Configuration();
        keys.save_to_config(cfg);
        Assert.Equal(2, cfg.logWindowConfig.PersistedCryptoKeys.Count);

        // A restart: a new context and key manager loaded from the saved settings.
        LogReaderContext context2 = new LogReaderContext();
        KeyManager keys2 = new KeyManager(context2);
        keys2.load_from_config(cfg);
        CryptoKeyInfo piiInfo = keys2.keys.Find(k => k.cipherSuite == "AES256");
        CryptoKeyInfo cardInfo = keys2.keys.Find(k => k.cipherSuite == "RSA2048");
        Assert.True(keys2.is_persisted(piiInfo));
        Assert.True(Encrypted(context2, "PII").decrypt());

        // The private key was saved with its password protection, so it waits for the password.
        Assert.Equal(KeyManager.Keystate.NeedsPassword, keys2.query_keystate(cardInfo));
        Assert.False(Encrypted(context2, "9b29bdc4dfede96d").decrypt());
        Assert.True(keys2.change_key(null, cardInfo, "sample password"));
        Assert.True(Encrypted(context2, "9b29bdc4dfede96d").decrypt());

        // A wrong key is refused: it is cleared when it fails, and the user is asked again.
        keys2.change_key(null, piiInfo, "wrong passphrase");
        LogMessage again = Encrypted(context2, "PII");
        using (Answer<enter_passphrase_dialog>(d => d.Close()))
            Assert.Null(keys2.prompt_for_message_key(null, again));
        Assert.Equal(KeyManager.Keystate.NotSet, keys2.query_keystate(piiInfo));
        Assert.False(again.is_decrypted());
    }

    [Fact]
    public void AnEnteredKeyThatDecryptsNoneOfItsRecordsAppearsNotToWork()
    {
        FilterViewTests.WithSampleWindow((main, window) =>
        {
            List<CryptoKeyInfo> found = new List<CryptoKeyInfo>();
            window.discover_crypto_keys(found);
            CryptoKeyInfo pii = found.Find(k => k.keyId.instance() == "PII");
            foreach (string passphrase in new[] { "wrong passphrase", "sample passphrase" })
            {
                main.LogContext.set_crypto_key(pii.keyId, CryptoKey.crypto_key_from_string(pii.keyId, passphrase));
                bool appearsNotToWork = false;
                main.OnNewEncryptionPassphraseEntered(pii, ref appearsNotToWork);
                Assert.Equal(passphrase == "wrong passphrase", appearsNotToWork);
            }
        });
    }

    [Fact]
    public void CorruptPersistedKeysAreDroppedFromTheSettings()
    {
        Configuration cfg = new Configuration();
        cfg.logWindowConfig.PersistedCryptoKeys.Add("no separator", "<protected>AAAA</protected>");
        cfg.logWindowConfig.PersistedCryptoKeys.Add("Sample~@~One~@~AES256", "<protected>not base64!</protected>");
        cfg.logWindowConfig.PersistedCryptoKeys.Add("Sample~@~Two~@~AES256", "<other>AAAA</other>");
        KeyManager keys = new KeyManager(new LogReaderContext());
        using (CloseMessageBoxes())
            keys.load_from_config(cfg);
        Assert.Empty(cfg.logWindowConfig.PersistedCryptoKeys);
        Assert.Empty(keys.keys);
        Assert.Equal(2, s_messageBoxes);
    }

    [Fact]
    public void CryptoKeyInfoOrdersByCategoryInstanceAndCipher()
    {
        List<CryptoKeyInfo> infos = new List<CryptoKeyInfo> {
            new CryptoKeyInfo(new CryptoKeyId("b", "a"), "AES256"),
            new CryptoKeyInfo(new CryptoKeyId("a", "b"), "RSA2048"),
            new CryptoKeyInfo(new CryptoKeyId("a", "b"), "AES256"),
            new CryptoKeyInfo(new CryptoKeyId("a", "a"), "RSA2048") };
        infos.Sort();
        Assert.Equal(new[] { "a~@~a~@~RSA2048", "a~@~b~@~AES256", "a~@~b~@~RSA2048", "b~@~a~@~AES256" },
                     infos.ConvertAll(i => i.as_persistent_string()).ToArray());
        Assert.Equal(1, infos[0].CompareTo(null));
        // Two fields mean AES256; no separator means no key.
        Assert.Equal(0, CryptoKeyInfo.from_persistent_string("a~@~b").CompareTo(infos[1]));
        Assert.True(CryptoKeyInfo.from_persistent_string("ab").is_empty());
    }

    static T Run<T>(MDIMainForm main, LogWindow window, string handler, object sender) where T : Form
    {
        typeof(LogWindow).GetMethod(handler, Any).Invoke(window, new object[] { sender, EventArgs.Empty });
        return (T)Array.Find(main.MdiChildren, f => f is T);
    }

    // Tools > Analyze Distinct Context Attribute Values > Thread Name, as the submenu builds the item.
    static context_attrib_report_window ThreadNameReport(MDIMainForm main, LogWindow window)
    {
        ToolStripMenuItem threadName = new ToolStripMenuItem("Thread Name");
        threadName.Tag = "2";
        return Run<context_attrib_report_window>(main, window, "toolsAnaylzeContextAttribItems_Click", threadName);
    }

    static string[] Row(ListViewItem item)
    {
        List<string> cells = new List<string>();
        foreach (ListViewItem.ListViewSubItem sub in item.SubItems)
            cells.Add(sub.Text);
        return cells.ToArray();
    }

    [Fact]
    public void SmartTagAddedForAValueLabelsItAndMakesItHotTracked()
    {
        FilterViewTests.WithSampleWindow((main, window) =>
        {
            bool offered = false;
            using (Answer<smart_tag_dialog>(d =>
            {
                // The value comes as a new row for the user to label.
                DataGridViewRow row = ((DataGridView)Find(d, "dataGridView1")).Rows[0];
                offered = (string)row.Cells["ColName"].Value == "call-0001";
                row.Cells["ColValue"].Value = "Jane";
                Ok(d);
            }))
                window.add_smart_tag("call-0001");
            Assert.True(offered);
            Assert.Equal(new KeyValuePair<string, string>("call-0001", "Jane"), Assert.Single(window.m_smartTagDictionary));
            Assert.Matches(Assert.Single(window.m_smartTagPotentials), "Session opened for call-0001");
        });
    }

    [Fact]
    public void SmartTagTooltipShowsWhenHoveringLowInTheTaggedValue()
    {
        FilterViewTests.WithSampleWindow((main, window) =>
        {
            using (Answer<smart_tag_dialog>(d =>
            {
                ((DataGridView)Find(d, "dataGridView1")).Rows[0].Cells["ColValue"].Value = "Jane";
                Ok(d);
            }))
                window.add_smart_tag("call-0001");
            window.JumpToTimestamp("2026-12-01", "14:00:00.45", true, true);
            TextBox detail = (TextBox)Field(main, "textMessageDetail");
            NavigationTests.Until(() => detail.Text.Contains("Session opened for call-0001"));

            // Two thirds down the third character of the value, as the pointer would be.
            Point pt = detail.GetPositionFromCharIndex(detail.Text.IndexOf("call-0001") + 2);
            MouseEventArgs move = new MouseEventArgs(MouseButtons.None, 0, pt.X + 1, pt.Y + detail.Font.Height * 2 / 3, 0);
            typeof(Control).GetMethod("OnMouseMove", Any).Invoke(detail, new object[] { move });
            Assert.Equal("Jane", ((ToolTip)Field(detail, "m_toolTip")).GetToolTip(detail));
        });
    }

    // A new histogram of the window in 250 ms bars: notes/warnings/errors per bar, once all are in.
    static List<string> HistogramIn250MillisecondBars(MDIMainForm main, LogWindow window)
    {
        histogram_window histogram;
        using (Answer<histogram_settings>(d =>
        {
            Find(d, "textHorzAmount").Text = "250";
            ((ComboBox)Find(d, "comboHorzUnits")).SelectedIndex = 0;
            ((TrackBar)Find(d, "trackBarDataGranularity")).Value = 0;
            Ok(d);
        }))
            histogram = Run<histogram_window>(main, window, "histogramNewWindow", null);
        IList buckets = (IList)Field(histogram, "m_virtualBuckets");
        NavigationTests.Until(() => buckets.Count > 0 && (bool)Field(buckets[buckets.Count - 1], "finalized"));
        List<string> counts = new List<string>();
        foreach (object b in buckets)
            counts.Add(string.Format("{0}/{1}/{2}", Field(b, "numNotes"), Field(b, "numWarnings"), Field(b, "numErrors")));
        return counts;
    }

    [Fact]
    public void HistogramCountsTheSampleIn250MillisecondBars()
    {
        // The log's 17 messages from 09:00:00.1 to .9.
        FilterViewTests.WithSampleWindow((main, window) =>
            Assert.Equal(new[] { "2/0/0", "4/1/0", "5/1/1", "2/0/1" }, HistogramIn250MillisecondBars(main, window).GetRange(0, 4).ToArray()));
    }

    [Fact]
    public void HistogramLastBarKeepsItsCountsWhenTheLastRecordSitsOnTheRangesEnd()
    {
        string[] log =
        {
            "ININLOG 1",
            "H|2026-12-01T14:00:00.000000000Z|0|TZOFFSET|300",
            "H|2026-12-01T14:00:00.000000000Z|0|UUID|6f1c2a7e-3b4d-4e8f-9a10-5c2d7e8f9a02",
            "M|2026-12-01T14:00:00.000000000Z|0|note|0x1|0|60|0|0|a.cpp|1|f|-|-|first",
            "M|2026-12-01T14:00:00.800000000Z|0|error|0x1|0|20|0|0|a.cpp|2|f|-|-|in the last bar",
            "M|2026-12-01T14:00:00.900000000Z|0|note|0x1|0|60|0|0|a.cpp|3|f|-|-|in the last bar",
            "M|2026-12-01T14:00:01.000000000Z|0|note|0x1|0|60|0|0|a.cpp|4|f|-|-|on the end",
        };
        using (NavigationTests.Viewer v = new NavigationTests.Viewer(dir => File.WriteAllLines(Path.Combine(dir, "end.ininlog"), log), "end.ininlog"))
            Assert.Equal(new[] { "1/0/0", "0/0/0", "0/0/0", "2/0/1" }, HistogramIn250MillisecondBars(v.Main, v.Window).ToArray());
    }

    [Fact]
    public void ContextAttributeReportGivesFirstLastAndCountPerValue()
    {
        FilterViewTests.WithSampleWindow((main, window) =>
        {
            context_attrib_report_window report = ThreadNameReport(main, window);
            NavigationTests.Until(() => ((ToolStripStatusLabel)Field(report, "toolStripStatusLabel")).Text == "Done.");

            ListView list = (ListView)Field(report, "listView1");
            Assert.Equal(new[] { "Main", "09:00:00.1000000_0000", "09:00:00.9000000_0000", "8", "1", "1" }, Row(list.Items["Main"]));
            Assert.Equal(new[] { "NetIO", "09:00:00.5000000_0000", "09:00:00.7500000_0000", "7", "0", "1" }, Row(list.Items["NetIO"]));
        });
    }

    [Fact]
    public void DanglingObjectsPairConstructionAndDestructionByThisPointer()
    {
        FilterViewTests.WithSampleWindow((main, window) =>
        {
            DanglingObjectWindow report = Run<DanglingObjectWindow>(main, window, "toolsAnaylzeDanglingObjects_Click", null);
            NavigationTests.Until(() => ((Label)Field(report, "labelAnalyzing")).Text == "Analysis Complete.");

            // The listener (0x7f3a1c00) is never destroyed; the connection (0x7f3a2e40) is paired
            // and hidden while paired objects are not shown.
            ListViewItem dangling = Assert.Single(((ListView)Field(report, "listView1")).Items.Cast<ListViewItem>());
            Assert.Equal(new[] { "2134514688", "09:00:00.2500000_0000", "", "" }, Row(dangling));
            ListViewItem paired = Assert.Single((List<ListViewItem>)Field(report, "m_invisibleItems"));
            Assert.Equal(new[] { "2134519360", "09:00:00.5500000_0000", "09:00:00.7000000_0000", "" }, Row(paired));
        });
    }

    [Fact]
    public void ProfileGivesTheDurationOfEachFunctionScope()
    {
        FilterViewTests.WithSampleWindow((main, window) =>
        {
            ProfileWindow report = Run<ProfileWindow>(main, window, "toolsProfile_Click", null);
            NavigationTests.Until(() => ((Label)Field(report, "labelAnalyzing")).Text == "Analysis Complete.");

            ListView list = (ListView)Field(report, "listView1");
            Assert.Equal(2, list.Items.Count);
            foreach (ListViewItem item in list.Items)
            {
                string[] row = Row(item);
                Assert.Equal("1", row[1]);
                Assert.Equal(row[0] == "NetIO::run" ? "250.000 ms" : "150.000 ms", row[2]);
            }
        });
    }

    [Fact]
    public void LogWindowKeepsItsMergedMenusAfterAProfileWindowHasOpened()
    {
        FilterViewTests.WithSampleWindow((main, window) =>
        {
            ProfileWindow report = Run<ProfileWindow>(main, window, "toolsProfile_Click", null);
            NavigationTests.Until(() => main.ActiveMdiChild == report);
            window.Activate();
            NavigationTests.Until(() => main.ActiveMdiChild == window);
            Assert.Contains(((MenuStrip)Field(main, "menuStrip")).Items.Cast<ToolStripItem>(), item => item.Text == "F&ilter");
        });
    }

    [Fact]
    public void ClosingTheLogWindowLeavesTheOpenReportsButtonsAloneOnTheToolbar()
    {
        FilterViewTests.WithSampleWindow((main, window) =>
        {
            context_attrib_report_window report = ThreadNameReport(main, window);
            window.Activate();
            NavigationTests.Until(() => ((ToolStripItem)Field(window, "refreshLogToolStripButton")).Owner == main.toolStrip);
            window.Close();
            // The main form's own 4 items and the report's 3.
            NavigationTests.Until(() => main.toolStrip.Items.Count == 7 && ((ToolStripItem)Field(report, "jumpFirstToolStripButton")).Owner == main.toolStrip);
        });
    }

    [Fact]
    public void OptionsPagesLoadAndSaveTheSettings()
    {
        Configuration cfg = new Configuration();
        cfg.logWindowConfig.TimeColorInterval = 90000;
        cfg.logWindowConfig.TimeColorResolution = (int)ColoringResolution.Second;
        cfg.logWindowConfig.AutoRefreshInterval = 7;
        cfg.mainConfig.MRUSize = 9;
        cfg.logWindowConfig.HistogramDefaultIsTime = true;
        cfg.logWindowConfig.HistogramDefaultTime = 2 * 3600 * 1000UL;
        cfg.logWindowConfig.HistogramDefaultTimeUnits = (int)ColoringResolution.Hour;
        cfg.perforceConfig.UsePerforce = false;
        cfg.perforceConfig.UsePerforceWeb = true;
        cfg.perforceConfig.default_WEB = "http://localhost:8080/";
        cfg.perforceConfig.legacySearchPaths.AddRange(new[] { "/srv/a", "/srv/b" });

        Configuration saved = new Configuration();
        using (OptionsDialog dlg = new OptionsDialog())
        {
            dlg.LoadConfig(cfg);
            dlg.SaveConfig(saved);
        }
        Assert.Equal(90000UL, saved.logWindowConfig.TimeColorInterval);
        Assert.Equal((int)ColoringResolution.Second, saved.logWindowConfig.TimeColorResolution);
        Assert.Equal(7, saved.logWindowConfig.AutoRefreshInterval);
        Assert.Equal(9, saved.mainConfig.MRUSize);
        Assert.True(saved.logWindowConfig.HistogramDefaultIsTime);
        Assert.Equal(2 * 3600 * 1000UL, saved.logWindowConfig.HistogramDefaultTime);
        Assert.Equal((int)ColoringResolution.Hour, saved.logWindowConfig.HistogramDefaultTimeUnits);
        Assert.True(saved.perforceConfig.UsePerforceWeb && !saved.perforceConfig.UsePerforce);
        Assert.Equal("http://localhost:8080/", saved.perforceConfig.default_WEB);
        Assert.Equal(new[] { "/srv/a", "/srv/b" }, saved.perforceConfig.legacySearchPaths.ToArray());
    }
}
