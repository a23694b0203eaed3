using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Android.Widget;
using AppsCydeLia.Db;
using AppsCydeLia.ModelsWebservices;
using Android.Graphics;
using System.ComponentModel.DataAnnotations;

namespace Pelnerex.Fragments
{
    /// <summary>
    /// Form for the holder's personal data. It is loaded from the database in the background,
    /// checked field by field, and then sent through RC_SetInformationsPorteur. First and last name
    /// (80 chars), address 1 (100), zip (20), city (50) and mail (60, valid format) are required.
    /// Address 2 and 3 (100), phone and mobile (32), birthday and password are optional.
    /// </summary>
    public class InformationsFragment : Android.Support.V4.App.Fragment
    {
        #region Instances
        private EditText inputFirstName;
        private EditText inputLastName;
        private EditText inputAddress1;
        private EditText inputAddress2;
        private EditText inputAddress3;
        private EditText inputZip;
        private EditText inputCity;
        private EditText inputPhone;
        private EditText inputMail;
        private EditText inputMobile;
        private EditText inputBirthday;
        private EditText inputNewPassword;
        private EditText inputConfPassword;
        private TextInputLayout inputLayoutFirstName;
        private TextInputLayout inputLayoutLastName;
        private TextInputLayout inputLayoutAddress1;
        private TextInputLayout inputLayoutAddress2;
        private TextInputLayout inputLayoutAddress3;
        private TextInputLayout inputLayoutZip;
        private TextInputLayout inputLayoutCity;
        private TextInputLayout inputLayoutPhone;
        private TextInputLayout inputLayoutMail;
        private TextInputLayout inputLayoutMobile;
        private TextInputLayout inputLayoutBirthday;
        private TextInputLayout inputLayoutNewPassword;
        private TextInputLayout inputLayoutConfPassword;
        private Button btnUpdate;
        private DBSqlite db;
        /// <summary>
        /// infos holds the data as last loaded or as last accepted by the server. newInfos is the
        /// pending update, built on the worker thread just before sending.
        /// </summary>
        private InformationsPorteur infos;
        private InformationsPorteur newInfos;
        private RadioButton rbtnMadam;
        private RadioButton rbtnMister;
        /// <summary>
        /// Parsed birthday. The default DateTime (year 1) means no birthday is known.
        /// </summary>
        private DateTime birthday;
        /// <summary>
        /// Last webservice answer. AsyncHttpTask.OnPostExecute reads its message and title.
        /// </summary>
        private ResultatAvecInfos result;
        private LinearLayout layout;
        private InputMethodManager imm;
        #endregion

        #region Life Cycle
        public InformationsFragment()
        {
            //Required public constructor
        }

