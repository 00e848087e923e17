/*
 * Base pages that poll the device. StartUpdate calls UpdateValues in a loop with a pause between
 * rounds until PauseUpdate cancels it. The generic subclass turns a flag-style error enum into
 * lines of error text, and InitCommon must bind the error view before Error is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Views;
using Android.Widget;

namespace Dormeren.MpptF.Droid.Fragments
{
    /// <summary>
    /// 定时从设备读取数据的页面
    /// </summary>
    public abstract class DataFragment : TitleFragment
    {
        /// <summary>
        /// 轮询间隔(毫秒)
        /// </summary>
        private const int UpdateInterval = 1500;
        private CancellationTokenSource Polling;

        /// <summary>
        /// 读取一次数据并显示
        /// </summary>
        public abstract Task UpdateValues();

        /// <summary>
        /// 开始轮询，直到PauseUpdate
        /// </summary>
        public async void StartUpdate()
        {
            PauseUpdate();
            // Each loop keeps its own token source in a local variable, so cancelling an earlier
            // one stops only that loop, while Polling points at the newest.
            var polling = Polling = new CancellationTokenSource();
            // Cancellation is checked only here, so a round already under way still finishes its
            // read and its 1.5 s wait; one period is the read time plus 1.5 s.
            while (!polling.IsCancellationRequested)
            {
                try
                {
                    await UpdateValues();
                }
                catch (Exception)
                {
                    // 单次读取失败不停止轮询
                }
                await Task.Delay(UpdateInterval);
            }
        }

        public void PauseUpdate()
        {
            Polling?.Cancel();
        }
    }

    /// <summary>
    /// 带故障显示的数据页面
    /// </summary>
    public abstract class DataFragment<TError> : DataFragment where TError : struct, Enum
    {
        private TextView ErrorView { get; set; }

        /// <summary>
        /// 故障与其说明文本
        /// </summary>
        protected abstract Dictionary<TError, int> ErrorDetailMap { get; }

        protected abstract int GetErrorCode(TError error);

        /// <summary>
        /// 显示所有发生的故障，没有故障时显示无故障
        /// </summary>
        public TError Error
        {
            set
            {
                var code = GetErrorCode(value);
                // Each mapped error whose bits overlap the code adds a line: code 5 (bits 1 and 4)
                // shows the texts for keys 1 and 4.
                var errors = ErrorDetailMap.Where(e => (code & GetErrorCode(e.Key)) != 0).Select(e => GetString(e.Value)).ToList();
                ErrorView.Text = errors.Count > 0 ? string.Join("\n", errors) : GetString(Resource.String.error_none);
            }
        }

        /// <summary>
        /// 绑定两种数据页共有的视图
        /// </summary>
        protected void InitCommon(View view)
        {
            ErrorView = view.FindViewById<TextView>(Resource.Id.error);
        }
    }
}
