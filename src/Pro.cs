/*
 * Validates BULSTAT and EGN numbers by their check digits, reads and edits XML settings files,
 * totals grid columns, helps with names and dates, and spells whole numbers and amounts as
 * Bulgarian words. The validators in Checks run their checks in a fixed order: empty input, then
 * non-digits, then length, then weighted sums modulo 11. The first check that fails shows a
 * warning over the caller's window, and the method returns false. The XML readers in Tools catch
 * load and lookup errors, show them, and return a single space. NumberSpeller.Spell breaks a
 * number into groups of three digits and passes each group to GetWord. digitToWords uses
 * Tools.Nstring and Tools.DecimalSymbol to split an amount at the current culture's decimal
 * separator before it spells the whole part.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Pro
{
    /// <summary>
    /// Static check-digit validators. Each returns true only when every check passes; otherwise it
    /// shows one warning over owner.
    /// </summary>
    public class Checks
    {
        /// <summary>
        /// Accepts 9 or 13 digits. The ninth digit must equal the first eight digits weighted 1 to
        /// 8, summed, modulo 11. For example, 12345678 gives 1+4+9+16+25+36+49+64 = 204, and 204 %
        /// 11 = 6, so 123456786 passes. A 13-digit value must also pass a second check on its last
        /// digit.
        /// </summary>
        public static bool VerBulstat(string bulin, IWin32Window owner)
        {
            int KotroleNCif;
            int izxSum;
            int suma;
            int i, j;
            bool bul13 = false;
            bool bul9 = false;

            // The first check reads indices 0 to 9 of these weights. The 13-digit check reads
            // indices 10 to 13, and its fallback adds 2 to each of them.
            int[] masKoef = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 2, 7, 3, 5 };
            // Sized for 13 digits. For a 9-digit input, positions 9 to 12 stay 0, so the 13-digit
            // sums come out 0 and are only enforced when bul13 is set.
            int[] bulstat = new int[13];
            char[] mySt;

            int BulstatLength = bulin.Length;

            // Set from the length alone. Other lengths are rejected below, so by the 13-digit
            // check bul13 means exactly 13 digits.
            if (BulstatLength > 10)
            {
                bul13 = true;
            }
            else
            {
                bul13 = false;
            }


            if (BulstatLength == 0) //Checking if BULSTAT is empty
            {
                MyMessageBox.Show(owner, "Въведете Булстат!", "Проверка Булстат",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return (false);
            }

            mySt = new char[BulstatLength + 1];
            bulin.CopyTo(0, mySt, 0, bulin.Length);

            suma = 0;
            for (i = 0; i < BulstatLength; i++)
            {
                // Only ASCII 0 to 9 count. The first other character stops validation, so "12 3"
                // fails here rather than on length.
                if (mySt[i] >= '0' && mySt[i] <= '9')
                {
                    suma++;
                }
                else //Checking if BULSTAT has only digits
                {
                    MyMessageBox.Show(owner, "Въведете САМО цифри!", "Проверка Булстат",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return (false);
                }
            }

            //Checking if BULSTAT is NOT 9 or 13 digits
            if (BulstatLength != 13 && BulstatLength != 9)
            {
                MyMessageBox.Show(owner, "Булстатът е 9 или 13 цифрен!", "Проверка Булстат", MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return (false);
            }

            // Every character is a digit by now, so each one fills its slot through one of the
            // cases.
            for (i = 0; i < BulstatLength; i++)
            {
                switch (mySt[i])
                {
                    case '0': bulstat[i] = 0; break;
                    case '1': bulstat[i] = 1; break;
                    case '2': bulstat[i] = 2; break;
                    case '3': bulstat[i] = 3; break;
                    case '4': bulstat[i] = 4; break;
                    case '5': bulstat[i] = 5; break;
                    case '6': bulstat[i] = 6; break;
                    case '7': bulstat[i] = 7; break;
                    case '8': bulstat[i] = 8; break;
                    case '9': bulstat[i] = 9; break;
                }
            }

            izxSum = 0;
            for (i = 0; i < 8; i++)
            {
                izxSum = izxSum + bulstat[i] * masKoef[i];
            }

            KotroleNCif = izxSum % 11;

            // Fallback when the remainder is 10: the same eight digits are summed with weights
            // shifted to masKoef[2..9], which are 3 to 10. A second remainder of 10 becomes 0.
            if (KotroleNCif == 10)
            {
                izxSum = 0;
                for (i = 2; i <= 9; i++)
                {
                    izxSum = izxSum + bulstat[i - 2] * masKoef[i];
                }

                KotroleNCif = izxSum % 11;
                if (KotroleNCif == 10)
                {
                    j = 0;
                }
                else
                {
                    j = KotroleNCif;
                }

            }
            else
            {
                j = KotroleNCif;
            }

            // Past this test bul9 is true, because a mismatch has already returned.
            if (bulstat[8] != j)
            {
                MyMessageBox.Show(owner, "Грешeн Булстат!", "Проверка Булстат",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return (false);

            }
            else
            {
                bul9 = true;
            }


            // Indices 8 to 11 weighted by masKoef[10..13], which are 2, 7, 3 and 5.
            izxSum = 0;
            for (i = 8; i < 12; i++)
            {
                izxSum = izxSum + bulstat[i] * masKoef[i + 2];
            }

            KotroleNCif = izxSum % 11;

            if (KotroleNCif != 10)
            {
                j = KotroleNCif;
            }
            else
            {
                // Fallback weights are masKoef[10..13] plus 2, which are 4, 9, 5 and 7. A second
                // remainder of 10 becomes 0.
                izxSum = 0;
                for (i = 10; i <= 13; i++)
                {
                    izxSum = izxSum + bulstat[i - 2] * (masKoef[i] + 2);
                }

                KotroleNCif = izxSum % 11;
                if (KotroleNCif == 10)
                {
                    j = 0;
                }
                else
                {
                    j = KotroleNCif;
                }
            }

            // Only a 13-digit input can be rejected here. For 9 digits the sum and j are both 0,
            // and bul13 skips the test.
            if ((bulstat[12] != j) && (bul13)) //13 CIFRI
            {
                MyMessageBox.Show(owner, "Грешен Булстат!", "Проверка Булстат",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return (false);
            }
            else if (bulstat[12] == j && bul13 && !bul9)
            {
                MyMessageBox.Show(owner, "Грешен Булстат!", "Проверка Булстат",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return (false);
            }

            return (true);
        }

        /// <summary>
        /// Requires exactly 10 digits. The tenth must equal the first nine digits weighted 2, 4, 8,
        /// 5, 10, 9, 7, 3 and 6, summed, modulo 11, with 10 becoming 0. For example, 123456789 sums
        /// to 285, and 285 % 11 = 10, so the check digit is 0 and 1234567890 passes.
        /// </summary>
        public static bool VerEGN(string egnin, IWin32Window owner)
        {
            bool resEgn = false;
            int izxSum, j, poslcifra;

            int[] masKoef = { 2, 4, 8, 5, 10, 9, 7, 3, 6 };
            int[] egn = new int[10];

            int EgnLength = egnin.Length;
            if (EgnLength == 0) //Checking if EGN is empty
            {
                MyMessageBox.Show(owner, "Въведете ЕГН", "Проверка ЕГН",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return (false);
            }

            char[] mySt = new char[EgnLength + 1];
            egnin.CopyTo(0, mySt, 0, egnin.Length);

            var sumsd = 0;
            for (var i = 0; i < EgnLength; i++)
            {
                if (mySt[i] >= '0' && mySt[i] <= '9')
                {
                    sumsd++;
                }
                else //Checking if egn has only digits
                {
                    MyMessageBox.Show(owner, "Въведете само цифри!", "Проверка ЕГН",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return (false);
                }
            }

            // Non-digits have already returned above, so in practice this rejects any length other
            // than 10.
            if (sumsd != EgnLength || EgnLength != 10)
            {
                MyMessageBox.Show(owner, "ЕГН е 10 цифри!", "Проверка ЕГН",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return (false);
            }

            for (var i = 0; i < EgnLength; i++)
            {
                switch (mySt[i])
                {
                    case '0': egn[i] = 0; break;
                    case '1': egn[i] = 1; break;
                    case '2': egn[i] = 2; break;
                    case '3': egn[i] = 3; break;
                    case '4': egn[i] = 4; break;
                    case '5': egn[i] = 5; break;
                    case '6': egn[i] = 6; break;
                    case '7': egn[i] = 7; break;
                    case '8': egn[i] = 8; break;
                    case '9': egn[i] = 9; break;
                }
            }

            izxSum = 0;
            for (var i = 0; i < 9; i++)
            {
                izxSum = izxSum + egn[i] * masKoef[i];
            }

            poslcifra = izxSum % 11;

            if (poslcifra == 10)
            {
                j = 0;
            }
            else
            {
                j = poslcifra;
            }

            // There is no return in this branch. False comes from resEgn keeping its initial
            // value.
            if (egn[9] != j)
            {
                MyMessageBox.Show(owner, "  Грешен ЕГН!  ", "Проверка ЕГН",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {
                resEgn = true;
            }

            return (resEgn);

        }
    }

    /// <summary>
    /// Static helpers for WinForms screens: settings and XML access, decimal parsing, grid totals,
    /// lookups in combo boxes and grids, name splitting and zero padding.
    /// </summary>
    public class Tools
    {
        #region Options
        /// <summary>
        /// The existence test is on ePRO\settings.xml under the startup folder, while the document
        /// actually loaded is xmlFile. For each ServicesExecutor element, t1 gets Number plus one
        /// padded to 10 digits (41 becomes 0000000042). t2 to t4 get Names, Bulstat and Code, and
        /// Main.beforeAdmissionDays gets PreliminaryAdmissionDays. With several such elements, the
        /// last one wins.
        /// </summary>
        public static bool FillFromSettings(string xmlFile, TextBox t1, TextBox t2, TextBox t3,
                                TextBox t4, IWin32Window owner)
        {
            var res = false;

            if (File.Exists(Application.StartupPath + "\\ePRO\\settings.xml"))
            {
                try
                {
                    var doc = new XmlDocument();
                    // With no resolver, external DTDs or entities referenced by the file are not
                    // fetched.
                    doc.XmlResolver = null;
                    doc.Load(@xmlFile);
                    XmlNodeList xmlNodeList = doc.GetElementsByTagName("ServicesExecutor");
                    foreach (XmlNode node in xmlNodeList)
                    {
                        t1.Text = ZeroLeads((int.Parse(node.SelectSingleNode("Number").InnerText) + 1), 10).ToString();
                        t2.Text = node.SelectSingleNode("Names").InnerText;
                        t3.Text = node.SelectSingleNode("Bulstat").InnerText;
                        t4.Text = node.SelectSingleNode("Code").InnerText;
                        Main.beforeAdmissionDays = int.Parse(node.SelectSingleNode("PreliminaryAdmissionDays").InnerText);
                    }
                    res = true;
                }
                catch (Exception ex)
                {
                    // A missing child element or a non-numeric value ends up here. Boxes filled
                    // before the failure keep their new text, and the method returns false.
                    MyMessageBox.Show(owner, ex.ToString(), "Проблем при зареждане на информация от файла с настройки");
                }
            }
            else
            {
                // With no settings file, numbering starts at 1 and the method returns false.
                t1.Text = "1";
            }

            return res;
        }
        #endregion Options

        #region Rename
        /// <summary>
        /// Returns part pos (1, 2 or 3) of a string of three fields separated by "|". The separator
        /// has one character on each side, and those characters are dropped, so "ab | cd | ef"
        /// yields "ab", "cd" and "ef". Substring throws if there are fewer than two separators or a
        /// "|" sits at the very start of the first or second field. A pos outside 1 to 3 throws on
        /// the array index.
        /// </summary>
        public static string subText(string text, int pos)
        {
            var buftText = 0;
            var result = new string[3];

            for (var i = 0; i < 3; i++)
            {
                // el is measured from buftText, the start of the current field.
                var el = text.Substring(buftText, (text.Length - buftText)).IndexOf("|");

                if (el < 0)
                {
                    // This only fits the third field. Reaching it on the first or second field
                    // pushes buftText past the end, and the next Substring throws.
                    el = text.Length - buftText;
                }

                if (i == 2)
                {
                    result[i] = text.Substring(buftText, el);
                }
                else
                {
                    result[i] = text.Substring(buftText, (el - 1));
                }

                // Moves past the field, the character before the pipe, the pipe itself and the
                // character after it.
                buftText += (el + 2);
            }

            return (result[pos - 1]);
        }
        #endregion Rename

        #region Nomenclatures
        /// <summary>
        /// Reads nomenclatures.xml from the current working directory and returns the code
        /// attribute of the first Service whose name attribute matches exactly, case included.
        /// Returns "None" when the file is missing or nothing matches. A Service without a name
        /// attribute throws, and nothing here catches it.
        /// </summary>
        public static string getNumberByName(string name)
        {
            var codeN = "None";

            if (File.Exists("nomenclatures.xml"))
            {
                XElement xmlelem = XElement.Load("nomenclatures.xml");
                foreach (XElement nomenclature in xmlelem.Elements("Service"))
                {
                    if (name == nomenclature.Attribute("name").Value)
                    {
                        codeN = nomenclature.Attribute("code").Value;
                        break;
                    }
                }
            }
            return codeN;
        }
        #endregion Nomenclatures

        #region Decimals
        public static char DecimalSymbol()
        {
            // Convert.ToChar accepts only a one-character string, so a culture with a longer
            // separator makes this throw FormatException.
            var decSymb = Convert.ToChar(System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            return decSymb;
        }
        /// <summary>
        /// Rewrites a number string to use the current culture's separator. Under a "." culture
        /// commas become dots; otherwise dots become that separator, so "12.50" becomes "12,50".
        /// Every occurrence is replaced, so grouping marks are turned into separators too.
        /// </summary>
        public static string Nstring(string nnstring)
        {
            string convert = "";

            if (DecimalSymbol() == '.')
            {
                convert = nnstring.Replace(',', DecimalSymbol());
            }
            else
            {
                convert = nnstring.Replace('.', DecimalSymbol());
            }

            return convert;
        }

        /// <summary>
        /// For each column c from 1 with a non-zero list[c], sums every row except the last and
        /// writes the total into the last row. Null or empty cells are skipped; the rest pass
        /// through Nstring and are parsed in the current culture. The grid needs at least three
        /// rows, and list needs an entry per column. Returns the last row's colSum text, so colSum
        /// must be flagged. Example: colSum is the only flagged column, rows 0 and 1 hold 10 and
        /// 20, and row 3 holds 5. The last row then gets 35, and row 2 gets 5 with two decimals.
        /// </summary>
        public static string dgvTotals(DataGridView dgv, int[] list, int colShowTotal, int colSum)
        {
            decimal total;
            total = 0;

            decimal totalDoctor;
            totalDoctor = 0;

            // Clears this derived cell first so its old value is not summed back into the totals
            // below.
            dgv.Rows[2].Cells[colSum].Value = String.Format("{0:0.00}", 0);
            for (var c = 1; c < dgv.Columns.Count; c++)
            {
                if (list[c] != 0)
                {
                    // Reset for each column only. totalDoctor keeps accumulating rows 0 to 2
                    // across all flagged columns, and the final row-2 value uses the last flagged
                    // column's total.
                    total = 0;

                    // Count - 1 leaves out the last row, which receives the total.
                    for (var r = 0; r < dgv.Rows.Count - 1; r++)
                    {
                        if ((dgv.Rows[r].Cells[c].Value != null) && (dgv.Rows[r].Cells[c].Value.ToString() != ""))
                        {
                            total += Convert.ToDecimal(Nstring(dgv.Rows[r].Cells[c].Value.ToString()));

                            if (r < 3)
                            {
                                totalDoctor += Convert.ToDecimal(Nstring(dgv.Rows[r].Cells[c].Value.ToString()));
                            }
                        }
                    }

                    // Written with plain decimal ToString, unlike the two-decimal format used for
                    // row 2.
                    dgv.Rows[dgv.Rows.Count - 1].Cells[c].Value = total.ToString();
                }
            }

            dgv.Rows[dgv.Rows.Count - 1].Cells[colShowTotal].Value = "ВСИЧКО по т. 1, т. 2 и т. 3:";
            dgv.Rows[dgv.Rows.Count - 1].Cells[colShowTotal + 1].ReadOnly = true;
            dgv.Rows[dgv.Rows.Count - 1].Cells[colShowTotal + 2].ReadOnly = true;
            dgv.Rows[dgv.Rows.Count - 1].Cells[colShowTotal].Style.Alignment = DataGridViewContentAlignment.MiddleRight;

            dgv.Rows[2].Cells[colSum].Value = String.Format("{0:0.00}", (total - totalDoctor));

            return dgv.Rows[dgv.Rows.Count - 1].Cells[colSum].Value.ToString();
        }
        #endregion Decimals

        #region ComboAndGrid
        /// <summary>
        /// Compares each item's text in upper case, as the whole string when exact is set and as a
        /// substring otherwise. With exact false, an empty cmpStr matches any item, so the result
        /// is true whenever the combo has items.
        /// </summary>
        public static bool ExistsInCombo(ComboBox cb, string cmpStr, bool exact)
        {
            var exists = false;

            for (var i = 0; i <= cb.Items.Count - 1; i++)
            {
                if (exact)
                {
                    if (cb.Items[i].ToString().ToUpper() == cmpStr.ToUpper())
                    {
                        exists = true;
                        break;
                    }
                }
                else
                {
                    if (cb.Items[i].ToString().ToUpper().Contains(cmpStr.ToUpper()))
                    {
                        exists = true;
                        break;
                    }
                }
            }

            return exists;
        }

        /// <summary>
        /// Applies the same matching to column col of every row and skips null or empty cells. col
        /// must be a valid column index.
        /// </summary>
        public static bool ExistsInGrid(DataGridView dgv, string cmpStr, int col, bool exact)
        {
            var exists = false;

            for (var i = 0; i < dgv.Rows.Count; i++)
            {
                if ((dgv.Rows[i].Cells[col].Value != null) && (dgv.Rows[i].Cells[col].Value.ToString() != ""))
                {
                    if (exact)
                    {
                        if (dgv.Rows[i].Cells[col].Value.ToString().ToUpper() == cmpStr.ToUpper())
                        {
                            exists = true;
                            break;
                        }
                    }
                    else
                    {
                        if (dgv.Rows[i].Cells[col].Value.ToString().ToUpper().Contains(cmpStr.ToUpper()))
                        {
                            exists = true;
                            break;
                        }
                    }
                }
            }

            return exists;
        }
        #endregion ComboAndGrid

        #region Dates
        /// <summary>
        /// Subtracts the full picker values, time of day included, and rounds the total days to a
        /// whole number, so 1.6 days gives "2". An end date before the start gives a negative
        /// count.
        /// </summary>
        public static string DaysDiff(DateTimePicker dtpBD, DateTimePicker dtpED)
        {
            var startDate = dtpBD.Value;
            var endDate = dtpED.Value;

            var dateDuration = endDate - startDate;

            var days = dateDuration.TotalDays.ToString("0");

            return days;
        }
        #endregion Dates

        #region Strings
        public static int CountCharInString(char ch, string text)
        {
            var counter = 0;

            for (var i = 0; i < text.Length; i++)
            {
                if (text[i] == ch)
                {
                    counter++;
                }
            }

            return counter;
        }

        /// <summary>
        /// Left-pads x with zeros to width l, so 42 with l = 10 gives "0000000042". When x already
        /// has l or more characters, the loop does not run.
        /// </summary>
        public static string ZeroLeads(int x, int l)
        {
            var resNumString = "";

            var len = l - (x.ToString().Length);

            for (var i = 0; i < (len); i++)
            {
                resNumString = resNumString + "0";
            }

            resNumString = resNumString + x.ToString();

            return resNumString;
        }

        /// <summary>
        /// Splits at the first space: first returns the text before it, otherwise the text after
        /// it, so "aa bb cc" yields "aa" or "bb cc". Without a space, first throws
        /// ArgumentOutOfRangeException and the other branch returns the whole text.
        /// </summary>
        public static string FirstOrSecondName(string text, bool first)
        {
            var res = "";

            if (first)
            {
                res = text.Substring(0, text.IndexOf(" "));
            }
            else
            {
                res = text.Substring(text.IndexOf(' ') + 1, text.Length - text.IndexOf(' ') - 1);
            }

            return res;
        }

        /// <summary>
        /// Handles names with exactly one or two spaces and returns "" for any other count. pos 0
        /// gives the trimmed whole and 1 the first word. With two spaces, pos 2 gives the middle
        /// word ("aa bb cc" goes through "bb cc" to "bb") and any other pos the last word. With one
        /// space, any pos above 1 gives the second word.
        /// </summary>
        public static string ReturnName(string names, int pos)
        {
            var returnString = "";
            var spaces = CountCharInString(' ', names);

            switch (spaces)
            {
                case 1:
                    switch (pos)
                    {
                        case 0:
                            returnString = names.Trim();
                            break;
                        case 1:
                            returnString = FirstOrSecondName(names, true);
                            break;
                        default:
                            returnString = FirstOrSecondName(names, false);
                            break;
                    }
                    break;
                case 2:
                    switch (pos)
                    {
                        case 0:
                            returnString = names.Trim();
                            break;
                        case 1:
                            returnString = FirstOrSecondName(names, true);
                            break;
                        case 2:
                            returnString = FirstOrSecondName(FirstOrSecondName(names, false), true);
                            break;
                        default:
                            returnString = FirstOrSecondName(FirstOrSecondName(names, false), false);
                            break;
                    }
                    break;
            }

            return returnString;
        }
        #endregion Strings

        #region XMLmanagement
        /// <summary>
        /// Uses xmlNode as an XPath relative to each element named rootNode; if several match, the
        /// last one's text wins. Returns a single space when nothing matches, silently. It also
        /// returns a single space after showing a message when the file is missing or loading or
        /// lookup fails.
        /// </summary>
        public static string getData(string rootNode, string xmlNode, string xmlFile, IWin32Window owner)
        {
            string featureToFind = " ";

            if (File.Exists(@xmlFile))
            {
                try
                {
                    var doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(@xmlFile);
                    XmlNodeList xmlNodeList = doc.GetElementsByTagName(@rootNode);

                    foreach (XmlNode node in xmlNodeList)
                    {
                        featureToFind = node.SelectSingleNode(xmlNode).InnerText;
                    }
                }
                catch (Exception ex)
                {
                    MyMessageBox.Show(owner, ex.ToString(), "Проблем при зареждане на данни от файла с настройки");
                }
            }
            else
            {
                MyMessageBox.Show(owner, "Файлът " + xmlFile + " не съществува!");
            }

            return featureToFind;
        }

        /// <summary>
        /// Walks from the first rootNode descendant through parentNode and childNode to the element
        /// named by value. Any missing step gives a null and then a NullReferenceException, which
        /// is caught and shown before " " is returned.
        /// </summary>
        public static string getDeep4Data(string rootNode, string parentNode, string childNode, string value,
                                string xmlFile, IWin32Window owner)
        {
            string featureToFind = " ";

            if (File.Exists(@xmlFile))
            {
                try
                {
                    featureToFind = XElement.Load(@xmlFile).Descendants(rootNode).FirstOrDefault().
                                    Element(parentNode).Element(childNode).Element(value).Value;
                }
                catch (Exception ex)
                {
                    MyMessageBox.Show(owner, ex.ToString(), "Проблем при зареждане на данни от файла с настройки");
                }
            }
            else
            {
                MyMessageBox.Show(owner, "Файлът " + xmlFile + " не съществува!");
            }

            return featureToFind;
        }

        /// <summary>
        /// The two-level form of the getDeep4Data walk: first rootNode, then parentNode, then
        /// childNode, with the same single-space result on any failure.
        /// </summary>
        public static string getDeep3Data(string rootNode, string parentNode, string childNode, string xmlFile, IWin32Window owner)
        {
            string featureToFind = " ";

            if (File.Exists(@xmlFile))
            {
                try
                {
                    featureToFind = XElement.Load(@xmlFile).Descendants(rootNode).FirstOrDefault().Element(parentNode).Element(childNode).Value;
                }
                catch (Exception ex)
                {
                    MyMessageBox.Show(owner, ex.ToString(), "Проблем при зареждане на данни от файла с настройки");
                }
            }
            else
            {
                MyMessageBox.Show(owner, "Файлът " + xmlFile + " не съществува!");
            }

            return featureToFind;
        }

        /// <summary>
        /// Trim removes every white-space character, so strings of only tabs or line breaks also
        /// count as blank.
        /// </summary>
        public static bool IsNullOrWhiteSpaceMy(string theString)
        {
            if (theString == null)
            {
                return true;
            }
            if (theString.Trim() == string.Empty)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets the first childNode descendant of every parentNode element to newValue and saves
        /// over the same path. If any parentNode lacks that child, First throws before Save, so the
        /// file stays unchanged. Exceptions reach the caller.
        /// </summary>
        public static void SetValueChildNode(string doc, string parentNode, string childNode, string newValue)
        {
            XDocument xml = XDocument.Load(doc);
            var parser = xml.Descendants(parentNode);
            foreach (var data in parser)
            {
                data.Descendants(childNode).First().Value = newValue;
            }
            xml.Save(doc);
        }

        public static void SetValueSimpleNode(string doc, string node, string newValue)
        {
            XDocument xml = XDocument.Load(doc);
            // Changes only the first matching element in document order. If none exists, First
            // throws and nothing is saved.
            xml.Descendants(node).First().Value = newValue;
            xml.Save(doc);
        }
        #endregion XMLmanagement
    }

    /// <summary>
    /// Spells a long in Bulgarian, using masculine counts for millions and higher and feminine
    /// counts for thousands, with "и" joining the last word of a group.
    /// </summary>
    public class NumberSpeller
    {
        /// <summary>
        /// Base words that Spell and GetWord combine: units, 10 to 12, 20, the hundreds 100 to 300,
        /// and each power of 1000 from 10^3 to 10^18. Other tens, teens and hundreds are built by
        /// adding a suffix to a unit word.
        /// </summary>
        private static Dictionary<long, string> numbers = new Dictionary<long, string>
        {
            {0, "нула"}, {1, "едно"}, {2, "две"}, {3, "три"}, {4, "четири"}, {5, "пет"}, {6, "шест"},
            {7, "седем"}, {8, "осем"}, {9, "девет"}, {10, "десет"}, {11, "единадесет"}, {12, "дванадесет"},
            {20, "двадесет"}, {100, "сто"}, {200, "двеста"}, {300, "триста"}, {1000, "хиляда"},
            {1000000, "милион"}, {1000000000, "милиард"}, {1000000000000, "билион"}, {1000000000000000, "билиард"},
            {1000000000000000000, "трилион"}
        };

        /// <summary>
        /// Each scale from 10^18 down to a million becomes GetWord(count, countable) plus the scale
        /// word, followed by thousands and then the last three digits. Example: 2005 gives "две
        /// хиляди" (feminine two) and then "и пет".
        /// </summary>
        public static string Spell(long number)
        {
            long num = number;
            StringBuilder result = new StringBuilder();
            if (num < 0)
            {
                result.Append("минус");
                num = num * -1;
            }
            // Starts at the largest key in numbers. Dividing by 1000 each pass tries every scale
            // down to a million once, leaving num below a million.
            long counter = 1 * 1000000000000000000;
            while (num >= 1000000)
            {
                if (num >= counter)
                {
                    string name = numbers[counter];
                    // True when num is at least twice counter, that is, when the group count is 2
                    // or more, which takes the "а" ending.
                    if (num > counter * 2 - 1)
                    {
                        name = string.Format("{0}а", name);
                    }
                    result.Append(" " + GetWord(num / counter, true) + " " + name);
                    num = num % counter;
                }
                counter = counter / 1000;
            }
            // 2000 and above: the count of thousands in feminine forms plus the plural word. 1000
            // to 1999 get only the single word, with no count.
            if (num > 1999)
            {
                result.Append(" " + GetWord(num / 1000, true, true) + " хиляди");
                num = num % 1000;
            }
            else if (num > 999)
            {
                result.Append(" " + numbers[1000]);
                num = num % 1000;
            }
            // Zero is spelled only when nothing else was written, so 1000 gives just "хиляда".
            if (num == 0 && result.Length == 0)
            {
                result.Append(numbers[0]);
            }
            else
            {
                string word = GetWord(num);
                // A one-word remainder after higher groups gets a leading "и"; a multi-word one
                // already has one from formAnd. The "минус" test keeps -3 as "минус три".
                if (result.Length > 0 && result.ToString() != "минус" && word.Length > 0 && !word.Contains(" "))
                {
                    word = string.Format("и {0}", word);
                }
                result.Append(" " + word);
            }
            return result.ToString().Trim();
        }

        /// <summary>
        /// Spells 0 to 999, which is every range Spell passes; 0 yields an empty string. 400 and up
        /// are a unit word plus "стотин", 30 to 99 a unit word plus "десет", and 13 to 19 a unit
        /// word plus "надесет". A final 1 is "един", or "една" when female is set. A final 2 is
        /// "два" unless female is set, which keeps "две". formAnd then joins the pieces, so 25
        /// becomes "двадесет и пет".
        /// </summary>
        private static string GetWord(long number, bool countable = false, bool female = false)
        {
            long num = number;
            StringBuilder result = new StringBuilder();
            while (num > 0)
            {
                if (num > 399)
                {
                    result.Append(" " + string.Format("{0}стотин", numbers[num / 100]));
                    num = num % 100;
                }
                else if (num > 99)
                {
                    result.Append(" " + numbers[num - num % 100]);
                    num = num % 100;
                }
                else if (num > 29)
                {
                    result.Append(" " + string.Format("{0}десет", numbers[num / 10]));
                    num = num % 10;
                }
                else if (num > 19)
                {
                    result.Append(" " + numbers[num - num % 10]);
                    num = num % 10;
                }
                else
                {
                    if (num > 12)
                    {
                        result.Append(" " + string.Format("{0}надесет", numbers[num % 10]));
                        num = 0;
                    }
                    else
                    {
                        if (num == 1 && number % 10 == 1)
                        {
                            countable = true;
                        }
                        if (num == 1 && countable)
                        {
                            if (!female)
                            {
                                result.Append(" един");
                            }
                            else
                            {
                                result.Append(" една");
                            }
                        }
                        else if (num == 2 && number % 10 == 2 && !female)
                        {
                            result.Append(" два");
                        }
                        else
                        {
                            result.Append(" " + numbers[num]);
                        }
                        num = 0;
                    }
                }
            }
            return formAnd(result.ToString().Trim());
        }

        /// <summary>
        /// Inserts " и" before the last space, so "сто двадесет пет" becomes "сто двадесет и пет".
        /// A single word is returned unchanged.
        /// </summary>
        private static string formAnd(string word)
        {
            int index = word.LastIndexOf(" ");
            if (index != -1)
            {
                word = word.Insert(index, " и");
            }
            return word;
        }

        #region Utility

        /// <summary>
        /// Removes spaces and normalises the separator. If a separator is present, spells the whole
        /// part and appends the fractional digits as written, so "1 250,40" under a "," culture
        /// gives "хиляда двеста и петдесет лв и 40 ст". Int32.Parse throws on empty input or on
        /// values outside the int range.
        /// </summary>
        public static string digitToWords(string input)
        {
            var tempStr = Tools.Nstring(input.Replace(" ", ""));

            if (tempStr.Contains(Tools.DecimalSymbol()))
            {
                var digitStr = Tools.Nstring(tempStr); //convert decimals to current

                tempStr = Spell(Int32.Parse(digitStr.Substring(0, digitStr.IndexOf(Tools.DecimalSymbol())))) + " лв и " + tempStr.Substring(tempStr.IndexOf(Tools.DecimalSymbol()) + 1,
                                    tempStr.Length - (tempStr.IndexOf(Tools.DecimalSymbol()) + 1)) + " ст";
            }
            else
            {
                tempStr = Spell(Int32.Parse(tempStr));
            }

            return tempStr;
        }
        #endregion Utility
    }

}
