// Stand-in for the Silverlight runtime: the application object that the plug-in starts, and
// LoadComponent, which builds a page's element tree from the XAML embedded in its assembly.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Xml.Linq;

namespace System.Windows
{
    public delegate void StartupEventHandler(object sender, StartupEventArgs e);

    public class StartupEventArgs : EventArgs
    {
    }

    public class Application
    {
        const string PresentationNamespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";

        public event StartupEventHandler Startup;

        public UIElement RootVisual { get; set; }

        // The plug-in raises Startup once the application object is created.
        internal void OnStartup()
        {
            if (Startup != null)
                Startup(this, new StartupEventArgs());
        }

        // Builds the tree of "/Assembly;component/Path.xaml" onto the component: the root element's
        // attributes apply to the component itself, named elements enter its name scope.
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            // Unlike Silverlight's XAML parser, this stub reads only two things: attributes that
            // match a property or event of the element by name, and child elements of the
            // presentation namespace. Attached properties are skipped, markup extensions reach the
            // property as raw text, and property-element syntax finds no matching type.
            string[] parts = resourceLocator.OriginalString.TrimStart('/').Split(new[] { ";component/" }, StringSplitOptions.None);
            Assembly assembly = Assembly.Load(new AssemblyName(parts[0]));
            XElement root;
            using (Stream stream = assembly.GetManifestResourceStream(parts[1]))
                root = XElement.Load(stream);
            Load(root, component, (FrameworkElement)component);
        }

        static void Load(XElement node, object element, FrameworkElement component)
        {
            Type type = element.GetType();
            foreach (XAttribute attribute in node.Attributes())
            {
                string name = attribute.Name.LocalName;
                if (attribute.Name.Namespace == XamlNamespace && name == "Name")
                {
                    component.names[attribute.Value] = element;
                    continue;
                }
                if (attribute.IsNamespaceDeclaration || attribute.Name.Namespace != XNamespace.None)
                    continue;

                PropertyInfo property = type.GetProperty(name);
                EventInfo eventInfo = type.GetEvent(name);
                if (property != null)
                {
                    Type valueType = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                    object value = valueType.IsEnum ? Enum.Parse(valueType, attribute.Value)
                        : valueType == typeof(object) ? attribute.Value
                        : Convert.ChangeType(attribute.Value, valueType, CultureInfo.InvariantCulture);
                    property.SetValue(element, value);
                }
                else if (eventInfo != null)
                {
                    MethodInfo handler = component.GetType().GetMethod(attribute.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    eventInfo.AddEventHandler(element, Delegate.CreateDelegate(eventInfo.EventHandlerType, component, handler));
                }
                // attributes of what the stand-in does not model (layout, colours, text options) are skipped
            }

            foreach (XElement childNode in node.Elements())
            {
                if (childNode.Name.Namespace != PresentationNamespace)
                    throw new InvalidOperationException("Unknown XAML element " + childNode.Name);
                Type childType = typeof(UIElement).Assembly.GetTypes().First(t => t.Name == childNode.Name.LocalName && t.IsSubclassOf(typeof(UIElement)));
                object child = Activator.CreateInstance(childType);
                Load(childNode, child, component);
                if (element is Panel)
                    ((Panel)element).Children.Add((UIElement)child);
                else
                    type.GetProperty("Content").SetValue(element, child);
            }
        }
    }
}