        public static InformationsFragment newInstance()
        {
            var fragment = new InformationsFragment();
            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Obtained once here and used by HideKeyboard and every validator to show the keyboard
            // on a faulty field.
            imm = (InputMethodManager)this.Activity.GetSystemService(Context.InputMethodService);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            //Start Rendering
            View view = inflater.Inflate(Resource.Layout.InformationsLayout, container, false);

            //Instanciate the main layout and set the focus on it
            layout = view.FindViewById<LinearLayout>(Resource.Id.informationsLayout);
            // Focus goes to the layout so that no text field takes it and opens the keyboard when
            // the form appears.
            layout.RequestFocus();

            //Login labels
            view.FindViewById<TextView>(Resource.Id.loginTitle).Text = I18NPortable.I18N.Current["MyInfo.LoginInfo"];
            view.FindViewById<TextView>(Resource.Id.personalInfoTitle).Text = I18NPortable.I18N.Current["MyInfo.PersonalInfo"];

            //New password field
            inputLayoutNewPassword = view.FindViewById<TextInputLayout>(Resource.Id.inputLayoutNewPassword);
            inputLayoutNewPassword.Hint = I18NPortable.I18N.Current["MyInfo.NewPassword"];
            inputNewPassword = view.FindViewById<EditText>(Resource.Id.inputNewPassword);

            //Conf password field
            inputLayoutConfPassword = view.FindViewById<TextInputLayout>(Resource.Id.inputLayoutConfPassword);
            inputConfPassword = view.FindViewById<EditText>(Resource.Id.inputConfPassword);
            inputLayoutConfPassword.Hint = I18NPortable.I18N.Current["MyInfo.ConfPassword"];

            //Miss button
            rbtnMadam = view.FindViewById<RadioButton>(Resource.Id.btnMadam);
            rbtnMadam.Text = I18NPortable.I18N.Current["MyInfo.Miss"];

            //Mister button
            rbtnMister = view.FindViewById<RadioButton>(Resource.Id.btnMister);
            rbtnMister.Text = I18NPortable.I18N.Current["MyInfo.Mister"];

            //First Name field
            inputLayoutFirstName = view.FindViewById<TextInputLayout>(Resource.Id.inputLayoutFirstName);
            inputLayoutFirstName.Hint = I18NPortable.I18N.Current["MyInfo.FirstName"];
            inputFirstName = view.FindViewById<EditText>(Resource.Id.inputFirstName);

            //Last Name field
            inputLayoutLastName = view.FindViewById<TextInputLayout>(Resource.Id.inputLayoutLastName);
            inputLastName = view.FindViewById<EditText>(Resource.Id.inputLastName);
            inputLayoutLastName.Hint = I18NPortable.I18N.Current["MyInfo.LastName"];

            //Birthday field
            inputLayoutBirthday = view.FindViewById<TextInputLayout>(Resource.Id.inputLayoutBirthday);
            inputBirthday = view.FindViewById<EditText>(Resource.Id.inputBirthday);
            inputLayoutBirthday.Hint = I18NPortable.I18N.Current["MyInfo.Birthday"];

            //When the user press Next button in keyboard on Lastname field
            //we set the focus on Birthday field
            //and open the DatePickerDialog
            inputLastName.EditorAction += delegate (object sender, TextView.EditorActionEventArgs e)
            {
                // Next on the last name skips ahead to the birthday picker instead of moving to
                // another text field.
                if (e.ActionId.Equals(ImeAction.Next))
                    ShowDateFragment();
            };

            //When the user click on Birthday field or DatePickerDialog button in keyboard
            //we open the DatePickerDialog
            inputBirthday.Click += delegate
            {
                ShowDateFragment();
            };

            //Address 1 field
            inputLayoutAddress1 = view.FindViewById<TextInputLayout>(Resource.Id.inputLayoutAddress1);
            inputAddress1 = view.FindViewById<EditText>(Resource.Id.inputAddress1);
            inputLayoutAddress1.Hint = I18NPortable.I18N.Current["MyInfo.Address1"];

            //Address 2 field
            inputLayoutAddress2 = view.FindViewById<TextInputLayout>(Resource.Id.inputLayoutAddress2);
            inputAddress2 = view.FindViewById<EditText>(Resource.Id.inputAddress2);
            inputLayoutAddress2.Hint = I18NPortable.I18N.Current["MyInfo.Address2"];

            //Address 3 field
            inputLayoutAddress3 = view.FindViewById<TextInputLayout>(Resource.Id.inputLayoutAddress3);
            inputAddress3 = view.FindViewById<EditText>(Resource.Id.inputAddress3);
            inputLayoutAddress3.Hint = I18NPortable.I18N.Current["MyInfo.Address3"];

            //Zip field
            inputLayoutZip = view.FindViewById<TextInputLayout>(Resource.Id.inputLayoutZip);
            inputZip = view.FindViewById<EditText>(Resource.Id.inputZip);
            inputLayoutZip.Hint = I18NPortable.I18N.Current["MyInfo.Zip"];

            //City field
            inputLayoutCity = view.FindViewById<TextInputLayout>(Resource.Id.inputLayoutCity);
            inputCity = view.FindViewById<EditText>(Resource.Id.inputCity);
            inputLayoutCity.Hint = I18NPortable.I18N.Current["MyInfo.City"];

            //Mail field
            inputLayoutMail = view.FindViewById<TextInputLayout>(Resource.Id.inputLayoutMail);
            inputMail = view.FindViewById<EditText>(Resource.Id.inputMail);
            inputLayoutMail.Hint = I18NPortable.I18N.Current["MyInfo.Mail"];

            //Phone field
            inputLayoutPhone = view.FindViewById<TextInputLayout>(Resource.Id.inputLayoutPhone);
            inputPhone = view.FindViewById<EditText>(Resource.Id.inputPhone);
            inputLayoutPhone.Hint = I18NPortable.I18N.Current["MyInfo.Phone"];

            //Mobile field
            inputLayoutMobile = view.FindViewById<TextInputLayout>(Resource.Id.inputLayoutMobile);
            inputMobile = view.FindViewById<EditText>(Resource.Id.inputMobile);
            inputLayoutMobile.Hint = I18NPortable.I18N.Current["MyInfo.Mobile"];

            //When the user press Done button in keyboard on Mobile field
            //we close the keyboard
            inputMobile.EditorAction += delegate (object sender, TextView.EditorActionEventArgs e)
            {
                if (e.ActionId.Equals(ImeAction.Done))
                    HideKeyboard();
            };

            //Update button
            btnUpdate = view.FindViewById<Button>(Resource.Id.btnUpdate);
            btnUpdate.Text = I18NPortable.I18N.Current["MyInfo.Button"];
            btnUpdate.Click += delegate (object sender, EventArgs e)
            {
                //After the verification, if there's a mistake in one of the TextInput
                //we pass the focus on it and show an alert
                //else we Send data to the webservice
                submitForm();
            };

            //Load all data from DB
            //done in an AsyncTask to avoid that the layout stay blank while loading
            new LoadingTask(this).Execute();

            return view;
        }
        #endregion

        /// <summary>
        /// Load personnal informations from the DB
        /// </summary>
        /// <returns>True if the DB is fine</returns>
        private bool LoadInfos()
        {
            db = DBSqlite.GetInstance();
            infos = db.RC_GetInformationsPorteur().Result;

            return infos != null;
        }

        /// <summary>
        /// Test the connection
        /// </summary>
        /// <returns>True if the device is connected</returns>
        private bool TestConnection()
        {
            NetworkInfo activeConnection = ((ConnectivityManager)Activity.GetSystemService(Context.ConnectivityService)).ActiveNetworkInfo;

            return (activeConnection != null) && activeConnection.IsConnected;
        }

