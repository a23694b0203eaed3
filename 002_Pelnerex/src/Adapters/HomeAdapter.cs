/*
 * Dashboard adapter over a list supplied by the caller. items refers to that same list, so
 * SetCount changes the caller's DashboardItem, and NotifyItemChanged rebinds only that tile to
 * show the new count.
 */
using System.Collections.Generic;
using Android.Content;
using Pelnerex.Models;

namespace Pelnerex.Adapters
{
    public class HomeAdapter : DashboardAdapter
    {
        private List<DashboardItem> listItems;

        public HomeAdapter(Context context, List<DashboardItem> listItems) : base(context)
        {
            this.listItems = listItems;
            this.items = listItems;
        }

        public void SetCount(int position, string count)
        {
            items[position].Count = count;
            NotifyItemChanged(position);
        }
    }
}
