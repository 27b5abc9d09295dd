using System;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace CoreLib.Common
{
    public class PathTextBlock : DynamicBaseTextBlock
    {
        /// <summary>
        /// Shortens a backslash-separated path by swapping trailing inner segments for "\...\".
        /// After as many cuts as the segment count allows, it falls back to word ellipsis.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {

            bool isWrappingEnable = this.TextWrapping == TextWrapping.Wrap;
            Size measureSize = isWrappingEnable ? new Size(availableSize.Width, double.PositiveInfinity) : new Size(double.PositiveInfinity, availableSize.Height);
            string strText = this.Text;
            // The segment count comes from the full text. For example, "\a\b\c\" splits into 5
            // parts, with the first and last empty.
            string[] textNeedToBeCut = strText.Split('\\');
            textBlock.Text = strText;
            Size s = base.MeasureOverride(measureSize);
            int nReduceChars = 0;
            while (isWrappingEnable ? s.Height > availableSize.Height : s.Width > availableSize.Width)
            {
                bool bReduce = false;
                if (strText.Length > 0)
                {
                    // At most Length - 2 cuts are tried, which is 3 for the 5-part example. After
                    // that, trimming is left to TextTrimming on the last text set.
                    if (textNeedToBeCut.Length - 2 < nReduceChars + 1)
                    {
                        textBlock.TextTrimming = TextTrimming.WordEllipsis;
                        break;
                    }
                    // Each round cuts one more segment from the full Text rather than from the
                    // previous result.
                    string localText = this.Text;
                    strText = CutString(localText, ++nReduceChars, ref bReduce);
                }
                if (bReduce)
                {
                    textBlock.Text = strText + "...";
                }
                else
                {
                    textBlock.Text = strText;
                }
                s = base.MeasureOverride(measureSize);
            }
            return base.MeasureOverride(availableSize);
        }

        private string CutString(string str, int nreduceCn, ref bool bJustReduce)
        {
            //choose need to reduce a chinese word or english word
            string[] arrChArray = str.Split('\\');
            /*there are three situations:
             * 1. when arrChArray.Length % 2 = 0 then need cut the str 
             * by takeout some chinesewords excludes the last chinese word.
             * e.g \大学\二年级\三班\张三\document\ , need cut \大学\二年级\三班\张三\
             * 2. has no chinese words that excludes the last word. and shoud ReduceText string.
             * e.g \document\xinxi\, needcut internet => \document\xin...\
             * 3.there is no \\. need to reduce str 
            */
            string strResult = string.Empty;
            if (arrChArray.Length > 2)
            {
                string reduceTempStr = string.Empty;
                reduceTempStr += "\\";
                for (int i = nreduceCn; i > 0; i--)
                {
                    // Collects the nreduceCn segments ending just before the last part. For
                    // "\a\b\c\" and 2, this builds "\b\c\", and the result is "\a\...\".
                    reduceTempStr += arrChArray[arrChArray.Length - 2 - (i-1)] + "\\";
                }
                bJustReduce = false;
                // Replace swaps every occurrence of that run, not only the trailing one.
                strResult = str.Replace(reduceTempStr, "\\...\\");
            }
            else
            {
                // With fewer than three parts there is no inner segment to drop, so characters are
                // trimmed instead. The flag makes the caller append "...".
                bJustReduce = true;
                strResult = this.ReduceText(str);
            }
            return strResult;
        }
    }
}
