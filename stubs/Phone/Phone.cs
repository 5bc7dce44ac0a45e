// Stand-in for the phone: starts the app as Android does (the activity marked MainLauncher = true)
// and shows its screen as text: the page's title, then each visible element in order with its kind
// and its text or value, then any open popup. Commands act as the user's finger would:
//   tap TEXT | type FIELD TEXT | toggle FIELD | slide FIELD VALUE | pick FIELD ITEM | back | wait SECONDS
// TEXT is an element's text or AutomationId; FIELD is an input's placeholder or title, AutomationId,
// x:Name or the text shown just before it ("quoted" when it holds spaces). After each command the
// phone waits for the app to settle: its main thread idle for a short while, and no async void
// method begun on it still running (unless the thread has been idle for a second).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Plugin.BLE;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Stopwatch = System.Diagnostics.Stopwatch;

namespace PhoneStandIn
{
    public sealed class Phone : IDisposable
    {
        static readonly TimeSpan Quiet = TimeSpan.FromMilliseconds(30), Waiting = TimeSpan.FromSeconds(1),
            Longest = TimeSpan.FromSeconds(5), NotResponding = TimeSpan.FromSeconds(10);
        readonly Type _launcher;
        readonly ConcurrentQueue<Exception> _crashes = new ConcurrentQueue<Exception>();
        ActivityThread _process;

        Phone(Type launcher) => _launcher = launcher;

        /// <summary>Starts the app whose launcher activity is in the assembly (the Android head).</summary>
        public static Phone Start(Assembly launcherAssembly) => Start(Launcher(launcherAssembly));

        public static Phone Start(Type launcherActivity)
        {
            var phone = new Phone(launcherActivity);
            phone.Boot();
            return phone;
        }

        /// <summary>The activity marked MainLauncher = true, as Android's launcher finds it.</summary>
        public static Type Launcher(Assembly assembly)
        {
            var launchers = assembly.GetTypes()
                .Where(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true).ToList();
            if (launchers.Count != 1)
                throw new InvalidOperationException($"{assembly.GetName().Name} has {launchers.Count} activities marked MainLauncher = true");
            return launchers[0];
        }

        /// <summary>Starts the app anew, as if its process had been killed: files in GARRIVAN_DATA stay.</summary>
        public void Restart() => Boot();

        public void Dispose() => _process.Looper.Quit();

        void Boot()
        {
            _process = ActivityThread.Start();
            Popups.Clear();
            // The new process gets its own Bluetooth adapter over the same sensors, which keep
            // their state as real devices do.
            if (CrossBluetoothLE.Current is SimulatedBluetoothLE bluetooth)
                CrossBluetoothLE.Current = new SimulatedBluetoothLE(bluetooth.Sensors);
            _process.Looper.Crashed += _crashes.Enqueue;
            _process.Launch(_launcher);
            Settle();
        }

        /// <summary>Runs one command, waits for the app to settle and returns the screen.</summary>
        public string Do(string command)
        {
            var message = Run(command.Trim());
            Settle();
            return message == null ? Screen() : $"! {message}\n{Screen()}";
        }

        public string Screen()
        {
            var screen = new StringBuilder();
            var message = OnMain(() => { Draw(screen); return null; });
            var text = new StringBuilder();
            while (_crashes.TryDequeue(out var crash))
            {
                Console.Error.WriteLine(crash);
                text.AppendLine($"! the app crashed: {crash.GetType().Name}: {crash.Message}");
            }
            if (message != null) text.AppendLine("! " + message);
            return text.Append(screen).ToString().TrimEnd();
        }

        void Draw(StringBuilder text)
        {
            var activity = _process.Activities.LastOrDefault();
            var page = (activity as FormsAppCompatActivity)?.ShownPages.LastOrDefault();
            if (activity == null)
                text.AppendLine("(the app is not running)");
            else if (page == null)
                text.AppendLine($"({activity.GetType().Name} shows nothing)");
            else
                Draw(text, page.Title ?? "(no title)", page);
            foreach (var popup in Popups.Stack())
                Draw(text, "popup:", popup);
        }

