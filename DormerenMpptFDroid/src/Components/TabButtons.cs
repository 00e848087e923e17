/*
 * Horizontal bar of two buttons, MPPT first and INV second. Clicking one raises ButtonClick with
 * the enum value bound to that button when it was added.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Widget;

namespace Dormeren.MpptF.Droid.Components
{
    /// <summary>
    /// 一体机的控制器/逆变器两个标签按钮
    /// </summary>
    public class TabButtons : LinearLayout
    {
        /// <summary>
        /// 标签，顺序与页面顺序相同
        /// </summary>
        public enum Button
        {
            /// <summary>
            /// 控制器
            /// </summary>
            MPPT,
            /// <summary>
            /// 逆变器
            /// </summary>
            INV
        }

        public event EventHandler<Button> ButtonClick;

        public TabButtons(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Orientation = Orientation.Horizontal;
            AddButton(Resource.Id.tabMPPT, Resource.String.mppt_data_title, Button.MPPT);
            AddButton(Resource.Id.tabINV, Resource.String.inv_data_title, Button.INV);
        }

        private void AddButton(int id, int text, Button button)
        {
            // Android.Widget.Button is written out in full because the nested Button enum hides
            // that name inside this class.
            var view = new Android.Widget.Button(Context) { Id = id, Text = Context.GetString(text) };
            // The lambda captures the button parameter, so each view reports its own tab.
            view.Click += (sender, e) => ButtonClick?.Invoke(this, button);
            AddView(view);
        }
    }
}
