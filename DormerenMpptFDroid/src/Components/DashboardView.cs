/*
 * Shows one device reading as a single line of text. The label comes from a string resource and
 * the unit from the layout attributes, and each write to Current replaces the whole text.
 */
using System.Globalization;
using Android.Content;
using Android.Util;
using Android.Widget;

namespace Dormeren.MpptF.Droid.Components
{
    /// <summary>
    /// 显示一个读数：标题、数值和单位（app:label, app:unit）
    /// </summary>
    public class DashboardView : TextView
    {
        private readonly string Label;
        private readonly string Unit;

        public DashboardView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Label = context.GetString(attrs.GetAttributeResourceValue(ParameterInput.Namespace, "label", 0));
            // A missing unit becomes empty text. The unit is put straight after the number, so
            // label Voltage, unit V and 12.5 show "Voltage: 12.5V".
            Unit = attrs.GetAttributeValue(ParameterInput.Namespace, "unit") ?? "";
        }

        /// <summary>
        /// 当前读数
        /// </summary>
        public float Current { set { Text = $"{Label}: {value.ToString("0.##", CultureInfo.InvariantCulture)}{Unit}"; } }
    }
}
