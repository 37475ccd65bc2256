/*
 * Helpers for WinForms dialogs and lists: toggling ListView column sorting, checking a barcode
 * text box whose text is used as a regular expression, formatting long time spans and scaling
 * images down to fit a box while keeping their aspect ratio.
 */
using BelnoRo.Text;
using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace BelnoRo.UI.Helpers
{
    static internal class UIHelpers
    {
        public static void SortListView(ref int refCurrent, int nNew, ListView lv)
        {
            // refCurrent holds the sorted column between calls: a new column starts ascending, the
            // same column flips direction; e.g. column 2 ascending clicked again becomes
            // descending, then clicking column 3 gives ascending.
            if (refCurrent != nNew)
            {
                refCurrent = nNew;
                lv.Sorting = SortOrder.Ascending;
            }
            else
                lv.Sorting = (lv.Sorting == SortOrder.Ascending) ? SortOrder.Descending : SortOrder.Ascending;
            
            lv.ListViewItemSorter = new ListViewItemComparer(refCurrent, lv.Sorting);
            lv.Sort();
        }

        public static bool ValidBarcode(Form form, TextBox tb, string title)
        {
            // An empty box is accepted without checks.
            if (tb.Text.Equals(""))
                return true;

            try
            {
                // The box text is the pattern here and the fixed string is only a sample input;
                // the match itself is unused, and the call serves to make an invalid pattern
                // throw.
                Match m = Regex.Match("ABCDEFGHIJKLMNOPQRSTUVW1234567890", tb.Text, RegexOptions.IgnoreCase);
            }
            catch(Exception ex)
            {
                tb.Focus();
                tb.SelectAll();
                return InvalidRegex(form, title, ex.Message, false);
            }

            // Text containing both parentheses asks a Yes/No question, and answering Yes still
            // accepts it.
            if(tb.Text.Contains("(") && tb.Text.Contains(")"))
            {
                tb.Focus();
                tb.SelectAll();
                return InvalidRegex(form, title, Strings.RegexContainsBraces, true);
            }

            return true;
        }

        /// <summary>
        /// Question mode shows Yes/No and returns true only for Yes; otherwise an OK error box is
        /// shown and the result is always false.
        /// </summary>
        static bool InvalidRegex(Form form, string title, string msg, bool question)
        {
            MessageBoxButtons buttons = MessageBoxButtons.OK;
            if(question)
                buttons = MessageBoxButtons.YesNo;
            MessageBoxIcon icons = MessageBoxIcon.Error;
            if(question)
                icons = MessageBoxIcon.Question;

            DialogResult res = MessageBox.Show(form, msg, Strings.InvalidBarcodeMatch + " - " + title, buttons, icons);
            if(question && res == DialogResult.Yes)
                return true;
            return false;
        }

        public static string LongTimeSpanToString(TimeSpan ts)
        {
            // Days come from the floored total, while hours and minutes are the span's own
            // components; e.g. 1 day 2 h 5 m gives 1, 2 and 5.
            return Core.Utils.Format("{0:00}:{1:00}:{2:00}", Math.Floor(ts.TotalDays), ts.Hours, ts.Minutes);
        }

        public static Image ResizeImage(Image image, int maxWidth, int maxHeight)
        {
            int newWidth = image.Width;
            int newHeight = image.Height;
            CalculateNewSize(ref newWidth, ref newHeight, maxWidth, maxHeight);
            // Returns a new bitmap and leaves the source image as it was.
            return new Bitmap(image, new Size(newWidth, newHeight));
        }

        public static void CalculateNewSize(ref int width, ref int height, int maxWidth, int maxHeight)
        {
            // Dividing by the smaller of the limit and the size keeps each ratio at least 1 for
            // positive limits, so images are only ever shrunk.
            double xRatio = (double)width / (double)Math.Min(maxWidth, width);
            double yRatio = (double)height / (double)Math.Min(maxHeight, height);

            // Both axes use the larger ratio to keep the aspect ratio; e.g. 400x200 with a 100x100
            // limit gives ratios 4 and 2, so 4 is used and the result is 100x50.
            if(xRatio < yRatio)
                xRatio = yRatio;
			else
				yRatio = xRatio;

            // The int cast truncates, so results round down.
            width = (int)((double)width / xRatio);
            height = (int)((double)height / yRatio);
        }

    }
}
