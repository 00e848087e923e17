/*
 * Plain ViewPager subclass that only adds the constructor used when it is inflated from a layout.
 */
using Android.Content;
using Android.Util;

namespace Dormeren.MpptF.Droid.Components
{
    /// <summary>
    /// 数据页和参数页的分页容器，页面由TabButtons切换
    /// </summary>
    public class ViewPager : Android.Support.V4.View.ViewPager
    {
        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}
