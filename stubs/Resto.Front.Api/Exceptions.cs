// Stand-in for the host's API (Resto.Front.Api), written from the plug-in's calls.
using System;

namespace Resto.Front.Api.Exceptions
{
    public class EntityNotFoundException : Exception
    {
        public EntityNotFoundException(string message)
            : base(message)
        {
        }
    }
}
