// Stand-in for the host's API (Resto.Front.Api), written from the plug-in's calls.
namespace Resto.Front.Api.Data.Security
{
    /// <summary>
    /// A host user's right to make changes, got by pin; the plug-in passes it on without reading it.
    /// </summary>
    public interface ICredentials
    {
    }
}
