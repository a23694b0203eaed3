/*
 * Shows the first stored card as a QR code, with its number printed below in groups of four
 * characters. When the view is created, a background task loads the cards from the local database
 * while a spinner dialog that cannot be cancelled is shown. When the task finishes, a count of -1
 * brings up an alert whose button closes the host activity. Otherwise the QR code is drawn.
 * LoadCards fills listCards, and LoadQrCode reads it afterwards.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using AppsCydeLia.Db;
using AppsCydeLia.ModelsWebservices;
using I18NPortable;
using System.Collections.Generic;
using ZXing.Mobile;

namespace Pelnerex.Fragments
{
    public class IdFragment : Android.Support.V4.App.Fragment
    {
        /// <summary>
        /// Starts empty and is replaced by LoadCards, which may set it to null.
        /// </summary>
        private List<CarteAis> listCards;
        private Spinner spinnerCards;
        private DBSqlite db;
        private ImageView barcodeView;
        private TextView numCard;

        public IdFragment()
        {
            listCards = new List<CarteAis>();
        }

        public static IdFragment newInstance()
        {
            return new IdFragment();
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        private int LoadCards()
        {
            // Recuperation de l'instance de la Bdd
            db = DBSqlite.GetInstance();

            // Result blocks until the query finishes, which is acceptable because this runs inside
            // DoInBackground rather than on the UI thread.
            listCards = db.RC_GetCartes().Result;

            // -1 is returned only for a null list. An empty list gives 0, which raises no alert,
            // and LoadQrCode then leaves the view blank.
            return listCards?.Count ?? -1;
        }

        private bool TestConnection()
        {
            var connectivityManager = (Android.Net.ConnectivityManager)Activity.GetSystemService(Android.Content.Context.ConnectivityService);
            var activeConnection = connectivityManager.ActiveNetworkInfo;

            // A null ActiveNetworkInfo means there is no network at all.
            return (activeConnection != null && activeConnection.IsConnected);
        }

        private void ShowAbortAlert(string title, string message, string button)
        {
            var builder = new Android.App.AlertDialog.Builder(Activity, Resource.Style.AppsAIS);

            builder.SetTitle(title);
            builder.SetMessage(message);
            builder.SetPositiveButton(button, (s, v) =>
            {
                // Closes the whole host activity, not just this fragment.
                Activity.Finish();
            });

            builder.Show();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.MyId, container, false);

            barcodeView = view.FindViewById<ImageView>(Resource.Id.barcodeView);
            numCard = view.FindViewById<TextView>(Resource.Id.txtNumCard);

            // The task starts each time the view is created. The view fields above must already be
            // set, because OnPostExecute ends in LoadQrCode, which writes to them.
            new LoadingTask(this).Execute();

            return view;
        }

        private void LoadQrCode()
        {
            if (listCards == null || listCards.Count == 0)
            {
                return;
            }

            string codeQR = listCards[0].numeroCarte;

            var barcodeWriter = new BarcodeWriter();

            barcodeWriter.Format = ZXing.BarcodeFormat.QR_CODE;

            barcodeWriter.Options =
                new ZXing.QrCode.QrCodeEncodingOptions
                {
                    Height = (int)(250 * Resources.DisplayMetrics.Density),
                    Width = (int)(250 * Resources.DisplayMetrics.Density),
                    ErrorCorrection = ZXing.QrCode.Internal.ErrorCorrectionLevel.M
                };

            var barcodeBitmap = barcodeWriter.Write(codeQR);

            barcodeView.SetImageBitmap(barcodeBitmap);

            string card = string.Empty;

            // Numbers of six characters or fewer are shown unchanged.
            if (codeQR.Length > 6)
            {
                // For example, "1234567890" becomes "1234 5678 90". For "12345678", the last block
                // of four is taken by the else branch, so no trailing space is added.
                for (int i = 0; i < codeQR.Length; i += 4)
                {
                    if (codeQR.Length > i + 4)
                    {
                        card += codeQR.Substring(i, 4) + " ";
                    }
                    else
                    {
                        card += codeQR.Substring(i, codeQR.Length - i);
                    }
                }
            }
            else
            {
                card = codeQR;
            }

            // The grouped number is passed as an argument to the CardNumber translation.
            numCard.Text = I18N.Current.Translate("MyId.CardNumber", card);
        }

        private class LoadingTask : Android.OS.AsyncTask
        {
            private IdFragment frag;

            private Android.App.ProgressDialog progressDialog;

            public LoadingTask(IdFragment frag)
            {
                this.frag = frag;

                progressDialog = new Android.App.ProgressDialog(frag.Activity, Resource.Style.AppsAIS);
            }

            protected override void OnPreExecute()
            {
                base.OnPreExecute();

                progressDialog.Indeterminate = true;
                progressDialog.SetProgressStyle(Android.App.ProgressDialogStyle.Spinner);
                progressDialog.SetCancelable(false);
                progressDialog.Show();
            }

            protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
            {
                // The int count is converted to a Java.Lang.Object, and OnPostExecute casts it
                // back to int.
                return frag.LoadCards();
            }

            protected override void OnPostExecute(Java.Lang.Object result)
            {
                base.OnPostExecute(result);

                progressDialog.Dismiss();

                if ((int)result == -1)
                {
                    // When a connection exists, the failure is reported as a loading error;
                    // otherwise the no-network texts are used.
                    frag.ShowAbortAlert(I18N.Current[frag.TestConnection() ? "MyId.AbortLoadingTitle" : "MyId.NoNetworkTitle"],
                                        I18N.Current[frag.TestConnection() ? "MyId.AbortLoadingText" : "MyId.NoNetworkText"],
                                        I18N.Current[frag.TestConnection() ? "MyId.AbortLoadingButton" : "MyId.NoNetworkButton"]);
                    // Returning here skips LoadQrCode.
                    return;
                }

                frag.LoadQrCode();
            }
        }
    }
}
