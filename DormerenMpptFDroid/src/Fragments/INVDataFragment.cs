/*
 * Inverter live-data page. OnCreateView inflates its layout and looks up one DashboardView per
 * reading id. Each polling round asks MPPTClient.Current for an inverter data response, writes
 * every reading to its view and then shows the error flags. The static Readings table drives both
 * steps, so adding a reading means adding an id and selector there and a DashboardView with that
 * id to the layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.OS;
using Android.Views;
using Dormeren.MpptF.Droid.Components;
using Dormeren.MpptF.TcpProtocol.Command;
using Dormeren.MpptF.TcpProtocol.Command.Enum;

namespace Dormeren.MpptF.Droid.Fragments
{
    /// <summary>
    /// 逆变器实时数据页面
    /// </summary>
    public class INVDataFragment : DataFragment<INVError>
    {
        public override string Title => GetString(Resource.String.inv_data_title);

        /// <summary>
        /// 各读数及其显示视图
        /// </summary>
        private static readonly Dictionary<int, Func<INVDataResponse, float>> Readings = new Dictionary<int, Func<INVDataResponse, float>>
        {
            { Resource.Id.acInputVoltageView, r => r.ACInputVoltage },
            { Resource.Id.acInputCurrentView, r => r.ACInputCurrent },
            { Resource.Id.acInputFrequencyView, r => r.ACInputFrequency },
            { Resource.Id.acInputPowerView, r => r.ACInputPower },
            { Resource.Id.acOutputVoltageView, r => r.ACOutputVoltage },
            { Resource.Id.acOutputCurrentView, r => r.ACOutputCurrent },
            { Resource.Id.acOutputFrequencyView, r => r.ACOutputFrequency },
            { Resource.Id.acOutputPowerView, r => r.ACOutputPower },
            { Resource.Id.powerFactorView, r => r.PowerFactor },
            { Resource.Id.outputRateView, r => r.PowerOutputRate },
            { Resource.Id.invTemperatureView, r => r.Temperature },
            { Resource.Id.invAddressView, r => r.DeviceAddress }
        };

        /// <summary>
        /// Filled in OnCreateView from the keys of Readings, so it holds one entry per reading; a
        /// view id missing from the layout maps to null.
        /// </summary>
        private Dictionary<int, DashboardView> Views { get; set; }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflated with no parent; the fragment manager attaches the returned view to its
            // container.
            var view = inflater.Inflate(Resource.Layout.fragment_inv_data, null);
            Views = Readings.Keys.ToDictionary(id => id, id => view.FindViewById<DashboardView>(id));
            InitCommon(view);
            return view;
        }

        public override async Task UpdateValues()
        {
            var r = await MPPTClient.Current.INVDataRequest();
            foreach (var reading in Readings)
            {
                // Views is keyed by the same ids as Readings, so each selector's value lands on
                // its own view.
                Views[reading.Key].Current = reading.Value(r);
            }
            // Error is set after the readings, so if a view write throws, this round's error text
            // is not updated.
            Error = r.Error;
        }

        protected override int GetErrorCode(INVError error)
        {
            // The enum's numeric value is its bit set, which is how the bit tests in
            // DataFragment.Error use it.
            return (int)error;
        }

        /// <summary>
        /// 有名称的故障位
        /// </summary>
        protected override Dictionary<INVError, int> ErrorDetailMap => new Dictionary<INVError, int>
        {
            { INVError.GridVoltageException, Resource.String.inv_grid_voltage },
            { INVError.GridFrequencyException, Resource.String.inv_grid_frequency },
            { INVError.GridInputOverLoad, Resource.String.inv_grid_input_overload },
            { INVError.Grid_InverterSwitchOverRange, Resource.String.inv_switch_timeout },
            { INVError.InverterOutputOverload, Resource.String.inv_output_overload },
            { INVError.GridOutputOverload, Resource.String.inv_grid_output_overload },
            { INVError.InverterOverTemperature, Resource.String.inv_over_temperature },
            { INVError.SynchronousSignalLost, Resource.String.inv_sync_lost },
            { INVError.HostLost, Resource.String.inv_host_lost },
            { INVError.CommunicationError, Resource.String.inv_communication },
            { INVError.CurrentSharingFailed, Resource.String.inv_current_sharing },
            { INVError.ACOutputCurrentImbalance, Resource.String.inv_current_imbalance },
            { INVError.RomVersionNotMatch, Resource.String.inv_rom_version }
        };
    }
}