        /// <summary>
        /// Hide the Keyboard and put the focus on the main layout
        /// </summary>
        private void HideKeyboard()
        {
            // Called from several places without knowing which field holds the focus, so every
            // field is covered. The focus then moves to the layout so no field keeps it.
            imm.HideSoftInputFromWindow(inputNewPassword.WindowToken, HideSoftInputFlags.None);
            imm.HideSoftInputFromWindow(inputConfPassword.WindowToken, HideSoftInputFlags.None);
            imm.HideSoftInputFromWindow(inputFirstName.WindowToken, HideSoftInputFlags.None);
            imm.HideSoftInputFromWindow(inputLastName.WindowToken, HideSoftInputFlags.None);
            imm.HideSoftInputFromWindow(inputBirthday.WindowToken, HideSoftInputFlags.None);
            imm.HideSoftInputFromWindow(inputAddress1.WindowToken, HideSoftInputFlags.None);
            imm.HideSoftInputFromWindow(inputAddress2.WindowToken, HideSoftInputFlags.None);
            imm.HideSoftInputFromWindow(inputAddress3.WindowToken, HideSoftInputFlags.None);
            imm.HideSoftInputFromWindow(inputZip.WindowToken, HideSoftInputFlags.None);
            imm.HideSoftInputFromWindow(inputCity.WindowToken, HideSoftInputFlags.None);
            imm.HideSoftInputFromWindow(inputMail.WindowToken, HideSoftInputFlags.None);
            imm.HideSoftInputFromWindow(inputPhone.WindowToken, HideSoftInputFlags.None);
            imm.HideSoftInputFromWindow(inputMobile.WindowToken, HideSoftInputFlags.None);

            layout.RequestFocus();
        }

        /// <summary>
        /// Instanciate DatePickerDialog and set the date for the Birthday field
        /// </summary>
        private void ShowDateFragment()
        {
            HideKeyboard();
            //We send the current birthday field if it's not blank (the current date if it isn't a date)
            //else we send the birthday from the DB if there is one
            //else we send the current date
            DateTime date = new DateTime();
            // The text is read by position as dd/MM/yyyy: "25/12/1980" gives day 25 (chars 0-1),
            // month 12 (chars 3-4) and year 1980 (chars 6-9). Text that is too short, not numeric,
            // or an impossible date throws, and the picker then opens on today.
            if(!string.IsNullOrWhiteSpace(inputBirthday.Text))
            {
                try
                {
                    int day = int.Parse(inputBirthday.Text.Substring(0, 2));
                    int month = int.Parse(inputBirthday.Text.Substring(3, 2));
                    int year = int.Parse(inputBirthday.Text.Substring(6, 4));

                    date = new DateTime(year, month, day);
                }
                catch (Exception)
                {
                    date = DateTime.Now;
                }
            } else if (birthday != null && !birthday.ToString("dd'/'MM'/'yyyy").Equals("01/01/0001"))
            {
                // Year 1, formatted as 01/01/0001, is the default DateTime and means no birthday
                // was loaded.
                date = birthday;
            } else
            {
                date = DateTime.Now;
            }
            

            //We create an Action to get the date the user selected
            DatePickerFragment.NewInstance(date, delegate (DateTime time)
            {
                // Written as dd/MM/yyyy so that ShowDateFragment and ValidateBirthday can read it
                // back by position.
                inputBirthday.Text = time.ToString("dd'/'MM'/'yyyy");
            }).Show(Activity.FragmentManager, DatePickerFragment.TAG);
        }

        /// <summary>
        /// Update infos in the webservice
        /// </summary>
        /// <returns>True if the webservice answer is fine</returns>
        private bool updateInformations()
        {
            // Blocks on the webservice call. It is called only from AsyncHttpTask.DoInBackground,
            // off the UI thread. The answer stays in result, where OnPostExecute reads its
            // message.
            result = db.RC_SetInformationsPorteur(newInfos).Result;
             
            return result.resultat;
        }

        /// <summary>
        /// Create and show an alert
        /// </summary>
        private void ShowAlert(string title, string message, string button)
        {
            //Instanciate an AlertDialog Builder
            Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(Activity, Resource.Style.MyAlertDialogStyle);

            //Set the title of the AlertDialog
            builder.SetTitle(title);
            //Set the message of the AlertDialog
            builder.SetMessage(message);
            //Set the text of the positive button and it's event (empty in this case)
            builder.SetPositiveButton(button, delegate (System.Object s, DialogClickEventArgs v)
            {
                //empty do nothing
            });

            //Show the alert
            builder.Show();
        }

        /// <summary>
        /// Create the alert who close the application when the user quit it
        /// Specially for the loader when we can't load data i the DB
        /// </summary>
        private void ShowAbortAlert(string title, string message, string button)
        {
            Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(Activity, Resource.Style.MyAlertDialogStyle);
            builder.SetTitle(title);
            builder.SetMessage(message);
            builder.SetPositiveButton(button, delegate (System.Object s, DialogClickEventArgs v)
            {
                //We close the application
                Activity.Finish();
            });
            builder.Show();
        }

        /// <summary>
        /// Check if there's a mistake in one of the TextInput, bring the focus to it, and show an alert
        /// </summary>
        private void submitForm()
        {
            //Check every TextInput and call ShowAlert() if there's an error in one of them (show an alert and open the keyboard)
            // in the same time we pass the focus on the TextInput with an error
            if (!(ValidateNewPassword()
                & ValidateFirstName()
                & ValidateLastName()
                & ValidateBirthday()
                & ValidateAddress1()
                & ValidateAddress2()
                & ValidateAddress3()
                & ValidateZip()
                & ValidateCity()
                & ValidateMail()
                & ValidatePhone()
                & ValidateMobile()))
            {
                // The validators above are joined with & rather than &&, so all of them run. Each
                // field then shows or clears its own error. The order matters: a validator takes
                // the focus only if no field before it in this list shows an error, so the first
                // faulty field ends up focused.
                ShowAlert(I18NPortable.I18N.Current["MyInfo.InvalidDataTitle"], I18NPortable.I18N.Current["MyInfo.InvalidDataText"], I18NPortable.I18N.Current["MyInfo.InvalidDataButton"]);
                //If there's an error we stop the method before submiting
                return;
            }
            //If there isn't error on a TextInputlayout, we hide keyboard and call the update task
            HideKeyboard();
            //Send the informations to the webservice
            new AsyncHttpTask(this).Execute();
        }

