/*
 * Collects attached properties for framework elements. Most are plain flags or data slots with no
 * change callback, and other code reads them. Three react to changes. DeferResizing creates or
 * destroys a helper object that it keeps in a second attached property. InputBindings copies a
 * collection into the element's own InputBindings. BypassKeys hooks PreviewKeyDown so that listed
 * keys are re-raised as KeyDown on the visual parent. The bypass path uses one static flag, shared
 * by all elements, to stop a forwarded key from being forwarded again.
 */
using IXVELIO.WPF.Controls.FrameworkElementHelper;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace IXVELIO.WPF.AttachedProperty
{
    public class AP_FrameworkElement
    {
        #region IXVELIO 관련 AP


        /// <summary>
        /// These are the values stored by ErrorLevelProperty. NULL is the registered default, so an
        /// element with no level set reads NULL rather than OKAY.
        /// </summary>
        public enum ErrorLevel
        {
            NULL,
            OKAY,
            WARNING,
            ERROR
        }


        #endregion


        #region #? DeferResizing


        /// <summary>
        /// Public flag. Its callback keeps DeferResizingInstanceProperty in step, so an element
        /// holds one DeferResizing helper while the flag is true.
        /// </summary>
        public static readonly DependencyProperty DeferResizingProperty = DependencyProperty.RegisterAttached("DeferResizing", typeof(bool), typeof(AP_FrameworkElement), new UIPropertyMetadata(false, DeferResizingChangedCallback));

        /// <summary>
        /// Holds the helper created by the DeferResizing callback. It is null until the flag first
        /// turns true, and its metadata has no callback of its own.
        /// </summary>
        public static readonly DependencyProperty DeferResizingInstanceProperty = DependencyProperty.RegisterAttached("DeferResizingInstance", typeof(DeferResizing), typeof(AP_FrameworkElement), new UIPropertyMetadata(default(PropertyChangedCallback)));

        //---------------------------
        /// <summary>
        /// 크기 변경 작업에 Delay 정책을 적용한다.
        /// 크기 낮은 픽셀에서 비효율을 일으키지만, 큰 크기의 픽셀에서 작동해야하는 코드가 밀려서 Delay되는 균형을 맞춘다.
        /// </summary>
        public static void DeferResizingChangedCallback(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Senders that are not FrameworkElements are ignored, and no helper is created for
            // them.
            if(!(sender is FrameworkElement element))
            {
                return;
            }

            bool value = (bool)e.NewValue;
            // The 'as' cast gives null when no helper is stored yet. That null decides both
            // branches below.
            DeferResizing deferResizingInstance = element.GetValue(DeferResizingInstanceProperty) as DeferResizing;

            if(value)
            {
                // A helper is created only when none exists, so setting the flag to true twice
                // does not stack two helpers on one element.
                if(deferResizingInstance is null)
                {
                    element.SetValue(DeferResizingInstanceProperty, new DeferResizing(sender as FrameworkElement, null));
                }
            }
            else
            {
                if(!(deferResizingInstance is null))
                {
                    // Destroy runs before the slot is emptied, so the helper is torn down rather
                    // than just dropped from the property.
                    deferResizingInstance.Destroy();
                    element.SetValue(DeferResizingInstanceProperty, default(DeferResizing));
                }
            }


        }


        public static bool GetDeferResizing(DependencyObject obj) => (bool)obj.GetValue(DeferResizingProperty);


        public static void SetDeferResizing(DependencyObject obj, bool value) => obj.SetValue(DeferResizingProperty, value);

        public static DeferResizing GetDeferResizingInstance(DependencyObject obj) => (DeferResizing)obj.GetValue(DeferResizingInstanceProperty);


        public static void SetDeferResizingInstance(DependencyObject obj, DeferResizing value) => obj.SetValue(DeferResizingInstanceProperty, value);

        #endregion #! DeferResizing


        #region #? CancelParentMouseEvent


        /// <summary>
        /// Only stores the flag, default false. This class attaches no handler for it, so it takes
        /// effect only where other code reads it.
        /// </summary>
        public static readonly DependencyProperty CancelParentMouseEventProperty = DependencyProperty.RegisterAttached("CancelParentMouseEvent", typeof(bool), typeof(AP_FrameworkElement), new UIPropertyMetadata(false));

        //=====================
        /// <summary>
        /// Enable로 설정하면 Popup 컨트롤 요소에 Click 이벤트가 콜백 전달되지 않는 현상을 방지 할 수 있다.
        /// Attached Property 이므로 기반이 되는 Conrol에 설정 가능하다.
        /// </summary>
        public static bool GetCancelParentMouseEvent(DependencyObject obj) => (bool)obj.GetValue(CancelParentMouseEventProperty);


        public static void SetCancelParentMouseEvent(DependencyObject obj, bool value) => obj.SetValue(CancelParentMouseEventProperty, value);

        #endregion #! CancelParentMouseEvent


        #region #? ReferenceData


        /// <summary>
        /// Free-form object slot with no change callback and a null default. Whatever is set,
        /// including null, is stored unchanged.
        /// </summary>
        public static readonly DependencyProperty ReferenceDataProperty = DependencyProperty.RegisterAttached("ReferenceData", typeof(object), typeof(AP_FrameworkElement), new UIPropertyMetadata(default(PropertyChangedCallback)));

        public static object GetReferenceData(DependencyObject obj) => obj.GetValue(ReferenceDataProperty);


        public static void SetReferenceData(DependencyObject obj, object value) => obj.SetValue(ReferenceDataProperty, value);

        #endregion #! ReferenceData


        #region #? ReferenceData2


        /// <summary>
        /// A second object slot, independent of ReferenceData, so an element can carry two
        /// unrelated values.
        /// </summary>
        public static readonly DependencyProperty ReferenceData2Property = DependencyProperty.RegisterAttached("ReferenceData2", typeof(object), typeof(AP_FrameworkElement), new UIPropertyMetadata(default(PropertyChangedCallback)));

        public static object GetReferenceData2(DependencyObject obj) => obj.GetValue(ReferenceData2Property);


        public static void SetReferenceData2(DependencyObject obj, object value) => obj.SetValue(ReferenceData2Property, value);

        #endregion #! ReferenceData2


        #region #? GroupName


        /// <summary>
        /// String slot with no callback. It is null until set, because the metadata gives no
        /// default value.
        /// </summary>
        public static readonly DependencyProperty GroupNameProperty = DependencyProperty.RegisterAttached("GroupName", typeof(string), typeof(AP_FrameworkElement), new UIPropertyMetadata(default(PropertyChangedCallback)));

        public static string GetGroupName(DependencyObject obj) => (string)obj.GetValue(GroupNameProperty);


        public static void SetGroupName(DependencyObject obj, string value) => obj.SetValue(GroupNameProperty, value);

        #endregion #! GroupName


        #region #? ErrorLevel


        /// <summary>
        /// Stores an ErrorLevel with NULL as the default. Nothing here reacts to changes.
        /// </summary>
        public static readonly DependencyProperty ErrorLevelProperty = DependencyProperty.RegisterAttached("ErrorLevel", typeof(ErrorLevel), typeof(AP_FrameworkElement), new UIPropertyMetadata(ErrorLevel.NULL));

        public static ErrorLevel GetErrorLevel(DependencyObject obj) => (ErrorLevel)obj.GetValue(ErrorLevelProperty);


        public static void SetErrorLevel(DependencyObject obj, ErrorLevel value) => obj.SetValue(ErrorLevelProperty, value);

        #endregion #! ErrorLevel

        #region #? IsExpanded


        /// <summary>
        /// GetIsExpand/SetIsExpand and GetIsExpanded/SetIsExpanded both read and write this same
        /// property, so either pair sees values written through the other.
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.RegisterAttached("IsExpanded", typeof(bool), typeof(AP_FrameworkElement), new UIPropertyMetadata(false));

        public static bool GetIsExpand(DependencyObject obj) => (bool)obj.GetValue(IsExpandedProperty);


        public static void SetIsExpand(DependencyObject obj, bool value) => obj.SetValue(IsExpandedProperty, value);

        public static bool GetIsExpanded(DependencyObject obj) => (bool)obj.GetValue(IsExpandedProperty);


        public static void SetIsExpanded(DependencyObject obj, bool value) => obj.SetValue(IsExpandedProperty, value);

        #endregion #! IsExpanded

        #region #? HasError


        /// <summary>
        /// Plain flag, default false, with no callback.
        /// </summary>
        public static readonly DependencyProperty HasErrorProperty = DependencyProperty.RegisterAttached("HasError", typeof(bool), typeof(AP_FrameworkElement), new UIPropertyMetadata(false));

        public static bool GetHasError(DependencyObject obj) => (bool)obj.GetValue(HasErrorProperty);


        public static void SetHasError(DependencyObject obj, bool value) => obj.SetValue(HasErrorProperty, value);

        #endregion #! HasError


        #region #? IsChecked


        /// <summary>
        /// Plain flag, default false, with no callback. It is separate from any IsChecked the
        /// element itself may declare.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.RegisterAttached("IsChecked", typeof(bool), typeof(AP_FrameworkElement), new UIPropertyMetadata(false));

        public static bool GetIsChecked(DependencyObject obj) => (bool)obj.GetValue(IsCheckedProperty);


        public static void SetIsChecked(DependencyObject obj, bool value) => obj.SetValue(IsCheckedProperty, value);

        #endregion #! IsChecked

        #region #? InputBindings


        /// <summary>
        /// The collection in the metadata is the default value. WPF creates it once and shares it
        /// among all elements that read the property without setting it.
        /// </summary>
        public static readonly DependencyProperty InputBindingsProperty = DependencyProperty.RegisterAttached(
                "InputBindings",
                typeof(InputBindingCollection),
                typeof(AP_FrameworkElement),
                new FrameworkPropertyMetadata(
                    new InputBindingCollection(),
                    (sender, e) => {
                        if(!(sender is FrameworkElement element))
                        {
                            return;
                        }

                        // Clearing first makes the element's bindings match the new collection
                        // exactly, instead of adding to earlier ones.
                        element.InputBindings.Clear();
                        // Items are copied into the element's own collection. Editing the attached
                        // collection afterwards is not mirrored, because only assigning a new
                        // value re-runs this callback.
                        element.InputBindings.AddRange((InputBindingCollection)e.NewValue);
                    }));


        /// <summary>
        /// Unlike most accessors here, these take a FrameworkElement, because the callback only
        /// acts on FrameworkElements.
        /// </summary>
        public static InputBindingCollection GetInputBindings(FrameworkElement element) => (InputBindingCollection)element.GetValue(InputBindingsProperty);


        public static void SetInputBindings(FrameworkElement element, InputBindingCollection inputBindings) => element.SetValue(InputBindingsProperty, inputBindings);



        #endregion #! InputBindings

        #region #? DisableHighlightColor / Default는 Highlight 사용 - ListView Column 에 대해서


        /// <summary>
        /// Default false, meaning highlighting stays on. The flag is only stored here.
        /// </summary>
        public static readonly DependencyProperty DisableHighlightColorProperty = DependencyProperty.RegisterAttached("DisableHighlightColor", typeof(bool), typeof(AP_FrameworkElement), new FrameworkPropertyMetadata(false));


        public static void SetDisableHighlightColor(DependencyObject element, bool value) => element.SetValue(DisableHighlightColorProperty, value);


        public static bool GetDisableHighlightColor(DependencyObject element) => (bool)element.GetValue(DisableHighlightColorProperty);


        #endregion #! DisableHighlightColor / Default는 Highlight 사용 - ListView Column 에 대해서

        #region #? IsEditing


        /// <summary>
        /// Plain flag, default false, with no callback.
        /// </summary>
        public static readonly DependencyProperty IsEditingProperty = DependencyProperty.RegisterAttached("IsEditing", typeof(bool), typeof(AP_FrameworkElement), new UIPropertyMetadata(false));

        public static bool GetIsEditing(DependencyObject obj) => (bool)obj.GetValue(IsEditingProperty);


        public static void SetIsEditing(DependencyObject obj, bool value) => obj.SetValue(IsEditingProperty, value);

        #endregion #! IsEditing

        #region #? EnableToolbarStyle


        /// <summary>
        /// Plain flag, default false, with no callback.
        /// </summary>
        public static readonly DependencyProperty EnableToolbarStyleProperty = DependencyProperty.RegisterAttached("EnableToolbarStyle", typeof(bool), typeof(AP_FrameworkElement), new UIPropertyMetadata(false));

        public static bool GetEnableToolbarStyle(DependencyObject obj) => (bool)obj.GetValue(EnableToolbarStyleProperty);


        public static void SetEnableToolbarStyle(DependencyObject obj, bool value) => obj.SetValue(EnableToolbarStyleProperty, value);

        #endregion #! EnableToolbarStyle

        #region #? BypassKeys


        /// <summary>
        /// Holds comma-separated key names, for example "Enter, Escape". The empty-string default
        /// attaches no handler.
        /// </summary>
        public static readonly DependencyProperty BypassKeysProperty = DependencyProperty.RegisterAttached("BypassKeys", typeof(string), typeof(AP_FrameworkElement), new PropertyMetadata(string.Empty, OnBypassKeysChanged));


        public static void SetBypassKeys(DependencyObject obj, string value)
            => obj.SetValue(BypassKeysProperty, value);

        public static string GetBypassKeys(DependencyObject obj)
            => (string)obj.GetValue(BypassKeysProperty);

        private static void OnBypassKeysChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only UIElements can carry the handler. A blank or whitespace value removes the
            // handler without adding it back, which turns the bypass off.
            if(d is UIElement uiElement)
            {
                // 기존 이벤트 핸들러 제거 (중복 방지)
                uiElement.PreviewKeyDown -= UIElement_PreviewKeyDown;

                // 새로운 값이 있으면 핸들러 추가
                if(e.NewValue is string keys && !string.IsNullOrWhiteSpace(keys))
                {
                    uiElement.PreviewKeyDown += UIElement_PreviewKeyDown;
                }
            }
        }

        // 무한 루프 방지를 위한 정적 플래그
        private static bool _isBypassing = false;

        /// <summary>
        /// Re-reads and re-parses the key list on every key press, so a change to BypassKeys
        /// applies from the next press. Example: with "Enter, Tab", pressing Enter marks the
        /// child's event handled and raises KeyDown for Enter on the parent. Pressing A passes
        /// through untouched.
        /// </summary>
        private static void UIElement_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // 무한 루프 방지: 이미 우회 전송 중인 경우 무시
            if(_isBypassing)
            {
                return;
            }

            if(!(sender is UIElement uiElement))
            {
                return;
            }

            // The configuration is read from the sender, so each element uses its own list even
            // though all elements share this handler.
            string keysConfig = GetBypassKeys(uiElement);
            if(string.IsNullOrWhiteSpace(keysConfig))
            {
                return;
            }

            // 설정된 키들을 HashSet으로 파싱
            HashSet<Key> bypassKeys = ParseKeys(keysConfig);

            // Keys that are not listed are left unhandled, so the element processes them normally.
            if(!bypassKeys.Contains(e.Key))
            {
                return;
            }

            // 부모 요소 찾기 (VisualTreeHelper 사용 - 커스텀 컨트롤에서도 확실함)
            UIElement parentElement = VisualTreeHelper.GetParent(uiElement) as UIElement;

            // With no visual parent, the key is neither forwarded nor marked handled.
            if(parentElement != null)
            {
                // 부모에게 키 이벤트 강제 전송
                e.Handled = true;

                // The finally block resets the shared flag even if a parent handler throws.
                // Otherwise every later key press on every bypassing element would be ignored.
                try
                {
                    // Set before raising. Any call back into this handler while the parent
                    // processes the key returns at once.
                    _isBypassing = true;

                    // KeyEventArgs 복제 생성
                    KeyEventArgs parentArgs = new KeyEventArgs(
                        e.KeyboardDevice,
                        e.InputSource,
                        e.Timestamp,
                        e.Key)
                    {
                        RoutedEvent = Keyboard.KeyDownEvent,
                        Source = parentElement
                    };

                    // Only the bubbling KeyDown is raised, starting at the parent. The parent's
                    // PreviewKeyDown handlers therefore never see the forwarded key.
                    parentElement.RaiseEvent(parentArgs);
                }
                finally
                {
                    _isBypassing = false;
                }
            }
        }

        /// <summary>
        /// Splits on commas, drops empty entries, trims each name and matches it against Key
        /// ignoring case. Unknown names are skipped silently, and duplicates collapse in the set.
        /// Example: " enter,,Tab ,Foo" yields {Enter, Tab}. Numeric text also parses, because
        /// Enum.TryParse accepts it.
        /// </summary>
        private static HashSet<Key> ParseKeys(string keysConfig)
        {
            // 간단한 파싱 로직: 문자열 -> Enum 변환
            HashSet<Key> set = new HashSet<Key>();
            string[] keys = keysConfig.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            foreach(string keyStr in keys)
        {
            if(Enum.TryParse(keyStr.Trim(), true, out Key k))
            {
                set.Add(k);
            }
        }
            return set;
    }

        #endregion #! BypassKeys
    }

}
