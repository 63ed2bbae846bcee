/*
 * Helpers for text views that detect an ellipsized last line and style text so quoted parts stand
 * out. SetBoldedFormattedText forwards to SetHighlightedFormattedText, keeping the same size and
 * color and making quoted parts bold. SetHighlightedFormattedText splits the text on quote marks
 * and gives each piece size, style and color spans. It can optionally end the text with an image.
 */
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Widget;
using Lucy.Core.Common.Utilities;

namespace Lucy.Droid.Common.Utils
{
    public static class TextViewExtensions
    {
        public static bool IsEllipsized(this TextView textView)
        {
            var lineCount = textView.LineCount;

            if (lineCount <= 0)
            {
                return false;
            }

            // Checks only the last line; with no layout yet the result is null, which compares as
            // false.
            return textView.Layout?.GetEllipsisCount(lineCount - 1) > 0;
        }

        public static void SetBoldedFormattedText(this TextView view, string text, int regularSize, Color regularFontColor, ImageSpan attachment = null)
        {
            SetHighlightedFormattedText(view, text, regularSize, regularFontColor, TypefaceStyle.Normal, regularSize, regularFontColor, TypefaceStyle.Bold, attachment);
        }
        
        /// <summary>
        /// Highlights text between quotation mark symbols, also adds additional imageSpan if needed
        /// </summary>
        public static void SetHighlightedFormattedText(this TextView view, string text, int regularSize, Color regularFontColor, TypefaceStyle regularTypefaceStyle, int highlightedSize, Color highlightedFontColor, TypefaceStyle highlightedTypefaceStyle, ImageSpan attachment = null)
        {
            if (text == null || view == null)
            {
                return;
            }

            // Normalize quotes
            text = StringExtensions.NormalizeQuotes(text).Trim();
            var ssb = new SpannableStringBuilder();

            // Splitting on quotes puts quoted text at odd indexes, and the quote marks are
            // dropped. For example, 'Tap "Save" now' gives "Tap ", "Save" and " now", with Save
            // highlighted. With an unmatched quote, everything after it is highlighted.
            var strings = text.Split('"');
            for (var i = 0; i < strings.Length; i++)
            {
                var spannableString = new SpannableString(strings[i]);
                var isHighlighted = i % 2 != 0;

                // Applying styling
                spannableString.SetSpan(new AbsoluteSizeSpan(isHighlighted ? highlightedSize : regularSize), 0, strings[i].Length, SpanTypes.InclusiveExclusive);
                spannableString.SetSpan(new StyleSpan(isHighlighted ? highlightedTypefaceStyle : regularTypefaceStyle), 0, strings[i].Length, SpanTypes.InclusiveExclusive);
                spannableString.SetSpan(new ForegroundColorSpan(isHighlighted ? highlightedFontColor : regularFontColor), 0, strings[i].Length, SpanTypes.InclusiveExclusive);

                // Adding text
                ssb.Append(spannableString);
            }

            // Adding image if exists
            if (attachment != null)
            {
                // Two spaces are appended and the image span covers only the last one, leaving a
                // space between the text and the image.
                ssb.Append("  ");
                ssb.SetSpan(attachment, ssb.Length() - 1, ssb.Length(), 0);
            }

            view.TextFormatted = ssb;
        }
    }
}
