/*
 * Shows the balances of the user's first card in a scrolling list. OnCreate sets up the toolbar,
 * the profile logo and the list, shows a progress bar and starts AsyncHttpTask. The task's
 * DoInBackground calls LoadCards off the UI thread, and LoadCards fills the cards and balances
 * fields that the activity shares with the task. OnPostExecute hides the progress bar and then
 * either shows an abort dialog (result -1) or calls SetAdapter, which binds the balances or
 * reports that there is no data. Leaving through the home button or through the abort dialog
 * clears both lists before Finish.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using Pelnerex.Adapters;
using Android.Net;
using AppsCydeLia.ModelsWebservices;
using AppsCydeLia.Db;
using I18NPortable;
using System;
using Pelnerex.Models;

namespace Pelnerex.Activities
{
    /// <summary>
    /// Locked to portrait, so rotating the device does not recreate the activity while the
    /// background task is loading.
    /// </summary>
    [Activity(Label = "@string/app_name", Theme = "@style/MyTheme.Base",
	ScreenOrientation = ScreenOrientation.Portrait)]

    public class BenefitActivity : AppCompatActivity
    {

        //----------------------------------------------------------------------------//
        //--------------------------> PROPERTIES <------------------------------------//
        //----------------------------------------------------------------------------//

        Android.Support.V7.Widget.Toolbar toolbar;

        RecyclerView recyclerView;
        /// <summary>
        /// Database singleton, fetched in OnCreate and again in LoadCards; it can be null, which
        /// OnCreate checks before reading the profile.
        /// </summary>
        DBSqlite db;
        /// <summary>
        /// Every card is loaded, but only the first card's number is used to look up balances.
        /// </summary>
        List<CarteAis> listCards;
        /// <summary>
        /// Written on the worker thread by LoadViewModel and read on the UI thread by SetAdapter
        /// once OnPostExecute runs; null means loading failed.
        /// </summary>
        List<SoldeCarteAis> listBalanceCards;
        Spinner spinnerCards;
        BalanceCardListAdapter bcla;
        /// <summary>
        /// Made visible in OnCreate and hidden in OnPostExecute, whether or not loading succeeded.
        /// </summary>
        ProgressBar progressBar;
        

        //-------------------------------> END <--------------------------------------//


        //----------------------------------------------------------------------------//
        //--------------------------> CONSTRUCTOR <------------------------------------//
        //----------------------------------------------------------------------------//

        public BenefitActivity()
        {
            // Starts empty; LoadCards replaces it with the database result, which may be null.
            listCards = new List<CarteAis>();
        }

        //-------------------------------> END <--------------------------------------//


        //----------------------------------------------------------------------------//
        //--------------------------> ASYNCTASK <------------------------------------//
        //----------------------------------------------------------------------------//

        class AsyncHttpTask : AsyncTask
        {
            /// <summary>
            /// Shared between the worker thread (LoadCards) and the UI thread (progress bar,
            /// dialogs, adapter).
            /// </summary>
            private BenefitActivity activity;

            public AsyncHttpTask(BenefitActivity activity)
            {
                this.activity = activity;
            }

            protected override void OnPreExecute()
            {
                base.OnPreExecute();
            }

            protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
            {
                // The int from LoadCards is wrapped as a Java object here and unwrapped by the
                // (int) cast in OnPostExecute: -1 means failure, and any other value is the
                // balance count, including 0.
                return activity.LoadCards();
            }

            protected override void OnPostExecute(Java.Lang.Object result)
            {
                base.OnPostExecute(result);
                if (activity.IsFinishing) //the user left the screen while loading
                    return;
                activity.progressBar.Visibility = ViewStates.Gone;

                if ((int)result == -1) //error while loading server's data
                {
                    // A live connection selects the loading-failed strings and no connection
                    // selects the no-network strings; pressing the dialog's button closes the
                    // activity.
                    activity.ShowAbortAlert(
                        I18N.Current[activity.TestConnection() ? "BenefitAbortLoading.Title" : "BenefitNoNetwork.Title"],
                            I18N.Current[activity.TestConnection() ? "BenefitAbortLoading.Text" : "BenefitNoNetwork.Text"],
                            I18N.Current[activity.TestConnection() ? "BenefitAbortLoading.Button" : "BenefitNoNetwork.Button"]);
                }
                else
                    activity.SetAdapter();
            }
        }

        //-------------------------------> END <--------------------------------------//


        //----------------------------------------------------------------------------//
        //--------------------------> METHODS <------------------------------------//
        //----------------------------------------------------------------------------//

        /// <summary>
        /// Loads the list of balances of the given card from the database.
        /// </summary>
        /// <returns>The list of balances of the card.</returns>
        public List<SoldeCarteAis> LoadViewModel(string cardNumber)
        {
            /* LIST BALANCE CARD */
            listBalanceCards = db.RC_GetSoldesCarte(cardNumber).Result;
            /* LIST BALANCE CARD */
            return listBalanceCards;
        }

        /// <summary>
        /// Called on the UI thread after a non-failure result. For example, LoadCards returning 0
        /// reaches this method with an empty list and shows the no-data alert, while a count of 3
        /// binds three rows.
        /// </summary>
        private void SetAdapter()
        {
            if (listBalanceCards != null)
            {

                if (listBalanceCards.Count == 0)
                {
                    // A plain alert, so the screen stays open with an empty list.
                    ShowAlert(
                        I18N.Current["BenefitNoData.Title"],
                        I18N.Current["BenefitNoData.Text"],
                        I18N.Current["BenefitNoData.Button"]);
                    return;
                }
                
                bcla = new BalanceCardListAdapter(this, listBalanceCards);
                recyclerView.SetAdapter(bcla);
            }
            else
            {
                ShowAbortAlert(
                    I18N.Current[TestConnection() ? "BenefitAbortLoading.Title" : "BenefitNoNetwork.Title"],
                        I18N.Current[TestConnection() ? "BenefitAbortLoading.Text" : "BenefitNoNetwork.Text"],
                        I18N.Current[TestConnection() ? "BenefitAbortLoading.Button" : "BenefitNoNetwork.Button"]);
            }
        }

        /// <summary>
        /// The button only dismisses the dialog; the activity keeps running.
        /// </summary>
        private void ShowAlert(string title, string message, string button)
        {
            Android.App.AlertDialog.Builder dialog = new Android.App.AlertDialog.Builder(this, Resource.Style.MyAlertDialogTheme);

            dialog.SetTitle(title);

            dialog.SetMessage(message);

            dialog.SetPositiveButton(button, (s, v) =>
            {
                return;
            });

            dialog.Show();
        }

        /// <summary>
        /// Unlike ShowAlert, the button clears both lists and finishes the activity.
        /// </summary>
        private void ShowAbortAlert(string title, string message, string button)
        {
            Android.App.AlertDialog.Builder dialog = new Android.App.AlertDialog.Builder(this, Resource.Style.MyAlertDialogTheme);

            dialog.SetTitle(title);

            dialog.SetMessage(message);

            dialog.SetPositiveButton(button, (s, v) =>
            {
                CleanLists();
                Finish();
            });

            dialog.Show();
        }

        //-------------------------------> END <--------------------------------------//


        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Window features must be requested before SetContentView, so this call has to stay
            // ahead of it.
            Window.RequestFeature(Android.Views.WindowFeatures.IndeterminateProgress);
            // Create your application here
            //----------------------------------------------------------------------------//
            //--------------------> INITIALIZE COMPONENTS <-----------------------//
            //----------------------------------------------------------------------------//
            SetContentView(Resource.Layout.benefit);

            toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);

            SetSupportActionBar(toolbar);
            SupportActionBar.Title = I18N.Current["Benefit.Title"];
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            FindViewById<ImageView>(Resource.Id.ImageLocation).SetImageResource(Resource.Drawable.icoloc);
            FindViewById<ImageView>(Resource.Id.iconNotification);
            
            var logo = FindViewById<ImageView>(Resource.Id.iconLogo);
            db = DBSqlite.GetInstance();
            
            if (db != null && db.GetParametres(0).parametres.idProfil != null)
            {
                // The profile id indexes Globals.listProfils, and that profile's domainKey builds
                // a drawable name looked up at runtime, e.g. domainKey "Abc" gives "carte_abc".
                var recId = Resources.GetIdentifier(("carte_" + Globals.listProfils[db.GetParametres(0).parametres.idProfil.Value].domainKey).ToLower(), "drawable", PackageName);
                logo.SetImageResource(recId);
            }
            else
            {
                // Without a database or a profile id there is no logo to pick, so it is hidden.
                logo.Visibility = ViewStates.Gone;
            }
            progressBar = FindViewById<ProgressBar>(Resource.Id.ProgressBarBenefitYourCards);

            progressBar.Visibility = ViewStates.Visible;

            recyclerView = FindViewById<RecyclerView>(Resource.Id.RecyclerViewBenefitYourCards);
            // Tells RecyclerView that item changes do not change its own size, so it can skip
            // re-measuring.
            recyclerView.HasFixedSize = true;
            RecyclerView.LayoutManager layoutManager = new LinearLayoutManager(this);
            recyclerView.SetLayoutManager(layoutManager);

            /* We run an Async thread to get the Client's cards */
            /* We also show a Progress Bar while loading data */

            new AsyncHttpTask(this).Execute();

        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// Null checks are needed because listBalanceCards stays null until it is loaded, and
        /// listCards can be set to null by the database result.
        /// </summary>
        private void CleanLists()
        {
            if (listCards != null)
                listCards.Clear();
            if (listBalanceCards != null)
                listBalanceCards.Clear();
        }

        /// <summary>
        /// Returns true only when an active network exists and reports itself as connected;
        /// ActiveNetworkInfo is null when there is no network.
        /// </summary>
        private bool TestConnection()
        {
            ConnectivityManager connectivityManager = (ConnectivityManager)GetSystemService(Context.ConnectivityService);
            NetworkInfo activeConnection = connectivityManager.ActiveNetworkInfo;
            return (activeConnection != null) && activeConnection.IsConnected;
        }

        /// <summary>
        /// Blocks on .Result, so it must run off the UI thread. For example, two cards where the
        /// first has 3 balances gives 3, no cards gives -1, and a null balance list gives -1.
        /// </summary>
        private int LoadCards() // We run this task asynchroniously
        {
            db = DBSqlite.GetInstance();
            listCards = db.RC_GetCartes().Result;

            if (listCards != null && listCards.Count > 0)
            {
                // Only the first card's balances are loaded; LoadViewModel also stores them in
                // listBalanceCards.
                listBalanceCards = LoadViewModel(listCards[0].numeroCarte);

                if(listBalanceCards != null)
                    return listBalanceCards.Count;
                else
                    return -1;
            }
            
            return -1;
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;
            if (id == Android.Resource.Id.Home)
            {
                // As with the abort dialog, both lists are cleared before leaving.
                CleanLists();
                Finish();
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}
