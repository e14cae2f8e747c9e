// Stand-in for the phone's screen: what the user sees, read from the Forms pages as lines of text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace AndroidDevice
{
    /// <summary>One thing on screen: its line and the element a touch on it reaches.</summary>
    sealed class Shown
    {
        public object Element;
        public string Line;
        public string[] Keys;
        public Shown Row;
        public int RowIndex = -1;
        public Element RowOwner;
        public object RowItem;
        public List<Shown> Parts;
        /// <summary>What a tap does when the element is no view of its own (a tab, a toolbar item, a map's pin).</summary>
        public Action Tap;
    }

    /// <summary>The screen at one moment: title, tabs, toolbar, the page's views, popups and dialogs.</summary>
    sealed class Screen
    {
        // The views a list shows for its items, kept while the items stay, as a list keeps its rows.
        static readonly ConditionalWeakTable<ItemsView, List<KeyValuePair<object, View>>> realized = new ConditionalWeakTable<ItemsView, List<KeyValuePair<object, View>>>();

        readonly StringBuilder text = new StringBuilder();

        /// <summary>What a touch can reach now: the topmost popup's views when one is open, else the page's.</summary>
        public List<Shown> Touchable { get; } = new List<Shown>();

        public object Dialog { get; private set; }

        public Picker OpenPicker { get; private set; }

        public string Text => text.ToString();

        public static Screen Read(IReadOnlyList<Popup> popups, IReadOnlyList<VisualElement> openPickers)
        {
            var screen = new Screen();
            screen.ReadPages();
            foreach (var popup in popups)
            {
                screen.text.AppendLine("── popup " + popup.GetType().Name + " ──");
                screen.Touchable.Clear();
                if (popup.Content != null)
                    screen.Walk(popup.Content, screen.Touchable, null);
                screen.Print(screen.Touchable);
            }
            foreach (var picker in openPickers)
                screen.ReadOpenPicker(picker);
            foreach (var dialog in AndroidPlatform.Dialogs)
                screen.ReadDialog(dialog);
            return screen;
        }

        void ReadPages()
        {
            var pages = AndroidPlatform.VisiblePages;
            Page page = pages.LastOrDefault();
            if (page == null)
            {
                text.AppendLine("(nothing on screen)");
                return;
            }
            var navigation = pages.OfType<NavigationPage>().LastOrDefault();
            string title = page.Title;
            if (string.IsNullOrEmpty(title))
                title = pages.Select(p => p.Title).LastOrDefault(t => !string.IsNullOrEmpty(t)) ?? page.GetType().Name;
            bool canGoBack = navigation != null && navigation.StackDepth > 1 && NavigationPage.GetHasBackButton(navigation.CurrentPage);
            text.AppendLine("== " + (canGoBack ? "‹ " : "") + title + " ==");
            if (pages.Any(p => p.IsBusy))
                text.AppendLine("(busy)");

            foreach (var tabbed in pages.OfType<TabbedPage>())
            {
                var tabs = new List<string>();
                foreach (var child in tabbed.Children)
                {
                    string name = string.IsNullOrEmpty(child.Title) ? child.GetType().Name : child.Title;
                    tabs.Add(child == tabbed.CurrentPage ? "*" + name + "*" : name);
                    Touchable.Add(new Shown { Element = child, Keys = new[] { name }, Line = name, Tap = () => tabbed.CurrentPage = child });
                }
                text.AppendLine("tabs: " + string.Join(" | ", tabs));
            }

            var toolbar = pages.SelectMany(p => p.ToolbarItems).ToList();
            if (toolbar.Count > 0)
            {
                var items = new List<string>();
                foreach (var item in toolbar)
                {
                    string name = !string.IsNullOrEmpty(item.Text) ? item.Text : Name(item) ?? ImageName(item.IconImageSource) ?? "item";
                    items.Add("[" + name + "]" + (item.IsEnabled ? "" : " (disabled)"));
                    Touchable.Add(new Shown { Element = item, Keys = new[] { Name(item), item.Text, name }.Where(k => k != null).ToArray(), Line = name });
                }
                text.AppendLine("toolbar: " + string.Join(" ", items));
            }

            var views = new List<Shown>();
            if (page is ContentPage content && content.Content != null)
                Walk(content.Content, views, null);
            Touchable.AddRange(views);
            Print(views);
        }

        void Print(List<Shown> views)
        {
            foreach (var shown in views)
                if (shown.Row == null && shown.Line != null)
                    text.AppendLine("  " + shown.Line);
        }

        void ReadOpenPicker(VisualElement picker)
        {
            Touchable.Clear();
            switch (picker)
            {
                case Picker p:
                    OpenPicker = p;
                    text.AppendLine("!! picker" + (string.IsNullOrEmpty(p.Title) ? "" : " " + p.Title) + ": " + string.Join(" | ", p.Items) + "   (pick ITEM)");
                    break;
                case DatePicker d:
                    text.AppendLine("!! date picker: " + d.Date.ToString("yyyy-MM-dd") + "   (date YYYY-MM-DD)");
                    break;
                case TimePicker t:
                    text.AppendLine("!! time picker: " + t.Time.ToString(@"hh\:mm") + "   (time HH:MM)");
                    break;
            }
            Touchable.Add(new Shown { Element = picker, Keys = new string[0], Line = "" });
        }

        void ReadDialog(object dialog)
        {
            Dialog ??= dialog;
            switch (dialog)
            {
                case AlertArguments alert:
                    text.AppendLine("!! alert: " + Join(alert.Title, alert.Message) + "  " + Buttons(alert.Accept, alert.Cancel));
                    break;
                case ActionSheetArguments sheet:
                    text.AppendLine("!! action sheet: " + (sheet.Title ?? "") + "  " + Buttons((sheet.Buttons ?? Enumerable.Empty<string>()).Append(sheet.Destruction).Append(sheet.Cancel).ToArray()));
                    break;
                case PromptArguments prompt:
                    text.AppendLine("!! prompt: " + Join(prompt.Title, prompt.Message) + (string.IsNullOrEmpty(prompt.Placeholder) ? "" : " ‹" + prompt.Placeholder + "›")
                        + (string.IsNullOrEmpty(prompt.InitialValue) ? "" : " \"" + prompt.InitialValue + "\"") + "  " + Buttons(prompt.Accept, prompt.Cancel) + "   (answer TEXT)");
                    break;
            }
        }

        static string Join(string title, string message) =>
            string.Join(" — ", new[] { title, message }.Where(s => !string.IsNullOrEmpty(s))).Replace("\r", "").Replace("\n", " ");

        static string Buttons(params string[] buttons) => string.Join(" ", buttons.Where(b => !string.IsNullOrEmpty(b)).Select(b => "[" + b + "]"));

        /// <summary>
        /// Nothing here measures or clips, so a visible view is listed even where a phone's screen
        /// would cut it off or leave it off screen.
        /// </summary>
        void Walk(Element element, List<Shown> into, Shown row)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            switch (element)
            {
                case Label label:
                    string labelText = LabelText(label);
                    if (!string.IsNullOrWhiteSpace(labelText))
                        Add(into, row, label, Tappable(label) ? "[" + labelText + "]" : labelText, Name(label), labelText);
                    return;
                case Button button:
                    string buttonText = !string.IsNullOrEmpty(button.Text) ? button.Text : Name(button) ?? ImageName(button.ImageSource) ?? "button";
                    Add(into, row, button, "[" + buttonText + "]" + Disabled(button), Name(button), button.Text, buttonText);
                    return;
                case ImageButton imageButton:
                    string imageName = Name(imageButton) ?? ImageName(imageButton.Source) ?? "image button";
                    Add(into, row, imageButton, "[" + imageName + "]" + Disabled(imageButton), Name(imageButton), ImageName(imageButton.Source), imageName);
                    return;
                case Entry entry:
                    Add(into, row, entry, Field(entry, entry.IsPassword ? Quote(new string('•', (entry.Text ?? "").Length)) : Quote(entry.Text), entry.Placeholder), Named(entry).Append(entry.Placeholder).ToArray());
                    return;
                case Editor editor:
                    Add(into, row, editor, Field(editor, Quote(editor.Text), editor.Placeholder), Name(editor), editor.Placeholder);
                    return;
                case SearchBar search:
                    Add(into, row, search, Field(search, Quote(search.Text), search.Placeholder), Name(search), search.Placeholder);
                    return;
                case Picker picker:
                    string selected = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? "«" + picker.Items[picker.SelectedIndex] + "»" : "«»";
                    Add(into, row, picker, Field(picker, selected, picker.Title) + " {" + string.Join(" | ", picker.Items) + "}", Named(picker).Append(picker.Title).ToArray());
                    return;
                case DatePicker date:
                    Add(into, row, date, Field(date, date.Date.ToString("yyyy-MM-dd"), null), Name(date));
                    return;
                case TimePicker time:
                    Add(into, row, time, Field(time, time.Time.ToString(@"hh\:mm"), null), Name(time), time.Time.ToString(@"hh\:mm"));
                    return;
                case Switch toggle:
                    Add(into, row, toggle, Field(toggle, toggle.IsToggled ? "on" : "off", null), Named(toggle));
                    return;
                case CheckBox check:
                    Add(into, row, check, Field(check, check.IsChecked ? "[x]" : "[ ]", null), Named(check));
                    return;
                case Stepper stepper:
                    // Its two buttons: tap - or + (the N-th stepper's: -#N, +#N).
                    Add(into, row, stepper, Field(stepper, "[-] " + stepper.Value + " [+]", null), Named(stepper));
                    into.Add(new Shown { Element = stepper, Keys = new[] { "-", "−" }, Row = row, Tap = () => stepper.Value -= stepper.Increment });
                    into.Add(new Shown { Element = stepper, Keys = new[] { "+" }, Row = row, Tap = () => stepper.Value += stepper.Increment });
                    return;
                case ActivityIndicator spinner:
                    if (spinner.IsRunning)
                        Add(into, row, spinner, "(loading)", Name(spinner));
                    return;
                case Image image:
                    if (Tappable(image))
                    {
                        string name = Name(image) ?? ImageName(image.Source) ?? "image";
                        Add(into, row, image, "[" + name + "]", Name(image), ImageName(image.Source), name);
                    }
                    return;
                case ListView list:
                    WalkListView(list, into, row);
                    return;
                case ItemsView items:
                    WalkItemsView(items, into, row);
                    return;
                case Layout layout when row == null && BindableLayout.GetItemsSource(layout) != null:
                    var source = BindableLayout.GetItemsSource(layout).Cast<object>().ToList();
                    var children = ((IElementController)layout).LogicalChildren.OfType<View>().ToList();
                    AddList(into, layout, children.Count);
                    for (int i = 0; i < children.Count; i++)
                        AddRow(into, layout, i, i < source.Count ? source[i] : children[i].BindingContext, children[i]);
                    return;
            }
            if (element.GetType().GetMethod("GetPointLines", Type.EmptyTypes)?.Invoke(element, null) is IEnumerable<string> series)
            {
                Add(into, row, element, (Name(element) ?? "chart") + ": " + string.Join(" / ", series), Name(element));
                return;
            }
            var sendPinClicked = element.GetType().GetMethod("SendPinClicked");
            if (sendPinClicked != null && element.GetType().GetProperty("Pins")?.GetValue(element) is IEnumerable pins)
            {
                Add(into, row, element, (Name(element) ?? "map") + ":", Name(element));
                foreach (var pin in pins.Cast<object>().ToList())
                {
                    string label = pin.GetType().GetProperty("Label")?.GetValue(pin) as string;
                    string address = pin.GetType().GetProperty("Address")?.GetValue(pin) as string;
                    Add(into, row, pin, "  [pin " + label + (string.IsNullOrEmpty(address) ? "" : " (" + address + ")") + "]", "pin " + label, label, address);
                    into[into.Count - 1].Tap = () => sendPinClicked.Invoke(element, new[] { pin });
                }
                return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                Walk(child, into, row);
        }

        void WalkListView(ListView list, List<Shown> into, Shown row)
        {
            if (list.Header is View header)
                Walk(header, into, row);
            var cells = list.TemplatedItems;
            AddList(into, list, cells.Count);
            // All cells are read, including rows a phone's list would leave off screen until
            // scrolled to.
            for (int i = 0; i < cells.Count; i++)
                AddRow(into, list, i, cells[i].BindingContext, cells[i]);
            if (list.Footer is View footer)
                Walk(footer, into, row);
        }

        void WalkItemsView(ItemsView view, List<Shown> into, Shown row)
        {
            var structured = view as StructuredItemsView;
            if (structured?.Header is View header)
                Walk(header, into, row);
            var items = Items(view);
            // Every item gets a row view here, unlike an Android list, which creates views only
            // for the rows in view. A view is kept while an equal item stays in the list, so what
            // was typed or toggled in a row survives between reads.
            var rows = realized.GetValue(view, v => new List<KeyValuePair<object, View>>());
            var now = new List<KeyValuePair<object, View>>();
            foreach (var item in items)
            {
                int at = rows.FindIndex(r => Equals(r.Key, item));
                View rowView;
                if (at >= 0)
                {
                    rowView = rows[at].Value;
                    rows.RemoveAt(at);
                }
                else
                {
                    var template = view.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, view) : view.ItemTemplate;
                    rowView = template?.CreateContent() as View ?? new Label { Text = item?.ToString() };
                    rowView.BindingContext = item;
                    view.AddLogicalChild(rowView);
                }
                now.Add(new KeyValuePair<object, View>(item, rowView));
            }
            foreach (var gone in rows)
                view.RemoveLogicalChild(gone.Value);
            rows.Clear();
            rows.AddRange(now);

            AddList(into, view, items.Count);
            if (items.Count == 0)
            {
                if (view.EmptyView is View empty)
                    Walk(empty, into, row);
                else if (view.EmptyView != null)
                    Add(into, row, view, view.EmptyView.ToString());
            }
            for (int i = 0; i < now.Count; i++)
                AddRow(into, view, i, now[i].Key, now[i].Value);
            if (structured?.Footer is View footer)
                Walk(footer, into, row);
        }

        // The items a list shows: a list that reports its changes is followed, any other is read once
        // when it is set, as the platform's list copies it.
        static readonly ConditionalWeakTable<ItemsView, Tuple<object, List<object>>> sources = new ConditionalWeakTable<ItemsView, Tuple<object, List<object>>>();

        static List<object> Items(ItemsView view)
        {
            var source = view.ItemsSource;
            if (source == null)
                return new List<object>();
            if (source is System.Collections.Specialized.INotifyCollectionChanged)
                return source.Cast<object>().ToList();
            if (!sources.TryGetValue(view, out var copy) || copy.Item1 != source)
            {
                copy = Tuple.Create((object)source, source.Cast<object>().ToList());
                sources.AddOrUpdate(view, copy);
            }
            return copy.Item2;
        }

        // A list's heading line: its name and how many rows it has.
        void AddList(List<Shown> into, Element list, int count)
        {
            into.Add(new Shown { Element = list, Keys = new[] { Name(list) }.Where(k => k != null).ToArray(), Line = (Name(list) ?? "list") + ": " + (count == 0 ? "(empty)" : count + (count == 1 ? " row" : " rows")) });
        }

        void AddRow(List<Shown> into, Element owner, int index, object item, object rowElement)
        {
            var row = new Shown { Element = rowElement, RowIndex = index, RowOwner = owner, RowItem = item, Parts = new List<Shown>() };
            switch (rowElement)
            {
                case ViewCell cell when cell.View != null:
                    Walk(cell.View, row.Parts, row);
                    break;
                case TextCell textCell:
                    Add(row.Parts, row, textCell, textCell.Text, textCell.Text);
                    if (!string.IsNullOrEmpty(textCell.Detail))
                        Add(row.Parts, row, textCell, textCell.Detail, textCell.Detail);
                    break;
                case Element element:
                    Walk(element, row.Parts, row);
                    break;
            }
            string line = string.Join(" · ", row.Parts.Select(p => p.Line).Where(l => l != null));
            row.Line = "  - " + (line.Length > 0 ? line : item?.ToString() ?? "");
            row.Keys = new[] { line };
            into.Add(row);
            into.AddRange(row.Parts);
        }

        static void Add(List<Shown> into, Shown row, object element, string line, params string[] keys) =>
            into.Add(new Shown { Element = element, Line = line.Replace("\r", "").Replace("\n", " "), Keys = keys.Where(k => !string.IsNullOrEmpty(k)).ToArray(), Row = row });

        static string Field(Element element, string value, string hint) =>
            (Name(element) != null ? Name(element) + ": " : "") + value + (string.IsNullOrEmpty(hint) ? "" : " ‹" + hint + "›") + Disabled(element as VisualElement);

        static string Disabled(VisualElement element) => element != null && !element.IsEnabled ? " (disabled)" : "";

        static string Quote(string value) => "\"" + (value ?? "") + "\"";

        public static string Name(Element element) => string.IsNullOrEmpty(element?.StyleId) ? null : element.StyleId;

        // A control with no name is known by the labels beside it in its layout, as the user reads them.
        static string[] Named(View view) => Name(view) != null ? new[] { Name(view) }
            : view.Parent is Layout<View> layout ? layout.Children.OfType<Label>().Select(LabelText).Where(t => !string.IsNullOrWhiteSpace(t)).ToArray() : new string[0];

        static string ImageName(ImageSource source) => (source as FileImageSource)?.File ?? (source as UriImageSource)?.Uri?.ToString();

        public static string LabelText(Label label) =>
            label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;

        /// <summary>True when a tap on the view reaches a tap gesture on it, on a view around it or on one laid over it.</summary>
        public static bool Tappable(View view) =>
            view is Label label && label.FormattedText != null && label.FormattedText.Spans.Any(s => s.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
            || Hit(view) != null;

        /// <summary>
        /// The view whose tap gesture a finger on this view reaches, as Android hands a touch down the views:
        /// in a grid, children laid later over the same cells come first (they are on top), then the view
        /// itself and what it holds, then the children under it, then the parent. Null when none has one.
        /// </summary>
        public static View Hit(View view)
        {
            var path = new List<View>();
            for (Element e = view; e is View v; e = e.Parent)
                path.Insert(0, v);
            return Dispatch(path, 0);
        }

        static View Dispatch(List<View> path, int level)
        {
            var node = path[level];
            if (level + 1 < path.Count)
            {
                var next = path[level + 1];
                var over = new List<View>();
                var under = new List<View>();
                // Only a Grid's children are checked for views laid over or under the path. On
                // Android, a touch also goes to the topmost of the overlapping children of other
                // layouts, such as an AbsoluteLayout.
                if (node is Grid grid)
                {
                    var children = grid.Children.ToList();
                    int at = children.IndexOf(next);
                    for (int i = children.Count - 1; i >= 0; i--)
                        if (i != at && children[i].IsVisible && !children[i].InputTransparent && Overlap(children[i], next) && (i < at || Fills(children[i])))
                            (i > at ? over : under).Add(children[i]);
                }
                var hit = over.FirstOrDefault(HasTap) ?? Dispatch(path, level + 1) ?? under.FirstOrDefault(HasTap);
                if (hit != null)
                    return hit;
            }
            return HasTap(node) ? node : null;
        }

        // A view aligned to a side of its cell (a floating button in a corner) lies over only part of what is under it.
        static bool Fills(View view) => view.HorizontalOptions.Alignment == LayoutAlignment.Fill && view.VerticalOptions.Alignment == LayoutAlignment.Fill;

        static bool HasTap(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        /// <summary>
        /// Overlap is judged by row and column spans, not by laid-out bounds. Two views in the same
        /// cell count as overlapping even where their drawn areas would not touch on a phone.
        /// </summary>
        static bool Overlap(View a, View b) =>
            Grid.GetRow(a) < Grid.GetRow(b) + Grid.GetRowSpan(b) && Grid.GetRow(b) < Grid.GetRow(a) + Grid.GetRowSpan(a)
            && Grid.GetColumn(a) < Grid.GetColumn(b) + Grid.GetColumnSpan(b) && Grid.GetColumn(b) < Grid.GetColumn(a) + Grid.GetColumnSpan(a);

        public static string DateText(DateTime date) => date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
    }
}
