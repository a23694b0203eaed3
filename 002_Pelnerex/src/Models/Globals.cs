using System;
using System.Collections.Generic;

namespace Pelnerex.Models
{
    public static class Globals
    {
        public class Profil
        {
            public int domainKey { get; set; }
        }

        // Profil unique de l'application (domaine CydeLia)
        public static List<Profil> listProfils = new List<Profil> { new Profil { domainKey = 58 } };

        /// <summary>
        /// These lists start null. StoreFragment and UniverseFragment use them without checks, so
        /// they must be assigned before those run.
        /// </summary>
        public static List<int> OfferUniverseKeys;
        public static List<int> OfferCategoryKeys;
        public static List<int> StoreUniverseKeys;
        public static List<int> StoreCategoryKeys;

        // On: mise à jour demandée; un bit par onglet (Tous, Pitch, Rental stay), retiré par l'onglet une fois reconstruit
        [Flags]
        public enum FilterFlags
        {
            Aucun = 0,
            On = 1,
            Rebuild = 2,
            Offers = 4,
            OnOff = 8,
            /// <summary>
            /// Bits combine with |: AllButRentalStay = 1 | 4 = 5, and All = 1 | 2 | 4 | 8 = 15.
            /// </summary>
            AllButRentalStay = On | Offers,
            All = On | Rebuild | Offers | OnOff
        }

        public static FilterFlags RebuildOffers;
        public static FilterFlags RebuildStores;

        // Version du schéma de la base: celle que la bibliothèque écrit dans Config
        public const int bddVersion = AppsCydeLia.Db.DBSqlite.bddSchemaVersion;
    }
}
