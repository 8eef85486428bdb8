/*
 * Exposes one player controller and four theme resource keys through a user control. The
 * controller is held in a dependency property, so bindings and the CLR wrapper both store it in
 * the WPF property system, and changes are also reported through INotifyPropertyChanged. Each
 * resource key is built on first read and cached in a static field. ComponentResourceKey compares
 * by owner type and ID, so these keys match XAML entries declared with the same type and ID.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using CommonControls.Code.MainPlayer.Data;

namespace CommonControls.Controls.MainPlayer.DisplayPanel
{
  public partial class DisplayPanel : UserControl, INotifyPropertyChanged
  {
    private static ResourceKey _RK_container;
    private static ResourceKey _RK_container_GENERIC;
    private static ResourceKey _RK_position;
    private static ResourceKey _RK_position_GENERIC;

    #region Properties
    public static ResourceKey RK_container
    {
      get => _RK_container ?? (_RK_container = new ComponentResourceKey(typeof(DisplayPanel), "RK_container"));
    }

    public static ResourceKey RK_container_GENERIC
    {
      get => _RK_container_GENERIC ?? (_RK_container_GENERIC = new ComponentResourceKey(typeof(DisplayPanel), "RK_container_GENERIC"));
    }

    public static ResourceKey RK_position
    {
      get => _RK_position ?? (_RK_position = new ComponentResourceKey(typeof(DisplayPanel), "RK_position"));
    }

    public static ResourceKey RK_position_GENERIC
    {
      get => _RK_position_GENERIC ?? (_RK_position_GENERIC = new ComponentResourceKey(typeof(DisplayPanel), "RK_position_GENERIC"));
    }

    public event PropertyChangedEventHandler PropertyChanged;
    public virtual void OnPropertyChanged(string propertyName)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public static readonly DependencyProperty axPlayerControllerProperty =
      DependencyProperty.Register("axPlayerController", typeof(AXPlayerController), typeof(DisplayPanel), new PropertyMetadata(null, axPlayerControllerPropertyChanged));

    /// <summary>
    /// Runs only when the stored value actually changes, including changes made by bindings or
    /// styles that call SetValue directly and never pass through the CLR setter.
    /// </summary>
    private static void axPlayerControllerPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
    {
      ((DisplayPanel)element).OnPropertyChanged("axPlayerController");
    }

    public AXPlayerController axPlayerController
    {
      get => (AXPlayerController)GetValue(axPlayerControllerProperty);
      set
      {
        // Static Equals treats two nulls as equal, so assigning null to a property that is already
        // null skips SetValue and raises nothing.
        if (Equals(axPlayerController, value))
        { return; }

        SetValue(axPlayerControllerProperty, value);
        OnPropertyChanged("axPlayerController");
      }
    }
    #endregion

    #region Constructors
    public DisplayPanel()
    {
      InitializeComponent();
    }
    #endregion
  }
}
