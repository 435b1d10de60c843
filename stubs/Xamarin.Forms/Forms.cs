// Xamarin.Forms stand-in: the members PelnoTo's pages call, and the loader behind each page's InitializeComponent().
// There is no renderer: the device stand-in (stubs/Device) shows the element tree as text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Xamarin.Forms
{
    public class Element
    {
        public List<Element> Children = new List<Element>();
        public Dictionary<string, string> Bindings = new Dictionary<string, string>();
        public bool IsEnabled { get; set; } = true;
        public bool IsVisible { get; set; } = true;
    }

    public class Page : Element
    {
        public Dictionary<string, Element> Names = new Dictionary<string, Element>();
        public string Title { get; set; }
        public NavigationPage Navigation { get; set; }

        public Element FindByName(string name) => Names.GetValueOrDefault(name);

        /// <summary>
        /// This returns at once after reporting through Device.Shown, whereas in Xamarin.Forms the
        /// task completes only when the alert is dismissed.
        /// </summary>
        public Task DisplayAlert(string title, string message, string cancel)
        {
            Device.Shown?.Invoke(title, message);
            return Task.CompletedTask;
        }
    }

    public class ContentPage : Page { }

    public class NavigationPage : Page
    {
        public List<Page> Stack = new List<Page>();

        public NavigationPage(Page root) => PushAsync(root);

        public Page CurrentPage => Stack.Last();

        /// <summary>
        /// This completes at once, with no animation, unlike Xamarin.Forms.
        /// </summary>
        public Task PushAsync(Page page)
        {
            page.Navigation = this;
            Stack.Add(page);
            return Task.CompletedTask;
        }
    }

    public class Application
    {
        public Page MainPage { get; set; }
    }

    public class ImageSource
    {
        public Uri Uri;

        public static ImageSource FromUri(Uri uri) => new ImageSource { Uri = uri };
    }

    public class Image : Element { public ImageSource Source { get; set; } }
    public class Label : Element { public string Text { get; set; } }
    public class Entry : Element { public string Text { get; set; } }
    public class ActivityIndicator : Element { public bool IsRunning { get; set; } }
    public class StackLayout : Element { }
    public class ScrollView : Element { }
    public class DataTemplate : Element { }
    public class ViewCell : Element { }

    public class Button : Element
    {
        public string Text { get; set; }
        public event EventHandler Clicked;

        public void Tap() => Clicked?.Invoke(this, EventArgs.Empty);
    }

    public class Picker : Element
    {
        public string Title { get; set; }
        public List<string> Items = new List<string>();
        public object SelectedItem { get; set; }
    }

    public class ListView : Element
    {
        public IEnumerable ItemsSource { get; set; }
        public DataTemplate ItemTemplate { get; set; }
    }

    public static class DependencyService
    {
        static readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public static void Register<T>(T service) => services[typeof(T)] = service;

        /// <summary>
        /// An unregistered type throws KeyNotFoundException here, whereas Xamarin.Forms returns
        /// null.
        /// </summary>
        public static T Get<T>() => (T)services[typeof(T)];
    }

    public static class Device
    {
        // What the phone shows over the page: an alert (title, message) or a link it opens ("open", link).
        public static Action<string, string> Shown;

        /// <summary>
        /// This only reports the link through Shown, whereas Xamarin.Forms hands it to the platform
        /// to open.
        /// </summary>
        public static void OpenUri(Uri uri) => Shown?.Invoke("open", uri.ToString());
    }
}

namespace Xamarin.Forms.Xaml
{
    public enum XamlCompilationOptions { Skip, Compile }

    public class XamlCompilationAttribute : Attribute
    {
        /// <summary>
        /// The option is dropped here, while the Xamarin.Forms attribute keeps it.
        /// </summary>
        public XamlCompilationAttribute(XamlCompilationOptions options) { }
    }

    public static class XamlLoader
    {
        // Builds the page from its XAML, embedded as <class name>.xaml, and sets the field of each x:Name.
        public static void Load(Page page)
        {
            var type = page.GetType();
            using (var xaml = type.Assembly.GetManifestResourceStream(type.Name + ".xaml"))
                Fill(page, XElement.Load(xaml), page);
            foreach (var named in page.Names)
                type.GetField(named.Key, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(page, named.Value);
        }

        static void Fill(Element element, XElement xml, Page page)
        {
            var type = element.GetType();
            // Attributes set only string and bool properties here, while Xamarin.Forms XAML
            // converts other types too, such as numbers and image sources.
            foreach (var attribute in xml.Attributes())
            {
                var name = attribute.Name.LocalName;
                var value = attribute.Value;
                if (attribute.Name == XName.Get("Name", "http://schemas.microsoft.com/winfx/2009/xaml"))
                    page.Names[value] = element;
                else if (value.StartsWith("{Binding "))
                    element.Bindings[name] = value.Substring(9).TrimEnd('}');
                else if (type.GetEvent(name) is EventInfo handler)
                    handler.AddEventHandler(element, Delegate.CreateDelegate(handler.EventHandlerType, page, value));
                else if (type.GetProperty(name) is PropertyInfo property && (property.PropertyType == typeof(string) || property.PropertyType == typeof(bool)))
                    property.SetValue(element, Convert.ChangeType(value, property.PropertyType));
            }
            foreach (var child in xml.Elements())
            {
                var property = child.Name.LocalName.Split('.');
                if (property.Length == 2)
                    type.GetProperty(property[1]).SetValue(element, Create(child.Elements().Single(), page));
                else
                    element.Children.Add(Create(child, page));
            }
        }

        static Element Create(XElement xml, Page page)
        {
            var element = (Element)Activator.CreateInstance(typeof(Element).Assembly.GetType("Xamarin.Forms." + xml.Name.LocalName));
            Fill(element, xml, page);
            return element;
        }
    }
}
