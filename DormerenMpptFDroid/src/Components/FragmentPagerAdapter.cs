/*
 * Pager adapter whose pages are fragments from a list the caller fills. The page count and each
 * page are read from Views on every call, so position n shows Views[n].
 */
using System.Collections.Generic;
using Android.Support.V4.App;

namespace Dormeren.MpptF.Droid.Components
{
    /// <summary>
    /// 以固定的Fragment列表作为页面的适配器
    /// </summary>
    public class FragmentPagerAdapter<T> : Android.Support.V4.App.FragmentPagerAdapter where T : Fragment
    {
        public FragmentPagerAdapter(FragmentManager fm) : base(fm)
        {
        }

        /// <summary>
        /// 页面，按顺序对应ViewPager的CurrentItem
        /// </summary>
        public List<T> Views { get; set; } = new List<T>();

        public override int Count => Views.Count;

        public override Fragment GetItem(int position) => Views[position];
    }
}
