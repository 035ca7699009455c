// Stand-in for Microsoft.Xaml.Behaviors.Wpf (not served here): Behavior<T> and the Interaction.Behaviors attached
// collection that attaches a behavior declared in XAML to its element. Behaviors are Freezables, so their bindings
// see the element's DataContext.
using System;
using System.Collections.Specialized;
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    public abstract class Behavior : Freezable
    {
        protected DependencyObject AssociatedElement { get; private set; }

        /// <summary>
        /// Attaching again just replaces the element, whereas the library throws if the behavior is
        /// already attached to a different object.
        /// </summary>
        internal void Attach(DependencyObject element)
        {
            AssociatedElement = element;
            OnAttached();
        }

        protected virtual void OnAttached()
        {
        }

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected T AssociatedObject => (T)AssociatedElement;
    }

    public sealed class BehaviorCollection : FreezableCollection<Behavior>
    {
        internal BehaviorCollection(DependencyObject element)
        {
            ((INotifyCollectionChanged)this).CollectionChanged += (sender, e) =>
            {
                // This stub only attaches added behaviors and never detaches removed ones, unlike
                // the library, which calls OnDetaching on removal.
                foreach (Behavior behavior in e.NewItems ?? new Behavior[0])
                    behavior.Attach(element);
            };
        }
    }

    public static class Interaction
    {
        public static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
            "ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction), new PropertyMetadata(null));

        public static BehaviorCollection GetBehaviors(DependencyObject element)
        {
            var behaviors = (BehaviorCollection)element.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection(element);
                element.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }
    }
}
