// The device stand-in: starts the app through MauiProgram.CreateMauiApp() as a phone would, shows its
// pages as text and carries out a person's commands on them (see the README).
using System.Globalization;
using System.Reflection;
using IxriRex;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Handlers;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Inputs;
using Syncfusion.Maui.Popup;
using Syncfusion.Maui.Scheduler;

namespace Device
{
    public class Phone
    {
        const string AlertKey = "Microsoft.Maui.Controls.DisplayAlert";

        readonly TextWriter output;
        readonly MainLoop loop;
        readonly PhoneFacts facts;
        Window window;

        /// <summary>Starts the app with its preferences and secure storage kept in the state file.</summary>
        public Phone(string stateFile, TextWriter output)
        {
            this.output = output;
            loop = new MainLoop(output);
            facts = new PhoneFacts(output);
            DispatcherProvider.SetCurrent(loop);
            var storage = new PhoneStorage(stateFile);
            PhoneFacts.Install(typeof(Preferences), "SetDefault", storage);
            PhoneFacts.Install(typeof(SecureStorage), "SetDefault", storage);
            PhoneFacts.Install(typeof(Connectivity), "SetCurrent", facts);
            PhoneFacts.Install(typeof(DeviceInfo), "SetCurrent", facts);
            PhoneFacts.Install(typeof(PhoneDialer), "SetDefault", facts);
            loop.Run(() =>
            {
                MauiApp mauiApp = MauiProgram.CreateMauiApp();
                var context = new MauiContext(new PhoneServices(mauiApp.Services, Alert));
                var application = mauiApp.Services.GetRequiredService<IApplication>();
                window = (Window)application.CreateWindow(new ActivationState(context));
                window.ModalPushing += (s, e) => Attach(e.Modal);
                var windowHandler = new PlainWindowHandler();
                windowHandler.SetMauiContext(context);
                window.Handler = windowHandler;
                Attach(window.Page);
                if (window.Page is NavigationPage navigation)
                {
                    Attach(navigation.CurrentPage);
                }
            });
        }

        public static void SetPreference(string stateFile, string key, string value) =>
            new PhoneStorage(stateFile).Set(key, value);

        /// <summary>
        /// Stands in for MAUI's alert dialog: it prints the alert and answers at once, true
        /// whenever the alert has an accept button, whereas MAUI waits for the person to choose; so
        /// a two-button confirmation is always accepted and a one-button alert always gives false.
        /// </summary>
        Task<bool> Alert(Page page, AlertArguments alert)
        {
            output.WriteLine($"ALERT {alert.Title}: {alert.Message}");
            return Task.FromResult(alert.Accept != null);
        }

        void Attach(Page page)
        {
            if (page.Handler == null)
            {
                var handler = new PlainViewHandler();
                handler.SetMauiContext(window.Handler.MauiContext);
                page.Handler = handler;
            }
        }

        Page Top => window.Navigation.ModalStack.LastOrDefault() ?? (window.Page as NavigationPage)?.CurrentPage ?? window.Page;

        /// <summary>Carries out one command line and waits until the app's work has settled.</summary>
        public void Do(string line)
        {
            string[] words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return;
            }
            loop.Run(() =>
            {
                string name = words.ElementAtOrDefault(1), rest = words.ElementAtOrDefault(2);
                switch (words[0])
                {
                    case "show": Show(); break;
                    case "type": Type(Find(name, null), rest); break;
                    case "tap": Tap(line.Substring(4).Trim()); break;
                    case "search": ((ISearchBarController)Find(name, null)).OnSearchButtonPressed(); break;
                    case "refresh": ((IListViewController)Find(name, null)).SendRefreshing(); break;
                    case "pick": Pick(Find(name, null), rest); break;
                    case "back":
                        // Back goes to the page first; if the page doesn't handle it, the top
                        // modal is popped, and with no modal nothing more happens, where an
                        // Android phone would leave the app.
                        if (!Top.SendBackButtonPressed() && window.Navigation.ModalStack.Count > 0)
                        {
                            _ = window.Navigation.PopModalAsync();
                        }
                        break;
                    case "offline": facts.Online = false; break;
                    case "online": facts.Online = true; break;
                    default: output.WriteLine($"? {words[0]}"); break;
                }
            });
        }

