/*
 * Shows live charge-controller readings on one screen and lets the user switch the device output
 * on or off. OnCreateView binds four dashboard gauges, the output switch and five text fields,
 * then asks the device for its output state once so the switch starts in step with it.
 * UpdateValues requests a data frame and pushes each field through write-only properties that
 * format it into the bound views. It then reads the output state again. Error is stored on the
 * DataFragment base, and GetErrorCode and ErrorDetailMap supply that base with a numeric code and
 * a message resource for it.
 */
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Dormeren.MpptF.Droid.Components;
using Dormeren.MpptF.TcpProtocol.Command.Enum;
using Dormeren.MpptF.TcpProtocol.Command;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Switch = Android.Widget.Switch;

namespace Dormeren.MpptF.Droid.Fragments
{
    public class MPPTDataFragment : DataFragment<Error>
    {
        public override string Title => GetString(Resource.String.mppt_data_title);

        /// <summary>
        /// Gauges found in OnCreateView; the setters below write their Current value.
        /// </summary>
        private DashboardView PVVoltageView { get; set; }
        private DashboardView BatteryVoltageView { get; set; }
        private DashboardView PowerView { get; set; }
        private DashboardView ChargingCurrentView { get; set; }
        private Switch Switch { get; set; }
        /// <summary>
        /// Keyed by the same resource id used to find each view; it is null until OnCreateView
        /// runs, so the text setters below fail if used earlier.
        /// </summary>
        private Dictionary<int, TextView> TextViews { get; set; }
        /// <summary>
        /// Write-only properties that turn a raw reading into view state and keep no value of their
        /// own.
        /// </summary>
        public float BatteryVoltage { set { BatteryVoltageView.Current = value; } }
        public float ChargingCurrent { set { ChargingCurrentView.Current = value; } }
        public float PVVoltage { set { PVVoltageView.Current = value; } }
        public float Power { set { PowerView.Current = value; } }
        /// <summary>
        /// The "0.#" format keeps at most one decimal, so 25.46 shows as "25.5℃" and 25.0 as "25℃".
        /// </summary>
        public float Temperature { set { TextViews[Resource.Id.temperature].Text = value.ToString("0.#") + "℃"; } }
        public uint TotalEnergy { set { TextViews[Resource.Id.totalEnergy].Text = $"{value}kwh"; } }
        public float LoadCurrent { set { TextViews[Resource.Id.loadCurrent].Text = value.ToString("0.#") + "A"; } }
        /// <summary>
        /// A status missing from WorkStatusDetailMap makes the dictionary lookup throw
        /// KeyNotFoundException.
        /// </summary>
        public WorkStatus WorkState { set { TextViews[Resource.Id.work_state].Text = GetString(WorkStatusDetailMap[value]); } }
        public uint DeviceAddress { set { TextViews[Resource.Id.device_address].Text = value.ToString("0.#") ?? ""; } }