        static void Draw(StringBuilder text, string heading, Page page)
        {
            text.AppendLine(heading);
            foreach (var item in PageReader.Read(page).Where(i => i.Shown))
                text.AppendLine("  " + item);
        }

        void Settle()
        {
            var looper = _process.Looper;
            for (var clock = Stopwatch.StartNew(); clock.Elapsed < Longest; Thread.Sleep(5))
            {
                var quiet = looper.QuietFor;
                if (looper.IsIdle && quiet >= Quiet && (looper.Operations == 0 || quiet >= Waiting))
                    return;
            }
        }

        string Run(string command)
        {
            var verb = command.Split(' ')[0];
            var rest = command.Substring(verb.Length).Trim();
            var (field, argument) = Split(rest);
            switch (verb)
            {
                case "tap": return OnMain(() => Tap(Unquote(rest)));
                case "type": return OnMain(() => Type(field, argument));
                case "toggle": return OnMain(() => Toggle(Unquote(rest)));
                case "slide": return OnMain(() => Slide(field, argument));
                case "pick": return OnMain(() => Pick(field, argument));
                case "back": return OnMain(Back);
                case "wait":
                    if (!double.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds) || seconds < 0)
                        return $"wait: \"{rest}\" is not a number of seconds";
                    Thread.Sleep(TimeSpan.FromSeconds(seconds));
                    return null;
                default: return $"unknown command \"{verb}\" (tap, type, toggle, slide, pick, back, wait)";
            }
        }

        /// <summary>Acts on the main thread, as touches do; what the app throws there stops it.</summary>
        string OnMain(Func<string> act)
        {
            string message = null;
            void Act()
            {
                try { message = act(); }
                catch (Exception e) { _crashes.Enqueue(e); }
            }
            return _process.Looper.Send(Act, NotResponding) ? message : "the app is not responding";
        }

        static (string, string) Split(string rest)
        {
            var end = rest.StartsWith("\"") ? rest.IndexOf('"', 1) + 1 : rest.IndexOf(' ');
            if (end <= 0) return (Unquote(rest), "");
            return (Unquote(rest.Substring(0, end)), Unquote(rest.Substring(end).Trim()));
        }

        static string Unquote(string text) => text.Length > 1 && text.StartsWith("\"") && text.EndsWith("\"") ? text.Substring(1, text.Length - 2) : text;

        /// <summary>The elements the finger can reach: the top popup's when one is open, else the page's.</summary>
        List<Item> Reachable()
        {
            var page = Popups.Stack().LastOrDefault()
                ?? (_process.Activities.LastOrDefault() as FormsAppCompatActivity)?.ShownPages.LastOrDefault();
            return page == null ? new List<Item>() : PageReader.Read(page);
        }

        static List<Item> Named(IEnumerable<Item> items, Func<Item, IEnumerable<string>> keys, string name)
        {
            var exact = items.Where(i => keys(i).Contains(name)).ToList();
            return exact.Count > 0 ? exact : items.Where(i => keys(i).Any(k => string.Equals(k?.Trim(), name, StringComparison.OrdinalIgnoreCase))).ToList();
        }

        string Tap(string text)
        {
            var named = Named(Reachable(), i => i.TapKeys, text);
            if (named.Count == 0)
                return $"tap: nothing called \"{text}\" on the screen";
            foreach (var item in named)
            {
                var tap = TapOf(item);
                if (tap == null) continue;
                if (!item.Enabled) return $"tap: \"{text}\" is disabled";
                tap();
                return null;
            }
            return $"tap: \"{text}\" is not tappable";
        }