        void Type(Element element, string text)
        {
            switch (element)
            {
                case InputView input: input.Text = text; break;
                case DatePicker picker: picker.Date = DateTime.Parse(text, CultureInfo.InvariantCulture); break;
                case TimePicker picker: picker.Time = TimeSpan.Parse(text, CultureInfo.InvariantCulture); break;
                case SfScheduler scheduler: scheduler.DisplayDate = DateTime.Parse(text, CultureInfo.InvariantCulture); break;
                default: throw new InvalidOperationException($"can't type into {element.GetType().Name}");
            }
        }

        void Pick(Element element, string shown)
        {
            switch (element)
            {
                case SfComboBox combo:
                    combo.SelectedItem = combo.ItemsSource.Cast<object>().FirstOrDefault(i => combo.GetDisplayText(i) == (shown ?? ""));
                    break;
                case Picker picker:
                    picker.SelectedIndex = picker.Items.IndexOf(shown);
                    break;
                case SfScheduler scheduler:
                    scheduler.View = Enum.Parse<SchedulerView>(shown);
                    break;
                default: throw new InvalidOperationException($"can't pick in {element.GetType().Name}");
            }
        }

        void Tap(string what)
        {
            if (what.StartsWith("Scheduler "))
            {
                ((SfScheduler)Find("Scheduler", null)).Tap(DateTime.Parse(what.Substring(10), CultureInfo.InvariantCulture));
                return;
            }
            int split = what.LastIndexOf(' ');
            int? item = split > 0 && int.TryParse(what.Substring(split + 1), out int n) ? n : null;
            Element element = Find(item == null ? what : what.Substring(0, split), item);
            switch (element)
            {
                case IButtonController button when ((VisualElement)element).IsEnabled:
                    button.SendPressed();
                    button.SendReleased();
                    button.SendClicked();
                    break;
                case RadioButton radio: radio.IsChecked = true; break;
                case Switch toggle: toggle.IsToggled = !toggle.IsToggled; break;
                case CheckBox check: check.IsChecked = !check.IsChecked; break;
                default:
                    var tile = (View)Ancestors(element).FirstOrDefault(e => e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any());
                    if (tile == null)
                    {
                        throw new InvalidOperationException($"{what} can't be tapped");
                    }
                    typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(tile.GestureRecognizers.OfType<TapGestureRecognizer>().First(), [tile, null]);
                    break;
            }
        }

        static IEnumerable<Element> Ancestors(Element element)
        {
            for (; element != null; element = element.Parent)
            {
                yield return element;
            }
        }

        /// <summary>The first visible element on the top page with that name, text or image source; with an item number, within that list item.</summary>
        Element Find(string what, int? item) =>
            Visible(Top, 0).FirstOrDefault(v => (item == null || v.item == item) && Names(v.element).Contains(what)).element
            ?? throw new InvalidOperationException($"no {what} on {Top.GetType().Name}");

        static IEnumerable<string> Names(Element element)
        {
            yield return element.StyleId;
            switch (element)
            {
                case Label label: yield return label.Text; break;
                case Button button: yield return button.Text; yield return Source(button.ImageSource); break;
                case ImageButton button: yield return Source(button.Source); break;
                case Image image: yield return Source(image.Source); break;
                case RadioButton radio: yield return radio.Content?.ToString(); break;
            }
        }

        static string Source(ImageSource source) => (source as FileImageSource)?.File;

