/*
 * Provides a compiled-XAML layout holding a back command and an image name as two-way bindable
 * properties; setters skip unchanged values before storing and notifying, and a static helper runs
 * a command only when it is non-null and executable.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalvaNo.UserControls
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class BackToolBar : StackLayout
  {
    public static readonly BindableProperty BackProperty =
        BindableProperty.Create(
            "Back",
            typeof(ICommand),
            typeof(BackToolBar),
            null,
            BindingMode.TwoWay);

    public static readonly BindableProperty ImgNameProperty =
        BindableProperty.Create(
            "ImgName",
            typeof(string),
            typeof(BackToolBar),
            null,
            BindingMode.TwoWay);

    public BackToolBar()
    {
      InitializeComponent();
    }

    public ICommand Back
    {
      get
      {
        return (ICommand)GetValue(BackProperty);
      }
      set
      {
        // Equals compares by reference unless the command type overrides it, so assigning the same
        // instance does nothing.
        if (Equals(Back, value))
        {
          return;
        }

        SetValue(BackProperty, value);
        OnPropertyChanged("Back");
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
        // Ordinal comparison means names differing only in letter case still count as a change.
        if (string.Equals(ImgName, value, StringComparison.Ordinal))
        {
          return;
        }

        SetValue(ImgNameProperty, value);
        OnPropertyChanged("ImgName");
      }
    }

    public static void Execute(ICommand command)
    {
      if (command == null)
      {
        return;
      }

      // Null is passed to both calls, so a command that needs a parameter gets none.
      if (command.CanExecute(null))
      {
        command.Execute(null);
      }
    }
  }
}
