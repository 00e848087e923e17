using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Dormeren.MpptF;
using Dormeren.MpptF.TcpProtocol.Command.Enum;
using Dormeren.MpptF.TcpProtocol.Command.Parameters;
using Xunit;
using static DormerenMpptF.Tests.Phone;

namespace DormerenMpptF.Tests
{
    /// <summary>One test per app job, through the host program's commands.</summary>
    public class AppJobTests
    {
        /// <summary>
        /// Reads a choice-type parameter's option at an index from its validator, giving the Label
        /// the page shows and the Value the device stores; the cast throws for a parameter whose
        /// validator is not an ITypeParameter.
        /// </summary>
        static IParameterType Option(ParamId id, int index) => ((ITypeParameter)id.GetParameterValidator()).ParameterTypes[index];

        [Fact]
        public void Job01_Start_PermissionsOkOrClose()
        {
            using var phone = new Phone();
            // The first start asks for permissions before showing anything else; "dialog ok"
            // grants them and lands on the device list.
            var splash = phone.Start();
            Assert.Contains("== SplashActivity", splash);
            Assert.Contains($"dialog: \"{S("PermTitle")}\"", splash);
            Assert.Contains(S("PermNoticeLocation"), splash);
            Assert.Contains($"== DeviceActivity: {S("title_device")}", phone.Do("dialog ok"));
            Assert.Contains(S("btn_search"), phone.View("btnSearch"));

            // The second Start disposes the first host and starts a new one on the same data, so
            // the permission dialog comes back and can be refused.
            phone.Start();
            Assert.Contains("== the app has ended ==", phone.Do("dialog cancel"));
        }

        [Fact]
        public void Job02_Search_NewAndStoredColoured()
        {
            using var phone = new Phone();
            phone.Device("MPPT3A61", 61);
            // Stored adds listNew row 0, and the following Add(0) adds whichever device has moved
            // up to row 0, so both end up stored.
            phone.Stored("MPPT2B62", 62); // both in the air: stores one, then the other
            phone.Add(0);
            // B62 goes out of range, C63 comes into range
            File.WriteAllLines(phone.AirFile, File.ReadAllLines(phone.AirFile).Where(l => !l.StartsWith("MPPT2B62")));
            phone.Device("MPPT1C63", 63);

            Assert.Contains("loading: " + S("promp_search"), phone.Do("tap btnSearch"));
            var stored = phone.Rows("listConfiged");
            Assert.Equal(2, stored.Count);
            Assert.Contains(stored, r => r.EndsWith($"\"{Row("A61")}\" color={Primary}"));
            // A stored device that is out of range still gets a colour, but not the primary one
            // that an in-range stored device gets.
            var outOfRange = stored.Single(r => r.Contains(Row("B62")));
            Assert.Contains(" color=", outOfRange);
            Assert.DoesNotContain(Primary, outOfRange);
            // the home network is no MPPT hotspot
            Assert.Equal($"[0] \"{Row("C63")}\"", phone.Rows("listNew").Single());
        }

        [Fact]
        public void Job03_AddDevice()
        {
            using var phone = new Phone();
            phone.Device("MPPT1A64", 64);
            phone.Open();
            Assert.Empty(phone.Rows("listConfiged"));
            // Picking a new device asks for its password in a dialog with an editor before
            // anything is stored.
            var prompt = phone.Do("item listNew 0");
            Assert.Contains($"dialog: \"{S("dlg_input_password")}\"", prompt);
            Assert.Contains("EditText #editor", prompt);

            phone.Do("type editor 12345678", "dialog ok");
            Assert.Empty(phone.Rows("listNew"));
            Assert.Contains(Row("A64"), phone.Rows("listConfiged").Single());
            // Restarting the app checks that the stored row was written under MPPTF_DATA and is
            // not just held in memory.
            phone.Open();
            Assert.Contains(Row("A64"), phone.Rows("listConfiged").Single());
        }

        [Fact]
        public void Job04_RemoveDevice()
        {
            using var phone = new Phone();
            phone.Stored("MPPT1A65", 65);
            var menu = phone.Do("hold listConfiged 0");
            Assert.Contains($"items: 0 {S("wifi_remove")} | 1 {S("wifi_resetpassword")}", menu);

            phone.Do("dialog 0");
            Assert.Empty(phone.Rows("listConfiged"));
            // The removed device goes back to listNew because it is still in the air.
            Assert.Contains(Row("A65"), phone.Rows("listNew").Single());
        }

        [Fact]
        public void Job05_Connect()
        {
            using var phone = new Phone();
            phone.Stored("MPPT1A66", 66);
            var shown = phone.Connect();
            Assert.Contains("loading: " + S("promp_wifi_connecting"), shown);
            // The data screen's title ends with the device id, the part of the SSID after "MPPT"
            // and the type digit: "MPPT1A66" gives "A66".
            Assert.Contains($"== DataActivity: {S("title_data")}(A66)", shown);
            Assert.NotNull(phone.View("pvVoltageView"));
        }

