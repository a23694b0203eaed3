/*
 * Holds the device's saved settings and login, and the single Config row with the schema version.
 * GetParametres creates a Parametres row with a fresh uid the first time it is read.
 */
using System;
using SQLite;

namespace AppsCydeLia.Models
{
    public class Parametres
    {
        [PrimaryKey]
        public int id { get; set; }

        public int? idProfil { get; set; }

        public bool hideSlide { get; set; }

        public string uid { get; set; }

        public bool bAutoConnect { get; set; }

        public string login { get; set; }

        public string passw { get; set; }

        public DateTime? dateDerniereConnexion { get; set; }

        public void SetDateDerniereConnexion(DateTime? date)
        {
            dateDerniereConnexion = date;
        }
    }

    public class Config
    {
        [PrimaryKey]
        public int id { get; set; }

        public int bddSchemaVersion { get; set; }
    }
}
