// The device stand-in: runs PelnoTo's App as the phone would, shows its current page as text,
// and takes typed commands, one a line: type NAME TEXT, pick NAME ITEM, tap NAME-or-button-text.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using pelnoto;
using Xamarin.Forms;

public class Phone : SynchronizationContext, IScreen
{
    public static App App;
    readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
    int running;

    public static Page CurrentPage => ((NavigationPage)App.MainPage).CurrentPage;

    static void Main()
    {
        Device.Shown = (title, message) => Console.WriteLine($"! {title}: {message}");
        Start();
        Console.Write(Screen());
        for (string line; (line = Console.ReadLine()) != null; Console.Write(Screen()))
            Do(line);
    }

    public static void Start()
    {
        DependencyService.Register<IScreen>(new Phone());
        App = new App();
    }

    public static void Do(string command)
    {
        var words = command.Split(' ', 3);
        var rest = command.Substring(command.IndexOf(' ') + 1);
        var named = CurrentPage.FindByName(words.Length > 1 ? words[1] : "");
        if (words[0] == "type" && named is Entry entry && words.Length == 3)
            entry.Text = words[2];
        else if (words[0] == "pick" && named is Picker picker && words.Length == 3)
            picker.SelectedItem = picker.Items.Find(item => item == words[2]);
        else if (words[0] == "tap" && (CurrentPage.FindByName(rest) ?? Elements(CurrentPage).FirstOrDefault(e => e is Button b && b.Text == rest)) is Button button)
            OnUiThread(button.Tap);
        else
            Console.WriteLine("? type NAME TEXT | pick NAME ITEM | tap NAME-or-button-text");
    }

    public static string Screen()
    {
        var screen = new StringBuilder($"== {CurrentPage.Title} ==\n");
        foreach (var element in Elements(CurrentPage))
        {
            var name = CurrentPage.Names.FirstOrDefault(named => named.Value == element).Key;
            if (element is Label label && label.Text != null)
                screen.AppendLine(label.Text);
            else if (element is Entry entry)
                screen.AppendLine($"{name}: [{entry.Text}]");
            else if (element is Picker picker)
                screen.AppendLine($"{name}: {picker.Title} <{picker.SelectedItem}> {string.Join(", ", picker.Items)}");
            else if (element is Button button)
                screen.AppendLine($"({button.Text})");
            else if (element is ListView list && list.ItemsSource != null)
                foreach (var item in list.ItemsSource)
                    screen.AppendLine(string.Join(" ", Elements(list.ItemTemplate).Where(cell => cell.Bindings.ContainsKey("Text"))
                        .Select(cell => item.GetType().GetProperty(cell.Bindings["Text"]).GetValue(item))));
        }
        return screen.ToString();
    }

    static IEnumerable<Element> Elements(Element element) => element.Children.SelectMany(child => Elements(child).Prepend(child));

    public Task<byte[]> CaptureScreenAsync() => Task.FromResult(Encoding.UTF8.GetBytes(Screen()));

    // The phone's one UI thread: a tap's handler, and every part of it that an await hands back, run here
    // until the handler is done, before the next command is read.
    static void OnUiThread(Action tap)
    {
        var ui = new Phone();
        SetSynchronizationContext(ui);
        try
        {
            tap();
            while (ui.running > 0 || ui.queue.Count > 0)
                ui.queue.Take()();
        }
        finally
        {
            SetSynchronizationContext(null);
        }
    }

    /// <summary>
    /// SynchronizationContext's own Post queues work on the thread pool, but this one queues it for
    /// OnUiThread's loop, which runs on the thread that tapped.
    /// </summary>
    public override void Post(SendOrPostCallback callback, object state) => queue.Add(() => callback(state));

    /// <summary>
    /// The base class does nothing here. Counting open operations is what lets OnUiThread keep
    /// draining until an async void handler has finished.
    /// </summary>
    public override void OperationStarted() => Interlocked.Increment(ref running);

    public override void OperationCompleted()
    {
        // When the last operation ends, an empty action is queued so that a loop blocked in Take
        // wakes up and sees the count at zero.
        if (Interlocked.Decrement(ref running) == 0)
            queue.Add(() => { });
    }
}
