// Stand-in for the CydeLia back end (the web service behind AppsCydeLia's RC_ calls).
// HTTP+JSON on 127.0.0.1:<port>: POST /ws/<call> with a RequeteWs body. State is read from a JSON data
// file, changes stay in memory, every answer is computed from that state.
// Run: dotnet run --project stubs/Server -- stubs/Server/data.json 5080
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using AppsCydeLia.ModelsWebservices;

namespace CydeLiaStub
{
    public class CartePorteur : CarteAis
    {
        public List<SoldeCarteAis> soldes { get; set; }
        public List<TransactionAis> transactions { get; set; }
    }

    public class Porteur
    {
        public string login { get; set; }
        public InformationsPorteur informations { get; set; }
        public List<CartePorteur> cartes { get; set; }
    }

    public class Donnees
    {
        public int domaineCle { get; set; }
        public Referentiel referentiel { get; set; }
        public List<Porteur> porteurs { get; set; }
    }

    public class CydeLiaServer : IDisposable
    {
        private readonly Donnees donnees;
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, Porteur> sessions = new Dictionary<string, Porteur>();
        private readonly Dictionary<string, AppInfos> appareils = new Dictionary<string, AppInfos>();
        private readonly Dictionary<string, Porteur> appareilsPorteurs = new Dictionary<string, Porteur>();

        public static CydeLiaServer Start(string dataPath, int port)
        {
            return new CydeLiaServer(dataPath, port);
        }

        private CydeLiaServer(string dataPath, int port)
        {
            donnees = JsonSerializer.Deserialize<Donnees>(File.ReadAllText(dataPath));
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Task.Run(Boucle);
        }

        public void Dispose()
        {
            listener.Close();
        }

        private async Task Boucle()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                object reponse;
                int statut = 200;
                lock (donnees)
                {
                    try
                    {
                        RequeteWs req = JsonSerializer.Deserialize<RequeteWs>(new StreamReader(ctx.Request.InputStream).ReadToEnd());
                        reponse = Repondre(ctx.Request.Url.AbsolutePath.TrimStart('/'), req, out statut);
                    }
                    catch (Exception e)
                    {
                        reponse = e.Message;
                        statut = 400;
                    }
                }
                byte[] corps = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(reponse));
                ctx.Response.StatusCode = statut;
                ctx.Response.ContentType = "application/json";
                ctx.Response.OutputStream.Write(corps, 0, corps.Length);
                ctx.Response.Close();
            }
        }

        private object Repondre(string chemin, RequeteWs req, out int statut)
        {
            statut = 200;
            bool domaineConnu = req.domaineCle == donnees.domaineCle;
            Porteur porteur;
            sessions.TryGetValue(req.jeton ?? string.Empty, out porteur);
            CartePorteur carte = porteur?.cartes.FirstOrDefault(c => c.numeroCarte == req.numeroCarte);
            switch (chemin)
            {
                case "ws/registerDevice":
                    if (!domaineConnu || req.appInfos?.uid == null)
                        break;
                    appareils[req.appInfos.uid] = req.appInfos;
                    return donnees.referentiel;
                case "ws/connexionAuth":
                    return domaineConnu && !string.IsNullOrEmpty(req.appInfos?.appli);
                case "ws/connexion":
                    porteur = donnees.porteurs.FirstOrDefault(p => p.login == req.login && p.informations.passw == req.passw);
                    if (!domaineConnu || porteur == null)
                        return null;
                    string jeton = Guid.NewGuid().ToString("N");
                    sessions[jeton] = porteur;
                    return jeton;
                case "ws/mdpPerdu":
                    return domaineConnu && donnees.porteurs.Any(p => string.Equals(p.informations.email, req.email, StringComparison.OrdinalIgnoreCase));
                case "ws/updateDevice":
                    if (porteur == null || req.appInfos?.uid == null || !appareils.ContainsKey(req.appInfos.uid))
                        return false;
                    appareilsPorteurs[req.appInfos.uid] = porteur;
                    return true;
                case "ws/cartes":
                    return porteur?.cartes.Select(c => new CarteAis { numeroCarte = c.numeroCarte, numeroLicence = c.numeroLicence }).ToList();
                case "ws/soldesCarte":
                    carte?.soldes.ForEach(s => s.numeroCarte = carte.numeroCarte);
                    return carte?.soldes;
                case "ws/transactions":
                    return carte?.transactions.Where(t => t.numeroLicence == req.numeroLicence).ToList();
                case "ws/informationsPorteur":
                    if (porteur == null)
                        break;
                    InformationsPorteur infos = JsonSerializer.Deserialize<InformationsPorteur>(JsonSerializer.Serialize(porteur.informations));
                    infos.passw = null;
                    return infos;
                case "ws/setInformationsPorteur":
                    if (porteur == null || req.informationsPorteur == null)
                        return new ResultatAvecInfos { resultat = false, messageTitre = "Errore", message = "Sessione non valida" };
                    req.informationsPorteur.passw = req.informationsPorteur.passw ?? porteur.informations.passw;
                    porteur.informations = req.informationsPorteur;
                    return new ResultatAvecInfos { resultat = true, messageTitre = "CydeLia", message = "Dati aggiornati" };
            }
            statut = 403;
            return null;
        }

        public static void Main(string[] args)
        {
            string data = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "data.json");
            int port = args.Length > 1 ? int.Parse(args[1]) : 5080;
            using (Start(data, port))
            {
                Console.WriteLine("CydeLia back end on http://127.0.0.1:" + port + "/ (" + data + "); Ctrl+C stops.");
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
        }
    }
}
