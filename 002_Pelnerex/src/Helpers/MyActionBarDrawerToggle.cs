/*
 * Extends the drawer toggle so other code can subscribe to the drawer opening and closing. Each
 * override runs the base behavior first, then raises the matching event with the drawer view
 * wrapped in ActionBarDrawerEventArgs.
 */
using System;
using Android.App;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Views;

namespace Pelnerex.Helpers
{
    public class ActionBarDrawerEventArgs : EventArgs
    {
        /// <summary>
        /// The drawer view handed to the override that raised the event.
        /// </summary>
        public View DrawerView { get; set; }
    }

    // Bascule du menu latéral de MainActivity: signale l'ouverture et la fermeture du menu
    public class MyActionBarDrawerToggle : ActionBarDrawerToggle
    {
        public event ActionBarDrawerChangedEventHandler DrawerOpened;
        public event ActionBarDrawerChangedEventHandler DrawerClosed;

        public MyActionBarDrawerToggle(Activity activity, DrawerLayout drawerLayout, int openDrawerContentDescRes, int closeDrawerContentDescRes)
            : base(activity, drawerLayout, openDrawerContentDescRes, closeDrawerContentDescRes)
        {
        }

        public override void OnDrawerOpened(View drawerView)
        {
            base.OnDrawerOpened(drawerView);
            // Raised only when a handler is attached; with none, only the base behavior runs.
            if (DrawerOpened != null)
                DrawerOpened(this, new ActionBarDrawerEventArgs { DrawerView = drawerView });
        }

        public override void OnDrawerClosed(View drawerView)
        {
            base.OnDrawerClosed(drawerView);
            if (DrawerClosed != null)
                DrawerClosed(this, new ActionBarDrawerEventArgs { DrawerView = drawerView });
        }
    }
}