        [Fact]
        public void Job06_ResetWifiPassword()
        {
            using var phone = new Phone();
            var device = phone.Stored("MPPT3A67", 67);
            phone.Do("hold listConfiged 0");
            Assert.Contains($"dialog: \"{S("dlg_input_password")}\"", phone.Do("dialog 1"));

            // The reset answer comes over the network, so Until waits for the success string
            // instead of checking the next printout.
            phone.Until(S("promp_reset_succ"), "type editor newpass67", "dialog ok");
            // The device must both hold the new password and have rewritten its air line, which is
            // followed by a tab, before a restart can join with it.
            phone.Until(() => device.Password == "newpass67" && File.ReadAllText(phone.AirFile).Contains("MPPT3A67\tnewpass67\t"), "new password in the air");
            // a fresh start joins with the stored new password
            phone.Open();
            Assert.Contains($"== DataActivity: {S("title_data")}(A67)", phone.Connect());
        }

        [Fact]
        public void Job07_Language_KeptAcrossRestartAndSystemChange()
        {
            using var phone = new Phone();
            phone.Open();
            Assert.Contains("items: 0 简体中文 | 1 English", phone.Do("menu menuLanguage"));
            Assert.Contains($"== DeviceActivity: {En("title_device")}", phone.Do("dialog 1"));
            Assert.Contains(En("btn_search"), phone.View("btnSearch"));

            // Restarting shows the permission title in English, which proves the choice was saved;
            // the zh-CN locale change then leaves the English label in place.
            Assert.Contains($"dialog: \"{En("PermTitle")}\"", phone.Start());
            phone.Do("dialog ok", "locale zh-CN");
            Assert.Contains(En("btn_search"), phone.View("btnSearch"));
        }

        [Fact]
        public async Task Job08_ControllerData_Faults_LoadSwitch()
        {
            using var phone = new Phone();
            var device = phone.Stored("MPPT1A69", 69, mpptError: 0x22);
            // the battery (12.4-14.6V) stays above the equalizing voltage: floating charge
            await new MPPTClient(device.Address).SetParamValue(ParamId.MPPTEqualizingChargingVoltage, 12).WaitAsync(Bounded.Limit);
            phone.Connect();
            // A missing view gives null, and null == false is false, so the wait also goes on
            // until state_on has appeared.
            phone.Until(() => phone.View("state_on")?.EndsWith("disabled") == false, "load switch enabled");
            Assert.Null(phone.View("tabButtons"));
            Assert.Contains(S("pv_voltage"), phone.View("pvVoltageView"));
            Assert.Contains(S("battery_voltage"), phone.View("batteryVoltageView"));
            Assert.Contains($"\"{device.GetParam(ParamId.CommunicationAddress)}\"", phone.View("device_address"));
            Assert.EndsWith($"\"{S("workstatus_float")}\"", phone.View("work_state"));
            // The fault word 0x22 given to the device must show up as these two fault strings,
            // while mppt_no_battery_voltage stays absent.
            Assert.Contains(S("mppt_battery_mistake"), phone.View("error"));
            Assert.Contains(S("mppt_shortcircuit"), phone.View("error"));
            Assert.DoesNotContain(S("mppt_no_battery_voltage"), phone.View("error"));
            var pv = phone.View("pvVoltageView");
            // Holding on to the old line and waiting for a different one proves the screen polls
            // the device again instead of reading it only once.
            phone.Until(() => phone.View("pvVoltageView") != pv, "readings polled again");

            // Each tap sends a load command and waits for its confirmation string; the device's
            // LoadOn flag and the switch label must then agree.
            phone.Until(S("msg_mppt_switch_on"), "tap state_on");
            Assert.True(device.LoadOn);
            Assert.EndsWith("[on]", phone.View("state_on"));
            phone.Until(S("msg_mppt_switch_off"), "tap state_on");
            Assert.False(device.LoadOn);
            Assert.EndsWith("[off]", phone.View("state_on"));
        }

