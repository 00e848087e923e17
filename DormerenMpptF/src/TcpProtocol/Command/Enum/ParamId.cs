/*
 * Lists the parameter codes that ParamQueryRequest and ParamFixRequest write into byte 2 of their
 * frames. The attributes on each member choose how Parameter.GetParameterValidator checks a value
 * before ParamFixRequest will encode it. A TypeParameter member accepts only its listed option
 * values, a RangeParameter member accepts whole numbers in its bounds, and a member with neither
 * falls back to a validator that accepts anything.
 */
using System;
using Dormeren.MpptF.TcpProtocol.Command.Parameters;

namespace Dormeren.MpptF.TcpProtocol.Command.Enum
{
    public enum ParamId
    {
        /// <summary>
        /// The voltage and current codes have no attribute, so the only check ParamFixRequest makes
        /// on them is that the value is not negative.
        /// </summary>
        MPPTEqualizingChargingVoltage = 0x01,
        MPPTFloatingChargingVoltage = 0x02,
        /// <summary>
        /// Only whole hours from 1 to 24 pass, so 0 or 12.5 is refused.
        /// </summary>
        [RangeParameter(1, 24)]
        OutputTime = 0x03,
        MPPTChargingCurrent = 0x04,
        UndervoltageProtectionVoltage = 0x05,
        UndervoltageRecoveryVoltage = 0x06,
        /// <summary>
        /// [0,31]， 默认24
        /// </summary>
        [RangeParameter(0, 31)]
        CommunicationAddress = 0x07,
        /// <summary>
        /// The declaration order does not matter, because GetParameterValidator sorts options by
        /// value: these come out as Pb, LiPo, Lilo, LiFe, LiTi.
        /// </summary>
        [ParameterType("Pb", 0)]
        [ParameterType("LiPo", 1)]
        [ParameterType("LiFe", 3)]
        [ParameterType("LiTi", 4)]
        [ParameterType("Lilo", 2)]
        [TypeParameter]
        BatteryType = 0x08,
        /// <summary>
        /// [1,20]
        /// </summary>
        [RangeParameter(1, 20)]
        BatteryCount = 0x09,
        /// <summary>
        /// The codes are hexadecimal, so 0x10 follows 0x09, and 0x0A to 0x0F have no member here.
        /// </summary>
        [ParameterType("SOL", 0)]
        [ParameterType("UTI", 1)]
        [ParameterType("SBU", 2)]
        [TypeParameter]
        InvertMode = 0x10,
        /// <summary>
        /// 输入范围
        /// </summary>
        [ParameterType("WID", 0)]
        [ParameterType("NOR", 1)]
        [TypeParameter]
        GridInputRange = 0x11,
        /// <summary>
        /// The labels are not listed in value order; 220V is option 1 and 230V is option 2.
        /// </summary>
        [ParameterType("208V", 0)]
        [ParameterType("230V", 2)]
        [ParameterType("220V", 1)]
        [ParameterType("240V", 3)]
        [TypeParameter]
        InvertVoltage = 0x12,
        [ParameterType("50Hz", 0)]
        [ParameterType("60Hz", 1)]
        [TypeParameter]
        InvertFrequency = 0x13,
        [ParameterType("OFF", 0)]
        [ParameterType("ON", 1)]
        [TypeParameter]
        PowerSavingStandbyModeSwitch = 0x14,
        /// <summary>
        /// 并网充电电流
        /// </summary>
        [ParameterType("10A", 0)]
        [ParameterType("20A", 1)]
        [ParameterType("30A", 2)]
        [TypeParameter]
        ChargingByGridCurrent = 0x15,
        /// <summary>
        /// Option numbers belong to each parameter, so LiPo is 2 here but 1 under BatteryType.
        /// </summary>
        [ParameterType("AGM", 0)]
        [ParameterType("FLOOD", 1)]
        [ParameterType("LiPo", 2)]
        [TypeParameter]
        INVBatteryType = 0x16,
        /// <summary>
        /// 0~3000
        /// </summary>
        INVOutputPower = 0x17,
        /// <summary>
        /// [1,8]
        /// </summary>
        [RangeParameter(1, 8)]
        INVBatteryCount = 0x18,
        /// <summary>
        /// 单体电池充电截止电压
        /// </summary>
        SingleBatteryOutputStopVoltage = 0x1A,
        /// <summary>
        /// 单体电池输出停止放电电压
        /// </summary>
        SingleBatteryInvertRecoveryVoltage = 0x1B
    }
}
