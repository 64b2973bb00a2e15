/*
 * A Xamarin.Forms StackLayout control built from compiled XAML that exposes two ICommand
 * properties, Add and Back, and a string ImgName as bindable properties a page can bind to. Each
 * wrapper reads and writes its backing BindableProperty and returns early when the new value
 * equals the current one.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalvaNo.UserControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BackAddToolBar : StackLayout
    {
        public BackAddToolBar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Registered two-way, so a value set on the control also flows back to the bound source.
        /// </summary>
        public static readonly BindableProperty AddProperty =
            BindableProperty.Create("Add", typeof(ICommand), typeof(BackAddToolBar), default(ICommand), BindingMode.TwoWay);

        public ICommand Add
        {
            get => (ICommand)GetValue(AddProperty);
            set
            {
                // object.Equals handles null, so assigning null when already null returns without
                // storing or notifying.
                if (object.Equals(Add, value)) return;
                SetValue(AddProperty, value);
                // The caller member name supplies "Add" as the property name.
                OnPropertyChanged();
            }
        }

        public static readonly BindableProperty BackProperty =
            BindableProperty.Create("Back", typeof(ICommand), typeof(BackAddToolBar), default(ICommand), BindingMode.TwoWay);

        public ICommand Back
        {
            get => (ICommand)GetValue(BackProperty);
            set
            {
                if (object.Equals(Back, value)) return;
                SetValue(BackProperty, value);
                OnPropertyChanged();
            }
        }

        public static readonly BindableProperty ImgNameProperty =
            BindableProperty.Create("ImgName", typeof(string), typeof(BackToolBar), default(string), BindingMode.TwoWay);

        public string ImgName
        {
            get => (string)GetValue(ImgNameProperty);
            set
            {
                // Ordinal comparison is case-sensitive: changing "icon" to "Icon" still stores the
                // new value.
                if (string.Equals(ImgName, value, StringComparison.Ordinal)) return;
                SetValue(ImgNameProperty, value);
                OnPropertyChanged();
            }
        }
    }
}
