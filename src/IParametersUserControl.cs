/*
 * Lets a control expose a readable and writable Guid identifier.
 */
using System;

namespace AppLauncherHubModule
{
    internal interface IParametersUserControl
    {
        Guid ControlIdentifier { get; set; }
    }
}
