/*
 * Models a timeline marker with a committed position (Start, End) and an optional UIData copy that
 * holds the position being edited, plus pixel rectangles. CurrentStart and CurrentEnd read from
 * UIData when it exists and from the committed values otherwise. Writing either one creates UIData
 * on demand from the committed values, so Start and End stay untouched while editing. HasChanged
 * compares the two copies, and IsRangeMarker reports whether the shown position spans a range. The
 * constructor subscribes to the marker's own PropertyChanged, so assigning UI attaches a listener
 * that turns UIData Start/End changes into notifications for the Current and derived properties.
 */
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;

namespace CommonControls.Controls.MainPlayer.Timeline.Data
{
    public class TimelineMarker : ObjectWithNotifyChanges
    {
        #region Properties
        /// <summary>
        /// Committed start. Setting it also notifies the derived properties, because with no UI
        /// copy they show this value directly.
        /// </summary>
        public double Start
        {
            get => _start;
            set
            {
                if (_start == value) return;
                _start = value;
                OnPropertyChanged(nameof(CurrentStart));
                OnPropertyChanged(nameof(HasChanged));
                OnPropertyChanged(nameof(IsRangeMarker));
                OnPropertyChanged(nameof(Start));
            }
        }
        /// <summary>
        /// Committed end. While no UI copy exists, null here makes the marker a point marker.
        /// </summary>
        public double? End
        {
            get => _end;
            set
            {
                if (_end == value) return;
                _end = value;
                OnPropertyChanged(nameof(CurrentEnd));
                OnPropertyChanged(nameof(HasChanged));
                OnPropertyChanged(nameof(IsRangeMarker));
                OnPropertyChanged(nameof(End));
            }
        }

        public object ExtData
        {
            get => _extData;
            set
            {
                if (Equals(_extData, value)) return;
                _extData = value;
                OnPropertyChanged(nameof(ExtData));
            }
        }

        public bool IsHidden
        {
            get => _isHidden;
            set
            {
                if (_isHidden == value) return;
                _isHidden = value;
                OnPropertyChanged(nameof(IsHidden));
            }
        }

        /// <summary>
        /// Replacing the UI copy changes what every Current and derived property returns, so all of
        /// them are notified. The check is by reference, so reassigning the same instance raises
        /// nothing.
        /// </summary>
        public UIData UI
        {
            get => _ui;
            set
            {
                if (_ui == value) return;
                _ui = value;
                OnPropertyChanged(nameof(CurrentStart));
                OnPropertyChanged(nameof(HasChanged));
                OnPropertyChanged(nameof(IsRangeMarker));
                OnPropertyChanged(nameof(CurrentEnd));
                OnPropertyChanged(nameof(UI));
            }
        }

        public double CurrentStart
        {
            get
            {
                // Example: Start 2 with UI.Start 4 gives 4, and with UI null it gives 2.
                var re = Start;
                if (UI != null) re = UI.Start;
                return re;
            }
            set
            {
                if (CurrentStart == value) return;
                // The first edit seeds UIData from the committed values so that HasChanged has
                // both copies to compare.
                if (UI == null) UI = new UIData() { Start = Start, End = End };
                UI.Start = value;
                // Pushes the end forward to keep start no greater than end. For example,
                // CurrentStart 10 over CurrentEnd 8 makes CurrentEnd 10. With a null end the
                // comparison is false, so the end stays null.
                if (value > CurrentEnd) CurrentEnd = value;
                OnPropertyChanged(nameof(HasChanged));
                OnPropertyChanged(nameof(IsRangeMarker));
                OnPropertyChanged(nameof(CurrentStart));
            }
        }
        public double? CurrentEnd
        {
            get
            {
                var re = End;
                if (UI != null) re = UI.End;
                return re;
            }
            set
            {
                if (CurrentEnd == value) return;
                if (UI == null) UI = new UIData() { Start = Start, End = End };
                // Clamps instead of rejecting the value. For example, CurrentStart 5 and value 3
                // stores 5, which then makes IsRangeMarker false. A null value skips the clamp and
                // is stored, turning the marker into a point.
                if (value < CurrentStart) value = CurrentStart;
                UI.End = value;
                OnPropertyChanged(nameof(HasChanged));
                OnPropertyChanged(nameof(IsRangeMarker));
                OnPropertyChanged(nameof(CurrentEnd));
            }
        }
        #endregion