        /// <summary>
        /// Maps each work status to the string resource shown for it.
        /// </summary>
        Dictionary<WorkStatus, int> WorkStatusDetailMap = new Dictionary<WorkStatus, int>
        {
            { WorkStatus.Off, Resource.String.workstatus_dongbu },
            { WorkStatus.FloatingCharging, Resource.String.workstatus_float },
            { WorkStatus.MPPT,  Resource.String.workstatus_equalizing},
            { WorkStatus.ConstantCurrentCharging,  Resource.String.workstatus_bulk_Charge},
            { WorkStatus.ConstantVoltageCharging, Resource.String.workstatus_constant_voltage}
        };

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_mppt_data, null);
            PVVoltageView = view.FindViewById<DashboardView>(Resource.Id.pvVoltageView);
            BatteryVoltageView = view.FindViewById<DashboardView>(Resource.Id.batteryVoltageView);
            PowerView = view.FindViewById<DashboardView>(Resource.Id.powerView);
            ChargingCurrentView = view.FindViewById<DashboardView>(Resource.Id.chargingCurrentView);
            Switch = view.FindViewById<Switch>(Resource.Id.state_on);
            // Click fires after the switch has already toggled, so the handler reads Checked as
            // the state the user asked for.
            Switch.Click += Switch_CheckedChange;
            // SwitchParam.None reads the output state without changing it. The switch is enabled
            // only if this read succeeds and is disabled if it fails. The continuation is not
            // awaited, so the view is returned without waiting for the reply.
            MPPTClient.Current.ControlRequest(SwitchParam.None, Output.On).ContinueWith(t =>
            {
                if (t.IsCompletedSuccessfully)
                {
                    this.Activity.RunOnUiThread(() =>
                    {
                        Switch.Enabled = true;
                        // The output counts as on only when the device reports On; any other
                        // value shows as off.
                        Switch.Checked = t.Result.Switch == Dormeren.MpptF.TcpProtocol.Command.Enum.Switch.On;
                    });
                }
                else
                {
                    this.Activity.RunOnUiThread(() =>
                    {
                        Switch.Enabled = false;
                    });
                }
            }).ConfigureAwait(false);
            TextViews = new Dictionary<int, TextView>
            {
                { Resource.Id.temperature, view.FindViewById<TextView>(Resource.Id.temperature) },
                { Resource.Id.totalEnergy, view.FindViewById<TextView>(Resource.Id.totalEnergy)},
                { Resource.Id.loadCurrent, view.FindViewById<TextView>(Resource.Id.loadCurrent) },
                { Resource.Id.work_state, view.FindViewById<TextView>(Resource.Id.work_state) },
                { Resource.Id.device_address, view.FindViewById<TextView>(Resource.Id.device_address) }
            };
            // InitCommon belongs to the base and receives the inflated view.
            InitCommon(view);
            return view;
        }
        private void Switch_CheckedChange(object sender, EventArgs e)
        {
            // Sends the requested state. The state the device reports back, not the request,
            // decides the final position of the switch.
            MPPTClient.Current.ControlRequest(Switch.Checked ? SwitchParam.On : SwitchParam.Off, Output.On).ContinueWith(t =>
            {
                if (t.IsCompletedSuccessfully)
                {
                    // Computed on the continuation thread so that only the view updates are posted
                    // to the UI thread.
                    var result = t.Result.Switch == Dormeren.MpptF.TcpProtocol.Command.Enum.Switch.On;
                    this.Activity.RunOnUiThread(() =>
                    {
                        Switch.Checked = result;
                        Utils.ShowSuccess(this.Activity, GetString(result ? Resource.String.msg_mppt_switch_on : Resource.String.msg_mppt_switch_off));
                    });
                }
                else
                {
                    this.Activity.RunOnUiThread(() =>
                    {
                        // The click had already flipped Checked, so inverting it puts the switch
                        // back to its state before the tap.
                        Switch.Checked = !Switch.Checked;
                        Utils.ShowFailed(this.Activity, GetString(Resource.String.msg_mppt_device_control_fail));
                    });
                }
            }).ConfigureAwait(false);

        }

        public override async Task UpdateValues()
        {
            // Both requests are awaited without a catch, so a failed request ends the method with
            // an exception and leaves later fields unchanged.
            var r = await MPPTClient.Current.MPPTDataRequest();
            BatteryVoltage = r.BatteryVoltage;
            ChargingCurrent = r.ChargingCurrent;
            DeviceAddress = r.DeviceAddress;
            Error = r.Error;
            LoadCurrent = r.LoadCurrent;
            Power = r.Power;
            PVVoltage = r.PVVoltage;
            Temperature = r.Temperature;
            TotalEnergy = r.TotalEnergy;
            WorkState = r.WorkState;
            // Reads the output state again on each update, so the switch follows the device
            // between user actions.
            var sr = await MPPTClient.Current.ControlRequest(SwitchParam.None, Output.On);
            this.Activity.RunOnUiThread(() =>
            {
                Switch.Enabled = true;
                Switch.Checked = sr.Switch == Dormeren.MpptF.TcpProtocol.Command.Enum.Switch.On;
            });
        }
        protected override int GetErrorCode(Error error)
        {
            return (int)error;
        }

        /// <summary>
        /// A new dictionary is built each time this property is read.
        /// </summary>
        protected override Dictionary<Error, int> ErrorDetailMap => new Dictionary<Error, int>
        {
            { Error.OutputOvercurrent, Resource.String.mppt_reserve },
            { Error.SystemOverTemperature, Resource.String.mppt_hang },
            { Error.OutputShort, Resource.String.mppt_shortcircuit },
            { Error.BatteryUndervoltage, Resource.String.mppt_no_battery_voltage },
            { Error.BatteryOvercurrent, Resource.String.mppt_no_device_communication },
            { Error.PVOvervoltage, Resource.String.mppt_no_input_voltage },
            { Error.BatteryOvervoltage, Resource.String.mppt_battery_mistake }
        };
    }
}
