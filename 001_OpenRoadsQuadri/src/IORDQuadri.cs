/*
 * Declares the four add-in events an implementer exposes: new design file, model change, unload
 * and element change, using the handler types nested in Bentley's AddIn.
 */
using static Bentley.MstnPlatformNET.AddIn;

namespace OpenRoadsQuadri
{
    internal interface IORDQuadri
    {
        event NewDesignFileEventHandler NewDesignFileEvent;
        event ModelChangedEventHandler ModelChangedEvent;
        event UnloadedEventHandler UnloadedEvent;
        event ElementChangedEventHandler ElementChangedEvent;
    }
}
