/*
 * Free-text numeric editor. Every text change raises ValueChanged, including text set by
 * ShowValue, and Value parses the text again on each read.
 */
using System.Globalization;
using Android.Content;
using Android.Util;
using Android.Widget;

namespace Dormeren.MpptF.Droid.Components
{
    /// <summary>
    /// 数值参数输入框
    /// </summary>
    public class NormalParameterInput : ParameterInput
    {
        private readonly EditText Editor;

        public NormalParameterInput(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Editor = new EditText(context);
            Editor.TextChanged += (sender, e) => OnValueChanged();
            AddView(Editor);
        }

        /// <summary>
        /// Parsing uses the invariant culture: "12.5" gives 12.5, while "12,5" or empty text give
        /// null.
        /// </summary>
        public override double? Value => double.TryParse(Editor.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : (double?)null;

        protected override void ShowValue(double value)
        {
            Editor.Text = GetFriendlyValue(value);
        }
    }
}
