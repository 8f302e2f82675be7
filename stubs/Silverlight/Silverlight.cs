// Stand-in for the Silverlight plug-in's runtime.
using System.Collections.Concurrent;
using System.Reflection;
using System.Windows.Markup;
using System.Xml.Linq;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/winfx/2006/xaml/presentation", "System.Windows.Controls")]

namespace System.Windows
{
    public class Application
    {
        public Application()
        {
            Current = this;
            SynchronizationContext.SetSynchronizationContext(Deployment.Current.Dispatcher);
        }

        public static Application Current { get; private set; }

        public event EventHandler<StartupEventArgs> Startup;

        public event EventHandler Exit;

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public FrameworkElement RootVisual { get; set; }

        public SilverlightHost Host { get; } = new();

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            string[] parts = resourceLocator.OriginalString.TrimStart('/').Split(";component/");
            Assembly assembly = Assembly.Load(parts[0]);
            Assembly[] assemblies = assembly.GetReferencedAssemblies().Select(Assembly.Load).Append(assembly).ToArray();
            Build(component, XElement.Load(assembly.GetManifestResourceStream(parts[1])), assemblies);
        }

        public void Start(Uri source)
        {
            this.Host.Source = source;
            this.Invoke(() =>
            {
                this.Startup?.Invoke(this, new StartupEventArgs());
                this.RootVisual.Show();
            });
        }

        public void Run()
        {
            Dispatcher dispatcher = Deployment.Current.Dispatcher;
            while (dispatcher.Outstanding > 0 || dispatcher.Queue.Count > 0)
            {
                this.Invoke(dispatcher.Queue.Take());
            }
        }

        public void Stop() => this.Invoke(() => this.Exit?.Invoke(this, EventArgs.Empty));

        private void Invoke(Action action)
        {
            try
            {
                action();
            }
            catch (Exception exception)
            {
                ApplicationUnhandledExceptionEventArgs args = new() { ExceptionObject = exception };
                this.UnhandledException?.Invoke(this, args);
                if (!args.Handled)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Only Name and {Binding} attributes and child elements whose names hold no dot are read
        /// here; a {Binding} copies the whole DataContext into that property, while the real XAML
        /// loader applies every attribute, property element and binding path.
        /// </summary>
        private static void Build(object target, XElement element, Assembly[] assemblies)
        {
            FrameworkElement parent = target as FrameworkElement;
            foreach (XAttribute attribute in element.Attributes())
            {
                if (attribute.Name.LocalName == "Name")
                {
                    parent.Name = attribute.Value;
                }
                else if (attribute.Value == "{Binding}")
                {
                    parent.Bindings.Add(target.GetType().GetProperty(attribute.Name.LocalName));
                }
            }
            foreach (XElement child in element.Elements().Where(e => !e.Name.LocalName.Contains('.')))
            {
                FrameworkElement created = (FrameworkElement)Activator.CreateInstance(assemblies
                    .SelectMany(a => a.GetCustomAttributes<XmlnsDefinitionAttribute>().Where(d => d.XmlNamespace == child.Name.NamespaceName)
                    .Select(d => a.GetType(d.ClrNamespace + "." + child.Name.LocalName))).First(type => type != null));
                created.Parent = parent;
                parent.LogicalChildren.Add(created);
                Build(created, child, assemblies);
            }
        }
    }

    public sealed class SilverlightHost
    {
        public Uri Source { get; internal set; }
    }

    public sealed class StartupEventArgs : EventArgs
    {
    }

    public sealed class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public Exception ExceptionObject { get; internal set; }

        public bool Handled { get; set; }
    }

    public sealed class Deployment
    {
        public static Deployment Current { get; } = new();

        public Dispatcher Dispatcher { get; } = new();
    }

    public sealed class Dispatcher : SynchronizationContext
    {
        internal readonly BlockingCollection<Action> Queue = new();
        internal int Outstanding;

        public void BeginInvoke(Action action) => this.Queue.Add(action);

        public override void Post(SendOrPostCallback callback, object state) => this.Queue.Add(() => callback(state));

        public override void OperationStarted() => this.Outstanding++;

        public override void OperationCompleted() => this.Outstanding--;
    }

    public class FrameworkElement
    {
        private object dataContext;

        public string Name { get; set; }

        internal FrameworkElement Parent { get; set; }

        public object DataContext
        {
            get => this.dataContext ?? this.Parent?.DataContext;
            set
            {
                this.dataContext = value;
                this.Refresh();
            }
        }

        internal readonly List<PropertyInfo> Bindings = new();

        internal readonly List<FrameworkElement> LogicalChildren = new();

        protected virtual void OnShown()
        {
        }

        internal void Show()
        {
            this.OnShown();
            this.LogicalChildren.ForEach(child => child.Show());
        }

        private void Refresh()
        {
            this.Bindings.ForEach(property => property.SetValue(this, this.DataContext));
            this.LogicalChildren.ForEach(child => child.Refresh());
        }
    }
}

namespace System.Windows.Controls
{
    public class UserControl : FrameworkElement
    {
    }

    public class Grid : FrameworkElement
    {
    }
}

namespace System.Windows.Browser
{
    public static class HtmlPage
    {
        public static HtmlWindow Window { get; } = new();
    }

    public sealed class HtmlWindow
    {
        /// <summary>
        /// Writes the script to the error stream and returns null, whereas the real HtmlWindow.Eval
        /// runs the JavaScript in the page and returns its result.
        /// </summary>
        public object Eval(string code)
        {
            Console.Error.WriteLine(code);
            return null;
        }
    }
}

namespace System.Windows.Markup
{
    public sealed class XmlnsDefinitionAttribute(string xmlNamespace, string clrNamespace) : Attribute
    {
        public string XmlNamespace => xmlNamespace;

        public string ClrNamespace => clrNamespace;
    }
}

namespace System.Windows.Ink
{
    internal sealed class Stroke
    {
    }
}

namespace System.Windows.Media.Animation
{
    internal sealed class Storyboard
    {
    }
}
