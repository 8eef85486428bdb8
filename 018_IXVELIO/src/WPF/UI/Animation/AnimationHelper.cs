/*
 * Fades a UIElement's Opacity with a DoubleAnimation and can also drive its Visibility, showing it
 * at the start or collapsing it when the fade ends. FadeIn and FadeOut are fixed presets of
 * FadeFromTo. Each call first removes any Visibility animation left by an earlier call.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

// 动画
namespace IXVELIO.WPF.UI.Animation {

    /// <summary>
    /// 动画助手
    /// </summary>
    public class AnimationHelper {

        /// <summary>
        /// 艾芙家弱伊托
        /// </summary>
        /// <param name="uiElement">要操作的元素</param>
        /// <param name="fromOpacity">开始的不透明度（最低：0 至 1：最高）</param>
        /// <param name="toOpacity">结束的不透明度（最低：0 至 1：最高）</param>
        /// <param name="durationInMilliseconds">动画时长（单位：毫秒）</param>
        /// <param name="loopAnimation">循环动画</param>
        /// <param name="showOnStart">开始的时候就显示</param>
        /// <param name="collapseOnFinish">结束的时候自动隐藏&折叠</param>
        /// <param name="animationFinishCallback">动画结束回调</param>
        public static UIElement FadeFromTo(UIElement uiElement, double fromOpacity, double toOpacity, int durationInMilliseconds, bool loopAnimation, bool showOnStart, bool collapseOnFinish, System.Action animationFinishCallback) {
            // Example: FadeOut(el, 300) animates Opacity from 1 to 0 over 300 ms and, by default,
            // sets Visibility to Collapsed at 300 ms.
            TimeSpan duration = TimeSpan.FromMilliseconds(durationInMilliseconds);
            DoubleAnimation animation = new DoubleAnimation(fromOpacity, toOpacity, new Duration(duration));
            if (loopAnimation) {
                // 让动画循环
                animation.RepeatBehavior = RepeatBehavior.Forever;
            }
            // With loopAnimation the timeline repeats forever and never completes, so in that case
            // the callback is not reached.
            if (animationFinishCallback != null) {
                // 动画结束时回调
                animation.Completed += (s, e) => {
                    animationFinishCallback();
                };
            }

            // 先结束可能正在进行的动画
            uiElement.BeginAnimation(UIElement.VisibilityProperty, null);
            uiElement.BeginAnimation(UIElement.OpacityProperty, animation);

            if (showOnStart) { // 开始的时候自动显示
                // The local Visible value only takes effect while no Visibility animation is
                // applied.
                uiElement.ApplyAnimationClock(UIElement.VisibilityProperty, null);//先移除可能正在进行的动画
                uiElement.Visibility = Visibility.Visible;
            }
            if (collapseOnFinish) { // 结束的时候把控件设置为Collapsed
                // A single discrete key frame at the full duration keeps the element visible
                // during the fade and collapses it exactly when Opacity reaches its target.
                ObjectAnimationUsingKeyFrames visibilityAnimation = new ObjectAnimationUsingKeyFrames() {
                    Duration = new Duration(duration)
                };
                visibilityAnimation.KeyFrames.Add(new DiscreteObjectKeyFrame(Visibility.Collapsed, KeyTime.FromTimeSpan(duration)));
                uiElement.BeginAnimation(UIElement.VisibilityProperty, visibilityAnimation);
            }

            // Returns the same element so calls can be chained.
            return uiElement;
        }

        /// <summary>
        /// 艾芙忸
        /// </summary>
        /// <param name="uiElement">要操作的元素</param>
        /// <param name="durationInMilliseconds">动画时长（单位：毫秒）</param>
        /// <param name="animationFinishCallback">动画结束回调</param>
        public static UIElement FadeIn(UIElement uiElement, int durationInMilliseconds, System.Action animationFinishCallback = null) {
            return FadeFromTo(uiElement, 0, 1, durationInMilliseconds, false, true, false, animationFinishCallback);
        }

        /// <summary>
        /// 艾芙奥特
        /// </summary>
        /// <param name="uiElement">要操作的元素</param>
        /// <param name="durationInMilliseconds">动画时长（单位：毫秒）</param>
        /// <param name="collapseOnFinish">结束的时候自动隐藏&折叠</param>
        /// <param name="animationFinishCallback">动画结束回调</param>
        public static UIElement FadeOut(UIElement uiElement, int durationInMilliseconds, bool collapseOnFinish = true, System.Action animationFinishCallback = null) {
            return FadeFromTo(uiElement, 1, 0, durationInMilliseconds, false, false, collapseOnFinish, animationFinishCallback);
        }

    }

}
