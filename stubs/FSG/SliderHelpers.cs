// Stands in for the maker's slider helpers (FSG.Util.Helpers).
using UnityEngine;
using UnityEngine.UI;

namespace FSG.Util.Helpers
{
    public static class SliderHelpers
    {
        /// <summary>
        /// Sets the value without raising onValueChanged.
        /// </summary>
        public static void SilentValueChange(this Slider slider, float value)
        {
            slider.SetValueWithoutNotify(value);
        }

        /// <summary>
        /// The next step of a button that cycles a slider from 0 to its maximum in steps of a tenth of the
        /// maximum (whole, at least 1): up to the next step, and past the maximum back to 0.
        /// </summary>
        public static float GetNextValue(this float value, float maxValue)
        {
            float step = Mathf.Max(1f, Mathf.Round(maxValue / 10f));
            float next = (Mathf.Floor(value / step + 0.001f) + 1) * step;
            return next > maxValue + 0.001f ? 0f : next;
        }
    }
}
