/*
 * A dialog that shows a date picker opened on a given date, and passes the chosen date to the
 * callback given to NewInstance.
 */
using System;
using Android.App;
using Android.OS;
using Android.Widget;

namespace Pelnerex.Fragments
{
    //Choix d'une date: rend la date choisie à l'action donnée
    public class DatePickerFragment : DialogFragment, DatePickerDialog.IOnDateSetListener
    {
        /// <summary>
        /// Evaluates to "X:DATEPICKERFRAGMENT".
        /// </summary>
        public static readonly string TAG = "X:" + typeof(DatePickerFragment).Name.ToUpper();

        private DateTime date;
        private Action<DateTime> dateSelectedHandler;

        public static DatePickerFragment NewInstance(DateTime date, Action<DateTime> onDateSelected)
        {
            var fragment = new DatePickerFragment();
            fragment.date = date;
            fragment.dateSelectedHandler = onDateSelected;
            return fragment;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            //Les mois de DatePickerDialog commencent à 0
            return new DatePickerDialog(Activity, this, date.Year, date.Month - 1, date.Day);
        }

        public void OnDateSet(DatePicker view, int year, int monthOfYear, int dayOfMonth)
        {
            // The picker counts months from 0, so 0 becomes January (1) and 11 becomes December
            // (12).
            dateSelectedHandler(new DateTime(year, monthOfYear + 1, dayOfMonth));
        }
    }
}