        /// <summary>What a touch on the element does: it goes to the innermost button, tap gesture or list row that holds it.</summary>
        static Action TapOf(Item item)
        {
            if (item.Element is ToolbarItem tool)
                return ((IMenuItemController)tool).Activate;
            if (item.List != null)
                return () => item.List.NotifyRowTapped(item.Row, (Cell)item.Element);
            foreach (var element in item.Element.AncestorsAndSelf())
            {
                if (element is IButtonController button)
                    return button.SendClicked;
                if (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                    return () => view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList().ForEach(r => r.SendTapped(view));
                if (element is Cell cell && cell.Parent is ListView list)
                    return () => list.NotifyRowTapped(list.TemplatedItems.IndexOf(cell), cell);
            }
            return null;
        }

        /// <summary>The input named so, or why there is none.</summary>
        T Field<T>(string verb, string name, out string message) where T : VisualElement
        {
            var item = Named(Reachable().Where(i => i.Element is T), i => i.FieldKeys, name).FirstOrDefault();
            var kind = typeof(T) == typeof(InputView) ? "entry" : typeof(T).Name.ToLowerInvariant();
            message = item == null ? $"{verb}: no {kind} called \"{name}\" on the screen"
                : item.Enabled ? null : $"{verb}: \"{name}\" is disabled";
            return message == null ? (T)item.Element : null;
        }

        static void Set(VisualElement element, BindableProperty property, object value) =>
            ((IElementController)element).SetValueFromRenderer(property, value);

        static void Set(VisualElement element, BindablePropertyKey key, object value) =>
            ((IElementController)element).SetValueFromRenderer(key, value);

        /// <summary>Focuses the input, clears it, types the text a key at a time and leaves it.</summary>
        string Type(string name, string text)
        {
            var input = Field<InputView>("type", name, out var message);
            if (input == null) return message;
            if (input.IsReadOnly) return $"type: \"{name}\" is read-only";
            var looper = _process.Looper;
            var typed = text.Substring(0, Math.Min(text.Length, Math.Max(input.MaxLength, 0)));
            looper.Post(() => Set(input, VisualElement.IsFocusedPropertyKey, true));
            if (!string.IsNullOrEmpty(input.Text))
                looper.Post(() => Set(input, InputView.TextProperty, ""));
            for (var i = 1; i <= typed.Length; i++)
            {
                var part = typed.Substring(0, i);
                looper.Post(() => Set(input, InputView.TextProperty, part));
            }
            looper.Post(() => Set(input, VisualElement.IsFocusedPropertyKey, false));
            return null;
        }

        string Toggle(string name)
        {
            var toggle = Field<Switch>("toggle", name, out var message);
            if (toggle != null)
                Set(toggle, Switch.IsToggledProperty, !toggle.IsToggled);
            else if (Field<CheckBox>("toggle", name, out _) is CheckBox box)
                Set(box, CheckBox.IsCheckedProperty, !box.IsChecked);
            else
                return message.Replace("no switch", "no switch or check box");
            return null;
        }

        string Slide(string name, string value)
        {
            if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
                return $"slide: \"{value}\" is not a number";
            var slider = Field<Slider>("slide", name, out var message);
            if (slider == null) return message;
            Set(slider, Slider.ValueProperty, Math.Max(slider.Minimum, Math.Min(slider.Maximum, number)));
            return null;
        }

        /// <summary>Opens the picker's dialog (it is focused), chooses the item and closes it.</summary>
        string Pick(string name, string choice)
        {
            var picker = Field<Picker>("pick", name, out var message);
            if (picker == null) return message;
            var index = picker.Items.IndexOf(choice);
            if (index < 0)
                index = picker.Items.ToList().FindIndex(i => string.Equals(i, choice, StringComparison.OrdinalIgnoreCase));
            if (index < 0)
                return $"pick: \"{name}\" has no \"{choice}\" ({string.Join(", ", picker.Items)})";
            var looper = _process.Looper;
            looper.Post(() => Set(picker, VisualElement.IsFocusedPropertyKey, true));
            looper.Post(() => Set(picker, Picker.SelectedIndexProperty, index));
            looper.Post(() => Set(picker, VisualElement.IsFocusedPropertyKey, false));
            return null;
        }

        /// <summary>The system back button: the top popup takes it first (it closes unless it says it used it), then the activity.</summary>
        string Back()
        {
            var popup = Popups.Stack().LastOrDefault();
            if (popup != null)
            {
                if (!popup.SendBackButtonPressed())
                    Popups.Pop();
                return null;
            }
            var activity = _process.Activities.LastOrDefault();
            if (activity == null)
                return "back: the app is not running";
            activity.OnBackPressed();
            return null;
        }
    }
}
