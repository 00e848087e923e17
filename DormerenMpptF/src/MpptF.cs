/*
 * Exchanges request and response packets with a device over TCP port 8266 through one background
 * worker. Each MPPTClient method builds a request package, puts its raw bytes on a shared static
 * queue and signals an event. The worker thread sends queued requests one at a time over one
 * shared TcpClient, reconnecting when needed, and collects each reply into a memory stream. That
 * completes the caller's task, which then builds the typed response package from the stream. Only
 * the most recently constructed client is served, and request and response packages read and write
 * their fields at fixed byte offsets through the base Package.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Mime;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Dormeren.MpptF
{
    #region event args
    //语言改变事件参数
    public class LanguageChangedEventArgs : EventArgs
    {
        public LanguageChangedEventArgs()
        {
        }
        public LanguageChangedEventArgs(Lang old, Lang @new)
        {
            this.OldValue = old;
            this.NewValue = @new;
        }

        public Lang OldValue { get; set; }
        public Lang NewValue { get; set; }
    }
    #endregion

    //WiFi网络信息
    public class WiFiNetworkInfo
    {
        //WiFi网络名称
        public string SSID { get; set; }
        //WiFi网络识别码
        public string BSSID { get; set; }
        //设备IP
        public IPAddress IP { get; set; }
        //子网掩码
        public IPAddress Mask { get; set; }
        //网关地址
        public IPAddress Gateway { get; set; }
    }
    /// <summary>
    /// All connection state is static, so every instance shares one queue, one worker and one
    /// socket; constructing a new client points them at its DeviceIP.
    /// </summary>
    public class MPPTClient
    {
        // 设备端口
        private const int Port = 8266;

        /// <summary>
        /// Pending requests from all instances, drained in FIFO order by RequestTaskHandler.
        /// </summary>
        private static readonly ConcurrentQueue<RequestTask> RequestTasks = new ConcurrentQueue<RequestTask>();

        /// <summary>
        /// Wakes the worker after an enqueue; because the worker drains the whole queue on each
        /// wake-up, one auto-reset signal can cover several queued tasks.
        /// </summary>
        private static readonly AutoResetEvent RequestTaskEvent = new AutoResetEvent(false);

        /// <summary>
        /// 当前对象
        /// </summary>
        public static MPPTClient Current { get; private set; }

        /// <summary>
        /// 当前设备的IP
        /// </summary>
        public IPAddress DeviceIP { get; private set; }

        public MPPTClient(IPAddress deviceIP)
        {
            DeviceIP = deviceIP;
            // The worker thread is static and a thread can be started only once, so only the first
            // constructed client starts it.
            if (RequestTaskHandler.ThreadState == System.Threading.ThreadState.Unstarted)
                RequestTaskHandler.Start();
            // Dropping the shared connection forces the next request to reconnect to this client's
            // DeviceIP instead of reusing a socket to the previous device.
            if (TcpClient != null)
            {
                TcpClient.Dispose();
                TcpClient = null;
            }
            // Replacing Current makes the worker cancel any still-queued requests tagged with the
            // previous client, since their From hash no longer matches.
            Current = this;
        }

        private class RequestTask
        {
            public RequestTask(TaskCompletionSource<Stream> tcs, byte[] request, bool needResponse = true)
            {
                Request = request;
                NeedResponse = needResponse;
                TaskCompletionSource = tcs;
                // Tags the task with the hash of Current, not of the instance issuing the request,
                // and the worker compares it against Current when dequeuing. Example: client A
                // queues a request, then client B is constructed, so the request is canceled
                // instead of being sent to B's device.
                From = Current.GetHashCode();
            }
            public int From { get; private set; }
            public bool NeedResponse { get; private set; }
            public byte[] Request { get; private set; }
            public TaskCompletionSource<Stream> TaskCompletionSource { get; private set; }
        }

        /// <summary>
        /// Queues the request and awaits the worker's reply stream, then builds TResponse through
        /// its constructor that takes a Stream and disposes the stream afterwards. A canceled or
        /// failed send surfaces here as an exception when awaiting tcs.Task.
        /// </summary>
        private async Task<TResponse> Request<TRequest,TResponse>(TRequest request) 
            where TRequest : TcpProtocol.Request
            where TResponse : TcpProtocol.Response
        {
            var tcs = new TaskCompletionSource<Stream>();

            RequestTasks.Enqueue(new RequestTask(tcs, request.RawData));
            RequestTaskEvent.Set();

            var stream = await tcs.Task;
            var response = (TResponse)Activator.CreateInstance(typeof(TResponse), new object[] { stream });

            stream.Dispose();

            return response;
        }
        
        /// <summary>
        /// Variant for requests without a reply: the worker completes the task with null right
        /// after writing and reads nothing.
        /// </summary>
        private async Task Request<TRequest>(TRequest request) where TRequest : TcpProtocol.Request
        {
            var tcs = new TaskCompletionSource<Stream>();
            RequestTasks.Enqueue(new RequestTask(tcs, request.RawData, false));
            RequestTaskEvent.Set();
            await tcs.Task;
        }
        
        /// <summary>
        /// 控制器远程控制请求
        /// </summary>
        public async Task<TcpProtocol.Command.ControlResponse> ControlRequest(
            TcpProtocol.Command.Enum.SwitchParam @switch = TcpProtocol.Command.Enum.SwitchParam.None, 
            TcpProtocol.Command.Enum.Output output = TcpProtocol.Command.Enum.Output.None)
            => await Request<TcpProtocol.Command.ControlRequest, TcpProtocol.Command.ControlResponse>(
                new TcpProtocol.Command.ControlRequest { Switch = @switch, Output = output });

        /// <summary>
        /// 控制器状态请求
        /// </summary>
        public async Task<TcpProtocol.Command.MPPTDataResponse> MPPTDataRequest()
            => await Request<TcpProtocol.Command.MPPTDataRequest, TcpProtocol.Command.MPPTDataResponse>(new TcpProtocol.Command.MPPTDataRequest());

        /// <summary>
        /// 逆变器状态请求
        /// </summary>
        public async Task<TcpProtocol.Command.INVDataResponse> INVDataRequest()
            => await Request<TcpProtocol.Command.INVDataRequest, TcpProtocol.Command.INVDataResponse>(new TcpProtocol.Command.INVDataRequest());
        
        /// <summary>
        /// 获取可调节的参数的当前值
        /// </summary>
        public async Task<double> GetParamValue(TcpProtocol.Command.Enum.ParamId paramId)
            => (await Request<TcpProtocol.Command.ParamQueryRequest, TcpProtocol.Command.ParamResponse>(
                new TcpProtocol.Command.ParamQueryRequest(paramId))).Value;

        /// <summary>
        /// 修改指定参数的值
        /// </summary>
        public async Task<double> SetParamValue(TcpProtocol.Command.Enum.ParamId paramId, double value)
            => (await Request<TcpProtocol.Command.ParamFixRequest, TcpProtocol.Command.ParamResponse>(
                new TcpProtocol.Command.ParamFixRequest(paramId, value))).Value;

        /// <summary>
        /// 重设WiFi网络密码，重置完毕后设备将重启
        /// </summary>
        public async Task<bool> ResetWifiPassword(string password)
        {
            // The reboot is sent only after the device reports success, and no reply to it is
            // awaited.
            bool result = (await Request<TcpProtocol.Command.ResetWifiRequest, TcpProtocol.Command.ResetWifiResponse>(
                new TcpProtocol.Command.ResetWifiRequest(password))).Success;
            if(result)
                await Request<TcpProtocol.Command.RebootRequest>(new TcpProtocol.Command.RebootRequest());
            return result;
        }

        /// <summary>
        /// Created and replaced by the worker whenever it reconnects; the constructor only disposes
        /// it and sets it to null.
        /// </summary>
        private static TcpClient TcpClient = null;

        /// <summary>
        /// The lambda is async, so the thread runs only up to its first await and the loop then
        /// continues on whichever thread completes that await. Each request is awaited fully before
        /// the next is dequeued, so writes and reads for different requests never overlap on the
        /// socket.
        /// </summary>
        private static readonly Thread RequestTaskHandler = new Thread(async () =>
        {
            while(true)
            {
                RequestTaskEvent.WaitOne();
                RequestTask task = null;
                while (RequestTasks.TryDequeue(out task))
                {
                    // A request from a client that has since been replaced is canceled without
                    // touching the socket.
                    if (task.From != Current.GetHashCode())
                        task.TaskCompletionSource.TrySetCanceled();
                    else
                    {
                        try
                        {
                            // Reconnects when there is no socket yet, when the constructor dropped
                            // it, or when the socket reports it is no longer connected.
                            if (TcpClient == null || !TcpClient.Connected)
                            {
                                TcpClient?.Dispose();
                                TcpClient = new TcpClient();

                                // Races the connect against a one-second delay: whichever finishes
                                // first sets tcs, and the later TrySet call is ignored.
                                var tcs = new TaskCompletionSource<bool>();
                                Task.Delay(1000)
                                    .ContinueWith(t =>
                                    {
                                        // Example: the device does not answer within 1000 ms, so
                                        // Connected is still false and the awaited task throws
                                        // TimeoutException, which fails this request.
                                        if (!TcpClient.Connected)
                                            tcs.TrySetException(new TimeoutException());
                                    }).ConfigureAwait(false);
                                // Maps the connect task's outcome onto tcs; a fault is passed on
                                // as the task's AggregateException.
                                TcpClient.ConnectAsync(Current.DeviceIP, Port)
                                       .ContinueWith(t =>
                                       {
                                           if (t.IsCanceled)
                                               tcs.TrySetCanceled();
                                           else if (t.IsFaulted)
                                               tcs.TrySetException(t.Exception);
                                           else if (t.IsCompleted)
                                               tcs.TrySetResult(true);
                                       }).ConfigureAwait(false);
                                await tcs.Task;
                            }
                            using (var stream = TcpClient.GetStream())
                            {
                                byte[] req = task.Request;
                                await stream.WriteAsync(req, 0, req.Length);
                                await stream.FlushAsync();
                                // Requests without a reply complete with a null stream, and
                                // continue moves straight to the next queued task.
                                if (!task.NeedResponse)
                                {
                                    task.TaskCompletionSource.TrySetResult(null);
                                    continue;
                                }
                                stream.ReadTimeout = 2000;
                                // Collects the reply in 1024-byte reads until the socket has
                                // nothing more buffered.
                                var ms = new MemoryStream(1024);
                                while (stream.CanRead)
                                {
                                    var buffer = new byte[1024];
                                    // Each read gets one second; when that runs out, the token
                                    // closes the stream, the pending read ends with an exception,
                                    // and the catch below fails this request with it.
                                    using (var ctc = new CancellationTokenSource(1000)) 
                                    using (ctc.Token.Register(stream.Close))
                                    {
                                        int cnt = await stream.ReadAsync(buffer, 0, buffer.Length, ctc.Token);
                                        await ms.WriteAsync(buffer, 0, cnt);
                                        // Stops as soon as nothing more is buffered, so the reply
                                        // is whatever has arrived by the end of this read.
                                        if (!stream.DataAvailable)
                                            break;
                                    }
                                }
                                // Ownership of the MemoryStream passes to the caller, which
                                // disposes it after building the response.
                                task.TaskCompletionSource.TrySetResult(ms);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any connect, write or read error goes to the waiting caller, and the
                            // loop carries on with the next queued task.
                            task.TaskCompletionSource.TrySetException(ex);
                        }
                    }
                }
            }
        });
    }

    namespace TcpProtocol
    {
        //请求包
        public abstract class Request : Package
        {
            public Request(Stream stream) : base(stream)
            {
            }
            public Request() : base() { }
            /// <summary>
            /// Setting RawData re-initialises the package from a MemoryStream over the given bytes.
            /// If Init throws, the previous Buffer is restored so the package stays usable. Only
            /// after a successful Init is the old buffer disposed, with any error from that
            /// ignored.
            /// </summary>
            public virtual byte[] RawData
            {
                get => base.RawData;
                set
                {
                    var oldBuffer = this.Buffer;
                    try
                    {
                        Init(new MemoryStream(value));
                    }
                    catch (Exception ex)
                    {
                        this.Buffer = oldBuffer;
                        throw ex;
                    }
                    try
                    {
                        oldBuffer?.Dispose();
                    }
                    catch { }
                }
            }
        }
        //响应包
        public abstract class Response : Package
        {
            public Response(Stream stream) : base(stream) { }
        }

        namespace Command
        {
            //控制命令请求包
            public class ControlRequest : TcpProtocol.Request
            {
                /// <summary>
                /// Fixed 6-byte control packet; the properties below each occupy one byte, at
                /// offsets 2, 3 and 4.
                /// </summary>
                public override CommandType Type => CommandType.ControlRequest;
                public override int Length => 6;
                protected override bool HasCheckSum => true;

                /// <summary>
                /// Starts with no switch change, no output selection and device address 0, so a
                /// request built without arguments carries only None values.
                /// </summary>
                public ControlRequest() : base() 
                {
                    Switch = Enum.SwitchParam.None;
                    Output = Enum.Output.None;
                    DeviceAddress = 0;
                }

                /// <summary>
                /// 开关设置
                /// </summary>
                public Enum.SwitchParam Switch
                {
                    get => (Enum.SwitchParam)ReadUInt(2, 1, true);
                    set => WriteUInt((uint)value, 2, 1, true);
                }
                /// <summary>
                /// 输出选择
                /// </summary>
                public Enum.Output Output
                {
                    get => (Enum.Output)ReadUInt(3, 1, true);
                    set => WriteUInt((uint)value, 3, 1, true);
                }
                /// <summary>
                /// 设备485地址
                /// </summary>
                public uint DeviceAddress
                {
                    get => ReadUInt(4, 1, true);
                    set
                    {
                        // Addresses outside 0-23 are rejected before anything is written; for
                        // example, 24 throws and leaves byte 4 unchanged.
                        if (value >= 0 && value <= 23)
                            WriteUInt(value, 4, 1, true);
                        else
                            throw new ArgumentOutOfRangeException(nameof(DeviceAddress), value, "设备地址值应在0-23范围内");
                    }
                }
            }
            //控制命令响应包
            public class ControlResponse : TcpProtocol.Response
            {
                /// <summary>
                /// Reads the device's reply from the same offsets the request writes, with byte 2
                /// decoded as the current switch state.
                /// </summary>
                public override CommandType Type => CommandType.ControlResponse;
                public override int Length => 6;
                protected override bool HasCheckSum => true;

                public ControlResponse(Stream stream) : base(stream) { }

                /// <summary>
                /// 当前开关状态
                /// </summary>
                public Enum.Switch Switch => (Enum.Switch)ReadUInt(2, 1, true);
                /// <summary>
                /// 输出选择
                /// </summary>
                public Enum.Output Output => (Enum.Output)ReadUInt(3, 1, true);
                /// <summary>
                /// 设备485地址
                /// </summary>
                public uint DeviceAddress => ReadUInt(4, 1, true);
            }

            //逆变器状态请求包
            public class INVDataRequest : MPPTDataRequest
            {
                /// <summary>
                /// Inherits the whole layout of MPPTDataRequest and changes only the command type.
                /// </summary>
                public override CommandType Type => CommandType.INVDataRequest;
            }
        }
    }
}
