/*
 * Hosts a tabbed pager of offer lists and owns the filter-count snackbar shown over the activity's
 * content frame. OnCreateView builds the ViewPager with an OfferAdapter on the child fragment
 * manager and links the TabLayout to it. Child pages reach this fragment as their parent to call
 * ShowSnackBar and HideSnackBar and to read Adapter.
 */
using System;

using Android.OS;
using Android.Views;
using Android.Widget;

using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Support.Design.Widget;

using AppsCydeLia.Db;
using AppsCydeLia.ModelsExternes;

using Pelnerex.Activities;
using Pelnerex.Adapters;
using Pelnerex.Models;
using I18NPortable;
using System.Runtime.Serialization.Json;
using Android.Content;

namespace Pelnerex.Fragments {
	public class OfferFragment : Android.Support.V4.App.Fragment {
		TabLayout pageIndicator;

		public ViewPager ViewPager { get; set; }
		public OfferAdapter Adapter { get; set; }

		public Snackbar SnackB { get; set; }

		public OfferFragment() {
			
		}

		public static OfferFragment newInstance() {
			OfferFragment frag = new OfferFragment();
			return frag;
		}

		public override void OnCreate(Bundle savedInstanceState) {
			base.OnCreate(savedInstanceState);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
			View v = inflater.Inflate(Resource.Layout.fragment_offers, null);

			ViewPager = v.FindViewById<ViewPager>(Pelnerex.Resource.Id.pager);
			// Keeps up to three pages on each side of the current one alive, so the tabs are not
			// destroyed while the user switches between them.
			ViewPager.OffscreenPageLimit = 3;

			pageIndicator = v.FindViewById<TabLayout>(Pelnerex.Resource.Id.tabsIndicator);

			Adapter = new OfferAdapter(ChildFragmentManager);
			ViewPager.Adapter = Adapter;

			pageIndicator.SetupWithViewPager(ViewPager);

			return v;
		}

		/// <summary>
		/// The count sums both global filter key lists: 2 universes and 3 categories give 5. The
		/// first call creates an indefinite snackbar whose button hides it, and later calls only
		/// update its text.
		/// </summary>
		public void ShowSnackBar() {
			int iTotal = Globals.OfferUniverseKeys.Count + Globals.OfferCategoryKeys.Count;

			string sMessage = I18N.Current.Translate("Filters.SelectedText", iTotal);

			if(SnackB == null) {
				FrameLayout contents = Activity.FindViewById<FrameLayout>(Resource.Id.contents);
				SnackB = Snackbar.Make(contents, sMessage, Snackbar.LengthIndefinite);
				SnackB.SetAction(I18N.Current["Filters.SnackButton"], new Action<View>(v => {
					HideSnackBar();
				}));
				SnackB.Show();
			}
			else {
				SnackB.SetText(sMessage);
			}
		}

		public void HideSnackBar() {
			if(SnackB != null) {
				SnackB.Dismiss();
				// Clearing the field lets the next ShowSnackBar create and show a new snackbar.
				SnackB = null;
			}
		}

		public override void OnPause() {
			HideSnackBar();
			base.OnPause();
		}

		public override void OnDestroy() {
			HideSnackBar();
			base.OnDestroy();
		}

	}
}
