/*
 * A horizontal or vertical toolbar layout that exposes two command slots and an image name as
 * bindable properties, so a page's XAML can bind its view model's commands and an image to it.
 * Each property's setter compares the incoming value with the stored one and returns early when
 * they match; otherwise it stores the value through SetValue and raises a change notification. The
 * constructor only loads the compiled XAML.
 */
using CalvaNo.UserControls;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalvaNo.UserControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BackEditToolBar : StackLayout
    {
        #region BindableProperties

        /// <summary>
        /// Backing store for Back, defaulting to null; one-way, so the bound command flows from the
        /// source to the control only.
        /// </summary>
        public static readonly BindableProperty BackProperty = BindableProperty.Create(nameof(Back), typeof(ICommand), typeof(BackAddToolBar), null, BindingMode.OneWay);

        public static readonly BindableProperty EditProperty = BindableProperty.Create(nameof(Edit), typeof(ICommand), typeof(BackEditToolBar), null, BindingMode.OneWay);

        public static readonly BindableProperty ImgNameProperty = BindableProperty.Create(nameof(ImgName), typeof(string), typeof(BackToolBar), null, BindingMode.OneWay);

        #endregion

        public ICommand Back
        {
            set
            {
                // Equals(object, object) compares the two commands; an identical command skips the
                // store and the notification.
                if (Equals(Back, value))
                    return;

                SetValue(BackProperty, value);

                // The name string must match the property name, or listeners keyed on "Back" will
                // not see the change.
                OnPropertyChanged("Back");
            }

            get
            {
                return (ICommand)GetValue(BackProperty);
            }
        }

        public ICommand Edit
        {
            set
            {
                if (Equals(Edit, value))
                    return;

                SetValue(EditProperty, value);

                OnPropertyChanged("Edit");
            }

            get
            {
                return (ICommand)GetValue(EditProperty);
            }
        }

        public string ImgName
        {
            set
            {
                // Ordinal comparison, so "Icon" and "icon" count as different names and both get
                // stored.
                if (string.Equals(ImgName, value, StringComparison.Ordinal))
                    return;

                SetValue(ImgNameProperty, value);

                OnPropertyChanged("ImgName");
            }

            get
            {
                return (string)GetValue(ImgNameProperty);
            }
        }

        public BackEditToolBar()
        {
            // Builds the child views declared in the XAML; the children do not exist until this
            // runs.
            InitializeComponent();
        }
    }
}
