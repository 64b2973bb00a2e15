/*
 * Frame-based control, compiled from its XAML, that exposes a bindable DataDesc text whose
 * property setter skips unchanged assignments and raises change notification otherwise.
 */
using CalvaNo.Helpers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace CalvaNo.UserControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoDataMsg : CustomFrame
    {
        /// <summary>
        /// Registered under the name "DataDesc", matching the property below, with a null default
        /// and one-way binding.
        /// </summary>
        public static readonly BindableProperty DataDescProperty = BindableProperty.Create("DataDesc", typeof(string), typeof(NoDataMsg), null, BindingMode.OneWay);
        public NoDataMsg()
        {
            InitializeComponent();
        }

        public string DataDesc
        {
            get
            {
                return (string)GetValue(DataDescProperty);
            }
            set
            {
                // Ordinal and case-sensitive, so "Abc" replacing "abc" still updates.
                if (String.Equals(DataDesc, value, StringComparison.Ordinal))
                    return;

                SetValue(DataDescProperty, value);
                OnPropertyChanged(nameof(DataDesc));
            }
        }


    }
}
