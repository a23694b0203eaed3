/*
 * Defines the JSON shapes exchanged with the service. RequeteWs is the single body posted for
 * every call, the other classes are replies read by Appel, and Referentiel carries the whole
 * referential that EnregistrerReferentiel writes to SQLite. Property names go on the wire exactly
 * as written, case included, because the default System.Text.Json options are used.
 */
using System.Collections.Generic;
using AppsCydeLia.ModelsExternes;
using AppsCydeLia.Ws.Responses;

namespace AppsCydeLia.ModelsWebservices
{
    public class AppInfos
    {
        public string os { get; set; }
        public string osVersion { get; set; }
        public string appli { get; set; }
        public string appliVersion { get; set; }
        public string appliBuild { get; set; }
        public string misc { get; set; }
        public string uid { get; set; }
        public string language { get; set; }
    }

    public class CarteAis
    {
        public string numeroCarte { get; set; }
        public string numeroLicence { get; set; }
    }

    public class SoldeCarteAis
    {
        public string enseigne { get; set; }
        public string application { get; set; }
        /// <summary>
        /// A JSON number that does not fit in a decimal makes deserialisation throw, so the whole
        /// call returns null.
        /// </summary>
        public decimal soldeCarte { get; set; }
        public string numeroLicence { get; set; }
        public string numeroCarte { get; set; }
    }

    public class TransactionAis
    {
        public string numeroLicence { get; set; }
        public string dateTransaction { get; set; }
        public string libelle { get; set; }
        public decimal montant { get; set; }
    }

    public class InformationsPorteur
    {
        public string genre { get; set; }
        public string prenom { get; set; }
        public string nom { get; set; }
        public string dateNaissance { get; set; }
        public string adresse1 { get; set; }
        public string adresse2 { get; set; }
        public string adresse3 { get; set; }
        public string codePostal { get; set; }
        public string ville { get; set; }
        public string email { get; set; }
        public string tel { get; set; }
        public string mobile { get; set; }
        public string passw { get; set; }
    }

    public class ResultatAvecInfos
    {
        public bool resultat { get; set; }
        public string message { get; set; }
        public string messageTitre { get; set; }
    }

    // Corps de toute requête au web service (seuls les champs de l'appel sont remplis)
    public class RequeteWs
    {
        /// <summary>
        /// Overwritten by Appel on every call.
        /// </summary>
        public string jeton { get; set; }
        /// <summary>
        /// Unset fields are still sent as JSON null, since the default options do not skip nulls.
        /// Device calls take this value from the domaineCle property; login and password reset take
        /// it from an argument.
        /// </summary>
        public int? domaineCle { get; set; }
        public AppInfos appInfos { get; set; }
        public string login { get; set; }
        public string passw { get; set; }
        public string email { get; set; }
        public string numeroCarte { get; set; }
        public string numeroLicence { get; set; }
        public InformationsPorteur informationsPorteur { get; set; }
    }

    // Référentiel du domaine renvoyé par l'enregistrement de l'appareil
    public class Referentiel
    {
        /// <summary>
        /// Every list must be non-null, because EnregistrerReferentiel enumerates all five and a
        /// null list throws inside its transaction, rolling the refresh back.
        /// </summary>
        public List<Models.UniversCydeLia> universCydeLia { get; set; }
        public List<Models.CategorieCydeLia> categorieCydeLia { get; set; }
        public List<SocieteCydeliaRMobileV1> societes { get; set; }
        public List<Article_Response> articles { get; set; }
        public List<GroupeProfilSociete_Response> groupesProfilSociete { get; set; }
    }
}