        /// <summary>
        /// Reset the error on a TextInputLayout
        /// </summary>
        public void ResetTextInputLayout(TextInputLayout til)
        {
            // Later validators test ErrorEnabled to decide who takes the focus, so the flag has to
            // be cleared as well as the text.
            til.ErrorEnabled = false;
            til.Error = null;
            til.RefreshDrawableState();
        }

        public override void OnResume()
        {
            // Errors from a previous pass are cleared when the fragment resumes, so the focus
            // order starts fresh.
            base.OnResume();

            //We reset error for every inputLayout
            ResetTextInputLayout(inputLayoutNewPassword);
            ResetTextInputLayout(inputLayoutConfPassword);
            ResetTextInputLayout(inputLayoutFirstName);
            ResetTextInputLayout(inputLayoutLastName);
            ResetTextInputLayout(inputLayoutBirthday);
            ResetTextInputLayout(inputLayoutAddress1);
            ResetTextInputLayout(inputLayoutAddress2);
            ResetTextInputLayout(inputLayoutAddress3);
            ResetTextInputLayout(inputLayoutZip);
            ResetTextInputLayout(inputLayoutCity);
            ResetTextInputLayout(inputLayoutMail);
            ResetTextInputLayout(inputLayoutPhone);
            ResetTextInputLayout(inputLayoutMobile);

            HideKeyboard();
        }

        #region Check TextInputLayout
        /// <summary>
        /// Check NewPassword field
        /// </summary>
        /// <returns>True if there's no error</returns>
        private bool ValidateNewPassword()
        {
            //If password or ConfPassword are not empty
            if (!string.IsNullOrEmpty(inputNewPassword.Text) || !string.IsNullOrEmpty(inputConfPassword.Text))
            {
                //NewPassword must be under 64 char
                if (inputNewPassword.Text.Length > 64)
                {
                    inputLayoutNewPassword.Error = I18NPortable.I18N.Current.Translate("Error.MaxLength", 64);
                    inputNewPassword.RequestFocus();
                    imm.ShowSoftInput(inputNewPassword, ShowFlags.Implicit);
                    return false;
                }


                //Password and ConfPassword must be identical
                else if (!inputNewPassword.Text.Equals(inputConfPassword.Text))
                {
                    inputLayoutConfPassword.Error = I18NPortable.I18N.Current["Error.PasswordNotIdentical"];
                    // The confirmation field takes the focus only if the new password field is not
                    // already in error.
                    if (!inputLayoutNewPassword.ErrorEnabled)
                    {
                        inputConfPassword.RequestFocus();
                        imm.ShowSoftInput(inputConfPassword, ShowFlags.Implicit);
                    }
                    return false;
                }
            }

            // Reached when both fields are empty or the pair is valid. Both layouts are cleared
            // because the mismatch error sits on the confirmation field. Two empty fields leave
            // the password out of the update: AsyncHttpTask sends null.
            ResetTextInputLayout(inputLayoutNewPassword);
            ResetTextInputLayout(inputLayoutConfPassword);

            return true;
        }

        /// <summary>
        /// Check FirstName field
        /// </summary>
        /// <returns>True if there's no error</returns>
        private bool ValidateFirstName()
        {
            // Text that is blank after trimming counts as empty, but the length limit applies to
            // the untrimmed text. For example, 78 letters plus 3 spaces fail the 80-char limit.
            bool error;
            string errorMessage;
            //FirstName must not be empty
            if (string.IsNullOrEmpty(inputFirstName.Text.ToString().Trim()))
            {
                error = true;
                errorMessage = I18NPortable.I18N.Current["Error.FirstNameEmpty"];
            }
            //FirstName must be under 80 char
            else if (inputFirstName.Text.Length > 80)
            {
                error = true;
                errorMessage = I18NPortable.I18N.Current.Translate("Error.MaxLength", 80);
            }
            //The TextInputLayout has no error
            else
            {
                error = false;
                errorMessage = string.Empty;
            }

            if (error)
            {
                inputLayoutFirstName.Error = errorMessage;
                // Takes the focus only when neither password field shows an error, following the
                // order in submitForm. The later validators extend this check with every field
                // before them.
                if (!inputLayoutNewPassword.ErrorEnabled && !inputLayoutConfPassword.ErrorEnabled)
                {
                    inputFirstName.RequestFocus();
                    imm.ShowSoftInput(inputFirstName, ShowFlags.Implicit);
                }
                return false;
            }

            ResetTextInputLayout(inputLayoutFirstName);

            return true;
        }

        /// <summary>
        /// Check LastName field
        /// </summary>
        /// <returns>True if there's no error</returns>
        private bool ValidateLastName()
        {
            bool error;
            string errorMessage;
            //LastName must not be empty
            if (string.IsNullOrEmpty(inputLastName.Text.ToString().Trim()))
            {
                error = true;
                errorMessage = I18NPortable.I18N.Current["Error.LastNameEmpty"];
            }
            //LastName must be under 80 char
            else if (inputLastName.Text.Length > 80)
            {
                error = true;
                errorMessage = I18NPortable.I18N.Current.Translate("Error.MaxLength", 80);
            }
            //The TextInputLayout has no error
            else
            {
                error = false;
                errorMessage = string.Empty;
            }

            if (error)
            {
                inputLayoutLastName.Error = errorMessage;
                if (!inputLayoutNewPassword.ErrorEnabled && !inputLayoutConfPassword.ErrorEnabled && !inputLayoutFirstName.ErrorEnabled)
                {
                    inputLastName.RequestFocus();
                    imm.ShowSoftInput(inputLastName, ShowFlags.Implicit);
                }
                return false;
            }

            ResetTextInputLayout(inputLayoutLastName);

            return true;
        }

