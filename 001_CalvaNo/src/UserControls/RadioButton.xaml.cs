/*
 * Provides a toggleable radio-style option laid out as a grid, whose checked state lives in the
 * bindable Value property. Tapping runs the ToggleRadioButton command, which flips Value and then
 * raises OnToggled with the control's ID, so a parent can uncheck its siblings. IsChecked and
 * IsUnchecked are read-only views of Value and are re-notified whenever it changes. When
 * AllowEnteredText is turned on, the setter adds a third column holding an entry two-way bound to
 * an EnteredText property on the control's binding context. DisplayText can then widen the label
 * column for long captions.
 */
using CalvaNo.Helpers;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace CalvaNo.UserControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RadioButton : Xamarin.Forms.Grid
    {
        #region Constructors
        public RadioButton ()
        {
            // The markup must be loaded before the command is built, because the layout code in
            // the setters indexes into the column definitions it creates.
            InitializeComponent();
            ToggleRadioButton = new Command(() =>
            {
                // This flips rather than sets to true, so tapping an already checked button
                // unchecks it. The Value setter raises the change notifications before OnToggled
                // runs.
                Value = !Value;
                // Handlers receive the ID after Value has already changed. The null-conditional
                // call skips the raise when nothing is subscribed.
                OnToggled?.Invoke(ID);

            });
        }

        #endregion


        #region Events
        /// <summary>
        /// Carries the ID of the button that was just toggled.
        /// </summary>
        public event Action<int> OnToggled;
        #endregion

        #region Properties
        /// <summary>
        /// These have no backing store; the Value setter raises change notifications for both by
        /// name.
        /// </summary>
        public bool IsChecked { get { return Value; } }
        public bool IsUnchecked { get { return !Value; } }


        ICommand toggleRadioButton;
        public ICommand ToggleRadioButton
        {
            get { return toggleRadioButton; }
            set
            {
                // Assigning the same command again returns without raising a notification.
                if (object.Equals(toggleRadioButton, value))
                    return;
                toggleRadioButton = value;
                OnPropertyChanged("ToggleRadioButton");
            }
        }


        #region BindableProperties

        #region AllowEnteredText
        public static readonly BindableProperty AllowEnteredTextProperty =
            BindableProperty.Create(
                propertyName: "AllowEnteredText",
                returnType: typeof(bool),
                declaringType: typeof(RadioButton),
                defaultValue: false,
                defaultBindingMode: BindingMode.OneWay);

        public bool AllowEnteredText
        {
            get
            {
                return (bool)GetValue(AllowEnteredTextProperty);
            }
            set
            {
                // The early return keeps a repeated true from adding a second column and a second
                // entry.
                if (AllowEnteredText == value)
                    return;

                SetValue(AllowEnteredTextProperty, value);
                // Setting false after true leaves the added column and entry in place; only the
                // stored value changes.
                if (value)
                {
                    // This assumes the markup already defines a column at index 1. Auto sizes the
                    // caption to its content, so the new star column takes the rest of the width.
                    this.ColumnDefinitions[1].Width = GridLength.Auto;
                    this.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                    // WidthRequest 1 keeps the entry from asking for space, so the star column
                    // alone decides its width.
                    enteredText = new CustomEntry
                    {
                        BindingContext = this.BindingContext,
                        FontSize = Device.GetNamedSize(NamedSize.Small, typeof(CustomEntry)),
                        HeightRequest = 35,
                        WidthRequest = 1,
                        VerticalOptions = LayoutOptions.Center
                    };
                    // The path is resolved against the BindingContext copied above, not against
                    // this control's own EnteredText property.
                    enteredText.SetBinding(CustomEntry.TextProperty, "EnteredText", BindingMode.TwoWay);
                    // Column 2, row 0 is the star column added just above, provided the markup
                    // defines exactly two columns.
                    this.Children.Add(new Frame
                    {
                        VerticalOptions = LayoutOptions.Start,
                        CornerRadius = 5,
                        Padding = 0,
                        Content = enteredText
                    }, 2, 0);

                }
                OnPropertyChanged();

            }
        }

        #endregion

        #region DisplayText
        public static readonly BindableProperty DisplayTextProperty =
            BindableProperty.Create(
                propertyName: "DisplayText",
                returnType: typeof(string),
                declaringType: typeof(RadioButton),
                defaultValue: string.Empty,
                defaultBindingMode: BindingMode.OneWay);

        public string DisplayText
        {
            get
            {
                return (string)GetValue(DisplayTextProperty);
            }
            set
            {
                if (string.Equals(DisplayText, value, StringComparison.Ordinal))
                    return;

                SetValue(DisplayTextProperty, value);
                // Example: with AllowEnteredText already true, a 31-character caption changes
                // column 1 from Auto to 2*, taking twice the entry column's 1*. If DisplayText is
                // set first, a later AllowEnteredText of true resets column 1 to Auto.
                if (AllowEnteredText && value != null && value.Length > 30)
                {
                    this.ColumnDefinitions[1].Width = new GridLength(2, GridUnitType.Star);
                }
                OnPropertyChanged();

            }
        }

        #endregion
        #region EnteredText
        public static readonly BindableProperty EnteredTextProperty =
            BindableProperty.Create(
                propertyName: "EnteredText",
                returnType: typeof(string),
                declaringType: typeof(RadioButton),
                defaultValue: string.Empty,
                defaultBindingMode: BindingMode.TwoWay);

        public string EnteredText
        {
            get
            {
                return (string)GetValue(EnteredTextProperty);
            }
            set
            {
                // Unlike the other setters, this one has no equality check and raises a
                // notification on every assignment.
                SetValue(EnteredTextProperty, value);
                OnPropertyChanged();

            }
        }

        #endregion

        #region ID
        public static readonly BindableProperty IDProperty =
            BindableProperty.Create(
                propertyName: "ID",
                returnType: typeof(int),
                declaringType: typeof(RadioButton),
                defaultValue: null,
                defaultBindingMode: BindingMode.OneWay);

        public int ID
        {
            get
            {
                return (int)GetValue(IDProperty);
            }
            set
            {
                if (ID == value)
                    return;

                SetValue(IDProperty, value);
                OnPropertyChanged();

            }
        }
        #endregion

        #region Value
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(
                propertyName: "Value",
                returnType: typeof(bool),
                declaringType: typeof(RadioButton),
                defaultValue: false,
                defaultBindingMode: BindingMode.TwoWay);

        public bool Value
        {
            get
            {
                return (bool)GetValue(ValueProperty);
            }
            set
            {
                if (Value == value)
                    return;

                SetValue(ValueProperty, value);
                // IsChecked and IsUnchecked are derived from Value, so both are named explicitly
                // here.
                OnPropertyChanged("IsChecked"); OnPropertyChanged("IsUnchecked");
                OnPropertyChanged();

            }
        }
        /// <summary>
        /// Holds the entry created by the AllowEnteredText setter. It stays null until that setter
        /// runs with true.
        /// </summary>
        private CustomEntry enteredText;
        #endregion

        #endregion
        #endregion
    }
}
