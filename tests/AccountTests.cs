using System.Reflection;
using System.Text.Json.Nodes;
using Android.Widget;
using AppsCydeLia.Db;
using Xunit;

namespace Tests
{
    public class AccountTests : AppTests
    {
        /// <summary>
        /// Starts the app, opens tile 3 and types credentials that exist in the sample data. It
        /// then runs the caller's extra commands before tapping login, so a checkbox such as
        /// CBRemember is set before the request goes out. It returns the screen shown after login.
        /// </summary>
        private string Login(params string[] more)
        {
            Start();
            Run("tap recyclerList 3", "type fieldLogin_edittext mario.rossi", "type fieldPassword_edittext Tenda2026");
            Run(more);
            return Run("tap btnLogin");
        }

        [Fact]
        public void LoginOpensTheAccountSavesRememberAndStaysConnected()
        {
            string screen = Login("check CBRemember");
            Assert.Contains("title=\"Vantaggi\"", screen);
            Assert.Contains("title=\"La mia carta\"", screen);
            // With Remember ticked, the auto-connect flag must be stored in parameter row 0 of the
            // local database.
            Assert.True(DBSqlite.GetInstance().GetParametres(0).parametres.bAutoConnect);
            // After leaving and reopening the tile, the card screen appears again and the login
            // button is absent, which proves the session was kept rather than asked for again.
            screen = Run("back", "tap recyclerList 3");
            Assert.Contains("title=\"La mia carta\"", screen);
            Assert.DoesNotContain("btnLogin", screen);
        }

        [Fact]
        public void LoginErrors()
        {
            Start();
            // Tapping login with both fields empty must only produce inline field errors, with no
            // dialog and no request sent.
            string screen = Run("tap recyclerList 3", "tap btnLogin");
            Assert.Contains("error=\"Inserisci l'e-mail\"", screen);
            Assert.Contains("error=\"Inserisci la password\"", screen);
            Assert.DoesNotContain("dialog", screen);
            screen = Run("type fieldLogin_edittext mario.rossi", "type fieldPassword_edittext Sbagliata", "tap btnLogin");
            Assert.Contains("dialog: \"Connessione non riuscita\"", screen);
            // With the back end stopped, the correct password gives the same dialog, because
            // nothing answers on the port.
            StopServer();
            screen = Run("dialog positive", "type fieldPassword_edittext Tenda2026", "tap btnLogin");
            Assert.Contains("dialog: \"Connessione non riuscita\"", screen);
            // With the network off, the app shows "Nessuna rete" rather than a failed connection,
            // so it can tell no network apart from a back end that does not answer.
            screen = Run("dialog positive", "network off", "tap btnLogin");
            Assert.Contains("dialog: \"Nessuna rete\"", screen);
        }

        [Fact]
        public void LostPasswordSnackbarSaysWhetherTheMailIsKnown()
        {
            Start();
            // Builds the command sequence for one attempt: open the lost-password dialog, type the
            // address into it and confirm.
            string[] send(string mail) => new[] { "tap btnLostPassword", "type dialog " + mail, "dialog positive" };
            Run("tap recyclerList 3");
            Assert.Contains("snackbar: \"Una nuova password", Run(send("mario.rossi@example.it")));
            Assert.Contains("snackbar: \"E-mail sconosciuta\"", Run(send("nessuno@example.it")));
            Run("network off");
            Assert.Contains("snackbar: \"Nessuna connessione a Internet\"", Run(send("mario.rossi@example.it")));
        }

        [Fact]
        public void AccountTilesOpenBenefitsAndMyCard()
        {
            Login();
            Assert.Contains("activity: BenefitActivity", Run("tap recyclerList 0"));
            // "menu home" brings the main screen back before the second tile is tapped.
            Assert.Contains("activity: MyCardActivity", Run("menu home", "tap recyclerList 1"));
        }

        [Fact]
        public void BenefitsShowTheFirstCardsBalances()
        {
            Login();
            string screen = Run("tap recyclerList 0");
            Assert.Contains("iconLogo (ImageView) image=drawable/carte_58", screen);
            // Six items, one for each balance that the sample card carries; every line pairs a
            // picto and a name with a label and amount suited to that balance type.
            Assert.Contains("6 items", screen);
            Assert.Contains("picto=svg/icomoon_identite name=\"CampingTravelClub\" balance=\"Saldo: 25.5 €\"", screen);
            Assert.Contains("picto=svg/icomoon_fidelity name=\"Camping Baia Verde\" balance=\"Punti: 120\"", screen);
            Assert.Contains("picto=svg/icomoon_trade name=\"Camping Dolomiti Sole\" balance=\"Saldo negozio: 15 €\"", screen);
            Assert.Contains("balance=\"Buoni: 3\"", screen);
            Assert.Contains("picto=svg/icomoon_orders name=\"CampingTravelClub\" balance=\"Diritti: 2\"", screen);
            Assert.Contains("picto=svg/icomoon_jeux name=\"CampingTravelClub\" balance=\"Partecipazioni ai giochi: 3\"", screen);
        }

