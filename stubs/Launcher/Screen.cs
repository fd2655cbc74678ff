// Stands in for the Android renderer and the phone's screen: it reads the visible page of the
// running Xamarin.Forms application as plain text, one element a line ("[N] Kind: text"), and
// carries out a user's tap or typing on a numbered element; it shows the alerts that pages ask
// for. Its members run on the main thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using MELTAZA.LANLEBEX.Cockpit.Views.Controls;
using MELTAZA.LANLEBEX.StandardControls;
using MELTAZA.LANLEBEX.StandardControls.Navigation.MasterDetail;
using MELTAZA.LANLEBEX.StandardControls.Navigation.MasterDetail.InfoBar;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Cockpit.Launcher
{
    public class Screen
    {
        private enum Area
        {
            Page,
            Menu,
            InfoBar
        }

        private class Target
        {
            public Action Tap;
            public Action<string> Type;
            public bool Enabled;
        }

        private readonly List<string> lines = new List<string>();
        private readonly List<Target> targets = new List<Target>();
        private readonly List<AlertArguments> alerts;

        /// <summary>
        /// Shows the alerts the activity took (Page.DisplayAlert), the last on top.
        /// </summary>
        public Screen(List<AlertArguments> alerts = null)
        {
            this.alerts = alerts ?? new List<AlertArguments>();
        }

        /// <summary>
        /// The page on top: the last modal page, else the current page of the menu's detail.
        /// </summary>
        public static Page CurrentPage(Application application)
        {
            Page page = application.MainPage.Navigation.ModalStack.LastOrDefault() ?? application.MainPage;
            if (page is MasterDetailPage masterDetail)
                page = masterDetail.Detail;
            return page is NavigationPage navigation ? navigation.CurrentPage : page;
        }

        /// <summary>
        /// The title, the menu when it is open, then the page's visible elements in order; a
        /// dialog covers the page it is shown on. The numbers hold until the next Read.
        /// </summary>
        public string Read()
        {
            lines.Clear();
            targets.Clear();
            Application application = Application.Current;
            Page page = application?.MainPage == null ? null : CurrentPage(application);
            if (page == null)
                return "(no page)";
            string title = (page as BasicPage)?.NavigationBar.Title;
            lines.Add("Title: " + (string.IsNullOrEmpty(title) ? page.Title : title));
            // An alert covers everything until one of its buttons is tapped.
            AlertArguments alert = alerts.LastOrDefault();
            if (alert != null)
            {
                lines.Add("Alert:");
                Add("Label", alert.Title, null, null);
                Add("Label", alert.Message, null, null);
                foreach (var (text, result) in new[] { (alert.Accept, true), (alert.Cancel, false) }.Where(button => button.Item1 != null))
                    Add("Button", text, null, () =>
                    {
                        alerts.Remove(alert);
                        alert.SetResult(result);
                    });
                return string.Join("\n", lines);
            }
            if (application.MainPage is MasterDetailPage menu && menu.IsPresented)
            {
                lines.Add("Menu:");
                Walk(menu.Master, Area.Menu, false);
                lines.Add("Page:");
            }
            Walk(page, Area.Page, false);
            return string.Join("\n", lines);
        }

        public string Tap(int number)
        {
            Target target = Find(number, out string error);
            if (target?.Tap == null)
                return error ?? $"[{number}] cannot be tapped.";
            target.Tap();
            return null;
        }

        /// <summary>
        /// Taps the first element that can be tapped and shows the text, among those the last Read
        /// numbered.
        /// </summary>
        public string Tap(string text)
        {
            foreach (Match line in Regex.Matches(string.Join("\n", lines), @"^\[(\d+)\] [^:\n]+: (.*)$", RegexOptions.Multiline))
            {
                int number = int.Parse(line.Groups[1].Value);
                if (line.Groups[2].Value.Contains(text) && targets[number - 1].Tap != null)
                    return Tap(number);
            }
            return $"Nothing that can be tapped shows \"{text}\".";
        }

        public string Type(int number, string text)
        {
            Target target = Find(number, out string error);
            if (target?.Type == null)
                return error ?? $"[{number}] takes no text.";
            target.Type(text);
            return null;
        }

        /// <summary>
        /// Opens or closes the menu, as the menu button does.
        /// </summary>
        public string ToggleMenu()
        {
            if (!(Application.Current?.MainPage is MasterDetailPage menu))
                return "The app has no menu.";
            menu.IsPresented = !menu.IsPresented;
            return null;
        }

        /// <summary>
        /// The hardware back button: it closes an open menu, else goes to the top modal page (popped
        /// when it does not handle it) or the main page. False when the app did not handle it.
        /// </summary>
        public bool Back()
        {
            Page main = Application.Current.MainPage;
            if (main is MasterDetailPage menu && menu.IsPresented)
            {
                menu.IsPresented = false;
                return true;
            }
            Page modal = main.Navigation.ModalStack.LastOrDefault();
            if (modal == null)
                return main.SendBackButtonPressed();
            if (!modal.SendBackButtonPressed())
                main.Navigation.PopModalAsync();
            return true;
        }

        private Target Find(int number, out string error)
        {
            Target target = number >= 1 && number <= targets.Count ? targets[number - 1] : null;
            error = target == null ? $"There is no [{number}]." : target.Enabled ? null : $"[{number}] is disabled.";
            return target?.Enabled == true ? target : null;
        }

        private void Walk(Element element, Area area, bool labelsRead)
        {
            if (element is VisualElement visual && !visual.IsVisible || element is NavigationBar)
                return;
            if (element is InfoBarMaster)
                area = Area.InfoBar;
            // A tappable view reads as its labels, an empty one laid over others without a name
            // of its own as their labels (its parent's); one that holds a button is tapped
            // through it.
            TapGestureRecognizer tap = (element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            if (tap != null && !All(element, false).Any(e => e is Button))
            {
                string text = LabelText(element);
                if (text == "" && string.IsNullOrEmpty(element.AutomationId) && !(element is Label) && ((IElementController)element).LogicalChildren.Count == 0 && element.Parent != null)
                    text = LabelText(element.Parent);
                Add(area == Area.InfoBar ? "Info" : "Tap", text == "" ? Name(element) : text, element, () => tap.SendTapped((View)element));
                labelsRead = true;
            }
            switch (element)
            {
                case OBPopupLayout popup when popup.IsPopupActive:
                    lines.Add("Dialog:");
                    Walk(popup.Children.Last(child => child != popup.Content), area, labelsRead);
                    return;
                case Label label:
                    if (!labelsRead)
                        Add(area == Area.Menu ? "Section" : area == Area.InfoBar ? "Info" : "Label", TextOf(label), label, null);
                    return;
                case Button button:
                    PropertyInfo isChecked = button.GetType().GetProperty("IsChecked");
                    if (isChecked?.PropertyType == typeof(bool) || isChecked?.PropertyType == typeof(bool?))
                        Add("CheckBox", ((bool?)isChecked.GetValue(button) == true ? "[x] " : "[ ] ") + button.Text, button, ((IButtonController)button).SendClicked);
                    else
                        Add(area == Area.Menu ? "Line" : "Button", string.IsNullOrEmpty(button.Text) ? Name(button) : button.Text, button, ((IButtonController)button).SendClicked);
                    return;
                case ImageButton imageButton:
                    Add("Button", Name(imageButton), imageButton, ((IButtonController)imageButton).SendClicked);
                    return;
                case Entry entry:
                    Add(entry.IsPassword ? "Password" : "Entry", Shown(entry.Text, entry.Placeholder, entry.IsPassword), entry, null, text =>
                    {
                        entry.Text = text;
                        entry.SendCompleted();
                    });
                    return;
                case Editor editor:
                    Add("Editor", Shown(editor.Text, editor.Placeholder, false), editor, null, text =>
                    {
                        editor.Text = text;
                        editor.SendCompleted();
                    });
                    return;
                case Switch toggle:
                    Add("Switch", toggle.IsToggled ? "on" : "off", toggle, () => toggle.IsToggled = !toggle.IsToggled);
                    return;
                case CheckBox checkBox:
                    Add("CheckBox", checkBox.IsChecked ? "[x]" : "[ ]", checkBox, () => checkBox.IsChecked = !checkBox.IsChecked);
                    return;
                case SliderView setting:
                    // Its canvas draws the adjusted value's marker on a ruler from the actual value's
                    // low to its high offset, within the range.
                    int actual = setting.ActualMarkerOffset;
                    int lowest = Math.Max(setting.RangeMinValue, actual + setting.SliderLowOffset);
                    int highest = Math.Min(setting.RangeMaxValue, actual + setting.SliderHighOffset);
                    Add("Slider", FormattableString.Invariant($"{setting.Title} {actual + setting.AdjustedMarkerOffset} ({lowest}..{highest})"), setting, null);
                    Walk(setting.Content, area, true);
                    return;
                case ToggleSliderView toggleSlider:
                    Switch toggleSwitch = All(toggleSlider, true).OfType<Switch>().First();
                    Add("Switch", toggleSlider.Title + (toggleSwitch.IsToggled ? " on" : " off"), toggleSwitch, () => toggleSwitch.IsToggled = !toggleSwitch.IsToggled);
                    return;
                case Slider slider:
                    Add("Slider", FormattableString.Invariant($"{slider.Value} ({slider.Minimum}..{slider.Maximum})"), slider, null,
                        text => slider.Value = double.Parse(text, System.Globalization.CultureInfo.InvariantCulture));
                    return;
                case ProgressBar progress:
                    Add("Progress", FormattableString.Invariant($"{progress.Progress * 100:0}%"), progress, null);
                    return;
                case ActivityIndicator spinner:
                    if (spinner.IsRunning)
                        Add("Busy", "", spinner, null);
                    return;
                case WebView web:
                    Add("Web", (web.Source as UrlWebViewSource)?.Url ?? WebUtility.HtmlDecode(Regex.Replace((web.Source as HtmlWebViewSource)?.Html ?? "", "<[^>]*>", " ")), web, null);
                    return;
                case ListView list:
                    ReadItems(list, area);
                    return;
            }
            IEnumerable<Element> children = ((IElementController)element).LogicalChildren;
            if (element is Grid)
                children = children.OrderBy(child => Grid.GetRow(child)).ThenBy(child => Grid.GetColumn(child));
            foreach (Element child in children.ToList())
                Walk(child, area, labelsRead);
        }

        /// <summary>
        /// Each row as its cell shows it: a templated cell by its labels, then its own controls.
        /// A tap selects the row and raises ItemTapped, as the list's renderer does.
        /// </summary>
        private void ReadItems(ListView list, Area area)
        {
            ITemplatedItemsList<Cell> cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            for (int i = 0; i < cells.Count; i++)
            {
                int index = i;
                Cell cell = cells[i];
                string selected = cell.BindingContext != null && Equals(cell.BindingContext, list.SelectedItem) ? " (selected)" : "";
                switch (cell)
                {
                    case SwitchCell switchCell:
                        Add("Switch", switchCell.Text + (switchCell.On ? " on" : " off"), cell, () => switchCell.On = !switchCell.On);
                        break;
                    case TextCell textCell:
                        Add("Item", textCell.Text + (string.IsNullOrEmpty(textCell.Detail) ? "" : " | " + textCell.Detail) + selected, cell, () => list.NotifyRowTapped(index, cell));
                        break;
                    case ViewCell viewCell when viewCell.View?.IsVisible == true:
                        Add("Item", LabelText(viewCell.View) + selected, cell, () => list.NotifyRowTapped(index, cell));
                        Walk(viewCell.View, area, true);
                        break;
                }
            }
        }

        private void Add(string kind, string text, Element element, Action tap, Action<string> type = null)
        {
            var target = new Target { Tap = tap, Type = type, Enabled = true };
            for (Element e = element; e != null; e = e.Parent)
                target.Enabled &= !(e is VisualElement visual && !visual.IsEnabled || e is Cell cell && !cell.IsEnabled);
            targets.Add(target);
            text = Regex.Replace(text ?? "", @"\s+", " ").Trim();
            bool disabled = !target.Enabled && (tap != null || type != null);
            lines.Add($"[{targets.Count}] {kind}" + (text == "" ? "" : ": " + text) + (disabled ? " (disabled)" : ""));
        }

        private static IEnumerable<Element> All(Element element, bool visibleOnly)
        {
            if (visibleOnly && element is VisualElement visual && !visual.IsVisible)
                yield break;
            yield return element;
            foreach (Element child in ((IElementController)element).LogicalChildren)
                foreach (Element descendant in All(child, visibleOnly))
                    yield return descendant;
        }

        private static string TextOf(Label label) => label.FormattedText?.ToString() ?? label.Text ?? "";

        /// <summary>
        /// The texts of the labels and the names of the pictures that the element shows.
        /// </summary>
        private static string LabelText(Element element) =>
            string.Join(" | ", All(element, true).Select(e => e is Label label ? TextOf(label) : e is Image image ? ImageName(image.Source) : null)
                .Where(text => !string.IsNullOrWhiteSpace(text)));

        /// <summary>
        /// For a view without text: its automation id, else the file of its image.
        /// </summary>
        private static string Name(Element element)
        {
            if (!string.IsNullOrEmpty(element.AutomationId))
                return element.AutomationId;
            ImageSource source = element is ImageButton button ? button.Source : All(element, true).OfType<Image>().FirstOrDefault()?.Source;
            return ImageName(source) ?? "(image)";
        }

        /// <summary>
        /// The file a picture is loaded from, as the renderer's loader is handed it: a file's
        /// name, or the file name at the end of an embedded resource's name (the string that the
        /// stream's loader holds); null for other pictures.
        /// </summary>
        private static string ImageName(ImageSource source)
        {
            if (source is FileImageSource file)
                return file.File;
            for (object target = (source as StreamImageSource)?.Stream?.Target; target != null;)
            {
                object[] values = target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Select(field => field.GetValue(target)).ToArray();
                if (values.OfType<string>().FirstOrDefault() is string resource)
                    return Regex.Match(resource, @"[^.]+\.[^.]+$").Value;
                target = values.OfType<Delegate>().FirstOrDefault()?.Target;
            }
            return null;
        }

        private static string Shown(string text, string placeholder, bool password) =>
            string.IsNullOrEmpty(text) ? "(" + placeholder + ")" : password ? new string('*', text.Length) : text;
    }
}
