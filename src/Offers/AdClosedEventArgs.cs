/*
 * Event data for a closed ad: each provider sets WasClick from how the ad ended.
 */
using System;

namespace Offers
{
    public class AdClosedEventArgs : EventArgs
    {
        public bool WasClick { get; set; }
    }
}