        [Fact]
        public void Job09_InverterData_AndTabs()
        {
            using var phone = new Phone();
            phone.Stored("MPPT3A70", 70, invError: 0x000105);
            phone.Connect();
            Assert.Contains(S("mppt_data_title"), phone.View("tabMPPT"));
            Assert.Contains(S("inv_data_title"), phone.View("tabINV"));

            // The inverter tab's readings arrive by a later request, so the wait lasts until the
            // inverter fault from 0x000105 is shown.
            phone.Until(S("inv_sync_lost"), "tap tabINV");
            Assert.Null(phone.View("pvVoltageView"));
            Assert.Contains($"{S("ac_output_voltage")}: 220V", phone.View("acOutputVoltageView"));
            Assert.Contains($"{S("ac_output_frequency")}: 50Hz", phone.View("acOutputFrequencyView"));
            Assert.Contains(S("inv_grid_voltage"), phone.View("error"));
            Assert.Contains(S("inv_grid_input_overload"), phone.View("error"));
            Assert.DoesNotContain(S("inv_grid_frequency"), phone.View("error"));

            // Switching back must restore the controller's views and drop the inverter ones, so
            // each tab shows only its own set.
            phone.Do("tap tabMPPT");
            Assert.NotNull(phone.View("pvVoltageView"));
            Assert.Null(phone.View("acInputVoltageView"));
        }

        [Fact]
        public void Job10_ControllerParameters()
        {
            using var phone = new Phone();
            var device = phone.Stored("MPPT1A71", 71);
            var shown = phone.Parameters();
            Assert.Contains($"== ParamActivity: {S("main_menu_param")}(A71)", shown);
            // A type-1 device has no inverter parameters, so the page shows no tab buttons.
            Assert.Null(phone.View("ParamTabBt"));
            Assert.Equal("EditText \"13.8\"", phone.Field("input_float_voltage"));
            Assert.Equal("EditText \"24\"", phone.Field("input_equalize_charging_time"));
            Assert.EndsWith("disabled", phone.View("button_submit"));

            // 16.06 x 1000 falls just below 16060 in binary: it must still reach the device as 16.06
            phone.Do("type input_float_voltage 16.06", "pick input_system_identification 3");
            Assert.DoesNotContain("disabled", phone.View("button_submit"));
            var confirm = phone.Do("tap button_submit");
            Assert.Contains($"dialog: \"{S("msg_parameters_sumbit_confirm")}\"", confirm);
            Assert.Contains(S("msg_parameters_sumbit_HasChangedValueAItem", S("param_floating_voltage"), "16.06", "V"), confirm);
            Assert.Contains(S("msg_parameters_sumbit_HasChangedValueAItem", S("param_battery_type"), Option(ParamId.BatteryType, 3).Label, ""), confirm);
            // The search starts at "dialog:" because the page lines before the dialog still list
            // every field; only changed fields may appear in the dialog.
            Assert.DoesNotContain(S("param_output_time"), confirm.Substring(confirm.IndexOf("dialog:")));

            phone.Until(S("msg_parameters_sumbit_sucess"), "dialog ok");
            Assert.Equal(16.06, device.GetParam(ParamId.MPPTFloatingChargingVoltage), 3);
            Assert.Equal(Option(ParamId.BatteryType, 3).Value, device.GetParam(ParamId.BatteryType));
            // OutputTime was left as it was, so it keeps its value 24 and was not sent.
            Assert.Equal(24, device.GetParam(ParamId.OutputTime));
            Assert.Equal("EditText \"16.06\"", phone.Field("input_float_voltage"));
            // Once the submit succeeds, the sent values count as the new baseline and the button
            // is disabled again.
            Assert.EndsWith("disabled", phone.View("button_submit"));
        }

        [Fact]
        public void Job11_InverterParameters_AndTabs()
        {
            using var phone = new Phone();
            var device = phone.Stored("MPPT3A72", 72);
            phone.Parameters();
            Assert.NotNull(phone.View("input_float_voltage"));
            Assert.Null(phone.View("input_invert_mode"));

            phone.Do("tap tabINV");
            Assert.Null(phone.View("input_float_voltage"));
            // The spinner line lists the selected label first, then the numbered options.
            Assert.StartsWith("Spinner = \"SOL\" of 0 SOL | 1 UTI | 2 SBU", phone.Field("input_invert_mode"));
            Assert.Equal("EditText \"3000\"", phone.Field("input_inv_output_power"));
            var confirm = phone.Do("pick input_invert_mode 1", "type input_inv_output_power 2500", "tap button_submit");
            Assert.Contains(S("msg_parameters_sumbit_HasChangedValueAItem", S("param_invert_mode"), "UTI", ""), confirm);
            Assert.Contains(S("msg_parameters_sumbit_HasChangedValueAItem", S("param_inv_output_power"), "2500", "W"), confirm);
            phone.Until(S("msg_parameters_sumbit_sucess"), "dialog ok");
            Assert.Equal(Option(ParamId.InvertMode, 1).Value, device.GetParam(ParamId.InvertMode));
            Assert.Equal(2500, device.GetParam(ParamId.INVOutputPower));

            phone.Do("tap tabMPPT");
            Assert.NotNull(phone.View("input_float_voltage"));
        }
    }
}