        /// <summary>
        /// Check Birthday field
        /// </summary>
        /// <returns>True if there's no error</returns>
        private bool ValidateBirthday()
        {
            //If the birthday field isn't empty we check if the date is valid
            if (!string.IsNullOrEmpty(inputBirthday.Text.ToString().Trim()))
            {
                try
                {
                    // Same positional dd/MM/yyyy reading as in ShowDateFragment. Only a successful
                    // parse updates birthday, which is sent later as yyyy-MM-dd: "05/03/1990"
                    // becomes "1990-03-05".
                    int day = int.Parse(inputBirthday.Text.ToString().Substring(0, 2));
                    int month = int.Parse(inputBirthday.Text.ToString().Substring(3, 2));
                    int year = int.Parse(inputBirthday.Text.ToString().Substring(6, 4));

                    birthday = new DateTime(year, month, day);

                }
                catch (Exception e)
                {
                    inputLayoutBirthday.Error = I18NPortable.I18N.Current["Error.BirthdayFormat"];
                    if (!inputLayoutNewPassword.ErrorEnabled && !inputLayoutConfPassword.ErrorEnabled && !inputLayoutFirstName.ErrorEnabled && !inputLayoutLastName.ErrorEnabled)
                    {
                        inputBirthday.RequestFocus();
                        imm.ShowSoftInput(inputBirthday, ShowFlags.Implicit);
                    }
                    return false;
                }
            }

            // An empty birthday is allowed. birthday keeps its previous value, but AsyncHttpTask
            // then sends an empty date.
            ResetTextInputLayout(inputLayoutBirthday);

            return true;
        }

        /// <summary>
        /// Check Address1 field
        /// </summary>
        /// <returns>True if there's no error</returns>
        private bool ValidateAddress1()
        {
            bool error;
            string errorMessage;

            //Address1 must not be empty
            if (string.IsNullOrEmpty(inputAddress1.Text.ToString().Trim()))
            {
                error = true;
                errorMessage = I18NPortable.I18N.Current["Error.Address1Empty"];
            }
            //Address1 must be under 100 char
            else if (inputAddress1.Text.Length > 100)
            {
                error = true;
                errorMessage = I18NPortable.I18N.Current.Translate("Error.MaxLength", 100);
            }
            //The TextInputLayout has no error
            else
            {
                error = false;
                errorMessage = string.Empty;
            }

            if (error)
            {
                inputLayoutAddress1.Error = errorMessage;
                if (!inputLayoutNewPassword.ErrorEnabled && !inputLayoutConfPassword.ErrorEnabled && !inputLayoutFirstName.ErrorEnabled && !inputLayoutLastName.ErrorEnabled && !inputLayoutBirthday.ErrorEnabled)
                {
                    inputAddress1.RequestFocus();
                    imm.ShowSoftInput(inputAddress1, ShowFlags.Implicit);
                }
                return false;
            }

            ResetTextInputLayout(inputLayoutAddress1);

            return true;
        }

        /// <summary>
        /// Check Address2 field
        /// </summary>
        /// <returns>True if there's no error</returns>
        private bool ValidateAddress2()
        {
            // Optional field: blank text passes, and only the 100-char limit applies.
            if (!string.IsNullOrEmpty(inputAddress2.Text.ToString().Trim()))
            {
                if (inputAddress2.Text.Length > 100)
                {
                    inputLayoutAddress2.Error = I18NPortable.I18N.Current.Translate("Error.MaxLength", 100);
                    if (!inputLayoutNewPassword.ErrorEnabled && !inputLayoutConfPassword.ErrorEnabled && !inputLayoutFirstName.ErrorEnabled && !inputLayoutLastName.ErrorEnabled && !inputLayoutBirthday.ErrorEnabled && !inputLayoutAddress1.ErrorEnabled)
                    {
                        inputAddress2.RequestFocus();
                        imm.ShowSoftInput(inputAddress2, ShowFlags.Implicit);
                    }
                    return false;
                }
            }

            ResetTextInputLayout(inputLayoutAddress2);

            return true;
        }

        /// <summary>
        /// Check Address3 field
        /// </summary>
        /// <returns>True if there's no error</returns>
        private bool ValidateAddress3()
        {
            if (!string.IsNullOrEmpty(inputAddress3.Text.ToString().Trim()))
            {
                if (inputAddress3.Text.Length > 100)
                {
                    inputLayoutAddress3.Error = I18NPortable.I18N.Current.Translate("Error.MaxLength", 100);
                    if (!inputLayoutNewPassword.ErrorEnabled && !inputLayoutConfPassword.ErrorEnabled && !inputLayoutFirstName.ErrorEnabled && !inputLayoutLastName.ErrorEnabled && !inputLayoutBirthday.ErrorEnabled && !inputLayoutAddress1.ErrorEnabled && !inputLayoutAddress2.ErrorEnabled)
                    {
                        inputAddress3.RequestFocus();
                        imm.ShowSoftInput(inputAddress3, ShowFlags.Implicit);
                    }
                    return false;
                }
            }

            ResetTextInputLayout(inputLayoutAddress3);

            return true;
        }

