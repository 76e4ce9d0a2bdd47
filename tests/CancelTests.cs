/*
 * Drives the Cancel form the way a user would and checks what it shows and writes. CancelWindow
 * builds a fresh ePRO folder with settings and saved protocols, shows the form, and deletes both
 * on Dispose, so each test owns them inside a using block. Every button press and helper call runs
 * through Boxes.Closed, whose timer closes and records the message boxes that would otherwise
 * block the test. Parallel runs are off because all tests share the one ePRO folder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Pro.Tests
{
    public static class Boxes
    {
        // Runs the action; every message box it opens is closed and returned as "caption|text".
        public static List<string> Closed(Action action, Form keep = null)
        {
            var messages = new List<string>();
            // The form's Text is the caption, and the message text comes from a non-public field
            // read by reflection, so a box with an empty caption is recorded starting with a bare
            // bar.
            var field = typeof(MessageBox).Assembly.GetType("System.Windows.Forms.MessageBox+MessageBoxForm")
                .GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            // A Forms timer ticks only while a message loop runs, and a modal box runs one, so the
            // box gets closed and action can return.
            using (var timer = new System.Windows.Forms.Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    // Every open form except keep is closed, so the form under test must be passed
                    // as keep; ToList copies the list before Close changes it.
                    foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f != keep).ToList())
                    {
                        messages.Add(box.Text + "|" + field.GetValue(box));
                        box.Close();
                    }
                };
                timer.Start();
                action();
                Application.DoEvents();
            }
            return messages;
        }
    }

    // The Cancel window as the program starts it, over an ePRO folder made beside the test host
    // (Application.StartupPath) and removed afterwards.
    public sealed class CancelWindow : IDisposable
    {
        public static readonly string EPro = Path.Combine(Application.StartupPath, "ePRO");
        /// <summary>
        /// FillFromSettings turns Number 4 into 0000000005; one test strips Code to make the export
        /// fail.
        /// </summary>
        public const string Settings = "<ServicesExecutor><Number>4</Number><Names>МБАЛ Тест</Names><Bulstat>121212121</Bulstat>"
            + "<Code>2201</Code><PreliminaryAdmissionDays>7</PreliminaryAdmissionDays></ServicesExecutor>";
        public readonly Cancel Form = new Cancel();
        public readonly List<string> Messages = new List<string>();

        /// <summary>
        /// The empty Deleted block has eight slots that the export fills in order; see the cancel
        /// test.
        /// </summary>
        public static string Protocol(string number)
        {
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><Protocol><Statement><Number>" + number + "</Number></Statement>"
                + "<Insured><EGN>7501020018</EGN></Insured><PROStay><Days>3</Days></PROStay><Deleted><DeletedNumber/><Day/>"
                + "<Month/><Year/><Bulstat/><Code/><ReasonForDelete/><ReasonForDeleteCode/></Deleted></Protocol>";
        }

        // Saved files are written in order, so the last one is the newest.
        public CancelWindow(string settings, params string[] saved)
        {
            if (Directory.Exists(EPro)) Directory.Delete(EPro, true);
            Directory.CreateDirectory(EPro);
            File.WriteAllText(Path.Combine(EPro, "settings.xml"), settings);
            // The Saved folder is made only when files are given, so the empty case runs without
            // it.
            if (saved.Length > 0) Directory.CreateDirectory(Path.Combine(EPro, "Saved"));
            for (var i = 0; i < saved.Length; i++)
            {
                File.WriteAllText(Path.Combine(EPro, "Saved", saved[i]), Protocol("00000000" + (11 + i)));
                // The pause keeps the files' times apart, so newest-first order matches write
                // order; i = 1 gets 0000000012.
                Thread.Sleep(30);
            }
            // DoEvents runs pending window messages so the list is ready before tests read it.
            Form.Show();
            Application.DoEvents();
        }

        /// <summary>
        /// Finds a control at any depth and takes the first match; a wrong name throws rather than
        /// giving null.
        /// </summary>
        public T Get<T>(string name) where T : Control { return (T)Form.Controls.Find(name, true)[0]; }
        public CheckedListBox List { get { return Get<CheckedListBox>("checkedListBox1"); } }
        public string Header { get { return Get<GroupBox>("groupBox1").Text; } }
        public int[] Checked { get { return List.CheckedIndices.Cast<int>().ToArray(); } }

        public void Press(string button)
        {
            // Messages add up across presses, so tests index them in press order.
            Messages.AddRange(Boxes.Closed(() => Get<Button>(button).PerformClick(), Form));
        }

        // A click as the list gets it from the mouse, x pixels into the item's row.
        public void MouseDown(int item, int x)
        {
            var rect = List.GetItemRectangle(item);
            // For a row at Y 32 that is 16 pixels high, the point lies at Y 40, the row's middle.
            var point = new Point(rect.X + x, rect.Y + rect.Height / 2);
            Cursor.Position = List.PointToScreen(point);
            var wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance);
            // lParam packs y in the high 16 bits and x in the low 16, so (5, 40) gives 40 * 65536
            // + 5 = 2621445.
            var lParam = (IntPtr)((point.Y << 16) | point.X);
            // Calling the protected WndProc hands the list a left-button down, with wParam 1 for
            // the held button, then an up, with no real mouse needed.
            wndProc.Invoke(List, new object[] { Message.Create(List.Handle, 0x201, (IntPtr)1, lParam) });
            wndProc.Invoke(List, new object[] { Message.Create(List.Handle, 0x202, IntPtr.Zero, lParam) });
            Application.DoEvents();
        }

        public void Dispose()
        {
            Form.Close();
            Form.Dispose();
            Directory.Delete(EPro, true);
        }
    }

    public class CancelTests
    {
        [Fact]
        public void ListsSavedXmlFilesNewestFirst()
        {
            // Only names ending in exactly .xml are listed, so c.xmlx and d.XML are skipped, and
            // b.xml, written last, comes first.
            using (var w = new CancelWindow(CancelWindow.Settings, "a.xml", "c.xmlx", "d.XML", "b.xml"))
            {
                Assert.Equal(new[] { "b.xml", "a.xml" }, w.List.Items.Cast<string>());
                Assert.Equal("2", w.Get<Label>("label1").Text);
            }
            using (var w = new CancelWindow(CancelWindow.Settings))
            {
                Assert.Empty(w.List.Items);
                Assert.Equal("0", w.Get<Label>("label1").Text);
            }
        }

        [Fact]
        public void MarksAllThenUnmarksAllAndTextClicksStillChangeNothing()
        {
            using (var w = new CancelWindow(CancelWindow.Settings, "a.xml", "b.xml"))
            {
                w.Press("button5");
                Assert.Equal(new[] { 0, 1 }, w.Checked);
                Assert.Equal("  Всички протоколи: ", w.Header);
                // x 40 hits the item text, not its check box, and the checks stay as they were.
                w.MouseDown(0, 40);
                w.MouseDown(0, 40);
                Assert.Equal(new[] { 0, 1 }, w.Checked);
                w.Press("button1");
                Assert.Empty(w.Checked);
                Assert.Equal(" Протоколи: ", w.Header);
                w.MouseDown(0, 40);
                w.MouseDown(0, 40);
                Assert.Empty(w.Checked);
                Assert.Empty(w.Messages);
            }
        }

        [Fact]
        public void MouseDownOnTheCheckBoxAreaTogglesOneItemAndTheHeaderFollows()
        {
            using (var w = new CancelWindow(CancelWindow.Settings, "a.xml", "b.xml", "c.xml"))
            {
                w.MouseDown(1, 5);
                Assert.Equal(new[] { 1 }, w.Checked);
                Assert.Equal(" Протокол: ", w.Header);
                w.MouseDown(0, 40);
                Assert.Equal(new[] { 1 }, w.Checked);
                w.MouseDown(0, 5);
                w.MouseDown(2, 5);
                // Three checks made one by one give the count header, not the all-protocols one
                // that button5 sets.
                Assert.Equal("3 протокола: ", w.Header);
                w.MouseDown(0, 5);
                Assert.Equal(new[] { 1, 2 }, w.Checked);
                Assert.Equal("2 протокола: ", w.Header);
            }
        }

        [Fact]
        public void CancelsCheckedProtocolsIntoAnExportFile()
        {
            using (var w = new CancelWindow(CancelWindow.Settings, "a.xml", "b.xml"))
            {
                w.Press("button5");
                w.Get<TextBox>("textBox1").Text = "грешка";
                w.Press("button2");

                var export = Directory.GetFiles(Path.Combine(CancelWindow.EPro, "Export")).Single();
                var today = DateTime.Today;
                // The name carries today's date and a two-digit time, matched loosely since the
                // second is not known in advance.
                Assert.Matches(string.Format(@"EPro_{0}_{1:00}_{2:00}_\d\d_\d\d_\d\d_\.xml$", today.Year, today.Month, today.Day), export);
                // The one box has no caption and gives the full export path with backslashes.
                Assert.Equal(new[] { "|Файлът с анулиран протокол се записа под името: " + Application.StartupPath + @"\ePRO\Export\" + Path.GetFileName(export) }, w.Messages);
                var doc = XDocument.Load(export);
                Assert.Equal("Canceled...", ((XComment)doc.Nodes().First()).Value);
                var root = doc.Root;
                Assert.Equal("eProPril1", root.Name.LocalName);
                Assert.Equal(new[] { "МБАЛ Тест", "121212121", "2201" }, root.Element("MedicalInstitution").Elements().Select(e => e.Value));
                var rows = root.Elements("RowNumber").ToList();
                Assert.Equal(new[] { "Number", "CodeOperation", "Statement", "Insured", "PROStay", "Deleted" },
                             rows[0].Elements().Select(e => e.Name.LocalName));
                Assert.Equal(new[] { "1", "2" }, rows.Select(r => r.Element("Number").Value));
                Assert.Equal("1", rows[0].Element("CodeOperation").Value);
                Assert.Equal("7501020018", rows[0].Element("Insured").Value);
                // b.xml is the newest, so it is listed and numbered first.
                Assert.Equal(new[] { "0000000012", "0000000011" }, rows.Select(r => r.Element("Statement").Element("Number").Value));
                // Deleted gets the statement number, the two-digit day and month, the year,
                // Bulstat and Code from settings, the typed reason and 1.
                Assert.Equal(new[] { "0000000012", today.ToString("dd"), today.ToString("MM"), today.Year.ToString(), "121212121", "2201", "грешка", "1" },
                             rows[0].Element("Deleted").Elements().Select(e => e.Value));
                // Skip(3) passes MedicalInstitution and the two rows, so this only fits a two-row
                // export.
                Assert.Equal(new[] { "1", today.ToString("dd") + today.ToString("MM") + today.Year, "ePro_WIN_NSSI" },
                             root.Elements().Skip(3).Select(e => e.Value));

                // The saved a.xml is left as written, and the Cancel folder exists but stays
                // empty.
                Assert.Equal(CancelWindow.Protocol("0000000011"), File.ReadAllText(Path.Combine(CancelWindow.EPro, "Saved", "a.xml")));
                Assert.Empty(Directory.GetFiles(Path.Combine(CancelWindow.EPro, "Cancel")));
                Assert.Equal("", w.Get<TextBox>("textBox1").Text);
                Assert.Empty(w.Checked);
            }
        }

        [Fact]
        public void WritesNoExportWhenNothingIsCheckedOrNoReasonOrTheSettingsLackCode()
        {
            using (var w = new CancelWindow(CancelWindow.Settings.Replace("<Code>2201</Code>", ""), "a.xml"))
            {
                w.Get<TextBox>("textBox1").Text = "грешка";
                // No item is checked yet, so this press only asks for a selection.
                w.Press("button2");
                w.Press("button5");
                w.Get<TextBox>("textBox1").Text = "";
                // Items are checked but the reason is empty, so this press asks for one.
                w.Press("button2");
                w.Get<TextBox>("textBox1").Text = "грешка";
                // Both checks pass, so export is tried and fails without Code.
                w.Press("button2");

                Assert.Equal("|Моля, изберете от списъка с протоколи за анулиране!", w.Messages[0]);
                Assert.Equal("|Моля, въведете причина за анулиране!", w.Messages[1]);
                Assert.StartsWith("Неуспешен експорт|", w.Messages[2]);
                // There is one box per press, and the Export folder exists yet holds no file.
                Assert.Equal(3, w.Messages.Count);
                Assert.Empty(Directory.GetFiles(Path.Combine(CancelWindow.EPro, "Export")));
            }
        }
    }
}
