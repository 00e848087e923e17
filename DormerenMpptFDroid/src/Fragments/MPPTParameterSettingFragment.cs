/*
 * Settings screen for the charger parameters. It inflates its layout, collects nine parameter
 * inputs and passes the view to the SettingFragment base, which then handles change tracking,
 * loading and submitting.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using Dormeren.MpptF.Droid.Components;
using Dormeren.MpptF.TcpProtocol.Command.Enum;
using System;

namespace Dormeren.MpptF.Droid.Fragments
{
    public class MPPTParameterSettingFragment : SettingFragment
    {
        public override string Title => GetString(Resource.String.mppt_setting_title);
        /// <summary>
        /// Only forwards to the base; there is no extra state to set up here.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_mppt_setting, null);

            // This must be assigned before InitSettings, which subscribes to each input's
            // ValueChanged. Loads and submits walk the inputs in this array order.
            ParameterInputs = new IParameterInput[]
            {
                view.FindViewById<NormalParameterInput>(Resource.Id.input_float_voltage),
                view.FindViewById<NormalParameterInput>(Resource.Id.input_overcharge_voltage),
                view.FindViewById<NormalParameterInput>(Resource.Id.input_equalize_charging_voltage),
                view.FindViewById<NormalParameterInput>(Resource.Id.input_over_discharge_voltage),
                view.FindViewById<NormalParameterInput>(Resource.Id.input_return_limit_voltage),
                view.FindViewById<NormalParameterInput>(Resource.Id.input_return_discharge_voltage),
                view.FindViewById<NormalParameterInput>(Resource.Id.input_equalize_charging_time),
                view.FindViewById<TypeParameterInput>(Resource.Id.input_system_identification),
                view.FindViewById<NormalParameterInput>(Resource.Id.input_rub_address)
            };
            InitSettings(view);
            return view;
        }
    }
}
