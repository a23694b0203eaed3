/*
 * Web-service payload for a company profile group, holding the group's own fields and its profile
 * types, with an auto-incremented SQLite key.
 */
using AppsCydeLia.Models;
using SQLite;
using System.Collections.Generic;

namespace AppsCydeLia.Ws.Responses
{
    public class GroupeProfilSociete_Response
    {
        [PrimaryKey]
        [AutoIncrement]
        public int id { get; set; }

        public int groupeprofilsociete_cle { get; set; }
        
        public int centregestion_cle { get; set; }

        public string libelle { get; set; }

        public int actif { get; set; }

        public int media_cle { get; set; }

        public List<TypeProfilSociete> typeprofilsociete { get; set; }
        
        /// <summary>
        /// The profile type list starts empty, not null, so callers can iterate it at once.
        /// </summary>
        public GroupeProfilSociete_Response()
        {
            typeprofilsociete = new List<TypeProfilSociete>();
        }
    }
}
