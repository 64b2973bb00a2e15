/*
 * A toolbar layout that exposes cancel and save commands, an arbitrary data object and an image
 * name as bindable properties, so a page can bind them from its view model. Each property wrapper
 * reads and writes through its BindableProperty field. The static Execute helper runs a command
 * only when one is supplied and it reports that it can execute.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalvaNo.UserControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CancelSaveToolBar : StackLayout
    {
        /// <summary>
        /// All four properties default to two-way binding, so a value set on the control also flows
        /// back to the bound source.
        /// </summary>
        public static readonly BindableProperty CancelProperty =
          BindableProperty.Create("Cancel",
            typeof(ICommand),
            typeof(CancelSaveToolBar), null, defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty DataProperty =
            BindableProperty.Create("Data",
            typeof(object),
            typeof(CancelSaveToolBar), defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty ImgNameProperty =
            BindableProperty.Create("ImgName",
            typeof(string),
            typeof(BackToolBar), defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty SaveProperty =
            BindableProperty.Create("Save",
            typeof(ICommand),
            typeof(CancelSaveToolBar), defaultBindingMode: BindingMode.TwoWay);


        public CancelSaveToolBar()
        {
            InitializeComponent();
        }

        public ICommand Cancel
        {
            get
            {
                return (ICommand)GetValue(CancelProperty);
            }
            set
            {
                // Returning early on an equal value skips both SetValue and the extra change
                // notification that follows it; every setter here uses the same guard.
                if (Equals(Cancel, value))
                {
                    return;
                }

                SetValue(CancelProperty, value);
                // SetValue already raises a change for the bindable property, so this call
                // notifies listeners of the property name a second time.
                OnPropertyChanged(nameof(Cancel));
            }
        }

        public object Data
        {
            get
            {
                return GetValue(DataProperty);
            }
            set
            {
                if (Equals(Data, value))
                {
                    return;
                }

                SetValue(DataProperty, value);
                OnPropertyChanged(nameof(Data));
            }
        }

        public string ImgName
        {
            get
            {
                return (string)GetValue(ImgNameProperty);
            }
            set
            {
                // The ordinal comparison means names that differ only in case count as different
                // and are stored.
                if (string.Equals(ImgName, value, StringComparison.Ordinal))
                {
                    return;
                }

                SetValue(ImgNameProperty, value);
                OnPropertyChanged(nameof(ImgName));
            }
        }

        public ICommand Save
        {
            get
            {
                return (ICommand)GetValue(SaveProperty);
            }
            set
            {
                if (Equals(Save, value))
                {
                    return;
                }

                SetValue(SaveProperty, value);
                OnPropertyChanged(nameof(Save));
            }
        }

        /// <summary>
        /// A null command, as when nothing is bound, returns without doing anything. Otherwise the
        /// command runs with a null parameter, and only when CanExecute(null) returns true.
        /// </summary>
        public static void Execute(ICommand command)
        {
            if (command == null)
            {
                return;
            }

            if (command.CanExecute(null))
            {
                command.Execute(null);
            }
        }
    }
}
