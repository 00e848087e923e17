using System;

namespace Dormeren.MpptF.Device
{
    /// <summary>
    /// 设备信息
    /// </summary>
    public class DeviceInfo
    {
        /// <summary>
        /// 设备类型
        /// </summary>
        public enum DeviceType
        {
            /// <summary>
            /// 无控制机
            /// </summary>
            NoCPU = 0,
            /// <summary>
            /// 仅控制器
            /// </summary>
            OnlyMPPT = 1,
            /// <summary>
            /// 仅逆变器
            /// </summary>
            OnlyINV = 2,
            /// <summary>
            /// 一体机
            /// </summary>
            MPPTINV = 3
        }
        //设备名称
        public string Name { get; set; }
        //设备WiFi密码
        public string Password { get; set; }
        //设备WiFi名称
        public string SSID { get; set; }
        /// <summary>
        /// 设备编码
        /// </summary>
        public string Id { get; private set; }
        /// <summary>
        /// 设备类型
        /// </summary>
        public DeviceType Type { get; private set; }
        /// <summary>
        /// 构建一个设备信息对象
        /// </summary>
        public DeviceInfo(string ssid)
        {
            // Only SSIDs starting with "MPPT" and longer than it are parsed. For any other name
            // the Type stays NoCPU and the Id stays null.
            if (ssid.StartsWith("MPPT") && ssid.Length > 4)
            {
                // The fifth character is the device type digit and the rest is the Id: "MPPT3ABC"
                // gives MPPTINV with Id "ABC".
                if (int.TryParse(ssid.Substring(4, 1), out int type))
                {
                    // A digit from 4 to 9 leaves the type as NoCPU but still takes the Id.
                    if (type >= 0 && type <= 3)
                        this.Type = (DeviceType)type;
                }
                this.Id = ssid.Substring(5);
            }
        }
    }
}