        #region ReadOnly Property
        /// <summary>
        /// 표시되는 마커의 시작 시작 혹은 구간 표시 값이 변경되었는지 확인합니다.
        /// </summary>
        public bool HasChanged
        {
            // With no UI copy, both comparisons use the same values, so the result is false. A
            // null End against a non-null CurrentEnd counts as changed.
            get
            {
                // 시작점이 변경되었다면
                if (Start != CurrentStart) return true;

                // or
                // 끝점이 변경되었다면
                if(End != CurrentEnd) return true;

                return false;
            }
        }

        public bool IsRangeMarker
        {
            get
            {
                // CurrentEnd 값이 null인 경우 항목 마커로 취급
                if (CurrentEnd == null) return false;
                // Example: CurrentStart 3 with CurrentEnd 3 is a point, while CurrentEnd 5 makes
                // it a range.
                return CurrentEnd != CurrentStart;
            }
        }
        #endregion

        #region Public Method, Function
        public TimelineMarker CopyAsNew()
        {
            // The clone is reset by MakeItNew, so its committed values become -1 and null, and its
            // UI copy keeps the shown position.
            var inst = this.CloneByJsonSerialization();
            inst.MakeItNew();
            return inst;
        }
        public static TimelineMarker CreateNew()
        {
            // A fresh marker starts at Start 0 and End null, so MakeItNew gives it UI 0 to null
            // and Start -1, which makes HasChanged true.
            var rp = new TimelineMarker();
            rp.MakeItNew();
            return rp;
        }
        /// <summary>
        /// Copies the position into a new UIData only when none exists, then resets the committed
        /// values. For example, Start 3, End 7 and no UI gives UI 3 to 7, Start -1 and End null, so
        /// HasChanged becomes true.
        /// </summary>
        public void MakeItNew()
        {
            // The object initializer sets Start and End before the listener is attached, so these
            // assignments raise no UIData events.
            if (UI == null) UI = new UIData()
            {
                Start = Start,
                End = End
            };
            Start = -1;
            End = null;
        }
        #endregion

        public TimelineMarker()
        {
            // Removing the handler before adding it keeps it subscribed exactly once.
            PropertyChanged -= TimelineMarker_PropertyChanged;
            PropertyChanged += TimelineMarker_PropertyChanged;
        }