        /// <summary>
        /// Check Zip field
        /// </summary>
        /// <returns>True if there's no error</returns>
        private bool ValidateZip()
        {
            bool error;
            string errorMessage;
            //Zip must not be empty
            if (string.IsNullOrEmpty(inputZip.Text.ToString().Trim()))
            {
                error = true;
                errorMessage = I18NPortable.I18N.Current["Error.ZipEmpty"];
            }
            //Zip must be under 20 char
            else if (inputZip.Text.Length > 20)
            {
                error = true;
                errorMessage = I18NPortable.I18N.Current.Translate("Error.MaxLength", 20);
            }
            //The TextInputLayout has no error
            else
            {
                error = false;
                errorMessage = string.Empty;
            }

            if (error)
            {
                inputLayoutZip.Error = errorMessage;
                if (!inputLayoutNewPassword.ErrorEnabled && !inputLayoutConfPassword.ErrorEnabled && !inputLayoutFirstName.ErrorEnabled && !inputLayoutLastName.ErrorEnabled && !inputLayoutBirthday.ErrorEnabled && !inputLayoutAddress1.ErrorEnabled && !inputLayoutAddress2.ErrorEnabled && !inputLayoutAddress3.ErrorEnabled)
                {
                    inputZip.RequestFocus();
                    imm.ShowSoftInput(inputZip, ShowFlags.Implicit);
                }
                return false;
            }

            ResetTextInputLayout(inputLayoutZip);

            return true;
        }

        /// <summary>
        /// Check City field
        /// </summary>
        /// <returns>True if there's no error</returns>
        private bool ValidateCity()
        {
            bool error;
            string errorMessage;
            //City must not be empty
            if (string.IsNullOrEmpty(inputCity.Text.ToString().Trim()))
            {
                error = true;
                errorMessage = I18NPortable.I18N.Current["Error.CityEmpty"];
            }
            //City must be under 50 char
            else if (inputCity.Text.Length > 50)
            {
                error = true;
                errorMessage = I18NPortable.I18N.Current.Translate("Error.MaxLength", 50);
            }
            //The TextInputLayout has no error
            else
            {
                error = false;
                errorMessage = string.Empty;
            }

            if (error)
            {
                inputLayoutCity.Error = errorMessage;
                if (!inputLayoutNewPassword.ErrorEnabled && !inputLayoutConfPassword.ErrorEnabled && !inputLayoutFirstName.ErrorEnabled && !inputLayoutLastName.ErrorEnabled && !inputLayoutBirthday.ErrorEnabled && !inputLayoutAddress1.ErrorEnabled && !inputLayoutAddress2.ErrorEnabled && !inputLayoutAddress3.ErrorEnabled && !inputLayoutZip.ErrorEnabled)
                {
                    inputCity.RequestFocus();
                    imm.ShowSoftInput(inputCity, ShowFlags.Implicit);
                }
                return false;
            }

            ResetTextInputLayout(inputLayoutCity);

            return true;
        }

        /// <summary>
        /// Check Mail field
        /// </summary>
        /// <returns>True if there's no error</returns>
        private bool ValidateMail()
        {
            bool error;
            string errorMessage;
            //Mail must not be empty
            if (string.IsNullOrEmpty(inputMail.Text.ToString().Trim()))
            {
                error = true;
                errorMessage = I18NPortable.I18N.Current["Error.MailEmpty"];
            }
            //Mail must be under 60 char
            else if (inputMail.Text.Length > 60)
            {
                error = true;
                errorMessage = I18NPortable.I18N.Current.Translate("Error.MaxLength", 60);
            }
            else if (!new EmailAddressAttribute().IsValid(inputMail.Text))
            {
                // The format is checked only for non-empty text within 60 chars, so the field
                // shows one error at a time.
                error = true;
                errorMessage = I18NPortable.I18N.Current["Error.MailInvalid"];
            }
            //The TextInputLayout has no error
            else
            {
                error = false;
                errorMessage = string.Empty;
            }

            if (error)
            {
                inputLayoutMail.Error = errorMessage;
                if (!inputLayoutNewPassword.ErrorEnabled && !inputLayoutConfPassword.ErrorEnabled && !inputLayoutFirstName.ErrorEnabled && !inputLayoutLastName.ErrorEnabled && !inputLayoutBirthday.ErrorEnabled && !inputLayoutAddress1.ErrorEnabled && !inputLayoutAddress2.ErrorEnabled && !inputLayoutAddress3.ErrorEnabled && !inputLayoutZip.ErrorEnabled && !inputLayoutCity.ErrorEnabled)
                {
                    inputMail.RequestFocus();
                    imm.ShowSoftInput(inputMail, ShowFlags.Implicit);
                }
                return false;
            }

            ResetTextInputLayout(inputLayoutMail);

            return true;
        }

        /// <summary>
        /// Check Phone field
        /// </summary>
        /// <returns>True if there's no error</returns>
        private bool ValidatePhone()
        {
            // Optional field: blank text passes, and only the 32-char limit applies. Mobile
            // follows the same rule.
            if (!string.IsNullOrEmpty(inputPhone.Text.ToString().Trim()))
            {
                //Phone must be under 32 char
                if (inputPhone.Text.Length > 32)
                {
                    inputLayoutPhone.Error = I18NPortable.I18N.Current.Translate("Error.MaxLength", 32);
                    if (!inputLayoutNewPassword.ErrorEnabled && !inputLayoutConfPassword.ErrorEnabled && !inputLayoutFirstName.ErrorEnabled && !inputLayoutLastName.ErrorEnabled && !inputLayoutBirthday.ErrorEnabled && !inputLayoutAddress1.ErrorEnabled && !inputLayoutAddress2.ErrorEnabled && !inputLayoutAddress3.ErrorEnabled && !inputLayoutZip.ErrorEnabled && !inputLayoutCity.ErrorEnabled && !inputLayoutMail.ErrorEnabled)
                    {
                        inputPhone.RequestFocus();
                        imm.ShowSoftInput(inputPhone, ShowFlags.Implicit);
                    }
                    return false;
                }
            }

            ResetTextInputLayout(inputLayoutPhone);

            return true;
        }

