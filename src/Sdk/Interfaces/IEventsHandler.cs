using System;

namespace Plugin.Sdk.Interfaces
{
    /// <summary>
    /// Listens to host events from its creation until it is disposed.
    /// </summary>
    public interface IEventsHandler : IDisposable
    {
    }
}
