// Part of the phone stand-in: reads what a page shows, in order, as the user would see it.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace PhoneStandIn
{
    /// <summary>One visible element of the screen (a toolbar item or a list row too).</summary>
    sealed class Item
    {
        public Element Element;
        public string Kind;    // null: not shown (a layout, an image)
        public string Name;    // an input's placeholder or title
        public string Text;
        public string Caption; // the text shown just before an input
        public ListView List;  // a list row: its list and index
        public int Row;
        public bool InRow;     // an element of a list row: the row shows its text

        bool IsInput => Kind != "label" && Kind != "button" && Kind != "row" && Kind != "toolbar" && Kind != "busy";

        public bool Shown => Kind != null && !InRow && (IsInput || Kind == "busy" || !string.IsNullOrEmpty(Text));

        /// <summary>What a tap may name it by.</summary>
        public IEnumerable<string> TapKeys => new[] { Text, Element.AutomationId };

        /// <summary>What an input command may name it by.</summary>
        public IEnumerable<string> FieldKeys => new[] { Name, Element.AutomationId, Element.StyleId, Caption };

        public bool Enabled => Element.AncestorsAndSelf().OfType<VisualElement>().All(e => e.IsEnabled);

        public override string ToString()
        {
            var name = IsInput && (Name ?? Element.AutomationId ?? Element.StyleId) is string n ? $" [{n}]" : "";
            var text = Kind == "busy" ? "" : ": " + Text;
            return $"{Kind}{name}{text}{(Enabled ? "" : " (disabled)")}";
        }
    }

    static class PageReader
    {
        /// <summary>The page's toolbar, then its elements in order.</summary>
        public static List<Item> Read(Page page)
        {
            var items = page.ToolbarItems.Select(t => new Item { Element = t, Kind = "toolbar", Text = t.Text }).ToList();
            Walk(page, items);
            return items;
        }

        static void Walk(Element element, List<Item> items)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            var item = Describe(element);
            item.Caption = items.LastOrDefault(i => i.Kind == "label" && i.Shown)?.Text;
            items.Add(item);
            if (element is ListView list)
            {
                for (var i = 0; i < list.TemplatedItems.Count; i++)
                {
                    var cell = list.TemplatedItems[i];
                    var row = new Item { Element = cell, Kind = "row", List = list, Row = i };
                    items.Add(row);
                    var start = items.Count;
                    if (cell is ViewCell view && view.View != null)
                        Walk(view.View, items);
                    var inner = items.Skip(start).ToList();
                    row.Text = cell is TextCell text ? string.Join(" | ", new[] { text.Text, text.Detail }.Where(t => !string.IsNullOrEmpty(t)))
                        : string.Join(" | ", inner.Where(r => r.Shown).Select(r => r.Text));
                    inner.ForEach(r => r.InRow = true);
                }
                return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                Walk(child, items);
        }

        static Item Describe(Element element)
        {
            var item = new Item { Element = element };
            switch (element)
            {
                case Label label:
                    item.Kind = "label";
                    item.Text = label.Text ?? label.FormattedText?.ToString();
                    break;
                case Button button:
                    item.Kind = "button";
                    item.Text = button.Text;
                    break;
                case ImageButton _:
                    item.Kind = "button";
                    break;
                case Entry entry:
                    item.Kind = "entry";
                    item.Name = entry.Placeholder;
                    item.Text = entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text;
                    break;
                case Editor editor:
                    item.Kind = "editor";
                    item.Name = editor.Placeholder;
                    item.Text = editor.Text;
                    break;
                case Switch toggle:
                    item.Kind = "switch";
                    item.Text = toggle.IsToggled ? "on" : "off";
                    break;
                case CheckBox box:
                    item.Kind = "checkbox";
                    item.Text = box.IsChecked ? "on" : "off";
                    break;
                case Slider slider:
                    item.Kind = "slider";
                    item.Text = slider.Value.ToString("0.##", CultureInfo.InvariantCulture);
                    break;
                case Picker picker:
                    item.Kind = "picker";
                    item.Name = picker.Title;
                    item.Text = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "";
                    break;
                case ActivityIndicator busy when busy.IsRunning:
                    item.Kind = "busy";
                    break;
            }
            return item;
        }

        public static IEnumerable<Element> AncestorsAndSelf(this Element element)
        {
            for (; element != null && !(element is Page); element = element.Parent)
                yield return element;
        }
    }
}
