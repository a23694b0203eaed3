/*
 * Shows a splash screen with a localized "updating data" text and the installed version name. When
 * a network connection is active it runs a background task that rebuilds the local SQLite database
 * if the stored schema version differs from the one the app expects, then registers the device
 * through the database layer. Without a connection, a dialog lets the user go on to MainActivity
 * instead. The task keeps a reference to the activity so that its final UI step can close the
 * splash and open MainActivity.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using I18NPortable;
using System;
using static Android.App.AlertDialog;

namespace Pelnerex.Activities
{
    [Activity(Label = "@string/app_name", NoHistory = true, Theme = "@style/Theme.Splash", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class SplashActivity : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.Splash);

            var updatingData = FindViewById<TextView>(Resource.Id.updatingData);
            updatingData.Text = I18N.Current["Splash.UpdatingData"];

            updatingData.Text += "\nv" + PackageManager.GetPackageInfo(PackageName, 0).VersionName;

            // ActiveNetworkInfo is null when no network is active, so both a missing network and a
            // disconnected one lead to the dialog branch.
            NetworkInfo activeConnection = (GetSystemService(ConnectivityService) as ConnectivityManager).ActiveNetworkInfo;
            if (activeConnection != null && activeConnection.IsConnected)
            {
                new BackgroundSplashTask(this).Execute();
            }
            else
            {
                Builder builder = new Builder(this, Resource.Style.AppTheme_Dialog_Alert);
                builder.SetTitle(I18N.Current["SplashNoNetwork.Title"]);
                builder.SetMessage(I18N.Current["SplashNoNetwork.Text"]);
                builder.SetPositiveButton(I18N.Current["SplashNoNetwork.Button"], (s, v) => 
                {
                    // MainActivity is opened only when the button is tapped, so the splash stays
                    // on screen behind the dialog until then.
                    StartActivity(new Intent(this, typeof(MainActivity)));
                    Finish();
                });
                builder.Show();
            }
        }

        /// <summary>
        /// OnPreExecute runs on the UI thread and reads the configuration, DoInBackground runs on a
        /// worker thread and does the rebuild and registration, and OnPostExecute runs back on the
        /// UI thread to navigate.
        /// </summary>
        class BackgroundSplashTask : AsyncTask
        {
            private SplashActivity splash;
            private AppsCydeLia.Db.DBSqlite db;
            private string dbPath;
            private AppsCydeLia.Models.Config conf;

            public BackgroundSplashTask(SplashActivity splash)
            {
                this.splash = splash;
            }

            protected override void OnPreExecute()
            {
                base.OnPreExecute();

                // On charge les éventuelles modifications du schéma de base depuis la clé du fichier de paramètres
                db = AppsCydeLia.Db.DBSqlite.GetInstance();
                // The schema version held in config row 1 is compared in DoInBackground with
                // Models.Globals.bddVersion.
                conf = db.GetConfig(1).config;
                dbPath = Helpers.FileAccessHelper.GetLocalFilePath("AAiS.db3");
            }

            protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
            {
                // Mise à jour du schéma de la base
                if (conf.bddSchemaVersion != Models.Globals.bddVersion)
                {
                    // Parameters, domain key and app infos are saved before the instance is closed
                    // and its file deleted, and are written back onto the new instance.
                    AppsCydeLia.Models.Parametres param = db.GetParametres(0).parametres;
                    int? domaineCle = db.domaineCle;
                    AppsCydeLia.ModelsWebservices.AppInfos appInfos = db.appInfos;

                    db.CloseInstance(true, deleteReferentiel: true, deleteDatas: true);

                    // Only when the database file is found is a new instance created,
                    // re-initialised for web services and given back the saved values.
                    if (System.IO.File.Exists(dbPath))
                    {
                        System.IO.File.Delete(dbPath);
                        dbPath = Helpers.FileAccessHelper.GetLocalFilePath("AAiS.db3");
                        db = AppsCydeLia.Db.DBSqlite.CreateInstance(new SQLite.SQLiteConnection(dbPath), dbPath);
                        db.WsInit(deferredPhotoLoad: true);

                        db.SetParametres(param);
                        db.domaineCle = domaineCle;
                        db.appInfos = appInfos;
                    }
                }

                // Reading Result blocks the worker thread until the registration task completes,
                // and the returned value is discarded.
                _ = AppsCydeLia.Db.DBSqlite.GetInstance().RC_RegisterDevice().Result;

                return 1;
            }

            protected override void OnPostExecute(Java.Lang.Object result)
            {
                base.OnPostExecute(result);

                // The result boxed by DoInBackground is cast back to int, and a negative value
                // shows a dialog before MainActivity is opened.
                if ((int)result < 0)
                {
                    Builder builder = new Builder(splash, Resource.Style.AppTheme_Dialog_Alert);
                    builder.SetTitle(I18N.Current["SplashAbortSync.Title"]);
                    builder.SetMessage(I18N.Current["SplashAbortSync.Text"]);
                    builder.SetPositiveButton(I18N.Current["SplashAbortSync.Button"], (s, v) =>
                    {
                        splash.StartActivity(new Intent(splash, typeof(MainActivity)));

                        splash.Finish();
                    });
                    builder.Show();
                }
                else
                {
                    Intent intent = new Intent(splash, typeof(MainActivity));
                    // Because the activity is declared with NoHistory, it is not kept in the back
                    // stack once MainActivity has opened.
                    splash.Finish();
                    splash.StartActivity(intent);
                }
            }
        }
    }
}
