/*
 * Shows a login form for a user account. It checks that the e-mail and password fields are filled,
 * runs a two-step remote sign-in on a background AsyncTask and, on success, saves the entered
 * settings and replaces itself with AccountFragment. OnCreate must run first, because it loads the
 * shared DBSqlite instance, the Parametres record and the input method manager that the later
 * methods use. OnResume skips the form whenever the database already reports a web-service
 * connection. A lost-password dialog sends a typed address through the database layer and reports
 * the outcome in an indefinite Snackbar, which OnPause dismisses.
 */
using System;
using System.Threading.Tasks;

using AppsCydeLia.Db;
using AppsCydeLia.Models;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Views.InputMethods;
using Android.Support.V4.App;
using Android.Support.Design.Widget;
using Android.Graphics;
using Android.Net;
using Android.App;

namespace Pelnerex.Fragments
{
    public class LoginFragment : Android.Support.V4.App.Fragment
    {
        public EditText inputLogin;
        public EditText inputPassword;
        /// <summary>
        /// userInput and textInputLayout are created anew each time the lost-password dialog opens,
        /// so they always belong to the most recent dialog.
        /// </summary>
        public EditText userInput;
        Android.Support.Design.Widget.TextInputLayout inputLayoutLogin;
        Android.Support.Design.Widget.TextInputLayout inputLayoutPassword;
        Android.Support.Design.Widget.TextInputLayout textInputLayout;
        CheckBox remember;
        Button btnLogin;
        Button btnRegistration;
        Button btnLostPassword;
        DBSqlite db;
        Parametres parameters;
        /// <summary>
        /// Holds the Snackbar currently shown, so OnPause can dismiss it and each bar's action can
        /// close that same bar.
        /// </summary>
        Android.Support.Design.Widget.Snackbar snack;
        private View rootView;
        LinearLayout layout;
        InputMethodManager imm;

        public LoginFragment() : base()
        {
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            db = DBSqlite.GetInstance();
            // The Parametres record at index 0 is read once here; the login task later writes the
            // typed values into this same object before Connection saves it.
            parameters = db.GetParametres(0).parametres;
            imm = Activity.GetSystemService(Context.InputMethodService) as InputMethodManager;
        }

