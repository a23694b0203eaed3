/*
 * Calls the remote service over HTTP: each RC_ method fills a RequeteWs with only its own fields
 * and hands it to Appel. Appel adds the current token, POSTs the request as UTF-8 JSON to
 * ws/<name> and deserialises the reply into the expected type. WsInit must run first, because it
 * builds the client and clears the token. RC_Connexion is the only method here that stores a
 * token, so WsIsConnected becomes true only after a successful login. RC_RegisterDevice passes the
 * received referential to EnregistrerReferentiel, which rewrites the local SQLite tables.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using AppsCydeLia.ModelsWebservices;

namespace AppsCydeLia.Db
{
    // Client du web service CydeLia : POST de JSON (RequeteWs) sur <adresse>ws/<appel>, réponse JSON
    public partial class DBSqlite
    {
        // Adresse du web service : variable d'environnement CYDELIA_WS_URL, sinon le poste local
        public static string WsUrl => Environment.GetEnvironmentVariable("CYDELIA_WS_URL") ?? "http://127.0.0.1:5080/";

        /// <summary>
        /// Built by WsInit. If an RC_ method runs before WsInit, Appel hits a null client, and its
        /// catch turns that into default(T).
        /// </summary>
        private HttpClient client;

        /// <summary>
        /// Copied into every request body by Appel. Null means not logged in; only WsInit and
        /// RC_Connexion change it.
        /// </summary>
        private string jeton;

        public void WsInit(bool deferredPhotoLoad)
        {
            string url = WsUrl;
            // A trailing slash is forced because a relative URI replaces the last segment of the
            // base path. With a base ending in /api, the call ws/x would drop api; with /api/ it
            // is appended. Calling WsInit again also forgets the token, which logs the session
            // out.
            client = new HttpClient { BaseAddress = new Uri(url.EndsWith("/") ? url : url + "/"), Timeout = TimeSpan.FromSeconds(30) };
            jeton = null;
        }

        public bool WsIsConnected()
        {
            return jeton != null;
        }

        // Un appel en échec (réseau, réponse invalide) donne default(T) : null ou false
        private async Task<T> Appel<T>(string appel, RequeteWs requete)
        {
            // Timeouts after 30 seconds, network errors, bad JSON and a missing client are all
            // caught, so for callers a failed call looks the same as a null or false reply.
            try
            {
                // Writes into the caller's request object, so the token sent is whichever one is
                // current at call time.
                requete.jeton = jeton;
                var contenu = new StringContent(JsonSerializer.Serialize(requete), Encoding.UTF8, "application/json");
                using (HttpResponseMessage reponse = await client.PostAsync("ws/" + appel, contenu).ConfigureAwait(false))
                {
                    // Any non-2xx status counts as a failure, and the body is not read.
                    if (!reponse.IsSuccessStatusCode)
                        return default(T);
                    // Default JsonSerializer options match property names case-sensitively, so the
                    // reply must use the exact C# names. A body of "true" gives true for
                    // Appel<bool>.
                    return JsonSerializer.Deserialize<T>(await reponse.Content.ReadAsStringAsync().ConfigureAwait(false));
                }
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        // 1 : référentiel à jour ; -1 : échec, données locales intactes
        public async Task<int> RC_RegisterDevice()
        {
            // A null reply leaves SQLite untouched; otherwise the whole referential is replaced in
            // one transaction.
            Referentiel r = await Appel<Referentiel>("registerDevice", new RequeteWs { appInfos = appInfos, domaineCle = domaineCle }).ConfigureAwait(false);
            if (r == null)
                return -1;
            EnregistrerReferentiel(r);
            return 1;
        }

        public Task<bool> RC_ConnexionAuth()
        {
            return Appel<bool>("connexionAuth", new RequeteWs { appInfos = appInfos, domaineCle = domaineCle });
        }

        public async Task<bool> RC_Connexion(string login, string passw, int domainKey)
        {
            // Sends the domainKey argument instead of the domaineCle property, and sends no
            // appInfos. A failed login keeps any earlier token.
            string j = await Appel<string>("connexion", new RequeteWs { login = login, passw = passw, domaineCle = domainKey }).ConfigureAwait(false);
            if (j != null)
                jeton = j;
            return j != null;
        }

        public Task<bool> RC_UpdateDevice()
        {
            return Appel<bool>("updateDevice", new RequeteWs { appInfos = appInfos, domaineCle = domaineCle });
        }

        public Task<bool> RC_MdpPerdu(int domainKey, string email)
        {
            return Appel<bool>("mdpPerdu", new RequeteWs { domaineCle = domainKey, email = email });
        }

        public Task<List<CarteAis>> RC_GetCartes()
        {
            return Appel<List<CarteAis>>("cartes", new RequeteWs());
        }

        public Task<List<SoldeCarteAis>> RC_GetSoldesCarte(string numeroCarte)
        {
            return Appel<List<SoldeCarteAis>>("soldesCarte", new RequeteWs { numeroCarte = numeroCarte });
        }

        public Task<List<TransactionAis>> RC_GetTransactions(string numeroLicence, string numeroCarte)
        {
            return Appel<List<TransactionAis>>("transactions", new RequeteWs { numeroLicence = numeroLicence, numeroCarte = numeroCarte });
        }

        public Task<InformationsPorteur> RC_GetInformationsPorteur()
        {
            return Appel<InformationsPorteur>("informationsPorteur", new RequeteWs());
        }

        // Un passw null garde le mot de passe ; un échec d'appel donne un resultat faux
        public async Task<ResultatAvecInfos> RC_SetInformationsPorteur(InformationsPorteur informations)
        {
            // The ?? makes a failed call return a non-null object, so callers can read resultat
            // without a null check; message and messageTitre stay null in that case.
            return await Appel<ResultatAvecInfos>("setInformationsPorteur", new RequeteWs { informationsPorteur = informations }).ConfigureAwait(false)
                ?? new ResultatAvecInfos { resultat = false };
        }
    }
}
