// Stand-in for the Plugin.InputKit plug-in (not served by NuGet here): only the controls and members this
// app uses, built from plain Xamarin.Forms views that do the visible work themselves.
using System;
using System.Linq;
using Xamarin.Forms;

namespace Plugin.InputKit.Shared.Controls
{
    /// <summary>
    /// ValidationMessage, IsRequired, IconImage, IconColor and AnnotationColor are only stored in
    /// this stub and nothing checks or shows them, while InputKit's AdvancedEntry validates its
    /// text and draws its icon and validation message.
    /// </summary>
    public enum AnnotationType { None, Email, Password, Phone }

    public class AdvancedEntry : ContentView
    {
        readonly Entry entry = new Entry();

        public AdvancedEntry()
        {
            Content = entry;
        }

        public string Text { get => entry.Text; set => entry.Text = value; }
        public string Placeholder { get => entry.Placeholder; set => entry.Placeholder = value; }
        public Color PlaceholderColor { get => entry.PlaceholderColor; set => entry.PlaceholderColor = value; }
        public Color TextColor { get => entry.TextColor; set => entry.TextColor = value; }
        public Keyboard Keyboard { get => entry.Keyboard; set => entry.Keyboard = value; }
        public bool IsDisabled { get => !entry.IsEnabled; set => entry.IsEnabled = !value; }
        public bool IsRequired { get; set; }
        public string IconImage { get; set; }
        public Color IconColor { get; set; }
        public string ValidationMessage { get; set; }
        public Color AnnotationColor { get; set; }

        AnnotationType annotation;
        public AnnotationType Annotation
        {
            get => annotation;
            set
            {
                annotation = value;
                entry.IsPassword = value == AnnotationType.Password;
                if (value == AnnotationType.Phone) entry.Keyboard = Keyboard.Telephone;
                if (value == AnnotationType.Email) entry.Keyboard = Keyboard.Email;
            }
        }
    }

    public class CheckBox : ContentView
    {
        public enum CheckType { Box, Check }

        bool isChecked;
        public event EventHandler CheckChanged;
        public Color Color { get; set; }
        public CheckType Type { get; set; }

        public CheckBox()
        {
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => IsChecked = !IsChecked) });
        }

        public bool IsChecked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                OnPropertyChanged();
                CheckChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Text, TextColor, TextFontSize and CircleSize are only stored here and nothing is drawn for
    /// them, unlike InputKit's RadioButton, which shows a circle and its label.
    /// </summary>
    public class RadioButton : ContentView
    {
        bool isChecked;
        public string Text { get; set; }
        public Color TextColor { get; set; }
        public double TextFontSize { get; set; }
        public double CircleSize { get; set; }

        public RadioButton()
        {
            GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    if (IsEnabled && Parent is RadioButtonGroupView group && (group.IsEnabled))
                        group.SelectedIndex = group.Children.IndexOf(this);
                })
            });
        }

        public bool IsChecked
        {
            get => isChecked;
            set { isChecked = value; OnPropertyChanged(); }
        }
    }

    public class RadioButtonGroupView : StackLayout
    {
        public int SelectedIndex
        {
            get => Children.OfType<RadioButton>().ToList().FindIndex(r => r.IsChecked);
            set
            {
                var buttons = Children.OfType<RadioButton>().ToList();
                for (int i = 0; i < buttons.Count; i++)
                    buttons[i].IsChecked = i == value;
            }
        }
    }

    public class FormView : StackLayout
    {
    }
}