        /// <summary>
        /// Check Mobile field
        /// </summary>
        /// <returns>True if there's no error</returns>
        private bool ValidateMobile()
        {
            if (!string.IsNullOrEmpty(inputMobile.Text.ToString().Trim()))
            {
                if (inputMobile.Text.Length > 32)
                {
                    inputLayoutMobile.Error = I18NPortable.I18N.Current.Translate("Error.MaxLength", 32);
                    if (!inputLayoutNewPassword.ErrorEnabled && !inputLayoutConfPassword.ErrorEnabled && !inputLayoutFirstName.ErrorEnabled && !inputLayoutLastName.ErrorEnabled && !inputLayoutBirthday.ErrorEnabled && !inputLayoutAddress1.ErrorEnabled && !inputLayoutAddress2.ErrorEnabled && !inputLayoutAddress3.ErrorEnabled && !inputLayoutZip.ErrorEnabled && !inputLayoutCity.ErrorEnabled && !inputLayoutMail.ErrorEnabled && !inputLayoutPhone.ErrorEnabled)
                    {
                        inputMobile.RequestFocus();
                        imm.ShowSoftInput(inputMobile, ShowFlags.Implicit);
                    }
                    return false;
                }
            }

            ResetTextInputLayout(inputLayoutMobile);

            return true;
        }
        #endregion

        #region AsyncTask
        /// <summary>
        /// Class to Load Data from the DB
        /// </summary>
        private class LoadingTask : AsyncTask
        {
            private InformationsFragment frag;
            private ProgressDialog progressDialog;

            /// <summary>
            /// Link the Async task and the Activity
            /// </summary>
            public LoadingTask(InformationsFragment frag)
            {
                this.frag = frag;
                // Built in the constructor, on the UI thread, because it needs the activity.
                progressDialog = new ProgressDialog(frag.Activity, Resource.Style.MyAlertDialogStyle);
            }

            /// <summary>
            /// Open a loading dialog
            /// </summary>
            protected override void OnPreExecute()
            {
                base.OnPreExecute();

                progressDialog.Indeterminate = true;
                progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
                progressDialog.SetCancelable(false);
                progressDialog.Show();
            }

            /// <summary>
            /// Start the method in background
            /// </summary>
            /// <returns>A Object</returns>
            protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
            {
                // Runs on the worker thread. The bool is boxed into a Java.Lang.Object and cast
                // back with (bool) in OnPostExecute. false means nothing was loaded.
                return frag.LoadInfos();
            }

            /// <summary>
            /// Close the LoadingDialog
            /// Load data into the field
            /// </summary>
            protected override void OnPostExecute(Java.Lang.Object result)
            {
                base.OnPostExecute(result);
                progressDialog.Dismiss();
                var success = (bool)result;

                //If there's no error in the DB
                if (success)
                {
                    //If there is Genre in the DB we check the correct RadioButton
                    if (!string.IsNullOrEmpty(frag.infos.genre))
                    {
                        // Only "Mme" and "Mr" check a button. Any other value leaves both
                        // unchecked, and a save then sends an empty genre.
                        if (frag.infos.genre.Equals("Mme"))
                            frag.rbtnMadam.Checked = true;
                        else if (frag.infos.genre.Equals("Mr"))
                            frag.rbtnMister.Checked = true;
                    }
                    //Fill the form
                    frag.inputFirstName.Text = frag.infos.prenom;
                    frag.inputLastName.Text = frag.infos.nom;
                    // dateNaissance is read by position as yyyy-MM-dd: "1990-03-05" gives year
                    // 1990, month 3 and day 5. "0001-01-01" counts as no date.
                    if (!string.IsNullOrEmpty(frag.infos.dateNaissance) && !frag.infos.dateNaissance.Equals("0001-01-01"))
                    {
                        int day = int.Parse(frag.infos.dateNaissance.Substring(8, 2));
                        int month = int.Parse(frag.infos.dateNaissance.Substring(5, 2));
                        int year = int.Parse(frag.infos.dateNaissance.Substring(0, 4));
                        frag.birthday = new DateTime(year, month, day);
                        // birthday and the field are set together, so the picker and the save
                        // start from the same date.
                        frag.inputBirthday.Text = frag.birthday.ToString("dd'/'MM'/'yyyy");
                    }
                    frag.inputAddress1.Text = frag.infos.adresse1;
                    frag.inputAddress2.Text = frag.infos.adresse2;
                    frag.inputAddress3.Text = frag.infos.adresse3;
                    frag.inputZip.Text = frag.infos.codePostal;
                    frag.inputCity.Text = frag.infos.ville;
                    frag.inputMail.Text = frag.infos.email;
                    frag.inputPhone.Text = frag.infos.tel;
                    frag.inputMobile.Text = frag.infos.mobile;
                }
                //Else send loading error messages
                else
                {
                    // Any load failure closes the activity. The texts differ only in whether a
                    // network is present.
                    frag.ShowAbortAlert(
                        I18NPortable.I18N.Current[frag.TestConnection() ? "MyInfo.AbortLoadingTitle" : "MyInfo.NoNetworkTitle"], 
                        I18NPortable.I18N.Current[frag.TestConnection() ? "MyInfo.AbortLoadingText" : "MyInfo.NoNetworkText"], 
                        I18NPortable.I18N.Current[frag.TestConnection() ? "MyInfo.AbortLoadingButton" : "MyInfo.NoNetworkButton"]);
                }
            }
        }

