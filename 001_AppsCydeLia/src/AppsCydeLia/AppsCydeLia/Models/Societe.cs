/*
 * Splits a company across five SQLite tables that all use the same company key, so LireSociete
 * reads each part with one Find per table.
 */
using SQLite;

namespace AppsCydeLia.Models
{
    public class SocieteCydelia
    {
        [PrimaryKey]
        public int societeCydelia_cle { get; set; }

        public string commentaire { get; set; }
    }

    public class Societe
    {
        [PrimaryKey]
        public int societeCydelia_cle { get; set; }

        public string enseigne { get; set; }

        /// <summary>
        /// Not a column: EnregistrerReferentiel writes it to Coordonnees, and LireSociete reads it
        /// back from there.
        /// </summary>
        [Ignore]
        public Coordonnees coord { get; set; }
    }

    public class Coordonnees
    {
        [PrimaryKey]
        public int societeCydelia_cle { get; set; }

        public string tel { get; set; }

        public string mobile { get; set; }

        public string email { get; set; }
    }

    public class Geolocalisation
    {
        [PrimaryKey]
        public int societeCydelia_cle { get; set; }

        public string adresse1 { get; set; }

        public string adresse2 { get; set; }

        public string complementAdresse { get; set; }

        public string codePostal { get; set; }

        public string ville { get; set; }

        public string pays { get; set; }

        /// <summary>
        /// Stored as plain doubles; a company with no location row shows 0,0 in the store list.
        /// </summary>
        public double latitude { get; set; }

        public double longitude { get; set; }
    }

    public class Metier
    {
        [PrimaryKey]
        public int societeCydelia_cle { get; set; }

        public string libelle { get; set; }
    }
}