        [Fact]
        public void BenefitsWithoutBalancesOrBackEnd()
        {
            // Restarts the back end with the balance list of the first holder's first card
            // emptied, so the benefits screen has nothing to show.
            StartServer(data => data["porteurs"][0]["cartes"][0]["soldes"] = new JsonArray());
            Login();
            Assert.Contains("dialog: \"Nessun dato\"", Run("tap recyclerList 0"));
            // Once the back end is stopped, reopening the tile gives a loading error, and
            // dismissing it goes back to MainActivity instead of leaving an empty screen.
            StopServer();
            string screen = Run("dialog positive", "menu home", "tap recyclerList 0");
            Assert.Contains("dialog: \"Errore di caricamento\"", screen);
            Assert.Contains("activity: MainActivity", Run("dialog positive"));
            Assert.Contains("dialog: \"Nessuna rete\"", Run("network off", "tap recyclerList 0"));
            Assert.Contains("activity: MainActivity", Run("dialog positive"));
        }

        [Fact]
        public void MyIdShowsTheCardsQrCodeAndNumber()
        {
            Login();
            string screen = Run("tap recyclerList 1");
            Assert.Contains("txtNumCard (TextView) \"N° 6006 4912 3456 7890\"", screen);
            // Fetches the foreground activity through a non-public static Top property of the
            // ActivityThread type, found by reflection, so that the bitmap of barcodeView can be
            // read directly.
            var top = (Android.App.Activity)typeof(Android.App.Activity).Assembly.GetType("Android.App.ActivityThread")
                .GetProperty("Top", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var qr = top.FindViewById<ImageView>(Pelnerex.Resource.Id.barcodeView).Bitmap;
            // Decodes the pixels as BGRA32 with ZXing. The QR code must carry the card number
            // without the spaces used in the text shown above it.
            var source = new ZXing.RGBLuminanceSource(qr.Pixels, qr.Width, qr.Height, ZXing.RGBLuminanceSource.BitmapFormat.BGRA32);
            Assert.Equal("6006491234567890", new ZXing.BarcodeReaderGeneric().Decode(source).Text);
        }

        [Fact]
        public void MyInfoLoadsTheHolderAndSendsTheUpdate()
        {
            Login();
            string screen = Run("tap recyclerList 1", "tap tabs 1");
            // Every value shown in the form must come from the holder details loaded from the back
            // end, with the birthday shown as dd/mm/yyyy.
            foreach (string s in new[] { "btnMister (RadioButton) [x]", "\"Mario\"", "\"Rossi\"", "\"12/04/1980\"", "\"Via Roma 10\"", "\"Scala B\"",
                "\"00184\"", "\"Roma\"", "\"mario.rossi@example.it\"", "\"+39 06 1234567\"", "\"+39 347 7654321\"" })
                Assert.Contains(s, screen);
            // Tapping the birthday field opens the picker on the stored date.
            Assert.Contains("(date 12/04/1980)", Run("tap inputBirthday"));
            screen = Run("date 03/05/1985", "check btnMadam", "type inputFirstName Maria", "type inputCity Milano", "tap btnUpdate");
            Assert.Contains("I tuoi dati sono stati aggiornati.", screen);
            screen = Run("dialog positive", "menu home", "tap recyclerList 1", "tap tabs 1");
            foreach (string s in new[] { "btnMadam (RadioButton) [x]", "\"Maria\"", "\"03/05/1985\"", "\"Milano\"" })
                Assert.Contains(s, screen);
        }

        [Fact]
        public void MyInfoChecksEachField()
        {
            Login();
            // Each entry breaks one rule: a blank first name, an incomplete e-mail, passwords that
            // differ, a 51-character city against the 50-character limit, and the 31st of
            // February.
            string screen = Run("tap recyclerList 1", "tap tabs 1", "type inputFirstName  ", "type inputMail mario@", "type inputNewPassword abc",
                "type inputConfPassword abd", "type inputCity " + new string('x', 51), "type inputBirthday 31/02/1980", "tap btnUpdate");
            Assert.Contains("error=\"Inserisci il nome\"", screen);
            Assert.Contains("error=\"E-mail non valida\"", screen);
            Assert.Contains("error=\"Le password non coincidono\"", screen);
            Assert.Contains("error=\"Massimo 50 caratteri\"", screen);
            Assert.Contains("error=\"Data non valida (gg/mm/aaaa)\"", screen);
            // Besides the per-field errors, one summary dialog blocks the update.
            Assert.Contains("dialog: \"Dati non validi\"", screen);
            // A birthday that is not a date: the picker opens on today
            screen = Run("dialog positive", "type inputBirthday 1980", "tap inputBirthday");
            // The quoted slashes keep the separator as "/" whatever the date separator of the
            // current culture is.
            Assert.Contains("(date " + System.DateTime.Today.ToString("dd'/'MM'/'yyyy") + ")", screen);
        }
    }
}
