using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dormeren.MpptF
{
    /// <summary>
    /// WIFi服务
    /// </summary>
    public interface IWiFiService
    {
        /// <summary>
        /// 获取当前WIFI是否处于开启状态
        /// </summary>
        bool IsWifiEnabled { get; }
        /// <summary>
        /// 获取当前是否有可用WIFI
        /// </summary>
        bool IsWiFiAvailable { get; }

        /// <summary>
        /// 获取於当前连接的Wifi热点
        /// </summary>
        WiFiNetworkInfo CurrentWiFiConnection { get; }
        /// <summary>
        /// 获取热点列表，需要连接热点才能访问
        /// </summary>
        /// <returns>热点列表</returns>
        Task<IEnumerable<string>> GetHotSpots();
        /// <summary>
        /// 获取已保存的设备信息
        /// </summary>
        IEnumerable<Device.DeviceInfo> GetDeviceInfos();
        /// <summary>
        /// 添加或保存设备信息，如果设备名称和密码为空则更新之前保存的名称和密码
        /// </summary>
        /// <param name="name">设备名称</param>
        /// <param name="password">设备密码</param>
        /// <param name="ssid">设备SSID</param>
        void AddOrUpdateDeviceInfo(string name, string password, string ssid);
        /// <summary>
        /// 移除设备
        /// </summary>
        /// <param name="ssid">设备SSID</param>
        void RemoveDeviceInfo(string ssid);
        /// <summary>
        /// 连接设备
        /// </summary>
        /// <returns>设备网络通讯类</returns>
        Task<WiFiNetworkInfo> ConnectToWiFi(Device.DeviceInfo deviceInfo);
    }
}
