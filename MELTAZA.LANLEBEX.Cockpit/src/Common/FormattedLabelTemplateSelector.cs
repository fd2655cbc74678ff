/*
 * Data template selector that renders each string item as an OBLabel and turns one embedded mailto
 * anchor into a tappable, colored span. CreateFormattedStringTemplate strips the anchor tags and
 * builds three spans when the address still appears in the visible text; otherwise it shows the
 * stripped or the original text plainly. The address is stored in the label's Resources under
 * "target", where Tap_Tapped reads it to open a mail URI.
 */
using System;
using System.Text.RegularExpressions;
using MELTAZA.LANLEBEX.StandardControls;
using MELTAZA.LANLEBEX.StandardControls.Localization;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.Cockpit.Common
{
    public class FormattedLabelTemplateSelector : DataTemplateSelector
    {
        protected override DataTemplate OnSelectTemplate(object item,
            BindableObject container)
        {
            // A null item reaches Regex.Match inside the try below and so ends up as an empty
            // label.
            var text_value = (string)item;
            return CreateFormattedStringTemplate(text_value);
        }

        private DataTemplate CreateFormattedStringTemplate(string text)
        {
            try
            {
                var labelContent = new OBLabel
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                if (Regex.Match(text, "<a.+href", RegexOptions.IgnoreCase).Success)
                {
                    // Needs at least one character before and after the anchor. Example: "A <a
                    // href=\"mailto:L\">B</a> C" gives before "A ", link "L", linkText "B", after
                    // " C".
                    var pattern = "(?<before>.+)<a.+href=\"mailto:(?<link>.+)\">(?<linkText>.+)</a>(?<after>.+)";
                    Match match = Regex.Match(text, pattern, RegexOptions.IgnoreCase);
                    if (match.Success)
                    {
                        text = Regex.Replace(text, "<a.+href[^>]+>", "", RegexOptions.IgnoreCase);
                        text = Regex.Replace(text, "</a>", "", RegexOptions.IgnoreCase);
                        // Spans are built only if the address itself still appears in the stripped
                        // text with a character on each side; in the example the stripped text "A
                        // B C" lacks "L", so it is shown plain.
                        bool matchLinkText = Regex.Match(text, "(.+)(" + match.Groups["link"].Value + ")(.+)").Success;
                        if (matchLinkText)
                        {
                            labelContent.LineBreakMode = LineBreakMode.WordWrap;
                            labelContent.FormattedText = new FormattedString();
                            labelContent.FormattedText.Spans.Add(new Span { Text = match.Groups["before"].Value });
                            labelContent.FormattedText.Spans.Add(new Span { Text = match.Groups["linkText"].Value, TextColor = OBCorporateStandards.GetColorByObColor(OBColor.Lime) });
                            labelContent.FormattedText.Spans.Add(new Span { Text = match.Groups["after"].Value });
                            labelContent.Resources.Add($"target", match.Groups["link"].Value);
                            var tap = new TapGestureRecognizer();
                            tap.Tapped += Tap_Tapped;
                            labelContent.GestureRecognizers.Add(tap);

                            // The template returns this same label instance on every call.
                            return new DataTemplate(() => { return labelContent; });
                        }
                    }
                }

                labelContent.Text = text;
                return new DataTemplate(() => { return labelContent; });
            }
            catch (Exception)
            {
                // Any exception yields an empty label instead of failing the list.
                return new DataTemplate(() => { return new OBLabel(); });
            }
        }

        /// <summary>
        /// Opens a mail URI for the address stored under "target"; any exception is ignored, so a
        /// failure leaves the tap without effect.
        /// </summary>
        async void Tap_Tapped(object sender, EventArgs e)
        {
            try
            {
                var lbl = sender as OBLabel;
                if (lbl != null)
                {
                    var target = lbl.Resources["target"];
                    await Launcher.OpenAsync(new Uri(string.Format("mailto:{0}", target)));
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