        /// <summary>The visible elements under this one, each with the number of the list item that holds it (0 for none).</summary>
        static IEnumerable<(Element element, int item)> Visible(Element element, int item)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                yield break;
            }
            yield return (element, item);
            IEnumerable<(Element, int)> children = element switch
            {
                ListView list => new[] { list.HeaderElement }
                    .Concat(((ITemplatedItemsView<Cell>)list).TemplatedItems.Cast<Element>()).Select((e, i) => (e, i))
                    .Append((list.FooterElement, 0))
                    .Where(c => c.Item1 != null).SelectMany(c => Visible(c.Item1 is ViewCell cell ? cell.View : c.Item1, c.Item2)),
                IVisualTreeElement tree => tree.GetVisualChildren().OfType<Element>().SelectMany(c => Visible(c, item)),
                _ => [],
            };
            foreach (var child in children)
            {
                yield return child;
            }
        }

        /// <summary>The page on top as a person would read it.</summary>
        void Show()
        {
            output.WriteLine($"Page: {Top.GetType().Name}");
            int shownItem = 0;
            foreach (var (element, item) in Visible(Top, 0))
            {
                if (item != shownItem && item != 0)
                {
                    output.WriteLine($"Item {item}:");
                }
                shownItem = item;
                string text = Describe(element);
                if (text != null)
                {
                    output.WriteLine((item > 0 ? "  " : "") + text);
                }
            }
        }

        static string Describe(Element element)
        {
            string name = string.IsNullOrEmpty(element.StyleId) ? "" : " " + element.StyleId;
            switch (element)
            {
                case Label label: return string.IsNullOrEmpty(label.Text) ? null : label.Text;
                case Entry entry: return $"Entry{name}: {(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text)}";
                case InputView input: return $"{input.GetType().Name}{name}: {input.Text}";
                case Button button: return $"Button{name}: {button.Text ?? Source(button.ImageSource)}";
                case ImageButton button: return $"ImageButton{name}: {Source(button.Source)}";
                case Image image: return $"Image{name}: {Source(image.Source)}";
                case Switch toggle: return $"Switch{name}: {(toggle.IsToggled ? "on" : "off")}";
                case CheckBox check: return $"CheckBox{name}: {(check.IsChecked ? "on" : "off")}";
                case RadioButton radio: return $"RadioButton{name}: ({(radio.IsChecked ? "x" : " ")}) {radio.Content}";
                case DatePicker picker: return $"DatePicker{name}: {picker.Date:yyyy-MM-dd}";
                case TimePicker picker: return $"TimePicker{name}: {picker.Time:hh\\:mm}";
                case SfComboBox combo: return $"ComboBox{name}: {combo.GetDisplayText(combo.SelectedItem)}";
                case SfPopup popup: return $"Popup{name}:";
                case SfTextInputLayout layout: return layout.Hint;
                case SfScheduler scheduler:
                    var dates = scheduler.VisibleDates;
                    var lines = (scheduler.AppointmentsSource ?? Array.Empty<object>()).OfType<SchedulerAppointment>()
                        .Where(a => a.StartTime.Date >= dates[0] && a.StartTime.Date <= dates[^1]).OrderBy(a => a.StartTime)
                        .Select(a => $"\n  {a.StartTime:yyyy-MM-dd HH:mm}-{a.EndTime:HH:mm} {a.Subject} ({(a.Background as SolidColorBrush)?.Color.ToArgbHex()})");
                    return $"Scheduler{name}: {scheduler.View} {dates[0]:yyyy-MM-dd} to {dates[^1]:yyyy-MM-dd}" + string.Concat(lines);
                default: return null;
            }
        }

        class PlainWindowHandler() : ElementHandler<IWindow, object>(new PropertyMapper<IWindow, PlainWindowHandler>())
        {
            /// <summary>
            /// The window's platform element is a bare object and its mapper is empty, so no native
            /// window exists and no window property reaches a platform, unlike a real MAUI window
            /// handler.
            /// </summary>
            protected override object CreatePlatformElement() => new object();
        }

        /// <summary>A page's handler; a navigation page's requests are finished at once, as a phone's would be.</summary>
        class PlainViewHandler() : ViewHandler<IView, object>(new PropertyMapper<IView, PlainViewHandler>(), new CommandMapper<IView, PlainViewHandler>
        {
            ["RequestNavigation"] = (handler, view, request) =>
                ((Element)view).Dispatcher.Dispatch(() => ((IStackNavigation)view).NavigationFinished(((NavigationRequest)request).NavigationStack)),
        })
        {
            // Pages get a bare object with no property mappings, so nothing is drawn, measured or
            // laid out; RequestNavigation is the only command that does anything, which is what
            // lets pushes and pops still complete.
            protected override object CreatePlatformView() => new object();
        }

        /// <summary>The app's services, and the phone's alert dialog under the key MAUI asks for.</summary>
        class PhoneServices(IServiceProvider services, Func<Page, AlertArguments, Task<bool>> alert) : IKeyedServiceProvider
        {
            public object GetService(Type serviceType) => services.GetService(serviceType);

            /// <summary>
            /// Only the alert is replaced: a request with that key and exactly the delegate type of
            /// Alert gets the phone's dialog, and every other request goes to the app's services,
            /// giving null when they are not keyed.
            /// </summary>
            public object GetKeyedService(Type serviceType, object serviceKey) =>
                AlertKey.Equals(serviceKey) && serviceType == alert.GetType() ? alert : (services as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey);

            public object GetRequiredKeyedService(Type serviceType, object serviceKey) =>
                GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException($"no service {serviceType} {serviceKey}");
        }
    }
}
