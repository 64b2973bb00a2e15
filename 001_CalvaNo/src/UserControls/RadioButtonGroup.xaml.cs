/*
 * Presents a set of RadioButton controls as one mutually exclusive group inside a stack layout.
 * Assigning ItemsSource unhooks and removes the previous buttons, then subscribes each new
 * button's OnToggled to OnSelectionChanged and adds it to both Items and the visible Children.
 * When a button reports its ID, every other button in Items gets Value set to false.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalvaNo.UserControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RadioButtonGroup : StackLayout
    {
        public static BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource),
             typeof(IEnumerable<RadioButton>), typeof(RadioButtonGroup), null, propertyChanged: OnItemsSourceChanged);

        public RadioButtonGroup()
        {
            InitializeComponent();
            Items = new ObservableCollection<RadioButton>();
        }

        public IEnumerable<RadioButton> ItemsSource
        {
            get => (IEnumerable<RadioButton>) GetValue(ItemsSourceProperty);
            set
            {
                // Assigning an equal value returns early, so the change callback and the property
                // notification do not fire again.
                if (Equals(ItemsSource, value))
                    return;

                SetValue(ItemsSourceProperty, value);
                OnPropertyChanged(nameof(ItemsSource));
            }
        }

        public ObservableCollection<RadioButton> Items;

        public void OnSelectionChanged(int ID)
        {
            // Only buttons with a different ID are cleared: with IDs 1, 2 and 3 and ID 2 toggled,
            // buttons 1 and 3 get false.
            foreach (var item in Items.Where(rb => rb.ID != ID))
                item.Value = false;
        }

        static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var radioGroup = bindable as RadioButtonGroup;

            // Unsubscribing before clearing keeps removed buttons from calling back into this
            // group.
            foreach (var item in radioGroup.Items)
                item.OnToggled -= radioGroup.OnSelectionChanged;

            radioGroup.Items.Clear();
            radioGroup.Children.Clear();

            // A null source leaves the group empty.
            if (radioGroup.ItemsSource == null)
                return;

            foreach (var radioButton in radioGroup.ItemsSource)
            {
                radioButton.OnToggled += radioGroup.OnSelectionChanged;
                radioGroup.Items.Add(radioButton);
                radioGroup.Children.Add(radioButton);
            }
        }
    }
}
