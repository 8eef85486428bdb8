/*
 * Lets behaviors be attached through an attached property, so a style setter can supply them.
 * Whenever the property gets a new creator collection, the target's Interaction behavior list is
 * emptied and refilled with one fresh behavior from each creator's Create. The get and set
 * accessors take a TreeView, while the change callback works on any DependencyObject.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace IXVELIO.WPF.Behaviors
{
    public class BehaviorCreatorCollection : Collection<IBehaviorCreator>
    {
    }

    public static class BehaviorInStyleAttacher
    {
        public static readonly DependencyProperty BehaviorsProperty =
          DependencyProperty.RegisterAttached("Behaviors", typeof(BehaviorCreatorCollection),
          typeof(BehaviorInStyleAttacher), new UIPropertyMetadata(null, OnBehaviorsChanged));

        public static BehaviorCreatorCollection GetBehaviors(TreeView treeView)
        {
            return (BehaviorCreatorCollection)treeView.GetValue(BehaviorsProperty);
        }

        public static void SetBehaviors(TreeView treeView, BehaviorCreatorCollection value)
        {
            treeView.SetValue(BehaviorsProperty, value);
        }

        private static void OnBehaviorsChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            // Null or any other non-collection value returns here, so behaviors already attached
            // stay in place.
            if (!(e.NewValue is BehaviorCreatorCollection)) return;

            var newBehaviours = e.NewValue as BehaviorCreatorCollection;

            var behaviourCollection = Interaction.GetBehaviors(depObj);
            // Clear removes every behavior on the element, including ones not added through this
            // property.
            behaviourCollection.Clear();

            foreach (var behaviour in newBehaviours)
            {
                // Each creator runs once per change, so every element the property is set on gets
                // its own behavior instance.
                behaviourCollection.Add(behaviour.Create());
            }
        }
    }
}