        /// <summary>
        /// Shows AccountFragment in content_frame. When the back stack has entries, the top one is
        /// popped immediately and this replacement is pushed in its place, so the depth stays the
        /// same; with an empty stack the replacement is not recorded, so Back does not return to
        /// the login form.
        /// </summary>
        private void SwitchFragment()
        {
            var trans = Activity.SupportFragmentManager.BeginTransaction();
            trans.Replace(Pelnerex.Resource.Id.content_frame, new AccountFragment());
            if (Activity.SupportFragmentManager.BackStackEntryCount > 0)
            {
                Activity.SupportFragmentManager.PopBackStackImmediate();
                trans.AddToBackStack(null);
            }
            trans.Commit();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var v = inflater.Inflate(Pelnerex.Resource.Layout.LoginPage, container, false);
            rootView = v;

            layout = v.FindViewById<LinearLayout>(Pelnerex.Resource.Id.LoginPage_LinearLayout);
            // Focusing the container keeps both EditText fields from taking focus, and so from
            // raising the keyboard, when the page opens.
            layout.RequestFocus();

            inputLayoutLogin = v.FindViewById<Android.Support.Design.Widget.TextInputLayout>(Pelnerex.Resource.Id.fieldLogin);
            inputLayoutLogin.ErrorEnabled = false;
            inputLayoutLogin.Error = null;
            inputLogin = v.FindViewById<EditText>(Pelnerex.Resource.Id.fieldLogin_edittext);
            inputLogin.Text = string.Empty;
            // Hints and labels come from the I18N string table, so every visible text follows the
            // current language.
            inputLayoutLogin.Hint = I18NPortable.I18N.Current["MyAccount.Mail"];

            inputLayoutPassword = v.FindViewById<Android.Support.Design.Widget.TextInputLayout>(Pelnerex.Resource.Id.fieldPassword);
            inputLayoutPassword.ErrorEnabled = false;
            inputLayoutPassword.Error = null;
            inputPassword = v.FindViewById<EditText>(Pelnerex.Resource.Id.fieldPassword_edittext);
            inputPassword.Text = string.Empty;
            inputLayoutPassword.Hint = I18NPortable.I18N.Current["MyAccount.Password"];

            remember = v.FindViewById<CheckBox>(Pelnerex.Resource.Id.CBRemember);
            remember.Text = I18NPortable.I18N.Current["MyAccount.Remember"];

            TextView txtOr = v.FindViewById<TextView>(Pelnerex.Resource.Id.TVAutre);
            txtOr.Text = I18NPortable.I18N.Current["MyAccount.Or"];
            txtOr.Visibility = ViewStates.Gone;

            btnLogin = v.FindViewById<Button>(Pelnerex.Resource.Id.btnLogin);
            btnLogin.Text = I18NPortable.I18N.Current["MyAccount.LoginButton"];
            btnRegistration = v.FindViewById<Button>(Pelnerex.Resource.Id.btnRegistration);
            btnRegistration.Visibility = ViewStates.Gone;
            btnLostPassword = v.FindViewById<Button>(Pelnerex.Resource.Id.btnLostPassword);
            btnLostPassword.Text = I18NPortable.I18N.Current["MyAccount.LostPassword"];

            // Both field errors are cleared and focus is moved off the fields before the dialog
            // opens, so no stale validation message remains behind it.
            btnLostPassword.Click += (sender, e) =>
            {
                inputLayoutLogin.ErrorEnabled = false;
                inputLayoutPassword.ErrorEnabled = false;

                inputLayoutLogin.Error = null;
                inputLayoutPassword.Error = null;

                layout.RequestFocus();

                AlertDialog.Builder builder;
                builder = new AlertDialog.Builder(this.Activity, Resource.Style.AppCompatAlertDialogStyle);
                builder.SetTitle(I18NPortable.I18N.Current["LostPassword.Title"]);
                builder.SetIcon(Resource.Drawable.ModalPicto);
                builder.SetMessage(I18NPortable.I18N.Current["LostPassword.Text"]);

                // The dialog body is a TextInputLayout wrapping one e-mail EditText; the padding
                // leaves no gap at the bottom.
                textInputLayout = new Android.Support.Design.Widget.TextInputLayout(this.Activity);
                textInputLayout.SetPadding(10, 10, 10, 0);
                userInput = new EditText(this.Activity);
                userInput.InputType = InputTypes.ClassText | InputTypes.TextVariationEmailAddress;
                userInput.SetTextColor(Android.Graphics.Color.Black);
                userInput.Hint = I18NPortable.I18N.Current["LostPassword.Mail"];
                textInputLayout.AddView(userInput);

                builder.SetView(textInputLayout);

                builder.SetPositiveButton(I18NPortable.I18N.Current["LostPassword.Send"], (s, ev) =>
                {
                    // An empty address sends nothing and shows no message; the dialog still
                    // closes, as an AlertDialog button does by default.
                    if (!string.IsNullOrEmpty(userInput.Text))
                    {
                        bool result = false;
                        ConnectivityManager cm = Activity.GetSystemService(Context.ConnectivityService) as ConnectivityManager;
                        NetworkInfo activeNetwork = cm.ActiveNetworkInfo;
                        // An absent active network counts as offline, the same test that
                        // TestConnection uses.
                        bool isConnected = activeNetwork != null && activeNetwork.IsConnected;
                        if (isConnected)
                        {
                            // result is a captured local that the async lambda fills. The
                            // continuation reads it only after the task has ended. If RC_MdpPerdu
                            // throws, the task faults, result stays false and the user sees the
                            // invalid-mail message.
                            Func<Task> requestNewPassword = async () =>
                            {
                                // The domain key comes from Globals.listProfils at the profile
                                // index stored in the current Parametres record.
                                result = await db.RC_MdpPerdu(Pelnerex.Models.Globals.listProfils[db.GetParametres(0).parametres.idProfil.Value].domainKey, userInput.Text);
                            };
                            // The scheduler is taken from the click handler, which runs on the UI
                            // thread, so the continuation that builds the Snackbar also runs
                            // there.
                            requestNewPassword().ContinueWith(t =>
                            {
                                string str;
                                string action = string.Empty;
                                if (result)
                                {
                                    str = I18NPortable.I18N.Current["MyAccount.NewPasswordSnakeText"];
                                    action = I18NPortable.I18N.Current["MyAccount.NewPasswordSnakeButton"];
                                }
                                else
                                {
                                    str = I18NPortable.I18N.Current["MyAccount.InvalidMailSnakeText"];
                                    action = I18NPortable.I18N.Current["MyAccount.InvalidMailSnakeButton"];
                                }
                                snack = Snackbar.Make(rootView, str, Snackbar.LengthIndefinite);
                                snack.SetAction(action, (view) =>
                                {
                                    snack.Dismiss();
                                });
                                snack.Show();
                            }, TaskScheduler.FromCurrentSynchronizationContext());
                        }
                        else
                        {
                            // Offline, no request is made and only the no-network Snackbar
                            // appears; its action dismisses it and clears the field.
                            snack = Snackbar.Make(rootView, I18NPortable.I18N.Current["MyAccount.NoNetworkSnakeText"], Snackbar.LengthIndefinite);
                            snack.SetAction(I18NPortable.I18N.Current["MyAccount.NoNetworkSnakeButton"], (view) =>
                            {
                                snack.Dismiss();
                                snack = null;
                            });
                            snack.Show();
                        }
                        // The keyboard is hidden as soon as the request starts, before any reply
                        // arrives.
                        HideKeyboard();
                    }
                });

                builder.SetNegativeButton(I18NPortable.I18N.Current["LostPassword.Cancel"], (s, ev) =>
                {
                    HideKeyboard();
                });

                builder.Show();
            };

            btnLogin.Click += (sender, e) =>
            {
                // submitForm validates the form and, if both fields pass, starts the sign-in task.
                submitForm();
            };

            inputPassword.EditorAction += (object sender, TextView.EditorActionEventArgs e) =>
            {
                // Only the Done action of the password keyboard is handled, and it hides the
                // keyboard without submitting.
                if (e.ActionId.Equals(ImeAction.Done))
                {
                    HideKeyboard();
                }
            };

            return rootView;
        }

