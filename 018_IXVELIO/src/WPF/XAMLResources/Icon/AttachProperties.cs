/*
 * Registers attached dependency properties owned by AttachProperties, so markup can set them on
 * any element and styles or templates can read them back. They cover the margin and stretch of a
 * wrapper Viewbox, a font family and text for glyph icons, four position shifts, three image
 * sources with a stretch mode, and a control template. Each property has a static Set and Get pair
 * that calls SetValue or GetValue on the element. No validation or change callbacks are
 * registered, so any value of the declared type is stored as given.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace IXVELIO.WPF.XAMLResources.Icon
{
	public class AttachProperties
	{
		#region Wrapper viewbox properties (for icon wrappers building)
			/// <summary>
			/// The default Thickness(0) means an element that never sets this property reads zero
			/// on all four sides.
			/// </summary>
			public static readonly DependencyProperty WrapperViewBoxMarginProperty = DependencyProperty.RegisterAttached( "WrapperViewBoxMargin", typeof(Thickness), typeof(AttachProperties), new FrameworkPropertyMetadata( new Thickness(0) ) );
			/// <summary>
			/// A null element throws NullReferenceException. Because the value is typed as
			/// Thickness, a value of the wrong type cannot reach SetValue through this method.
			/// </summary>
			public static void SetWrapperViewBoxMargin( DependencyObject element, Thickness value ) { element.SetValue( WrapperViewBoxMarginProperty, value ); }
			public static Thickness GetWrapperViewBoxMargin( DependencyObject element ) { return (Thickness)element.GetValue( WrapperViewBoxMarginProperty ); }

			/// <summary>
			/// Defaults to Stretch.Uniform rather than the enum's first member, so an unset wrapper
			/// keeps its aspect ratio.
			/// </summary>
			public static readonly DependencyProperty WrapperViewBoxStretchProperty = DependencyProperty.RegisterAttached( "WrapperViewBoxStretch", typeof(Stretch), typeof(AttachProperties), new FrameworkPropertyMetadata( Stretch.Uniform ) );
			public static void SetWrapperViewBoxStretch( DependencyObject element, Stretch value ) { element.SetValue( WrapperViewBoxStretchProperty, value ); }
			public static Stretch GetWrapperViewBoxStretch( DependencyObject element ) { return (Stretch)element.GetValue( WrapperViewBoxStretchProperty ); }


			/// <summary>
			/// No default value is given, so GetIconFontFamily returns null on any element where
			/// the property has not been set or inherited through a style.
			/// </summary>
			public static readonly DependencyProperty IconFontFamilyProperty = DependencyProperty.RegisterAttached( "IconFontFamily", typeof(FontFamily), typeof(AttachProperties), new FrameworkPropertyMetadata() );
			public static void SetIconFontFamily( DependencyObject element, FontFamily value ) { element.SetValue( IconFontFamilyProperty, value ); }
			public static FontFamily GetIconFontFamily( DependencyObject element ) { return (FontFamily)element.GetValue( IconFontFamilyProperty ); }

			/// <summary>
			/// A string property with no default, so the getter returns null until it is set.
			/// </summary>
			public static readonly DependencyProperty IconFontTextProperty = DependencyProperty.RegisterAttached( "IconFontText", typeof(string), typeof(AttachProperties), new FrameworkPropertyMetadata() );
			public static void SetIconFontText( DependencyObject element, string value ) { element.SetValue( IconFontTextProperty, value ); }
			public static string GetSetIconFontText( DependencyObject element ) { return (string)element.GetValue( IconFontTextProperty ); }

			/// <summary>
			/// The default is written as 0.0 because the metadata default must already be a double,
			/// and an int 0 would make registration throw. No range check is registered, so
			/// negative values and NaN are stored as given.
			/// </summary>
			public static readonly DependencyProperty IconPositionShift_TopProperty = DependencyProperty.RegisterAttached( "IconPositionShift_Top", typeof(double), typeof(AttachProperties), new FrameworkPropertyMetadata( 0.0 ) );
			public static void SetIconPositionShift_Top( DependencyObject element, double value ) { element.SetValue( IconPositionShift_TopProperty, value ); }
			public static double GetIconPositionShift_Top( DependencyObject element ) { return (double)element.GetValue( IconPositionShift_TopProperty ); }

			/// <summary>
			/// Same rules as the top shift: a 0.0 double default and no range check.
			/// </summary>
			public static readonly DependencyProperty IconPositionShift_BottomProperty = DependencyProperty.RegisterAttached( "IconPositionShift_Bottom", typeof(double), typeof(AttachProperties), new FrameworkPropertyMetadata(0.0) );
			public static void SetIconPositionShift_Bottom( DependencyObject element, double value ) { element.SetValue( IconPositionShift_BottomProperty, value ); }
			public static double GetIconPositionShift_Bottom( DependencyObject element ) { return (double)element.GetValue( IconPositionShift_BottomProperty ); }

			/// <summary>
			/// Same rules as the top shift: a 0.0 double default and no range check.
			/// </summary>
			public static readonly DependencyProperty IconPositionShift_LeftProperty = DependencyProperty.RegisterAttached( "IconPositionShift_Left", typeof(double), typeof(AttachProperties), new FrameworkPropertyMetadata( 0.0 ) );
			public static void SetIconPositionShift_Left( DependencyObject element, double value ) { element.SetValue( IconPositionShift_LeftProperty, value ); }
			public static double GetIconPositionShift_Left( DependencyObject element ) { return (double)element.GetValue( IconPositionShift_LeftProperty ); }

			/// <summary>
			/// Same rules as the top shift: a 0.0 double default and no range check.
			/// </summary>
			public static readonly DependencyProperty IconPositionShift_RightProperty = DependencyProperty.RegisterAttached( "IconPositionShift_Right", typeof(double), typeof(AttachProperties), new FrameworkPropertyMetadata( 0.0 ) );
			public static void SetIconPositionShift_Right( DependencyObject element, double value ) { element.SetValue( IconPositionShift_RightProperty, value ); }
			public static double GetIconPositionShift_Right( DependencyObject element ) { return (double)element.GetValue( IconPositionShift_RightProperty ); }

			/// <summary>
			/// No default is given, so the getter returns null until a source is set. The same
			/// ImageSource object can be attached to many elements.
			/// </summary>
			public static readonly DependencyProperty IconImageSourceProperty = DependencyProperty.RegisterAttached( "IconImageSource", typeof(ImageSource), typeof(AttachProperties), new FrameworkPropertyMetadata() );
			public static void SetIconImageSource( DependencyObject element, ImageSource value ) { element.SetValue( IconImageSourceProperty, value ); }
			public static ImageSource GetIconImageSource( DependencyObject element ) { return (ImageSource)element.GetValue( IconImageSourceProperty ); }

			/// <summary>
			/// Stored independently of IconImageSource, so setting one never changes the other.
			/// </summary>
			public static readonly DependencyProperty IconImageSourceOriginalProperty = DependencyProperty.RegisterAttached( "IconImageSourceOriginal", typeof(ImageSource), typeof(AttachProperties), new FrameworkPropertyMetadata() );
			public static void SetIconImageSourceOriginal( DependencyObject element, ImageSource value ) { element.SetValue( IconImageSourceOriginalProperty, value ); }
			public static ImageSource GetSetIconImageSourceOriginal( DependencyObject element ) { return (ImageSource)element.GetValue( IconImageSourceOriginalProperty ); }

			/// <summary>
			/// Also independent of the other two image-source properties, and null until set.
			/// </summary>
			public static readonly DependencyProperty IconImageSourceOnDisabledProperty = DependencyProperty.RegisterAttached( "IconImageSourceOnDisabled", typeof(ImageSource), typeof(AttachProperties), new FrameworkPropertyMetadata() );
			public static void SetIconImageSourceOnDisabled( DependencyObject element, ImageSource value ) { element.SetValue( IconImageSourceOnDisabledProperty, value ); }
			public static ImageSource GetIconImageSourceOnDisabled( DependencyObject element ) { return (ImageSource)element.GetValue( IconImageSourceOnDisabledProperty ); }

			/// <summary>
			/// Defaults to Stretch.Uniform, the same as the wrapper Viewbox stretch, but the two
			/// are stored separately.
			/// </summary>
			public static readonly DependencyProperty IconImageStretchProperty = DependencyProperty.RegisterAttached( "IconImageStretch", typeof(Stretch), typeof(AttachProperties), new FrameworkPropertyMetadata( Stretch.Uniform ) );
			public static void SetIconImageStretch( DependencyObject element, Stretch value ) { element.SetValue( IconImageStretchProperty, value ); }
			public static Stretch GetIconImageStretch( DependencyObject element ) { return (Stretch)element.GetValue( IconImageStretchProperty ); }

			/// <summary>
			/// Typed as ControlTemplate, so a DataTemplate cannot be passed through
			/// SetIconContentTemplate. The value is null until set.
			/// </summary>
			public static readonly DependencyProperty IconContentTemplateProperty = DependencyProperty.RegisterAttached( "IconContentTemplate", typeof(ControlTemplate), typeof(AttachProperties), new FrameworkPropertyMetadata() );
			public static void SetIconContentTemplate( DependencyObject element, ControlTemplate value ) { element.SetValue( IconContentTemplateProperty, value ); }
			public static ControlTemplate GetIconContentTemplate( DependencyObject element ) { return (ControlTemplate)element.GetValue( IconContentTemplateProperty ); }
		#endregion


	}
}