        private void TimelineMarker_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if(e.PropertyName == "Start")
            {
                OnPropertyChanged(nameof(CurrentStart));
            }
            else if(e.PropertyName == "End")
            {
                OnPropertyChanged(nameof(CurrentEnd));
            }
            else if(e.PropertyName == "UI")
            {
                // Each newly assigned UIData needs the listener, because its own Start and End
                // events are how edits reach the marker's notifications.
                AttachedPropertyChangedToUI();
            }
        }
        private void AttachedPropertyChangedToUI()
        {
            if (UI == null) return;
            // Same remove-then-add pattern, so reassigning the same UIData does not stack
            // handlers.
            UI.PropertyChanged -= UI_PropertyChanged;
            UI.PropertyChanged += UI_PropertyChanged;
        }
        private void UI_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            bool update = false;
            // Only Start and End matter here. Changes to pixelArea, resizeRegion, headPixelArea or
            // isRendered update nothing on the marker.
            if(e.PropertyName == nameof(UIData.Start))
            {
                OnPropertyChanged(nameof(CurrentStart));
                update = true;
            }
            else if (e.PropertyName == nameof(UIData.End))
            {
                OnPropertyChanged(nameof(CurrentEnd));
                update = true;
            }
            // Both derived flags depend on start and end together, so either edit refreshes both.
            if(update)
            {
                OnPropertyChanged(nameof(IsRangeMarker));
                OnPropertyChanged(nameof(HasChanged));
            }
        }

        #region Private Field
        private double _start;
        private double? _end;
        private object _extData;
        private bool _isHidden;
        private UIData _ui;

        /// <summary>
        /// Holds the edited position and the on-screen rectangles. Each setter raises
        /// PropertyChanged only when the value actually changes.
        /// </summary>
        public class UIData : System.ComponentModel.INotifyPropertyChanged
        {
            #region Event
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
            #endregion

            #region Fields
            private double _start;
            private double? _end;
            private PixelArea _pixelArea;
            private ResizeRegion _resizeRegion;
            private PixelArea _headPixelArea;
            private bool _isRendered;
            #endregion

            #region Properties
            public double Start
            {
                get => _start;
                set
                {
                    if (_start == value) return;
                    _start = value;
                    OnPropertyChanged(nameof(Start));
                }
            }
            public double? End
            {
                get => _end;
                set
                {
                    if (_end == value) return;
                    _end = value;
                    OnPropertyChanged(nameof(End));
                }
            }
            public PixelArea pixelArea
            {
                get => _pixelArea;
                set
                {
                    // PixelArea does not overload equality, so this is a reference check. Mutating
                    // the coordinates of the same instance raises nothing here.
                    if (_pixelArea == value) return;
                    _pixelArea = value;
                    OnPropertyChanged(nameof(pixelArea));
                }
            }
            public ResizeRegion resizeRegion
            {
                get => _resizeRegion;
                set
                {
                    if (_resizeRegion == value) return;
                    _resizeRegion = value;
                    OnPropertyChanged(nameof(resizeRegion));
                }
            }
            public PixelArea headPixelArea
            {
                get => _headPixelArea;
                set
                {
                    if (_headPixelArea == value) return;
                    _headPixelArea = value;
                    OnPropertyChanged(nameof(headPixelArea));
                }
            }
            public bool isRendered
            {
                get => _isRendered;
                set
                {
                    if (_isRendered == value) return;
                    _isRendered = value;
                    OnPropertyChanged(nameof(isRendered));
                }
            }
            #endregion

            #region INotifyPropertyChanged Members
            public virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
            #endregion

            public class PixelArea : System.ComponentModel.INotifyPropertyChanged
            {
                #region Event
                public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
                #endregion

                #region INotifyPropertyChanged Members
                public virtual void OnPropertyChanged(string propertyName)
                {
                    PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
                }
                #endregion

                #region Fields
                /// <summary>
                /// These are plain fields, so changing them raises no PropertyChanged.
                /// </summary>
                public int X1;
                public int Y1;
                public int X2;
                public int Y2;
                #endregion

                #region Function
                /// <summary>
                /// Bounds are inclusive on all four edges. With X1 0 and X2 10, x 10 hits and x 11
                /// misses. If X1 exceeds X2, or Y1 exceeds Y2, no point hits.
                /// </summary>
                public bool IsHit(int targetX ,int targetY)
                {
                    if (targetX < X1) return false;
                    if (targetX > X2) return false;
                    if (targetY < Y1) return false;
                    if (targetY > Y2) return false;
                    return true;
                }
                #endregion
            }
            public class ResizeRegion : System.ComponentModel.INotifyPropertyChanged
            {
                #region Event
                public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
                #endregion

                #region INotifyPropertyChanged Members
                public virtual void OnPropertyChanged(string propertyName)
                {
                    PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
                }
                #endregion

                /// <summary>
                /// These are plain fields, so assigning either area raises no notification.
                /// </summary>
                public PixelArea headRegion;
                public PixelArea tailRegion;
            }
        }

        #endregion
    }
}
