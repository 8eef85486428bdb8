using IXVELIO.WPF.Windows;
using System.Windows;

namespace IXVELIO.WPF.AttachedProperty
{
    /// <summary>
    /// None of these properties has a change callback, so setting one only stores the value on the
    /// element; nothing in this class reacts to it.
    /// </summary>
    public class AP_Window
    {
        #region #? RightTopExtendedControls


        /// <summary>
        /// window 우측 상단 block을 대체해서 이곳에 컨텐츠를 배치한다.
        /// </summary>
        public static readonly DependencyProperty RightTopExtendedControlsProperty
        = DependencyProperty.RegisterAttached("RightTopExtendedControls"
            , typeof(object), typeof(AP_Window)
            ,
        /// 강제치 비워주어서 Binding UpdateSourceTrigger=PropertyChanged 와 충돌할 수 있게 
        /// DependencyProperty 생성자 Overlading 을 사용하지 않도록 한다.
        new FrameworkPropertyMetadata());

        /// <summary>
        /// Typed as object so any content can be placed here; the metadata gives no default, so an
        /// unset value reads as null.
        /// </summary>
        public static void SetRightTopExtendedControls(System.Windows.DependencyObject element, object value) =>
            element.SetValue(RightTopExtendedControlsProperty, value);

        public static object GetRightTopExtendedControls(System.Windows.DependencyObject element) =>
            element.GetValue(RightTopExtendedControlsProperty);

        #endregion #! RightTopExtendedControls

        #region #? CenterTopExtendedControls


        /// <summary>
        /// window  상단 block을 TopgMenu가 없으면 Title도 출력하지 않는다. TopMenu 대신 보여지는 이곳에 컨텐츠를 배치한다.
        /// </summary>
        public static readonly DependencyProperty CenterTopExtendedControlsProperty
        = DependencyProperty.RegisterAttached("CenterTopExtendedControls"
            , typeof(object), typeof(AP_Window)
            ,
        /// 강제치 비워주어서 Binding UpdateSourceTrigger=PropertyChanged 와 충돌할 수 있게 
        /// DependencyProperty 생성자 Overlading 을 사용하지 않도록 한다.
        new FrameworkPropertyMetadata());

        /// <summary>
        /// Same rules as RightTopExtendedControls: any object, null when unset, no change handler.
        /// </summary>
        public static void SetCenterTopExtendedControls(System.Windows.DependencyObject element, object value) =>
            element.SetValue(CenterTopExtendedControlsProperty, value);

        public static object GetCenterTopExtendedControls(System.Windows.DependencyObject element) =>
            element.GetValue(CenterTopExtendedControlsProperty);

        #endregion #! CenterTopExtendedControls

        #region #? IsEntireFullScreenMaximizeProperty


        /// <summary>
        /// 전체 스크린에 창을 전체로 출력한다.
        /// </summary>
        public static readonly DependencyProperty IsEntireFullScreenMaximizeProperty
        = DependencyProperty.RegisterAttached("IsEntireFullScreenMaximize"
            , typeof(bool), typeof(AP_Window)
            ,
        /// 강제치 비워주어서 Binding UpdateSourceTrigger=PropertyChanged 와 충돌할 수 있게 
        /// DependencyProperty 생성자 Overlading 을 사용하지 않도록 한다.
        new FrameworkPropertyMetadata());

        /// <summary>
        /// The parameter is object but the property is registered as bool, so SetValue throws at
        /// run time for anything that is not a bool.
        /// </summary>
        public static void SetIsEntireFullScreenMaximize(System.Windows.DependencyObject element, object value) =>
            element.SetValue(IsEntireFullScreenMaximizeProperty, value);

        /// <summary>
        /// Returns a boxed bool, so callers must cast; an unset value reads as false, the bool
        /// default.
        /// </summary>
        public static object GetIsEntireFullScreenMaximize(System.Windows.DependencyObject element) =>
            element.GetValue(IsEntireFullScreenMaximizeProperty);

        #endregion #! IsEntireFullScreenMaximize

        #region #? IsChromeless


        /// <summary>
        /// 창 틀을 표시하지 않는다.
        /// </summary>
        public static readonly DependencyProperty IsChromelessProperty
        = DependencyProperty.RegisterAttached("IsChromeless"
            , typeof(bool), typeof(AP_Window)
            ,
        /// 강제치 비워주어서 Binding UpdateSourceTrigger=PropertyChanged 와 충돌할 수 있게 
        /// DependencyProperty 생성자 Overlading 을 사용하지 않도록 한다.
        new FrameworkPropertyMetadata());

        /// <summary>
        /// Same contract as IsEntireFullScreenMaximize: pass only a bool, and expect a boxed bool
        /// back.
        /// </summary>
        public static void SetIsChromeless(System.Windows.DependencyObject element, object value) =>
            element.SetValue(IsChromelessProperty, value);

        public static object GetIsChromeless(System.Windows.DependencyObject element) =>
            element.GetValue(IsChromelessProperty);

        #endregion


        #region #? IsClosed


        /// <summary>
        /// Defaults to false, so a window that never sets it reads as not closed.
        /// </summary>
        public static readonly DependencyProperty IsClosedProperty = DependencyProperty.RegisterAttached("IsClosed", typeof(bool), typeof(AP_Window), new FrameworkPropertyMetadata(false));


        public static void SetIsClosed(DependencyObject element, bool value) => element.SetValue(IsClosedProperty, value);


        public static bool GetIsClosed(DependencyObject element) => (bool)element.GetValue(IsClosedProperty);


        #endregion #! IsClosed


        #region #? PreviousWindowState


        /// <summary>
        /// The null callback picks the metadata overload with no default value, so an unset value
        /// reads as the default of the PreviousWindowState type.
        /// </summary>
        public static readonly DependencyProperty PreviousWindowStateProperty = DependencyProperty.RegisterAttached("PreviousWindowState", typeof(FollowMinimizeFromOwnerWindowHelper.PreviousWindowState), typeof(AP_Window), new FrameworkPropertyMetadata(default(PropertyChangedCallback)));

        public static FollowMinimizeFromOwnerWindowHelper.PreviousWindowState GetPreviousWindowState(DependencyObject obj) => (FollowMinimizeFromOwnerWindowHelper.PreviousWindowState)obj.GetValue(PreviousWindowStateProperty);

        public static void SetPreviousWindowState(DependencyObject obj, FollowMinimizeFromOwnerWindowHelper.PreviousWindowState value) => obj.SetValue(PreviousWindowStateProperty, value);


        #endregion #! PreviousWindowState
    }

}
