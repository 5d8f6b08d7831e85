// Stand-in for Behaviors.Forms' GoToStateAction: sends its target element to a visual state.
using Xamarin.Forms;

namespace Behaviors
{
    public class GoToStateAction : BindableObject, IAction
    {
        public static readonly BindableProperty StateNameProperty =
            BindableProperty.Create(nameof(StateName), typeof(string), typeof(GoToStateAction));

        public static readonly BindableProperty TargetObjectProperty =
            BindableProperty.Create(nameof(TargetObject), typeof(VisualElement), typeof(GoToStateAction));

        public string StateName
        {
            get => (string)GetValue(StateNameProperty);
            set => SetValue(StateNameProperty, value);
        }

        public VisualElement TargetObject
        {
            get => (VisualElement)GetValue(TargetObjectProperty);
            set => SetValue(TargetObjectProperty, value);
        }

        public void Execute(object sender, object parameter)
        {
            VisualStateManager.GoToState(TargetObject, StateName);
        }
    }
}