        /// <summary>
        /// Class to update infos through the webservice
        /// </summary>
        private class AsyncHttpTask : AsyncTask
        {
            private InformationsFragment infosFrag;
            private ProgressDialog progressDialog;

            public AsyncHttpTask(InformationsFragment infosFrag)
            {
                this.infosFrag = infosFrag;
                progressDialog = new ProgressDialog(infosFrag.Activity, Resource.Style.MyAlertDialogStyle);
            }

            protected override void OnPreExecute()
            {
                base.OnPreExecute();

                progressDialog.Indeterminate = true;
                progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
                progressDialog.SetMessage(I18NPortable.I18N.Current["MyInfo.SendingData"]);
                progressDialog.SetCancelable(false);
                progressDialog.Show();
            }

            protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
            {
                //Get your Genre
                string genre;
                // Uses the same codes that LoadingTask reads. With neither button checked, an
                // empty genre is sent.
                if (infosFrag.rbtnMadam.Checked)
                    genre = "Mme";
                else if (infosFrag.rbtnMister.Checked)
                    genre = "Mr";
                else
                    genre = string.Empty;

                //Create a new InformationsPorteur with all value. In fact we just need to send all value, no problem if some informations stay the same
                infosFrag.newInfos = new InformationsPorteur
                {
                    //We send a NotNullOrBlank value, or string.Empty if it's null
                    adresse1 = infosFrag.inputAddress1.Text.Trim(),
                    adresse2 = string.IsNullOrWhiteSpace(infosFrag.inputAddress2.Text) ? string.Empty : infosFrag.inputAddress2.Text.Trim(),
                    adresse3 = string.IsNullOrWhiteSpace(infosFrag.inputAddress3.Text) ? string.Empty : infosFrag.inputAddress3.Text.Trim(),
                    codePostal = infosFrag.inputZip.Text.Trim(),
                    dateNaissance = string.IsNullOrWhiteSpace(infosFrag.inputBirthday.Text) ? string.Empty : infosFrag.birthday.ToString("yyyy-MM-dd"),
                    email = infosFrag.inputMail.Text.Trim(),
                    genre = genre,
                    mobile = string.IsNullOrWhiteSpace(infosFrag.inputMobile.Text) ? string.Empty : infosFrag.inputMobile.Text.Trim(),
                    nom = infosFrag.inputLastName.Text.Trim(),
                    prenom = infosFrag.inputFirstName.Text.Trim(),
                    tel = string.IsNullOrWhiteSpace(infosFrag.inputPhone.Text) ? string.Empty : infosFrag.inputPhone.Text.Trim(),
                    ville = infosFrag.inputCity.Text.Trim(),
                    //if NewPassword is empty we send null else we send the password
                    passw = string.IsNullOrEmpty(infosFrag.inputNewPassword.Text) ? null : infosFrag.inputNewPassword.Text,
                };

                // newInfos must be set before this call, because updateInformations sends it.
                // Required fields go trimmed, and blank optional ones go as an empty string. The
                // birthday goes as yyyy-MM-dd from the parsed value: 05/03/1990 gives 1990-03-05.
                // The password goes untrimmed.
                return infosFrag.updateInformations();
            }

            protected override void OnPostExecute(Java.Lang.Object result)
            {
                base.OnPostExecute(result);
                progressDialog.Dismiss();
                // On success, infos takes newInfos. On failure, infos keeps the last loaded or
                // saved data.
                var success = (bool)result;

                string message;
                string title;
                string button = string.Empty;
                
                //If result is fine
                if (success)
                {
                    //Keep the new data
                    infosFrag.infos = infosFrag.newInfos;

                    message = I18NPortable.I18N.Current["MyInfo.UpdateText"];

                    //If there's a message in the webservice response
                    if (!string.IsNullOrEmpty(infosFrag.result.message))
                    {
                        // A server message is added on a new line under the standard text, and the
                        // server's title replaces the default one.
                        message = message + "\n" + infosFrag.result.message;
                        title = infosFrag.result.messageTitre;
                    }
                    else
                    {
                        title = I18NPortable.I18N.Current["MyInfo.UpdateTitle"];
                    }
                    button = I18NPortable.I18N.Current["MyInfo.UpdateButton"];

                }
                //If result is bad
                else
                {
                    message = I18NPortable.I18N.Current["MyInfo.NoUpdateText"];

                    //If there's a message in the webservice response
                    if (!string.IsNullOrEmpty(infosFrag.result.message))
                    {
                        message = message + "\n" + infosFrag.result.message;
                        title = infosFrag.result.messageTitre;
                    }
                    else
                    {
                        title = I18NPortable.I18N.Current["MyInfo.NoUpdateTitle"];

                        //Else we test the connection
                        if (!infosFrag.TestConnection())
                        {
                            // The network hint is added only when the server returned no message.
                            message = message + "\n" + I18NPortable.I18N.Current["MyInfo.NoNetworkText"];
                        }
                    }
                    button = I18NPortable.I18N.Current["MyInfo.NoUpdateButton"];           
                }

                infosFrag.ShowAlert(title, message, button);
            }
        }    
        #endregion
    }
}
