/*
 * Lists card balances in a RecyclerView, one row per SoldeCarteAis. Each row shows the card's
 * enseigne, an arrow icon, and a pictogram and balance line chosen from the card's application
 * string. OnBindViewHolder picks the branch by substring tests in a fixed order, so the first
 * match wins, and unmatched text falls through to a default pictogram and message. For game cards
 * the line shows a count of stored transactions read from the local SQLite database instead of
 * soldeCarte; if that read throws, the pictogram and balance are hidden for that row. Rows are
 * built with the holder constructor that attaches no tap listener.
 */
using System;
using System.Collections.Generic;
using AppsCydeLia.Db;
using AppsCydeLia.ModelsWebservices;
using Android.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using I18NPortable;

namespace Pelnerex.Adapters
{
    public class BalanceCardListAdapter : RecyclerView.Adapter
    {
        private List<SoldeCarteAis> listBalanceCards;
        private Context context;

        public BalanceCardListAdapter(Context context, List<SoldeCarteAis> listBalanceCards)
        {
            this.context = context;
            this.listBalanceCards = listBalanceCards;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new ViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.balance_list_item, parent, false));
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var viewHolder = holder as ViewHolder;
            var item = listBalanceCards[position];

            viewHolder.Name.Text = item.enseigne;
            viewHolder.Icon.SetSvg(context, Resource.Raw.left_arrow, context.Resources.GetString(Resource.String.black), null, true);
            // Both views are made visible again on every bind because a recycled holder may have
            // had them hidden by the game-card failure branch below.
            viewHolder.Picto.Visibility = ViewStates.Visible;
            viewHolder.Balance.Visibility = ViewStates.Visible;
            // Tests run top to bottom, so an application text that contains both SFFid and UNITE
            // takes the first branch. In each branch, soldeCarte is passed as the argument of the
            // translated message.
            if (item.application.Contains("SFFid") || item.application.Contains("Cadea"))
            {
                viewHolder.Picto.SetSvg(context, Resource.Raw.icomoon_identite, null, null, true);
                viewHolder.Balance.Text = I18N.Current.Translate("Benefit.Balance", item.soldeCarte);
            }
            else if (item.application.Contains("UNITE"))
            {
                viewHolder.Picto.SetSvg(context, Resource.Raw.icomoon_fidelity, null, null, true);
                viewHolder.Balance.Text = I18N.Current.Translate("Benefit.BalanceUnit", item.soldeCarte);
            }
            else if (item.application.Contains("SFPme"))
            {
                viewHolder.Picto.SetSvg(context, Resource.Raw.icomoon_trade, null, null, true);
                viewHolder.Balance.Text = I18N.Current.Translate("Benefit.BalancePme", item.soldeCarte);
            }
            else if (item.application.Contains("Coupo"))
            {
                viewHolder.Picto.SetSvg(context, Resource.Raw.icomoon_fidelity, null, null, true);
                viewHolder.Balance.Text = I18N.Current.Translate("Benefit.Coupons", item.soldeCarte);
            }
            else if (item.application.Contains("Droit"))
            {
                viewHolder.Picto.SetSvg(context, Resource.Raw.icomoon_orders, null, null, true);
                viewHolder.Balance.Text = I18N.Current.Translate("Benefit.Rights", item.soldeCarte);
            }
            else if (item.application.Contains("Jeux"))
            {
                try {
                    // Waits on the database task's Result to get the transactions for this licence
                    // and card number, and then uses the size of that list as the number shown.
                    int nbTransactions = DBSqlite.GetInstance().RC_GetTransactions(item.numeroLicence, item.numeroCarte).Result.Count;
                    viewHolder.Picto.SetSvg(context, Resource.Raw.icomoon_jeux, null, null, true);
                    viewHolder.Balance.Text = I18N.Current.Translate("Benefit.Games", Math.Abs(nbTransactions));
                }
                catch (Exception) {
                    viewHolder.Picto.Visibility = ViewStates.Gone;
                    viewHolder.Balance.Visibility = ViewStates.Gone;
                }
            }
            else {
                // Fallback for application texts that match none of the tests above.
                viewHolder.Picto.SetSvg(context, Resource.Raw.icomoon_fidelity, null, null, true);
                viewHolder.Balance.Text = I18N.Current.Translate("Benefit.Default", item.soldeCarte);
            }
        }

        public override int ItemCount
        {
            get
            {
                if (listBalanceCards == null)
                {
                    return 0;
                }
                return listBalanceCards.Count;
            }
        }

        public class ViewHolder : RecyclerView.ViewHolder
        {
            public XamSvg.SvgImageView Picto { get; set; }
            public TextView Name { get; set; }
            public XamSvg.SvgImageView Icon { get; set; }
            public TextView Balance { get; set; }

            /// <summary>
            /// Looks up the four views and forwards each tap together with the holder's position at
            /// the moment of the tap.
            /// </summary>
            public ViewHolder(View view, Action<int> listener) : base(view)
            {
                Picto = view.FindViewById<XamSvg.SvgImageView>(Resource.Id.picto);
                Icon = view.FindViewById<XamSvg.SvgImageView>(Resource.Id.icon);
                Name = view.FindViewById<TextView>(Resource.Id.name);
                Balance = view.FindViewById<TextView>(Resource.Id.balance);

                view.Click += (sender, e) => listener(AdapterPosition);
            }

            /// <summary>
            /// Looks up the same four views without attaching a tap handler; this is the
            /// constructor OnCreateViewHolder calls.
            /// </summary>
            public ViewHolder(View view) : base(view)
            {
                Picto = view.FindViewById<XamSvg.SvgImageView>(Resource.Id.picto);
                Icon = view.FindViewById<XamSvg.SvgImageView>(Resource.Id.icon);
                Name = view.FindViewById<TextView>(Resource.Id.name);
                Balance = view.FindViewById<TextView>(Resource.Id.balance);
            }
        }

        /// <summary>
        /// Returns the list the adapter displays, not a copy, so changes made through it show up in
        /// the rows once the adapter is notified.
        /// </summary>
        public List<SoldeCarteAis> GetListBalanceCards()
        {
            return this.listBalanceCards;
        }
    }
}
