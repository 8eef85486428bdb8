/*
 * Hosts the annotation toolbar: tool toggle buttons, line style, thickness, font and colour
 * pickers, capture-mode choice and copy, paste, cut, delete, save and clipboard commands. Most
 * actions are forwarded to the AnnotationControl assigned through annotationDrawing, and each
 * handler skips the call while that is still null. Selecting a drawing tool first clears every
 * toggle and, if the shared player controller is not yet in annotation mode, creates an empty
 * annotation and initialises the drawing control. Getters read the current combo box selections
 * live, and setters move those selections, which fires the selection handlers that push the change
 * into the drawing. A small value converter at the end builds a fixed-width marker rectangle from
 * a height.
 */
using System;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Point = System.Windows.Point;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    /// <summary>
    /// Interaction logic for AnnotationToolBox.xaml
    /// </summary>
    public partial class AnnotationToolBox : UserControl, INotifyPropertyChanged
    {
        #region Class Members

        /// <summary>
        /// Guards the one-time icon construction in UserControl_Loaded, since Loaded can fire again
        /// each time the control re-enters the visual tree.
        /// </summary>
        private bool m_bLoaded;
        private AnnotationDrawingShape.eDrawMode m_DrawMode;
        /// <summary>
        /// Current drawing colour; starts white and is replaced from the colour picker.
        /// </summary>
        private SolidColorBrush m_ColourBrush;
        /// <summary>
        /// Drawing surface that receives every tool change; null until a host assigns
        /// annotationDrawing, so all forwarding code must tolerate null.
        /// </summary>
        private AnnotationControl m_annotationDrawing;
        private AXPlayerController _axPlayerController;
        private Brush prevButtonBackColor;
        private Brush prevButtonForeColor;

        public List<LineStyle> LineStyles = new List<LineStyle>();
        public List<LineThickness> LineThicknesses = new List<LineThickness>();
        /// <summary>
        /// Shared table of offered point sizes; the largest, 72, still fits the Int16 conversion
        /// used by the FontSize getter.
        /// </summary>
        public static int[] FontSizes = {8, 9, 10, 11, 12, 14, 16, 18, 20, 22, 24, 26, 28, 36, 48, 72};
        #endregion

        #region Properties
        public AXPlayerController axPlayerController
        {
            get { return _axPlayerController; }
            set
            {
                if (Equals(_axPlayerController, value)) return;
                _axPlayerController = value;
                OnPropertyChanged("axPlayerController");
            }
        }

        /// <summary>
        /// The CLR wrapper raises PropertyChanged as well as setting the dependency property, but
        /// values applied straight to the dependency property by XAML or bindings skip this setter
        /// and so raise no PropertyChanged.
        /// </summary>
        public System.Windows.Controls.Orientation toolBarTrayOrientation
        {
            set
            {
                if (toolBarTrayOrientation == value) return;
                SetValue(toolBarTrayOrientationProperty, value);
                OnPropertyChanged("toolBarTrayOrientation");
            }
            get { return (System.Windows.Controls.Orientation) GetValue(toolBarTrayOrientationProperty); }
        }
  
        public static readonly DependencyProperty toolBarTrayOrientationProperty =
            DependencyProperty.Register("toolBarTrayOrientation", typeof(System.Windows.Controls.Orientation), typeof(AnnotationToolBox));

        /// <summary>
        /// Order matters: the index of each entry is cast directly to
        /// AnnotationControl.CaptureMode, so "Display Size" maps to the enum value 0 and "Actual
        /// Size" to 1.
        /// </summary>
        private List<SaveScreenMode> saveScreenModeOptions = new List<SaveScreenMode>();

        public AnnotationToolBox()
        {
            // Takes the shared controller instance before InitializeComponent so it is available
            // to anything the markup binds to during construction.
            axPlayerController = AXPlayerController.Instance();
            var settings = AppSettingsManager.Instance.data;

            InitializeComponent();

            saveScreenModeOptions.Add(new SaveScreenMode()
            {
                SaveMode = "Display Size", Image = "Images/Capture.png", SaveModeLetter = "D"
            });
            saveScreenModeOptions.Add(new SaveScreenMode()
            {
                SaveMode = "Actual Size", Image = "Images/Capture.png", SaveModeLetter = "A"
            });

            CaptureType.ItemsSource = saveScreenModeOptions;

            toolBarTrayOrientation = Orientation.Horizontal;

            // Load up the line drawing options
            LineStyles = new List<LineStyle>();
            // One point collection, a horizontal 40-unit segment from (5,15) to (45,15), is shared
            // by every style and thickness item as the preview line in the drop-downs.
            PointCollection polylinePoints = new PointCollection();
            polylinePoints.Add(new Point(5, 15));
            polylinePoints.Add(new Point(45, 15));
            // The IDs 0, 1 and 2 are turned back into eLineType by numeric value in the LineType
            // getter, so they must equal the underlying values of Solid, Dashed and Dotted.
            LineStyles.Add(new LineStyle { ID = 0, Points = polylinePoints, StrokesAndDashes = AnnotationControl.LineStrokeDash(AnnotationDrawingShape.eLineType.Solid) });
            LineStyles.Add(new LineStyle { ID = 1, Points = polylinePoints, StrokesAndDashes = AnnotationControl.LineStrokeDash(AnnotationDrawingShape.eLineType.Dashed) });
            LineStyles.Add(new LineStyle { ID = 2, Points = polylinePoints, StrokesAndDashes = AnnotationControl.LineStrokeDash(AnnotationDrawingShape.eLineType.Dotted) });
            LineTypeSelector.ItemsSource = LineStyles;

            // Load up the line thickness options
            LineThicknesses = new List<LineThickness>();
            // Offers thicknesses 1 through 5.
            for (int thickness = 1; thickness < 6; thickness++)
            {
                LineThicknesses.Add(new LineThickness { ID = 0, Points = polylinePoints, Thickness = thickness });
                LineThicknessSelector.ItemsSource = LineThicknesses;
            }

            m_ColourBrush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 255, 255));
            // At construction annotationDrawing is still null, so this call leaves the capture
            // selection untouched until SetCaptureMode is called again later.
            SetCaptureMode();

            // Hiding the toolbar drops any active pointer or drawing tool, leaving DrawMode at
            // None.
            this.IsVisibleChanged += delegate (object sender, DependencyPropertyChangedEventArgs e)
            {
                if ((bool)e.NewValue == false)
                    DeselectPointerMode();
            };
        }

        private void Annotations_ChangedSavedFilenameEvent(object sender, EventArgs e)
        {
        }

        public AnnotationControl annotationDrawing
        {
            get { return m_annotationDrawing; }
            set
            {
                if (Equals(m_annotationDrawing, value)) return;
                m_annotationDrawing = value;
                OnPropertyChanged("annotationDrawing");
            }
        }

        public AnnotationDrawingShape.eDrawMode DrawMode
        {
            get { return m_DrawMode; }
            set
            {
                if (m_DrawMode == value) return;
                m_DrawMode = value;
                OnPropertyChanged("DrawMode");
            }
        }

        /// <summary>
        /// Requires an item to be selected in LineTypeSelector; the selected LineStyle's numeric ID
        /// is converted to the enum through its string form, and Solid is returned if parsing
        /// fails.
        /// </summary>
        public AnnotationDrawingShape.eLineType LineType
        {
            get
            {
                AnnotationDrawingShape.eLineType LineType;
                string sLineType = ((LineStyle)LineTypeSelector.SelectedValue).ID.ToString();
                var result = Enum.TryParse(sLineType, out LineType);
                if (result) return LineType;
                return AnnotationDrawingShape.eLineType.Solid;
            }
            set
            {
                // Reads the getter first, so the same selection precondition applies; moving
                // SelectedIndex fires LineType_SelectedChanged, which pushes the new type to the
                // drawing before PropertyChanged is raised.
                if (LineType == value) return;
                int iSelectedIndex = FindComboboxItem(value.ToString(), LineTypeSelector);
                if (iSelectedIndex != -1)
                    LineTypeSelector.SelectedIndex = iSelectedIndex;
                else
                    LineTypeSelector.SelectedIndex = 0;
                OnPropertyChanged("LineType");
            }
        }

        public double LineThickness
        {
            get
            {
                double iLineThickness;
                // The integer thickness is round-tripped through a string into a double, for
                // example 3 becomes "3" and then 3.0; 1 is the fallback if parsing fails.
                string sLineType = ((LineThickness)LineThicknessSelector.SelectedValue).Thickness.ToString();
                var result = double.TryParse(sLineType, out iLineThickness);
                if (result) return iLineThickness;
                return 1;
            }
            set
            {
                if (LineThickness == value) return;
                // Falls back to the first entry (thickness 1) when no item's text matches; the
                // selection change then reaches the drawing through LineThickness_SelectedChanged.
                int iSelectedIndex = FindComboboxItem(value.ToString(), LineThicknessSelector);
                if (iSelectedIndex != -1)
                    LineThicknessSelector.SelectedIndex = iSelectedIndex;
                else
                    LineThicknessSelector.SelectedIndex = 0;
                OnPropertyChanged("LineThickness");
            }
        }

        public SolidColorBrush ColourBrush
        {
            get { return m_ColourBrush; }
            set
            {
                if (Equals(m_ColourBrush, value)) return;
                m_ColourBrush = value;
                OnPropertyChanged("ColourBrush");
            }
        }

        /// <summary>
        /// Linear scan comparing each item's ToString text with sText using exact, case-sensitive
        /// equality; returns the first matching index, or -1 when nothing matches or the box is
        /// empty.
        /// </summary>
        private int FindComboboxItem(string sText, System.Windows.Controls.ComboBox cb)
        {
            bool bFound = false;
            int iResult = 0;
            while (!bFound && iResult < cb.Items.Count)
            {
                if (cb.Items[iResult].ToString() == sText)
                    bFound = true;
                else
                    iResult++;
            }
            if (bFound)
                return iResult;
            return -1;
        }

        public string FontName
        {
            // Requires a font to be selected; the selected value's text is the font name sent to
            // the drawing.
            get { return FontSelector.SelectedValue.ToString(); }
            set
            {
                if (String.Equals(FontName, value, StringComparison.Ordinal)) return;
                int iSelectedIndex = FindComboboxItem(value.ToString(), FontSelector);
                if (iSelectedIndex != -1)
                    FontSelector.SelectedIndex = iSelectedIndex;
                else
                    FontSelector.SelectedIndex = 0;
                OnPropertyChanged("FontName");
            }
        }

        public int FontSize
        {
            // Converts the selected value to a 16-bit integer, so the selection must hold a number
            // in that range, such as the sizes in FontSizes.
            get { return Convert.ToInt16(FontSizeSelector.SelectedValue); }
            set
            {
                if (FontSize == value) return;
                int iSelectedIndex = FindComboboxItem(value.ToString(), FontSizeSelector);
                if (iSelectedIndex != -1)
                    FontSizeSelector.SelectedIndex = iSelectedIndex;
                else
                    FontSizeSelector.SelectedIndex = 1;
                OnPropertyChanged("FontSize");
            }
        }

        #endregion

        private void GetAnnotationByIndex(int? iAnnotationIndex)
        {
            axPlayerController.annotations.GetAnnotationByIndex(iAnnotationIndex);
        }

        /// <summary>
        /// Enters annotation mode only once: when the controller is already in it, the current
        /// annotation is kept and nothing is re-initialised. Requires annotationDrawing to be
        /// assigned.
        /// </summary>
        private void SetAnnotationMode()
        {
            if (!(axPlayerController.AnnotationMode)) // Not annotation mode so create a new one
            {
                axPlayerController.annotations.NewAnnotation(0, axPlayerController.annotations.annotationType, true); // Create a new empty annotation at the current frame
                axPlayerController.AnnotationMode = true;
                annotationDrawing.InitialiseAnnotations(true, true);
            }
        }

        private void buttonFreehand_Click(object sender, RoutedEventArgs e)
        {
            SetDrawMode((ToggleButton) sender, AnnotationDrawingShape.eDrawMode.Freehand);
        }

        /// <summary>
        /// Order: clear all toggles, check the clicked one, ensure an annotation exists, then
        /// switch DrawMode so the drawing never gets a tool without an annotation to draw on.
        /// </summary>
        private void SetDrawMode(ToggleButton button, AnnotationDrawingShape.eDrawMode drawMode)
        {
            UncheckAllButtons();
            button.IsChecked = true;
            SetAnnotationMode();
            DrawMode = drawMode;
        }

        private void buttonLine_Click(object sender, RoutedEventArgs e)
        {
            SetDrawMode((ToggleButton)sender, AnnotationDrawingShape.eDrawMode.Line);
        }

        private void buttonRectangle_Click(object sender, RoutedEventArgs e)
        {
            SetDrawMode((ToggleButton)sender, AnnotationDrawingShape.eDrawMode.Rectangle);
        }

        private void buttonEllipse_Click(object sender, RoutedEventArgs e)
        {
            SetDrawMode((ToggleButton)sender, AnnotationDrawingShape.eDrawMode.Ellipse);
        }

        private void buttonArrow_Click(object sender, RoutedEventArgs e)
        {
            SetDrawMode((ToggleButton)sender, AnnotationDrawingShape.eDrawMode.Arrow);
        }

        private void buttonText_Click(object sender, RoutedEventArgs e)
        {
            SetDrawMode((ToggleButton)sender, AnnotationDrawingShape.eDrawMode.Text);
        }

        /// <summary>
        /// Acts as a toggle: from any other mode it switches to Select, and from Select it drops
        /// back to None. Unlike the drawing tools, it sets AnnotationMode directly without creating
        /// a new annotation.
        /// </summary>
        private void buttonText_Select(object sender, RoutedEventArgs e)
        {
            if (DrawMode != AnnotationDrawingShape.eDrawMode.Select)
            {
                axPlayerController.AnnotationMode = true;
                SetPointerMode();
            }
            else
            {
                DeselectPointerMode();
            }
        }

        public void SetPointerMode()
        {
            SetPointerModeState(true, AnnotationDrawingShape.eDrawMode.Select);
        }

        public void DeselectPointerMode()
        {
            SetPointerModeState(false, AnnotationDrawingShape.eDrawMode.None);

        }

        /// <summary>
        /// Does nothing, DrawMode included, while the Select button is not yet available; otherwise
        /// clears every toggle, sets only the Select button's state and applies the given mode.
        /// </summary>
        private void SetPointerModeState(bool isSelected, AnnotationDrawingShape.eDrawMode drawMode)
        {
            if (ToggleButtonSelect != null)
            {
                UncheckAllButtons();
                ToggleButtonSelect.IsChecked = isSelected;
                DrawMode = drawMode;
            }
        }

        /// <summary>
        /// Only resets when the tool panel exists and is enabled; a disabled toolbar keeps its
        /// current mode.
        /// </summary>
        public void ResetButtons()
        {
            if (PanelAnnotationTool != null && PanelAnnotationTool.IsEnabled == true)
            {
                DeselectPointerMode();
            }
        }

        private void UncheckAllButtons()
        {
            ToggleButtonFreehand.IsChecked = false;
            ToggleButtonSelect.IsChecked = false;
            ToggleButtonText.IsChecked = false;
            ToggleButtonLine.IsChecked = false;
            ToggleButtonRectangle.IsChecked = false;
            ToggleButtonEllipse.IsChecked = false;
            ToggleButtonArrow.IsChecked = false;
        }

        private void ClrPcker_Background_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color?> e)
        {
            // Rebuilds the brush from red, green and blue only, so any picker transparency is
            // dropped and the colour is fully opaque. The field is written directly, so no
            // ColourBrush PropertyChanged is raised; the colour reaches the drawing through
            // UpdateCurrentShapeColour instead.
            if (ClrPcker_Background.SelectedColor == null) return;
            System.Windows.Media.Color selectedColor = (System.Windows.Media.Color)ClrPcker_Background.SelectedColor;
            m_ColourBrush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(selectedColor.R, selectedColor.G, selectedColor.B));
            if (m_annotationDrawing != null) m_annotationDrawing.UpdateCurrentShapeColour(m_ColourBrush);
        }

        private Annotation GetCurrentAnnotation()
        {
            return axPlayerController.annotations.GetCurrentAnnotation();
        }

        /// <summary>
        /// Pauses, then polls every millisecond for at most 500 ms until the player position equals
        /// the annotation frame, blocking the calling thread meanwhile, and finally asks the
        /// controller to go to that frame.
        /// </summary>
        private void GotoCurrentFrame()
        {     
            axPlayerController.Pause();
            var endTime = System.DateTime.Now;
            while (axPlayerController.currentPosition != axPlayerController.annotations.annotationFrame && ((System.DateTime.Now - endTime) < TimeSpan.FromMilliseconds(500)))
            {
                System.Threading.Thread.Sleep(1);
            }
            this.axPlayerController.PlayIfStoppedAndGoToPosition(axPlayerController.annotations.annotationFrame, false);
        }

        private void LineType_SelectedChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_annotationDrawing != null) m_annotationDrawing.UpdateLineType(LineType);
        }

        private void LineThickness_SelectedChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_annotationDrawing != null) m_annotationDrawing.UpdateLineThickness(LineThickness);
        }
      
        private void FontSizeSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_annotationDrawing != null) m_annotationDrawing.UpdateCurrentFontSize(FontSize);
        }

        private void FontSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_annotationDrawing != null) m_annotationDrawing.UpdateCurrentFontName(FontName);
        }

        /// <summary>
        /// Builds a pointer arrow as seven line segments forming a closed outline that starts and
        /// ends at (0,10), about 15 by 12 units in size. Only its geometry is used by the caller.
        /// </summary>
        private static Path DrawCursor()
        {
            GeometryGroup group = new GeometryGroup();

            System.Windows.Point startPoint = new System.Windows.Point(0, 10);
            System.Windows.Point topPoint = new System.Windows.Point(0, 0);
            System.Windows.Point midPoint = new System.Windows.Point(15, 7);
            System.Windows.Point bottomSlantPoint = new System.Windows.Point(7, 7);
            System.Windows.Point bottomPoint = new System.Windows.Point(13, 11);
            System.Windows.Point pt3 = new System.Windows.Point(9, 12);
            System.Windows.Point pt4 = new System.Windows.Point(5, 8);

            LineGeometry flag = new LineGeometry();
            flag.StartPoint = startPoint;
            flag.EndPoint = topPoint;
            group.Children.Add(flag);

            flag = new LineGeometry();
            flag.StartPoint = topPoint;
            flag.EndPoint = midPoint;
            group.Children.Add(flag);
            flag = new LineGeometry();
            flag.StartPoint = midPoint;
            flag.EndPoint = bottomSlantPoint;
            group.Children.Add(flag);
            flag = new LineGeometry();
            flag.StartPoint = bottomSlantPoint;
            flag.EndPoint = bottomPoint;
            group.Children.Add(flag);
            flag = new LineGeometry();
            flag.StartPoint = bottomPoint;
            flag.EndPoint = pt3;
            group.Children.Add(flag);
            flag = new LineGeometry();
            flag.StartPoint = pt3;
            flag.EndPoint = pt4;
            group.Children.Add(flag);
            flag = new LineGeometry();
            flag.StartPoint = pt4;
            flag.EndPoint = startPoint;
            group.Children.Add(flag);

            Path result = new Path {Data = group, StrokeThickness = 1};
            return result;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Icons are built only on the first load, but the pointer mode is cleared on every
            // load.
            if (m_bLoaded == false)
            {
                m_bLoaded = true;

                // Create the toolbar icons
                SolidColorBrush icongBrush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 255, 255));
                Path path;
                // Each helper returns a full Path, but only its Data geometry is copied into the
                // named XAML paths, so their own stroke settings apply.
                path = CommonControls.Code.MainPlayer.Data.Annotations.DrawRectangle(0, 0, 30, 30, false, AnnotationDrawingShape.eLineType.Solid, 1, icongBrush);
                PathRect.Data = path.Data;
                path = CommonControls.Code.MainPlayer.Data.Annotations.DrawLine(0, 0, 30, 30, false, AnnotationDrawingShape.eLineType.Solid, 1, icongBrush);
                PathLine.Data = path.Data;
                path = CommonControls.Code.MainPlayer.Data.Annotations.DrawArrow(30, 30, 30, -30, false, AnnotationDrawingShape.eLineType.Solid, 1, icongBrush);
                PathArrow.Data = path.Data;
                path = CommonControls.Code.MainPlayer.Data.Annotations.DrawEllipse(0, 0, 30, 30, false, AnnotationDrawingShape.eLineType.Solid, 1, icongBrush);
                PathEllipse.Data = path.Data;
                path = DrawCursor();
                PathCursor.Data = path.Data;
            }
            DeselectPointerMode();
        }

        private void ButtonCopy_Click(object sender, RoutedEventArgs e)
        {
            annotationDrawing.CopyCurrentShape();
        }

        private void ButtonPaste_Click(object sender, RoutedEventArgs e)
        {
            annotationDrawing.PasteCurrentShape();
        }

        private void ButtonCut_Click(object sender, RoutedEventArgs e)
        {
            annotationDrawing.CutCurrentShape();
        }

        /// <summary>
        /// Asks for confirmation only in GUI mode, with No as the default button; otherwise the
        /// current shape is deleted without a prompt.
        /// </summary>
        private void ButtonDelete_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBoxResult.Yes;
            if (AXPlayerController.Instance().isGUIMode())
            {
                result = MessageBox.Show("Do you really want to delete?", "Confirmation", System.Windows.MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
            }
            if (result == MessageBoxResult.Yes)
                annotationDrawing.DeleteCurrentShape();
        }

        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            annotationDrawing.SaveImage(false);
        }

        private void ButtonSaveAs_Click(object sender, RoutedEventArgs e)
        {
            annotationDrawing.SaveImage(true);
        }

        private void ButtonCopyImageToClipboard_Click(object sender, RoutedEventArgs e)
        {
            annotationDrawing.CopyImage();
        }

        /// <summary>
        /// The selected index is cast straight to CaptureMode, relying on the order of
        /// saveScreenModeOptions, and then the drawing reapplies its capture mode.
        /// </summary>
        private void CaptureType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (annotationDrawing != null)
            {
                annotationDrawing.captureMode = (AnnotationControl.CaptureMode)CaptureType.SelectedIndex;
                annotationDrawing.SetCaptureMode();
            }
        }

        /// <summary>
        /// Setting SelectedIndex to a different value fires CaptureType_SelectionChanged, which
        /// writes the same mode back and calls the drawing's SetCaptureMode again.
        /// </summary>
        public void SetCaptureMode()
        {
            if (annotationDrawing != null)
            {
                CaptureType.SelectedIndex = (int)annotationDrawing.captureMode;
            }
        }

        public void EnableControls(bool bEnabled)
        {
            // Enabling or disabling the whole control also decides whether ResetButtons acts,
            // since that checks the tool panel's IsEnabled.
            IsEnabled = bEnabled;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copies the delegate to a local first so a handler removed on another thread between
            // the null check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        /// <summary>
        /// Item shown in the capture-type drop-down; its position in the list, not its text,
        /// selects the capture mode.
        /// </summary>
        public class SaveScreenMode
        {
            public string SaveMode { get; set; }
            public string Image { get; set; }
            public string SaveModeLetter { get; set; }
        }
    }
    public class HitRegionAnnotationMarkerFlagsConverter : System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// The bound value must be a boxed double, otherwise the cast throws. The result is a
        /// rectangle 6 units wide and value units high; for value 20 the corners are (0,0), (6,0),
        /// (6,20) and (0,20).
        /// </summary>
        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            return new PointCollection(new[] {
                            new System.Windows.Point(0, 0),
                            new System.Windows.Point(6, 0),
                            new System.Windows.Point(6, (double)value),
                            new System.Windows.Point(0, (double)value)
                        });
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
