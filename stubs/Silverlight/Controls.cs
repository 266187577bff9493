// Stand-in for the Silverlight runtime: the elements, controls and dialogs that the page, its XAML,
// App and the host use. Properties hold values and events run handlers; nothing is laid out or drawn
// on a screen. The file dialog and the message box use the console, as the host's plug-in does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media;

namespace System.Windows
{
    public enum Visibility { Visible, Collapsed }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public delegate void RoutedPropertyChangedEventHandler<T>(object sender, RoutedPropertyChangedEventArgs<T> e);

    public class RoutedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// These arguments carry no OldValue or NewValue in this stub, unlike Silverlight's, so a
    /// ValueChanged handler must read Slider.Value itself.
    /// </summary>
    public class RoutedPropertyChangedEventArgs<T> : RoutedEventArgs
    {
    }

    public struct Point
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }
    }

    public class UIElement
    {
        public Visibility Visibility { get; set; }
    }

    public class FrameworkElement : UIElement
    {
        // The name scope that Application.LoadComponent fills on the root of a XAML tree.
        internal readonly Dictionary<string, object> names = new Dictionary<string, object>();

        public FrameworkElement()
        {
            Width = double.NaN;
            Height = double.NaN;
        }

        public double Width { get; set; }

        public double Height { get; set; }

        public object FindName(string name)
        {
            object element;
            names.TryGetValue(name, out element);
            return element;
        }
    }

    public static class MessageBox
    {
        /// <summary>
        /// Silverlight shows a modal dialog and returns a MessageBoxResult; this stub only writes
        /// the text to the console and returns nothing.
        /// </summary>
        public static void Show(string messageBoxText)
        {
            Console.WriteLine(messageBoxText);
        }
    }
}

namespace System.Windows.Controls
{
    public enum ScrollBarVisibility { Disabled, Auto }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    /// <summary>
    /// Unlike Silverlight's, these arguments have no AddedItems or RemovedItems, so a handler must
    /// read SelectedItem or SelectedIndex.
    /// </summary>
    public class SelectionChangedEventArgs : RoutedEventArgs
    {
    }

    public class Control : FrameworkElement
    {
        public Control()
        {
            IsEnabled = true;
        }

        public bool IsEnabled { get; set; }
    }

    public class ContentControl : Control
    {
        public object Content { get; set; }
    }

    public class UserControl : Control
    {
        public UIElement Content { get; set; }
    }

    public class Panel : FrameworkElement
    {
        public List<UIElement> Children { get; } = new List<UIElement>();
    }

    public class Grid : Panel
    {
    }

    public class StackPanel : Panel
    {
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; } = "";
    }

    public class TextBox : Control
    {
        public string Text { get; set; } = "";
    }

    public class Button : ContentControl
    {
        public event RoutedEventHandler Click;

        // The plug-in calls this when the user presses the button.
        internal void OnClick()
        {
            if (Click != null)
                Click(this, new RoutedEventArgs());
        }
    }

    public class CheckBox : ContentControl
    {
        bool? _isChecked = false;

        public event RoutedEventHandler Checked;

        public event RoutedEventHandler Unchecked;

        public bool? IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (_isChecked == value)
                    return;
                _isChecked = value;
                // Setting IsChecked to null raises no event in this stub, while Silverlight's
                // ToggleButton raises Indeterminate.
                RoutedEventHandler handler = value == true ? Checked : value == false ? Unchecked : null;
                if (handler != null)
                    handler(this, new RoutedEventArgs());
            }
        }
    }

    public class Slider : Control
    {
        double _value;

        public Slider()
        {
            Maximum = 1;
        }

        public event RoutedPropertyChangedEventHandler<double> ValueChanged;

        public double Minimum { get; set; }

        public double Maximum { get; set; }

        public double Value
        {
            get { return _value; }
            set
            {
                // as in Silverlight, the value is kept between Minimum and Maximum
                double newValue = Math.Max(Minimum, Math.Min(Maximum, value));
                if (newValue == _value)
                    return;
                _value = newValue;
                if (ValueChanged != null)
                    ValueChanged(this, new RoutedPropertyChangedEventArgs<double>());
            }
        }
    }

    public class ComboBox : Control
    {
        int _selectedIndex = -1;

        public event SelectionChangedEventHandler SelectionChanged;

        public List<object> Items { get; } = new List<object>();

        public object SelectedItem
        {
            get { return _selectedIndex < 0 ? null : Items[_selectedIndex]; }
        }

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                if (value < -1 || value >= Items.Count)
                    throw new ArgumentOutOfRangeException("value");
                if (value == _selectedIndex)
                    return;
                _selectedIndex = value;
                if (SelectionChanged != null)
                    SelectionChanged(this, new SelectionChangedEventArgs());
            }
        }
    }

    public class ScrollViewer : ContentControl
    {
        public ScrollBarVisibility HorizontalScrollBarVisibility { get; set; }

        public ScrollBarVisibility VerticalScrollBarVisibility { get; set; }
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }

        public Stretch Stretch { get; set; }
    }

    // The host's file dialog: prints the filter and reads the chosen path from the next input line.
    public class OpenFileDialog
    {
        public string Filter { get; set; }

        public FileInfo File { get; private set; }

        /// <summary>
        /// This stub has no check on how it is called, while Silverlight throws a SecurityException
        /// when ShowDialog is not called from user-initiated code.
        /// </summary>
        public bool? ShowDialog()
        {
            Console.WriteLine("Open file ({0}), path or empty line to cancel:", Filter);
            string path = Console.ReadLine();
            if (string.IsNullOrEmpty(path))
                return false;
            if (!System.IO.File.Exists(path))
            {
                Console.WriteLine("File not found: {0}", path);
                return false;
            }
            File = new FileInfo(path);
            return true;
        }
    }
}
