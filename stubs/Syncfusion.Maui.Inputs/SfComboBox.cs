// Stand-in for Syncfusion's MAUI combo box, which no registry here serves: a list to choose one item from.
using System.Collections;

namespace Syncfusion.Maui.Inputs
{
    public class SelectionChangedEventArgs : EventArgs
    {
        public IList<object> CurrentSelection { get; init; }
        public IList<object> PreviousSelection { get; init; }
    }

    public class SfComboBox : View
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfComboBox));

        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfComboBox), null, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((SfComboBox)b).SelectionChanged?.Invoke(b, new SelectionChangedEventArgs
                {
                    CurrentSelection = n == null ? [] : [n],
                    PreviousSelection = o == null ? [] : [o],
                }));

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        /// <summary>
        /// SelectedValue is always SelectedItem in this stub, unlike Syncfusion's combo box, which
        /// gives the item's property named by SelectedValuePath when that is set.
        /// </summary>
        public object SelectedValue => SelectedItem;

        public string DisplayMemberPath { get; set; }

        public double FontSize { get; set; }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        /// <summary>The text shown for an item: its DisplayMemberPath property, else the item itself.</summary>
        public string GetDisplayText(object item) =>
            (string.IsNullOrEmpty(DisplayMemberPath) ? item : item?.GetType().GetProperty(DisplayMemberPath)?.GetValue(item))?.ToString();
    }
}
