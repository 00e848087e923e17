/*
 * Spinner editor for parameters with a fixed set of choices. The options come from the ParamId's
 * validator and are listed by label in the same order, so the selected position indexes straight
 * into Options.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Widget;
using Dormeren.MpptF.TcpProtocol.Command.Parameters;

namespace Dormeren.MpptF.Droid.Components
{
    /// <summary>
    /// 可选项参数输入框，选项取自参数定义(ITypeParameter)
    /// </summary>
    public class TypeParameterInput : ParameterInput
    {
        private readonly Spinner Spinner;
        private readonly IParameterType[] Options;

        public TypeParameterInput(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // No ParamId, or a validator that is not an ITypeParameter, gives an empty option
            // list.
            Options = (ParamId?.GetParameterValidator() as ITypeParameter)?.ParameterTypes ?? new IParameterType[0];
            Spinner = new Spinner(context);
            Spinner.Adapter = new ArrayAdapter<string>(context, Resource.Layout.device_activity_item, Options.Select(o => o.Label).ToList());
            Spinner.ItemSelected += (sender, e) => OnValueChanged();
            AddView(Spinner);
        }

        public override double? Value => Spinner.SelectedItemPosition >= 0 ? Options[Spinner.SelectedItemPosition].Value : (double?)null;

        /// <summary>
        /// Matching compares option values with the value cut to an int, so 2.7 finds the option
        /// with value 2; with no match, the number itself is shown.
        /// </summary>
        public override string GetFriendlyValue(double value) => Options.FirstOrDefault(o => o.Value == (int)value)?.Label ?? base.GetFriendlyValue(value);

        protected override void ShowValue(double value)
        {
            var index = Array.FindIndex(Options, o => o.Value == (int)value);
            if (index >= 0)
                Spinner.SetSelection(index);
        }
    }
}
