/*
 * Row model for a CydeLia universe: its scalar fields map to SQLite columns keyed by
 * universCydeLia_cle, while the nested media and info objects are serialized but never stored.
 */
using System.Runtime.Serialization;
using SQLite;

namespace AppsCydeLia.Models
{
    [DataContract]
    public class UniversCydeLia
    {
        [DataMember]
        [PrimaryKey]
        public int universCydeLia_cle { get; set; }

        [DataMember]
        public int media_cle { get; set; }
                
        [DataMember]
        public string libelle { get; set; }               
       
        [DataMember]
        public string description { get; set; }

        [DataMember]
        public int domaine_cle { get; set; }

        [DataMember]
        public int position { get; set; }

        [DataMember]
        [Ignore]
        public Media media { get; set; }

        [Ignore]
        [DataMember]
        public UniversCydeLiaInfo universCydeLiaInfo { get; set; }

        /// <summary>
        /// Nested objects start non-null because SQLite skips ignored properties when it loads
        /// rows, so reads need no null check.
        /// </summary>
        public UniversCydeLia()
        {
            media = new Media();
            universCydeLiaInfo = new UniversCydeLiaInfo();
        }
    }


}
