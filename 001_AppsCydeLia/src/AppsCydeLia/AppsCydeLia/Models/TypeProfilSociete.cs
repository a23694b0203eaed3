/*
 * Row model for a company profile type, stored in SQLite under a manually set
 * typeprofilsociete_cle key and serialized through its data-contract members.
 */
using SQLite;
using System.Runtime.Serialization;

namespace AppsCydeLia.Models
{
    [DataContract]
    public class TypeProfilSociete
    {   
        [PrimaryKey]
        [DataMember]
        public int typeprofilsociete_cle { get; set; }

        [DataMember]
        public int groupeprofilsociete_cle { get; set; }

        [DataMember]
        public string libelle { get; set; }

        [DataMember]
        public int actif { get; set; }

    }
}
