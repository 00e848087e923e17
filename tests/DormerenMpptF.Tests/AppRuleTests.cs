/*
 * Covers the branches the app jobs depend on: passwords that are refused, device types that are
 * refused, joins that fail, out-of-range parameter values, submits with nothing to send, the
 * location prompt and a device that stops answering. Each test runs through a fresh Phone and
 * waits with Until for the response strings that arrive over the network.
 */
using Dormeren.MpptF.TcpProtocol.Command.Enum;
using Xunit;
using static DormerenMpptF.Tests.Phone;

namespace DormerenMpptF.Tests
{
    /// <summary>The branches the app jobs rest on: refusals, failures and the location prompt.</summary>
    public class AppRuleTests
    {
        [Fact]
        public void PasswordShorterThan8_Refused()
        {
            using var phone = new Phone();
            phone.Device("MPPT1A73", 73);
            phone.Open();
            // A 7-character password is refused before anything is stored, and the device stays a
            // new row.
            phone.Until(S("promp_password_invalid"), "item listNew 0", "type editor 1234567", "dialog ok");
            Assert.Empty(phone.Rows("listConfiged"));
            Assert.Contains(Row("A73"), phone.Rows("listNew")[0]);
        }

        [Fact]
        public void UnknownDeviceType_RefusedOnConnect()
        {
            using var phone = new Phone();
            // Type digit 9 gives no known device type, so joining stops before the data screen.
            phone.Stored("MPPT9X74", 74);
            var shown = phone.Until(S("promp_unknow_device"), "item listConfiged 0");
            Assert.DoesNotContain("DataActivity", shown);
            Assert.Contains("== DeviceActivity", phone.Screen);
        }

        [Fact]
        public void WrongStoredPassword_FailsToConnect()
        {
            using var phone = new Phone();
            // The app stores any password it is given; only the join, against the device's
            // 12345678, finds it wrong.
            phone.Stored("MPPT1A75", 75, "87654321");
            var shown = phone.Until(S("promp_wifi_connection_failed"), "item listConfiged 0");
            Assert.Contains("loading: " + S("promp_wifi_connecting"), shown);
            Assert.DoesNotContain("DataActivity", shown);
            Assert.Contains("== DeviceActivity", phone.Screen);
        }

        [Fact]
        public void OutOfRangeValue_RefusedWithItsMessage_OthersStillSent()
        {
            using var phone = new Phone();
            var device = phone.Stored("MPPT1A76", 76);
            phone.Parameters();
            // BatteryCount (1-20) comes before OutputTime in the page's order; no value is negative
            phone.Do("type input_return_limit_voltage 25", "type input_over_discharge_voltage -1", "type input_equalize_charging_time 12", "tap button_submit");
            // Each refused value gets its own failure message, while the valid OutputTime value of
            // 12 is still sent.
            var shown = phone.Until(S("msg_parameters_sumbit_sucess"), "dialog ok");
            Assert.Contains(S("msg_parameter_setting_update_fail", S("param_battery_count")), shown);
            Assert.Contains(S("msg_parameter_setting_update_fail", S("param_undervoltage")), shown);
            // The refused -1 leaves the undervoltage value at 10.8, and the refused 25 leaves the
            // battery count at 1.
            Assert.Equal(10.8, device.GetParam(ParamId.UndervoltageProtectionVoltage));
            Assert.DoesNotContain(S("msg_parameter_setting_update_fail", S("param_output_time")), shown);
            Assert.Equal(1, device.GetParam(ParamId.BatteryCount));
            Assert.Equal(12, device.GetParam(ParamId.OutputTime));
            // the refused one stays pending
            Assert.DoesNotContain("disabled", phone.View("button_submit"));
        }

        [Fact]
        public void NothingChanged_SubmitDisabled_ClearedEditNotSent()
        {
            using var phone = new Phone();
            var device = phone.Stored("MPPT1A77", 77);
            phone.Parameters();
            // A tap on a disabled button sends nothing; the host prints a "?" line instead.
            Assert.Contains("? button_submit is disabled", phone.Do("tap button_submit"));

            // Typing a value and then clearing the field enables submit, but the empty edit counts
            // as no change, so no confirm dialog follows.
            phone.Do("type input_float_voltage 14.2", "type input_float_voltage");
            var shown = phone.Until(S("msg_parameters_sumbit_noParameterHasChanged"), "tap button_submit");
            Assert.DoesNotContain(S("msg_parameters_sumbit_confirm"), shown);
            Assert.DoesNotContain(S("msg_parameters_sumbit_sucess"), shown);
            Assert.Equal(13.8, device.GetParam(ParamId.MPPTFloatingChargingVoltage));
        }

        [Fact]
        public void LocationOff_AsksBeforeScanning()
        {
            using var phone = new Phone();
            phone.Device("MPPT1A78", 78);
            phone.Start(locationOff: true);
            var ask = phone.Do("dialog ok");
            Assert.Contains($"dialog: \"{S("txt_gps_title")}\"", ask);
            Assert.Contains(S("txt_gps_detail"), ask);
            Assert.Contains($"buttons: ok \"{S("btn_ok")}\" | cancel \"{S("btn_ignore")}\"", ask);
            // ignored: the scan runs and finds nothing while location is off
            Assert.Contains("loading: " + S("promp_search"), phone.Do("dialog cancel"));
            // With location off, the scan still runs but finds nothing.
            Assert.Empty(phone.Rows("listNew"));
            Assert.Contains(S("txt_gps_title"), phone.Do("tap btnSearch"));

            Assert.Contains("== Settings: location is on", phone.Do("dialog ok"));
            var back = phone.Do("back");
            Assert.Contains("== DeviceActivity", back);
            // Coming back from settings with location on starts a scan without asking again, and
            // it finds the device.
            Assert.DoesNotContain(S("txt_gps_title"), back);
            Assert.Contains(Row("A78"), phone.Rows("listNew")[0]);
        }

        [Fact]
        public void SilentDevice_LoadSwitchTurnsBack_FailureShown()
        {
            using var phone = new Phone();
            var device = phone.Stored("MPPT1A79", 79);
            phone.Connect();
            phone.Until(() => phone.View("state_on")?.EndsWith("disabled") == false, "load switch enabled");
            device.Stop();
            // The silent listener takes over the stopped device's address, so the next command
            // gets a connection that never answers.
            using var silent = new SilentDevice("127.0.0.79");

            var shown = phone.Until(S("msg_mppt_device_control_fail"), "tap state_on");
            // The switch shows on at once, then turns back to off when the control fails.
            Assert.Contains("[on]", shown);
            Assert.EndsWith("[off]", phone.View("state_on"));
        }
    }
}
