/*
 * Declares the event handler signature for action bar drawer change events.
 */
using Android.Views;

namespace Pelnerex.Helpers
{
    public delegate void ActionBarDrawerChangedEventHandler(object s, ActionBarDrawerEventArgs e);
}
