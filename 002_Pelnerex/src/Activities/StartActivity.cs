/*
 * Launcher entry point that prepares shared state on each launch and then routes to the first
 * visible screen. It creates the SQLite database instance, initialises localization with Italian
 * as the fallback, makes sure the global filter key lists exist and resets the rebuild flags,
 * forces the selected profile to 0 and fills the app identification data. It then opens
 * SlideshowActivity when hideSlide is false, SplashActivity when it is true and a network is up,
 * and otherwise shows a dialog leading to MainActivity. With its translucent theme and NoHistory
 * it shows nothing of its own and is left out of the back stack.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using AppsCydeLia.Db;
using I18NPortable;
using System.Collections.Generic;
using static Android.App.AlertDialog;

namespace Pelnerex.Activities
{
    [Activity(Label = "@string/app_name", MainLauncher = true, NoHistory = true, Theme = "@android:style/Theme.Translucent.NoTitleBar", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class StartActivity : Activity
    {
        private DBSqlite db;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            string dbPath = Helpers.FileAccessHelper.GetLocalFilePath("AAiS.db3");
            // SplashActivity and StoreActivity read the database through DBSqlite.GetInstance
            // rather than creating it themselves.
            db = DBSqlite.CreateInstance(new SQLite.SQLiteConnection(dbPath), dbPath);
            // Initialisation couche service
            db.WsInit(deferredPhotoLoad: true);

            // Initialization I18N
            I18N.Current.Init(GetType().Assembly);
            // The second Init runs after the fallback locale is set to "it", so keys missing from
            // the current locale resolve to Italian.
            I18N.Current.SetFallbackLocale("it").Init(GetType().Assembly);

            // -------------------
            // Initialisation Globals.cs
            // -------------------

            if (Models.Globals.OfferUniverseKeys == null)
                Models.Globals.OfferUniverseKeys = new List<int>();
            // Lists are created only when null, so keys already present in the static globals are
            // kept when the process survives a relaunch.
            if (Models.Globals.StoreUniverseKeys == null)
                Models.Globals.StoreUniverseKeys = new List<int>();
            if (Models.Globals.OfferCategoryKeys == null)
                Models.Globals.OfferCategoryKeys = new List<int>();
            if (Models.Globals.StoreCategoryKeys == null)
                Models.Globals.StoreCategoryKeys = new List<int>();
            // Both rebuild flags are reset to Aucun on each start.
            Models.Globals.RebuildOffers = Models.Globals.FilterFlags.Aucun;
            Models.Globals.RebuildStores = Models.Globals.FilterFlags.Aucun;

            // Profils
            AppsCydeLia.Models.Parametres param = db.GetParametres(0).parametres;
            // The selected profile is forced to 0 and saved on every start.
            param.idProfil = 0;
            db.SetParametres(param);

            db.domaineCle = Models.Globals.listProfils[0].domainKey;

            // The uid comes from the stored parameters and the OS version from the device build.
            db.appInfos = new AppsCydeLia.ModelsWebservices.AppInfos() { os = "Android", osVersion = Android.OS.Build.VERSION.Release, appli = "CampingTravelClub.it", appliVersion = PackageManager.GetPackageInfo(PackageName, 0).VersionName, appliBuild = "1.0.0", misc = string.Empty, uid = param.uid, language = "it" };
            // idProfil was saved as 0 above, so this index resolves to listProfils[0].
            db.domaineCle = Models.Globals.listProfils[db.GetParametres(0).parametres.idProfil.Value].domainKey;

            // -------------------
            // Ouverture de l'activité principale
            // -------------------

            // Démarrage de l'app
            Intent intent;
            if (db.GetParametres(0).parametres.hideSlide)
            {
                NetworkInfo activeConnection = (GetSystemService(ConnectivityService) as ConnectivityManager).ActiveNetworkInfo;
                if (activeConnection != null && activeConnection.IsConnected)
                {
                    intent = new Intent(this, typeof(SplashActivity));
                }
                else
                {   
                    // Returning leaves this activity alive behind the dialog; the button's handler
                    // starts MainActivity and then finishes this activity.
                    intent = new Intent(this, typeof(MainActivity));
                    Builder builder = new Builder(this, Resource.Style.AppTheme_Dialog_Alert);
                    builder.SetTitle(I18N.Current["StartNoNetwork.Title"]);
                    builder.SetMessage(I18N.Current["StartNoNetwork.Text"]);
                    builder.SetPositiveButton(I18N.Current["StartNoNetwork.Button"], (s, v) => { StartActivity(intent); Finish(); });
                    builder.Show();
                    return;
                }
            }
            else
            {
                // SlideshowActivity is chosen whenever hideSlide is false, with no network check.
                intent = new Intent(this, typeof(SlideshowActivity));
            }
            StartActivity(intent);
            Finish();
        }
    }
}
