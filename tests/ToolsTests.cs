/*
 * Checks the static helpers in Checks, Tools and NumberSpeller by calling each with fixed input
 * and pinning its result, the text it puts into controls or files, and the message boxes it opens.
 * Boxes.Closed from the Cancel tests catches those boxes, so a warning cannot block the run. Files
 * a test needs go into the ePRO folder, the working directory or a temp file and are deleted in
 * finally blocks. Tests that touch decimals set the thread culture first, since separators depend
 * on it.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Pro.Tests
{
    public class ChecksTests
    {
        [Fact]
        public void VerBulstatTakesValid9And13DigitNumbersAndWarnsOnTheRest()
        {
            var results = new bool[9];
            var boxes = Boxes.Closed(() =>
            {
                results[0] = Checks.VerBulstat("121212121", null);
                results[1] = Checks.VerBulstat("000000047", null);       // first sum leaves 10: second weights
                results[2] = Checks.VerBulstat("1212121210002", null);
                results[3] = Checks.VerBulstat("1212121210062", null);   // 13th digit by the second weights
                results[4] = Checks.VerBulstat("", null);
                results[5] = Checks.VerBulstat("12121212A", null);
                results[6] = Checks.VerBulstat("12121212", null);
                results[7] = Checks.VerBulstat("121212122", null);
                results[8] = Checks.VerBulstat("1212121210003", null);
            });
            Assert.Equal(new[] { true, true, true, true, false, false, false, false, false }, results);
            // Valid numbers open no box, so these five messages belong to the five failing inputs;
            // the 9-digit and 13-digit checksum failures use two differently spelled strings.
            Assert.Equal(new[] { "Проверка Булстат|Въведете Булстат!", "Проверка Булстат|Въведете САМО цифри!",
                                 "Проверка Булстат|Булстатът е 9 или 13 цифрен!", "Проверка Булстат|Грешeн Булстат!",
                                 "Проверка Булстат|Грешен Булстат!" }, boxes);
        }

        [Fact]
        public void VerEGNTakesAValidNumberAndWarnsOnTheRest()
        {
            var results = new bool[5];
            var boxes = Boxes.Closed(() =>
            {
                results[0] = Checks.VerEGN("7501020018", null);
                results[1] = Checks.VerEGN("", null);
                results[2] = Checks.VerEGN("75010200l8", null);
                results[3] = Checks.VerEGN("750102001", null);
                // Only the last digit differs from the valid number, so the check digit alone
                // fails.
                results[4] = Checks.VerEGN("7501020017", null);
            });
            Assert.Equal(new[] { true, false, false, false, false }, results);
            // Texts are pinned exactly, including the missing ! in the first and the spaces around
            // the last.
            Assert.Equal(new[] { "Проверка ЕГН|Въведете ЕГН", "Проверка ЕГН|Въведете само цифри!",
                                 "Проверка ЕГН|ЕГН е 10 цифри!", "Проверка ЕГН|  Грешен ЕГН!  " }, boxes);
        }
    }

    public class ToolsTests
    {
        [Fact]
        public void FillFromSettingsReadsServicesExecutorOrStartsNumberingAtOne()
        {
            var settings = Path.Combine(CancelWindow.EPro, "settings.xml");
            TextBox t1 = new TextBox(), t2 = new TextBox(), t3 = new TextBox(), t4 = new TextBox();
            // The Cancel tests delete ePRO on Dispose, so the file is absent here; the call
            // returns false yet still puts 1 in the number box.
            Assert.False(Tools.FillFromSettings(settings, t1, t2, t3, t4, null));
            Assert.Equal("1", t1.Text);

            Directory.CreateDirectory(CancelWindow.EPro);
            File.WriteAllText(settings, CancelWindow.Settings);
            try
            {
                var filled = false;
                Assert.Empty(Boxes.Closed(() => filled = Tools.FillFromSettings(Application.StartupPath + "\\ePRO\\settings.xml", t1, t2, t3, t4, null)));
                Assert.True(filled);
                // Number 4 comes back as the next number, 5, padded to ten digits, followed by
                // Names, Bulstat and Code.
                Assert.Equal(new[] { "0000000005", "МБАЛ Тест", "121212121", "2201" }, new[] { t1.Text, t2.Text, t3.Text, t4.Text });
                Assert.Equal(7, Main.beforeAdmissionDays);
            }
            finally
            {
                Directory.Delete(CancelWindow.EPro, true);
            }
        }

        [Fact]
        public void GetNumberByNameFindsTheServiceCodeInNomenclatures()
        {
            // The test writes nomenclatures.xml by a relative path; before it exists the answer is
            // None.
            Assert.Equal("None", Tools.getNumberByName("Преглед"));
            File.WriteAllText("nomenclatures.xml", "<Services><Service name=\"Преглед\" code=\"101\"/><Service name=\"Изследване\" code=\"102\"/></Services>");
            try
            {
                // The service is found by its name attribute and its code is returned; an unknown
                // name also gives None.
                Assert.Equal("102", Tools.getNumberByName("Изследване"));
                Assert.Equal("None", Tools.getNumberByName("Операция"));
            }
            finally
            {
                File.Delete("nomenclatures.xml");
            }
        }

        [Fact]
        public void DecimalsFollowTheCulture()
        {
            // Nstring swaps either separator for the culture's own, so bg-BG turns 1.5 into 1,5
            // and the invariant culture turns 1,5 into 1.5.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("bg-BG");
            Assert.Equal(',', Tools.DecimalSymbol());
            Assert.Equal("1,5", Tools.Nstring("1.5"));
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Assert.Equal('.', Tools.DecimalSymbol());
            Assert.Equal("1.5", Tools.Nstring("1,5"));
        }

        [Fact]
        public void DgvTotalsSumsMarkedColumnsIntoTheLastRow()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            // With AllowUserToAddRows off, the blank row added last is the final row, where the
            // label goes.
            var dgv = new DataGridView { AllowUserToAddRows = false, ColumnCount = 3 };
            dgv.Rows.Add("т. 1", "x", "10");
            dgv.Rows.Add("т. 2", "", "20");
            dgv.Rows.Add("т. 3", "", "99");
            dgv.Rows.Add("т. 4", "", "5,5");
            dgv.Rows.Add();
            Assert.Equal("35.50", Tools.dgvTotals(dgv, new[] { 0, 0, 1 }, 0, 2));
            Assert.Equal("ВСИЧКО по т. 1, т. 2 и т. 3:", dgv.Rows[4].Cells[0].Value);
            Assert.Equal("5.50", dgv.Rows[2].Cells[2].Value);
            Assert.Null(dgv.Rows[4].Cells[1].Value);
        }

        [Fact]
        public void ExistsInComboAndGridMatchWholeOrPartIgnoringCase()
        {
            var cb = new ComboBox();
            cb.Items.AddRange(new object[] { "Преглед", "Изследване" });
            var dgv = new DataGridView { ColumnCount = 2 };
            dgv.Rows.Add("1", "Преглед");
            dgv.Rows.Add("2", "Изследване");
            // true asks for a whole match and false for a part, both ignoring case; ИЗСЛЕД is only
            // part of Изследване, so it matches only with false.
            Assert.True(Tools.ExistsInCombo(cb, "преглед", true));
            Assert.False(Tools.ExistsInCombo(cb, "ИЗСЛЕД", true));
            Assert.True(Tools.ExistsInCombo(cb, "ИЗСЛЕД", false));
            Assert.True(Tools.ExistsInGrid(dgv, "изследване", 1, true));
            Assert.False(Tools.ExistsInGrid(dgv, "глед", 1, true));
            Assert.True(Tools.ExistsInGrid(dgv, "ГЛЕД", 1, false));
        }

        [Fact]
        public void DaysDiffCountsWholeDays()
        {
            var from = new DateTimePicker { Value = new DateTime(2026, 2, 25) };
            var to = new DateTimePicker { Value = new DateTime(2026, 3, 3) };
            // The span crosses the end of a 28-day February: three days to its end and three into
            // March give 6, returned as text.
            Assert.Equal("6", Tools.DaysDiff(from, to));
        }

        [Fact]
        public void NamesAndNumbersAsText()
        {
            // Parts between the bars are counted from 1 and come back without the surrounding
            // spaces.
            Assert.Equal("B", Tools.subText("A | B | C", 2));
            Assert.Equal("C", Tools.subText("A | B | C", 3));
            Assert.Equal(2, Tools.CountCharInString(' ', "Иван Петров Иванов"));
            Assert.Equal("00042", Tools.ZeroLeads(42, 5));
            Assert.Equal("Петров", Tools.FirstOrSecondName("Иван Петров", false));
            // Part 0 is the whole name; from 1 on, the parts are the words in order.
            Assert.Equal(new[] { "Иван Петров", "Иван", "Петров" },
                         new[] { Tools.ReturnName("Иван Петров", 0), Tools.ReturnName("Иван Петров", 1), Tools.ReturnName("Иван Петров", 2) });
            Assert.Equal(new[] { "Иван", "Петров", "Иванов" },
                         new[] { Tools.ReturnName("Иван Петров Иванов", 1), Tools.ReturnName("Иван Петров Иванов", 2), Tools.ReturnName("Иван Петров Иванов", 3) });
            // A one-word name gives an empty string for part 1, not the word.
            Assert.Equal("", Tools.ReturnName("Иван", 1));
        }

        [Fact]
        public void ReadsAndWritesValuesInXmlFiles()
        {
            var file = Path.GetTempFileName();
            File.WriteAllText(file, "<Protocol><Statement><Number>7</Number><Patient><Name><First>Иван</First></Name></Patient></Statement>"
                + "<Deleted><Day>01</Day></Deleted><Deleted><Day>02</Day></Deleted></Protocol>");
            try
            {
                var boxes = Boxes.Closed(() =>
                {
                    Assert.Equal("7", Tools.getData("Statement", "Number", file, null));
                    // Day occurs in two Deleted blocks, and the later one, 02, is returned.
                    Assert.Equal("02", Tools.getData("Deleted", "Day", file, null));
                    // Name holds only First, so the three-level and four-level reads give the same
                    // text.
                    Assert.Equal("Иван", Tools.getDeep3Data("Statement", "Patient", "Name", file, null));
                    Assert.Equal("Иван", Tools.getDeep4Data("Statement", "Patient", "Name", "First", file, null));
                    // Every Deleted block's Day becomes 18, as the Contains check shows.
                    Tools.SetValueChildNode(file, "Deleted", "Day", "18");
                    Tools.SetValueSimpleNode(file, "Number", "8");
                    Assert.Equal("18", Tools.getData("Deleted", "Day", file, null));
                    Assert.Equal("8", Tools.getData("Statement", "Number", file, null));
                    // Spaces and line breaks are dropped so the check ignores how the saved file
                    // is laid out.
                    Assert.Contains("<Day>18</Day></Deleted><Deleted><Day>18</Day>", File.ReadAllText(file).Replace("\n", "").Replace(" ", ""));
                    // A missing middle element gives a single space; the block's only box carries
                    // a NullReferenceException.
                    Assert.Equal(" ", Tools.getDeep3Data("Statement", "Missing", "Name", file, null));
                });
                Assert.Single(boxes);
                Assert.StartsWith("Проблем при зареждане на данни от файла с настройки|System.NullReferenceException", boxes[0]);
            }
            finally
            {
                File.Delete(file);
            }
            string missing = null;
            // Once the file is gone, getData warns with an empty caption and again returns a
            // single space.
            Assert.Equal(new[] { "|Файлът " + file + " не съществува!" }, Boxes.Closed(() => missing = Tools.getData("Statement", "Number", file, null)));
            Assert.Equal(" ", missing);
            Assert.True(Tools.IsNullOrWhiteSpaceMy(" \t"));
            Assert.True(Tools.IsNullOrWhiteSpaceMy(null));
            Assert.False(Tools.IsNullOrWhiteSpaceMy(" a "));
        }
    }

    public class NumberSpellerTests
    {
        [Fact]
        public void SpellsAmountsInBulgarianWords()
        {
            // 0L makes the array long[], and the later int literals widen to long.
            var cases = new[]
            {
                0L, 1, 2, 12, 21, 123, 999, 1001, 2000, 21000, 22000, 101000, 2000000, 21000000, -5, -25
            };
            var words = new[]
            {
                "нула", "един", "два", "дванадесет", "двадесет и един", "сто двадесет и три", "деветстотин деветдесет и девет",
                "хиляда и един", "две хиляди", "двадесет и една хиляди", "двадесет и две хиляди", "сто и една хиляди",
                "два милиона", "двадесет и един милиона", "минус пет", "минус двадесет и пет"
            };
            // Forms agree with the unit: 21000 takes една and 2000 takes две before хиляди, while
            // 2000000 takes два before милиона; 1001 opens with хиляда alone.
            Assert.Equal(words, cases.Select(n => NumberSpeller.Spell(n)));
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            // A space groups thousands and either . or , marks the decimals, which come out as
            // digits with ст; without a fraction only the words come back, with no currency.
            Assert.Equal("хиляда двеста тридесет и четири лв и 56 ст", NumberSpeller.digitToWords("1 234.56"));
            Assert.Equal("хиляда двеста тридесет и четири лв и 56 ст", NumberSpeller.digitToWords("1 234,56"));
            Assert.Equal("петнадесет", NumberSpeller.digitToWords("15"));
        }
    }
}
