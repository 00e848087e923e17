/*
 * Defines the contract for one device-parameter editor and its shared base. ParameterInput is a
 * vertical layout that reads paramId, label and unit from layout attributes and adds a caption,
 * leaving the editing view and its value to subclasses. Subclasses call OnValueChanged whenever
 * their editor changes. UpdateFromDevice sets a flag around ShowValue, so those events report
 * IsUserInput false for values loaded from the device. UpdateFromDevice and UpdateToDevice both go
 * through MPPTClient.Current, keyed by ParamId.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Android.Content;
using Android.Util;
using Android.Widget;
using Dormeren.MpptF.TcpProtocol.Command.Enum;

namespace Dormeren.MpptF.Droid.Components
{
    /// <summary>
    /// 参数值改变事件参数
    /// </summary>
    public class ParameterInputEventArgs : EventArgs
    {
        public ParamId ParamId { get; set; }
        /// <summary>
        /// 是否为用户输入，从设备读取的值为false
        /// </summary>
        public bool IsUserInput { get; set; }
    }

    /// <summary>
    /// 参数输入框
    /// </summary>
    public interface IParameterInput
    {
        ParamId? ParamId { get; }
        string Label { get; }
        string Unit { get; }
        /// <summary>
        /// 当前输入的值，为空或不是数字时为null
        /// </summary>
        double? Value { get; }
        event EventHandler<ParameterInputEventArgs> ValueChanged;
        /// <summary>
        /// 值的显示文本
        /// </summary>
        string GetFriendlyValue(double value);
        /// <summary>
        /// 从设备读取参数值
        /// </summary>
        Task UpdateFromDevice();
        /// <summary>
        /// 把当前值写入设备，超出范围时抛出ArgumentOutOfRangeException
        /// </summary>
        Task UpdateToDevice();
    }

    /// <summary>
    /// 参数输入框的公共部分：参数、标题和单位取自布局属性 app:paramId, app:label, app:unit
    /// </summary>
    public abstract class ParameterInput : LinearLayout, IParameterInput
    {
        internal const string Namespace = "http://schemas.android.com/apk/res-auto";
        /// <summary>
        /// 正在显示设备的值，此时的改变不是用户输入
        /// </summary>
        private bool Updating;

        protected ParameterInput(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Orientation = Orientation.Vertical;
            // The attribute must name a ParamId member or its number; a missing or unmatched value
            // leaves ParamId null.
            if (Enum.TryParse(attrs.GetAttributeValue(Namespace, "paramId"), out ParamId paramId))
                ParamId = paramId;
            Label = context.GetString(attrs.GetAttributeResourceValue(Namespace, "label", 0));
            Unit = attrs.GetAttributeValue(Namespace, "unit") ?? "";
            // The caption shows the unit in brackets only when there is one, such as "Voltage
            // (V)"; otherwise it shows the label alone.
            AddView(new TextView(context) { Text = string.IsNullOrEmpty(Unit) ? Label : $"{Label} ({Unit})" });
        }

        public ParamId? ParamId { get; }
        public string Label { get; }
        public string Unit { get; }
        public abstract double? Value { get; }
        public event EventHandler<ParameterInputEventArgs> ValueChanged;

        protected void OnValueChanged()
        {
            ValueChanged?.Invoke(this, new ParameterInputEventArgs { ParamId = ParamId.Value, IsUserInput = !Updating });
        }

        /// <summary>
        /// Up to three decimals in the invariant culture: 3.14159 gives "3.142" and 2.0 gives "2".
        /// </summary>
        public virtual string GetFriendlyValue(double value) => value.ToString("0.###", CultureInfo.InvariantCulture);

        /// <summary>
        /// 显示从设备读取的值
        /// </summary>
        protected abstract void ShowValue(double value);

        public async Task UpdateFromDevice()
        {
            var value = await MPPTClient.Current.GetParamValue(ParamId.Value);
            // Updating is set only after the read completes, so it covers just the synchronous
            // ShowValue call; the finally block clears it even if ShowValue throws.
            Updating = true;
            try
            {
                ShowValue(value);
            }
            finally
            {
                Updating = false;
            }
        }

        public Task UpdateToDevice() => MPPTClient.Current.SetParamValue(ParamId.Value, Value.Value);
    }
}
