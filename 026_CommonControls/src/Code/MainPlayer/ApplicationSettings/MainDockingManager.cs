/*
 * Wraps an AvalonDock DockingManager as a lazily created singleton and turns each AppDockPanel's
 * control into content that can be docked. Instance must be given the DockingManager on its first
 * call; later calls return the same object. OnLayoutApplied tells subscribers that a layout is in
 * place and then notifies AXPlayerController. The static helpers size a panel's control to its
 * container border, wrap it in a Canvas and optionally in a ScrollViewer, and carry the panel's
 * minimum sizes outward so the wrapper keeps them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Code.MainPlayer.Data.Subtitles;
using CommonControls.Controls.MainPlayer.Dialog.Subtitles;
using IXVELIO.WPF.Controls;
using FrameworkElementHelper = IXVELIO.WPF.Controls.FrameworkElementHelper;
using Xceed.Wpf.AvalonDock;

namespace CommonControls.Code.MainPlayer.ApplicationSettings
{
    public partial class MainDockingManager : INotifyPropertyChanged
    {
        public DockingManager dockingMgr;

        /// <summary>
        /// Shared singleton storage; it is public and settable, so code outside Instance can
        /// replace or clear it.
        /// </summary>
        public static MainDockingManager _instance { get; set; }

        /// <summary>
        /// Only the call that creates the singleton uses inDockingMgr; when an instance already
        /// exists the argument is ignored.
        /// </summary>
        public static MainDockingManager Instance(DockingManager inDockingMgr = null)
        {
            if (_instance == null)
            {
                if (inDockingMgr == null) throw new Exception("Docking Manager is not ready");
                _instance = new MainDockingManager(inDockingMgr);
            }

            return _instance;
        }

        public event EventHandler LayoutApplied;

        public void OnLayoutApplied()
        {
            // Event subscribers run before the controller below is told the docking manager is
            // ready.
            LayoutApplied?.Invoke(this, new EventArgs());

            AXPlayerController.Instance(null, false, null).OnDockingManagerReady();
        }

        // Prepare a control so it remains in size of the holder until container is resized
        public static FrameworkElement PrepareDeferResizing<T>(AppDockPanel adp, System.Windows.Point? canvasOffset = null) where T : FrameworkElement
        {
            // The `as` cast yields null when the control is not a T, and the method then returns
            // null without building a wrapper.
            T ctrl = adp.control as T;
            if (ctrl == null)
                return null;

            if (adp.minWidth.HasValue)
                ctrl.MinWidth = adp.minWidth.Value;
            if (adp.minHeight.HasValue)
                ctrl.MinHeight = adp.minHeight.Value;
            ctrl.HorizontalAlignment = HorizontalAlignment.Left;
            ctrl.VerticalAlignment = VerticalAlignment.Top;
            // Takes the border's current ActualHeight and ActualWidth, so a border that has not
            // been laid out yet gives a size of 0.
            ctrl.Height = adp.containerBorder.ActualHeight;
            ctrl.Width = adp.containerBorder.ActualWidth;

            // The constructed helper is not stored in any field here.
            new FrameworkElementHelper.DeferResizing(ctrl, adp.containerBorder);

            Canvas canvasPanel = new Canvas();
            canvasPanel.Children.Add(ctrl);
            // A Canvas does not size its children, so the control's minimums are copied onto the
            // canvas to give it a minimum size. For example, MinWidth 300 with offset (10, 20)
            // gives the canvas MinWidth 310 and MinHeight equal to the control's MinHeight plus
            // 20.
            canvasPanel.MinWidth = ctrl.MinWidth;
            canvasPanel.MinHeight = ctrl.MinHeight;
            if (canvasOffset != null)
            {
                canvasPanel.MinWidth += canvasOffset.Value.X;
                canvasPanel.MinHeight += canvasOffset.Value.Y;
            }
            return canvasPanel;
        }

        /// <summary>
        /// Looks up the panel by ID with GetPanel and passes it to the static overload.
        /// </summary>
        public FrameworkElement SetCaptionsTerminalViewerDefaults(AppDockPanel.PanelID panelID, E_CCTYPES format)
        { return SetCaptionsTerminalViewerDefaults(GetPanel(panelID), format); }

        public static FrameworkElement SetCaptionsTerminalViewerDefaults(AppDockPanel adp, E_CCTYPES format)
        {
            // The format is set only when the control is a CaptionsTerminalViewer; otherwise this
            // returns null.
            CaptionsTerminalViewer viewer = adp.control as CaptionsTerminalViewer;
            if (viewer != null)
            {
                viewer.subtitleFormat = format;
            }
            return viewer;
        }

        // Create a ScrollViewer to contain the UserControl
        public static ScrollViewer PrepareDefaultScrollViewerForComponentUri<T>(AppDockPanel adp, bool enableDeferResizing = false, System.Windows.Point? canvasOffset = null) where T : FrameworkElement
        {
            // Unlike PrepareDeferResizing, this direct cast throws InvalidCastException for a
            // control of another type and returns null only when the control itself is null.
            T ctrl = (T)(object)adp.control;
            if (ctrl == null)
                return null;

            ScrollViewer sv = new ScrollViewer();
            sv.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            sv.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            if (adp.minWidth.HasValue)
                ctrl.MinWidth = adp.minWidth.Value;
            if (adp.minHeight.HasValue)
                ctrl.MinHeight = adp.minHeight.Value;

            // Follows the same steps as PrepareDeferResizing, except that the resulting canvas
            // becomes the ScrollViewer's content.
            if (enableDeferResizing)
            {
                ctrl.HorizontalAlignment = HorizontalAlignment.Left;
                ctrl.VerticalAlignment = VerticalAlignment.Top;
                ctrl.Height = adp.containerBorder.ActualHeight;
                ctrl.Width = adp.containerBorder.ActualWidth;

                new FrameworkElementHelper.DeferResizing(ctrl, adp.containerBorder);

                Canvas canvasPanel = new Canvas();
                canvasPanel.Children.Add(ctrl);
                canvasPanel.MinWidth = ctrl.MinWidth;
                canvasPanel.MinHeight = ctrl.MinHeight;
                if (canvasOffset != null)
                {
                    canvasPanel.MinWidth += canvasOffset.Value.X;
                    canvasPanel.MinHeight += canvasOffset.Value.Y;
                }
                sv.Content = canvasPanel;
            }
            else
                sv.Content = ctrl;

            return sv;
        }

        #region Private
        private DockingManagerApplicationSettings settings;
        private string defaultDockingStateXML, defaultDockingStateXML_for_MediaMatch;
        private AppDockPanel_LayoutAnchorable_JsonConverter appDockPanel_LayoutAnchorable_JsonConverter;

        /// <summary>
        /// Public and null until it is assigned.
        /// </summary>
        public List<AppDockPanel> appDockPanels = null;

        private System.Xml.Serialization.XmlSerializer dockPanelSerializer;

        // unused AppDockPanel.PanelIDs in this session
        private List<AppDockPanel.PanelID> unusedPanelIDsBySymbol;

        #region DockingLayoutDatas - For Local Profiles and System Predefined Modes
        private ObservableCollection<LocalDockingLayoutData> _localDockingLayoutDatas;

        private ObservableCollection<SystemPredefinedDockingLayoutData> _systemPredefinedDockingLayoutDatas;
        #endregion

        #region event.PropertyChanged
        /// <summary>
        /// Keeps the handler delegate out of binary serialization of this object.
        /// </summary>
        [field: NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        #endregion
        #endregion
    }
}
