// Stand-in for the Silverlight plug-in: a console program that starts the application, then reads a
// user's commands from standard input, one a line, and carries each out through the control itself,
// so the page's own handlers run. A disabled control refuses the user, as it does on a screen.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using SilverlightSimpleBarcodeReaderDemo;

namespace SilverlightHost
{
    public static class Program
    {
        // What 'show' prints of an element, where the element has it.
        static readonly string[] _shownProperties =
        {
            "Text", "Content", "IsChecked", "IsEnabled", "Visibility", "Value", "Items", "SelectedItem", "Stretch",
            "Width", "Height", "HorizontalScrollBarVisibility", "VerticalScrollBarVisibility", "Source"
        };

        public static void Main()
        {
            // The host runs under the invariant culture, so decimal values in commands and on the
            // page use a dot. The Silverlight plug-in uses the user's culture instead.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            App app = new App();
            app.OnStartup();
            FrameworkElement root = (FrameworkElement)app.RootVisual;

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Split((char[])null, 3, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                    continue;
                try
                {
                    Run(root, words);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("error: {0}", ex.Message);
                }
            }
        }

        static void Run(FrameworkElement root, string[] words)
        {
            if (Array.IndexOf(new[] { "click", "check", "slide", "select", "show", "save" }, words[0]) < 0)
                throw new ArgumentException("unknown command " + words[0]);
            object element = words.Length > 1 ? root.FindName(words[1]) : null;
            if (element == null)
                throw new ArgumentException(words.Length > 1 ? "no element " + words[1] : "usage: COMMAND NAME [VALUE]");
            if (words[0] != "show" && words[0] != "save" && element is Control && !((Control)element).IsEnabled)
            {
                Console.WriteLine("{0} is disabled: refused", words[1]);
                return;
            }
            switch (words[0])
            {
                case "click":
                    ((Button)element).OnClick();
                    break;
                case "check":
                    ((CheckBox)element).IsChecked = words[2] == "on" ? true : words[2] == "off" ? false : throw new ArgumentException("check takes on or off");
                    break;
                case "slide":
                    ((Slider)element).Value = double.Parse(words[2], CultureInfo.InvariantCulture);
                    break;
                case "select":
                    ((ComboBox)element).SelectedIndex = int.Parse(words[2], CultureInfo.InvariantCulture);
                    break;
                case "save":
                    ((BitmapSource)((Image)element).Source).SavePng(words[2]);
                    break;
                case "show":
                    foreach (string name in _shownProperties)
                    {
                        PropertyInfo property = element.GetType().GetProperty(name);
                        if (property == null)
                            continue;
                        object value = property.GetValue(element);
                        if (value is IList)
                            value = string.Join(", ", ((IEnumerable)value).Cast<object>());
                        else if (value is BitmapSource)
                            value = string.Format("{0} {1}x{2}", value.GetType().Name, ((BitmapSource)value).PixelWidth, ((BitmapSource)value).PixelHeight);
                        Console.WriteLine("{0}={1}", name, value ?? "null");
                    }
                    break;
            }
        }
    }
}