        private void HideKeyboard()
        {
            // Each field may own the window token in use, so the keyboard is hidden for both
            // before focus goes back to the container.
            imm.HideSoftInputFromWindow(inputLogin.WindowToken, HideSoftInputFlags.None);
            imm.HideSoftInputFromWindow(inputPassword.WindowToken, HideSoftInputFlags.None);
            layout.RequestFocus();
        }

        public override void OnPause()
        {
            // A Snackbar of indefinite length would otherwise stay up after the fragment is
            // paused.
            base.OnPause();

            if (snack != null)
            {
                snack.Dismiss();
                snack = null;
            }
        }

        public override void OnResume()
        {
            base.OnResume();

            // An existing web-service connection sends the user straight to AccountFragment.
            // Otherwise the keyboard is hidden and every field error is cleared, so returning to
            // the page shows a clean form.
            if (db.WsIsConnected())
            {
                SwitchFragment();
            }
            else
            {
                imm.HideSoftInputFromWindow(inputLogin.WindowToken, HideSoftInputFlags.None);
                inputLayoutLogin.ErrorEnabled = false;
                inputLayoutLogin.Error = null;
                inputLayoutLogin.RefreshDrawableState();

                imm.HideSoftInputFromWindow(inputPassword.WindowToken, HideSoftInputFlags.None);
                inputLayoutPassword.ErrorEnabled = false;
                inputLayoutPassword.Error = null;
                inputLayoutPassword.RefreshDrawableState();
            }
        }

        /// <summary>
        /// Returns true only when an active network exists and reports itself connected; with no
        /// active network it returns false.
        /// </summary>
        private bool TestConnection()
        {
            ConnectivityManager cm =
                Activity.GetSystemService(Context.ConnectivityService) as ConnectivityManager;

            NetworkInfo activeNetwork = cm.ActiveNetworkInfo;

            bool isConnected = activeNetwork != null && activeNetwork.IsConnected;

            return isConnected;
        }
        private void submitForm()
        {

            // The non-short-circuit & runs both validators even when the login fails, so both
            // fields can show their errors at once.
            if (!(ValidateLogin() & ValidatePassword()))
            {
                return;
            }

            HideKeyboard();

            // The task captures this fragment and reads its fields and database through that
            // reference.
            new AsyncHttpTask(this).Execute();
        }

        /// <summary>
        /// Runs the sign-in off the UI thread. A non-cancellable spinner is shown first, Connection
        /// runs in the background, and the UI thread then either switches to AccountFragment or
        /// shows an alert.
        /// </summary>
        private class AsyncHttpTask : AsyncTask
        {

            private LoginFragment frag;
            ProgressDialog progressDialog;

            public AsyncHttpTask(LoginFragment frag)
            {
                this.frag = frag;
                // The dialog is built in the constructor, which runs on the UI thread from
                // submitForm, so OnPreExecute only configures and shows it.
                progressDialog = new Android.App.ProgressDialog(frag.Activity, Resource.Style.AppCompatAlertDialogStyle);
            }

            protected override void OnPreExecute()
            {
                base.OnPreExecute();
                progressDialog.Indeterminate = true;
                progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
                progressDialog.SetMessage(I18NPortable.I18N.Current["MyAccount.Connection"]);
                progressDialog.SetCancelable(false);
                progressDialog.Show();
            }

            protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
            {
                // The remember flag, login and password are copied into the shared Parametres
                // object; Connection saves it only if sign-in succeeds.
                frag.parameters.bAutoConnect = frag.remember.Checked;
                frag.parameters.login = frag.inputLogin.Text.ToString();
                frag.parameters.passw = frag.inputPassword.Text.ToString();
                frag.parameters.SetDateDerniereConnexion(null);
                // The bool from Connection is returned as a Java object, and OnPostExecute casts
                // it back.
                return frag.Connection(frag.parameters);
            }

            protected override void OnPostExecute(Java.Lang.Object result)
            {
                base.OnPostExecute(result);
                progressDialog.Dismiss();

                string titre, message;
                string button = string.Empty;

                if ((bool)result)
                {
                    // The fields are emptied on success so the credentials do not stay on screen.
                    frag.inputLogin.Text = "";
                    frag.inputPassword.Text = "";
                    frag.SwitchFragment();
                }
                else
                {
                    // After a failure, a working network means the server refused the credentials;
                    // otherwise the failure is reported as missing network.
                    if (frag.TestConnection())
                    {
                        titre = I18NPortable.I18N.Current["MyAccount.InvalidConnectionTitle"];
                        message = I18NPortable.I18N.Current["MyAccount.InvalidConnectionText"];
                        button = I18NPortable.I18N.Current["MyAccount.InvalidConnectionButton"];
                    }
                    else
                    {
                        titre = I18NPortable.I18N.Current["MyAccount.NoNetworkTitle"];
                        message = I18NPortable.I18N.Current["MyAccount.NoNetworkText"];
                        button = I18NPortable.I18N.Current["MyAccount.NoNetworkButton"];
                    }
                    frag.ShowAlert(titre, message, button);
                }
            }
        }

        /// <summary>
        /// Signs in in two steps: RC_ConnexionAuth must succeed before RC_Connexion is tried with
        /// the login, password and the profile's domain key. Waiting on Result blocks the calling
        /// thread, which here is the AsyncTask worker. If the first step fails, the second is never
        /// called and nothing is saved.
        /// </summary>
        private bool Connection(Parametres parameters)
        {
            bool result = db.RC_ConnexionAuth().Result;
            if (result)
            {
                result = db.RC_Connexion(parameters.login, parameters.passw, Pelnerex.Models.Globals.listProfils[db.GetParametres(0).parametres.idProfil.Value].domainKey).Result;
            }

            if (result)
            {
                // Parametres are saved and RC_UpdateDevice is called only after both steps
                // succeed.
                db.SetParametres(parameters);
                db.RC_UpdateDevice();
            }
            return result;
        }
        private bool ValidateLogin()
        {
            // The text is trimmed first, so a login of only spaces counts as empty.
            if (string.IsNullOrEmpty(inputLogin.Text.ToString().Trim()))
            {
                inputLayoutLogin.Error = I18NPortable.I18N.Current["Error.LoginEmpty"];
                inputLogin.RequestFocus();
                // Focus and the keyboard go to the login field, since it comes first on the form.
                imm.ShowSoftInput(inputLogin, ShowFlags.Implicit);
                return false;
            }
            else
            {
                inputLayoutLogin.ErrorEnabled = false;
                inputLayoutLogin.Error = null;
                inputLayoutLogin.RefreshDrawableState();
            }

            return true;
        }
        private bool ValidatePassword()
        {
            // Password errors set the message and turn off hint animation whether or not the login
            // is filled.
            if (string.IsNullOrEmpty(inputPassword.Text.ToString().Trim()))
            {
                inputLayoutPassword.Error = I18NPortable.I18N.Current["Error.PasswordEmpty"];
                if (string.IsNullOrEmpty(inputLogin.Text.ToString().Trim()))
                {
                    inputLayoutPassword.HintAnimationEnabled = false;
                }
                else
                {
                    inputLayoutPassword.HintAnimationEnabled = false;
                    // Focus moves to the password field only when the login layout is not in an
                    // error state; otherwise the focus ValidateLogin gave the login field stays.
                    if (!inputLayoutLogin.ErrorEnabled)
                    {
                        inputPassword.RequestFocus();
                        imm.ShowSoftInput(inputPassword, ShowFlags.Implicit);
                    }
                }
                return false;
            }
            else
            {
                inputLayoutPassword.ErrorEnabled = false;
                inputLayoutPassword.Error = null;
                inputLayoutPassword.RefreshDrawableState();
            }

            return true;
        }

        private void ShowAlert(string title, string message, string button)
        {
            AlertDialog.Builder builder;
            builder = new AlertDialog.Builder(this.Activity, Resource.Style.AppCompatAlertDialogStyle);
            builder.SetTitle(title);
            builder.SetMessage(message);
            // The button has an empty handler, so it only closes the dialog.
            builder.SetPositiveButton(button, (s, v) =>
            {

            });
            builder.Show();
        }
    }
}
