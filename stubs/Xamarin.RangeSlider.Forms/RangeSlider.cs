// Stand-in for the Xamarin.RangeSlider package, which is not served here: a slider with a lower and an upper thumb,
// each kept inside the range and on a step.
using System;
using Xamarin.Forms;

namespace Xamarin.RangeSlider.Forms
{
    /// <summary>
    /// Unlike the package, whose platform renderers draw a bar with two draggable thumbs, this stub
    /// has no renderer, so it draws nothing and takes no touches; its values change only when code
    /// sets them.
    /// </summary>
    public class RangeSlider : View
    {
        public static readonly BindableProperty MinimumValueProperty = BindableProperty.Create(nameof(MinimumValue), typeof(float), typeof(RangeSlider), 0f);
        public static readonly BindableProperty MaximumValueProperty = BindableProperty.Create(nameof(MaximumValue), typeof(float), typeof(RangeSlider), 100f);
        public static readonly BindableProperty LowerValueProperty = BindableProperty.Create(nameof(LowerValue), typeof(float), typeof(RangeSlider), 0f,
            BindingMode.TwoWay, coerceValue: (bindable, value) => ((RangeSlider)bindable).Coerce((float)value, ((RangeSlider)bindable).MinimumValue, ((RangeSlider)bindable).UpperValue));
        public static readonly BindableProperty UpperValueProperty = BindableProperty.Create(nameof(UpperValue), typeof(float), typeof(RangeSlider), 100f,
            BindingMode.TwoWay, coerceValue: (bindable, value) => ((RangeSlider)bindable).Coerce((float)value, ((RangeSlider)bindable).LowerValue, ((RangeSlider)bindable).MaximumValue));

        public float MinimumValue
        {
            get => (float)GetValue(MinimumValueProperty);
            set => SetValue(MinimumValueProperty, value);
        }

        public float MaximumValue
        {
            get => (float)GetValue(MaximumValueProperty);
            set => SetValue(MaximumValueProperty, value);
        }

        public float LowerValue
        {
            get => (float)GetValue(LowerValueProperty);
            set => SetValue(LowerValueProperty, value);
        }

        public float UpperValue
        {
            get => (float)GetValue(UpperValueProperty);
            set => SetValue(UpperValueProperty, value);
        }

        public float StepValue { get; set; }

        public bool StepValueContinuously { get; set; }

        public float TextSize { get; set; }

        public bool ShowTextAboveThumbs { get; set; }

        float Coerce(float value, float lowest, float highest)
        {
            if (StepValue > 0)
                value = MinimumValue + (float)Math.Round((value - MinimumValue) / StepValue) * StepValue;
            return Math.Max(lowest, Math.Min(highest, value));
        }
    }
}
