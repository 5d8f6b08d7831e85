// Stand-in for Behaviors.Forms' DataChangedBehavior: runs its actions when the bound value comes to
// meet the condition. It takes the binding context of the element it is attached to.
using System.Collections.Generic;
using Xamarin.Forms;

namespace Behaviors
{
    public enum ComparisonCondition
    {
        Equal
    }

    public interface IAction
    {
        void Execute(object sender, object parameter);
    }

    public class DataChangedBehavior : Behavior<VisualElement>
    {
        public static readonly BindableProperty BindingProperty =
            BindableProperty.Create(nameof(Binding), typeof(object), typeof(DataChangedBehavior), null, propertyChanged: OnBindingChanged);

        public static readonly BindableProperty ComparisonConditionProperty =
            BindableProperty.Create(nameof(ComparisonCondition), typeof(ComparisonCondition), typeof(DataChangedBehavior), ComparisonCondition.Equal);

        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(object), typeof(DataChangedBehavior));

        private VisualElement _associatedObject;

        public object Binding
        {
            get => GetValue(BindingProperty);
            set => SetValue(BindingProperty, value);
        }

        public ComparisonCondition ComparisonCondition
        {
            get => (ComparisonCondition)GetValue(ComparisonConditionProperty);
            set => SetValue(ComparisonConditionProperty, value);
        }

        public object Value
        {
            get => GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public IList<IAction> Actions { get; } = new List<IAction>();

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            _associatedObject = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnAssociatedBindingContextChanged;
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            bindable.BindingContextChanged -= OnAssociatedBindingContextChanged;
            _associatedObject = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnAssociatedBindingContextChanged(object sender, System.EventArgs e)
        {
            BindingContext = _associatedObject.BindingContext;
        }

        private static void OnBindingChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var behavior = (DataChangedBehavior)bindable;
            // ComparisonCondition is never read here: the actions run only when the string forms
            // of the new value and Value are equal, while the package also offers conditions such
            // as NotEqual and GreaterThan.
            if (Equals(newValue?.ToString(), behavior.Value?.ToString()))
            {
                foreach (var action in behavior.Actions)
                {
                    action.Execute(behavior._associatedObject, newValue);
                }
            }
        }
    }
}
