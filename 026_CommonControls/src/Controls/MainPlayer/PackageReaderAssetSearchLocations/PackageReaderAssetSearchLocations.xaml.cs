/*
 * Carries a starting location string and a collection of location strings as bindable dependency
 * properties, plus one lazily created theme resource key for its container. Neither property
 * registers a change callback, so new values reach the control only through what its XAML binds to
 * them.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace CommonControls.Controls.MainPlayer.PackageReaderAssetSearchLocations
{
  public partial class PackageReaderAssetSearchLocations : UserControl
  {
    private static ResourceKey _RK_container;

    #region Properties
    public static ResourceKey RK_container
    {
      get => _RK_container ?? (_RK_container = new ComponentResourceKey(typeof(PackageReaderAssetSearchLocations), "RK_container"));
    }

    public static readonly DependencyProperty StartLocationProperty = DependencyProperty.Register("StartLocation", typeof(string), typeof(PackageReaderAssetSearchLocations),
                                                                                                        new PropertyMetadata(null  // propertyChangedCallback
                                                                                                                             ));

    [Bindable(true)]
    public string StartLocation
    {
      get => (string)GetValue(StartLocationProperty);
      set => SetValue(StartLocationProperty, value);
    }

    /// <summary>
    /// The null default avoids one mutable collection being shared through metadata by every
    /// instance of the control. Item changes are reported by the collection itself, but only
    /// assigning a different instance changes this property.
    /// </summary>
    public static readonly DependencyProperty LocationsProperty = DependencyProperty.Register("Locations", typeof(ObservableCollection<string>), typeof(PackageReaderAssetSearchLocations),
                                                                                                    new PropertyMetadata(null  // propertyChangedCallback
                                                                                                                         ));
    [Bindable(true)]
    public ObservableCollection<string> Locations
    {
      get => (ObservableCollection<string>)GetValue(LocationsProperty);
      set => SetValue(LocationsProperty, value);
    }
    #endregion

    #region Constructors
    public PackageReaderAssetSearchLocations()
    {
      InitializeComponent();
    }
    #endregion
  }
}
