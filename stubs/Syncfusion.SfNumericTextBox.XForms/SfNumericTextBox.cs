// Stand-in for Syncfusion's SfNumericTextBox: a numeric field whose value is bound two-way and kept
// at or above its minimum. Unlicensed, it shows a licence notice and still works.
using Xamarin.Forms;

namespace Syncfusion.SfNumericTextBox.XForms
{
    public class SfNumericTextBox : View
    {
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(double), typeof(SfNumericTextBox), 0.0, BindingMode.TwoWay,
                coerceValue: (bindable, value) => System.Math.Max((double)value, ((SfNumericTextBox)bindable).Minimum));

        public static readonly BindableProperty MinimumProperty =
            BindableProperty.Create(nameof(Minimum), typeof(double), typeof(SfNumericTextBox), double.MinValue);

        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(double), typeof(SfNumericTextBox), 14.0);

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SfNumericTextBox), Color.Default);

        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public double Minimum
        {
            get => (double)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        /// <summary>
        /// What the control shows over its field while no valid licence is registered; null once licensed.
        /// </summary>
        public string LicenseNotice => Licensing.SyncfusionLicenseProvider.IsLicensed ? null : "This application uses an unlicensed Syncfusion control.";
    }
}
