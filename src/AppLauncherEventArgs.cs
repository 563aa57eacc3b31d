/*
 * Event arguments carrying one settable Guid and no other data.
 */
using System;
namespace AppLauncherHubModule
{
    public class AppLauncherEventArgs : EventArgs
    {
        public AppLauncherEventArgs()
        {
        }
        public Guid ControlIdentifier { get; set; }
    }
}
