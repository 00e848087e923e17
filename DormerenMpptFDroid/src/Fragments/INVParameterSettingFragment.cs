/*
 * Inverter setting page. OnCreateView inflates its layout and gathers eleven parameter editors
 * into ParameterInputs: seven choice spinners followed by four number fields. It then hands the
 * view to InitSettings.
 */
using Android.OS;
using Android.Views;
using Dormeren.MpptF.Droid.Components;

namespace Dormeren.MpptF.Droid.Fragments
{
    /// <summary>
    /// 逆变器参数设置页面，读取、比较和提交在SettingFragment中
    /// </summary>
    public class INVParameterSettingFragment : SettingFragment
    {
        public override string Title => GetString(Resource.String.inv_setting_title);

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_inv_setting, null);

            // Each FindViewById type argument must match the view class declared for that id in
            // fragment_inv_setting. The array order is the order in which ParameterInputs holds
            // the editors.
            ParameterInputs = new IParameterInput[]
            {
                view.FindViewById<TypeParameterInput>(Resource.Id.input_invert_mode),
                view.FindViewById<TypeParameterInput>(Resource.Id.input_grid_input_range),
                view.FindViewById<TypeParameterInput>(Resource.Id.input_invert_voltage),
                view.FindViewById<TypeParameterInput>(Resource.Id.input_invert_frequency),
                view.FindViewById<TypeParameterInput>(Resource.Id.input_power_saving),
                view.FindViewById<TypeParameterInput>(Resource.Id.input_grid_charging_current),
                view.FindViewById<TypeParameterInput>(Resource.Id.input_inv_battery_type),
                view.FindViewById<NormalParameterInput>(Resource.Id.input_inv_output_power),
                view.FindViewById<NormalParameterInput>(Resource.Id.input_inv_battery_count),
                view.FindViewById<NormalParameterInput>(Resource.Id.input_single_stop_voltage),
                view.FindViewById<NormalParameterInput>(Resource.Id.input_single_recovery_voltage)
            };
            // Called only after ParameterInputs is assigned, so the list is complete by the time
            // InitSettings runs.
            InitSettings(view);
            return view;
        }
    }
}
