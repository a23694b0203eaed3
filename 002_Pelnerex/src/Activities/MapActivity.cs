/*
 * Shows a Google map with one marker per store in the selection passed through the intent extras,
 * then frames them all. OnCreate asks the map fragment for its map. OnMapReady reads the extras,
 * queries DBSqlite, adds the markers and moves the camera. When "ListeTypeArticle" is present, it
 * lists the stores matching those article types, the offer or store filters and the search.
 * Otherwise it shows the single company keyed by "SocieteCydeLiaCle".
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using Android.App;
using Android.Content.PM;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Support.V7.App;
using AppsCydeLia.Db;
using Pelnerex.Models;

namespace Pelnerex.Activities
{
    //Carte: un marqueur par magasin de la sélection, soit un magasin ("SocieteCydeLiaCle"),
    //soit ceux d'un onglet d'offres ou de magasins ("ListeTypeArticle", "Search" et les filtres du "Type")
    [Activity(Label = "@string/app_name", Theme = "@style/MyTheme.Base",
	ScreenOrientation = ScreenOrientation.Portrait)]
    public class MapActivity : AppCompatActivity, IOnMapReadyCallback
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.activity_map);

            var mapFragment = SupportFragmentManager.FindFragmentById(Resource.Id.map) as SupportMapFragment;
            // All marker work waits for the OnMapReady callback on this activity.
            mapFragment.GetMapAsync(this);
        }

        public void OnMapReady(GoogleMap googleMap)
        {
            DBSqlite db = DBSqlite.GetInstance();
            Bundle extras = Intent.Extras;
            var markers = new List<MarkerOptions>();

            string listeTypeArticle = extras.GetString("ListeTypeArticle");
            if (listeTypeArticle != null)
            {
                List<DBSqlite.TypeArticle> types;
                var serializer = new DataContractJsonSerializer(typeof(List<DBSqlite.TypeArticle>));
                // The list fragments write this JSON with Encoding.Default, so it is decoded with
                // the same encoding.
                using (var stream = new MemoryStream(Encoding.Default.GetBytes(listeTypeArticle)))
                {
                    types = serializer.ReadObject(stream) as List<DBSqlite.TypeArticle>;
                }

                // Only "Offer" selects the offer filter keys; "Store", any other value or none
                // selects the store keys. Empty key lists go to the query as null, as the list
                // fragments do, so the map matches the list it came from.
                bool offer = extras.GetString("Type") == "Offer";
                List<int> universeKeys = offer ? Globals.OfferUniverseKeys : Globals.StoreUniverseKeys;
                List<int> categoryKeys = offer ? Globals.OfferCategoryKeys : Globals.StoreCategoryKeys;

                var stores = db.GetListeStoreViewModel(false, types, null, universeKeys.Count > 0 ? universeKeys : null, categoryKeys.Count > 0 ? categoryKeys : null, extras.GetString("Search")).lstStoreViewModel;
                foreach (var store in stores)
                {
                    markers.Add(new MarkerOptions().SetPosition(new LatLng(store.Latitude, store.Longitude)).SetTitle(store.Title));
                }
            }
            else
            {
                var societe = db.GetSocieteAvecListeArticles(extras.GetInt("SocieteCydeLiaCle"), new List<DBSqlite.TypeArticle>(), includeMedias: false).societeAisRM;
                markers.Add(new MarkerOptions().SetPosition(new LatLng(societe.geolocalisation.latitude, societe.geolocalisation.longitude)).SetTitle(societe.societe.enseigne));
            }

            // Building bounds from no points throws, so the method returns and the camera stays
            // where it is.
            if (markers.Count == 0)
                return;

            var bounds = new LatLngBounds.Builder();
            foreach (var marker in markers)
            {
                googleMap.AddMarker(marker);
                bounds.Include(marker.Position);
            }
            // The 100 pixels of padding keep markers at the edge of the bounds away from the
            // screen border.
            googleMap.MoveCamera(CameraUpdateFactory.NewLatLngBounds(bounds.Build(), 100));
        }
    }
}
