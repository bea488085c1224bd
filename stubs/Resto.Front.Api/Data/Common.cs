// Stand-in for the host's API (Resto.Front.Api), written from the plug-in's calls.
namespace Resto.Front.Api.Data.Common
{
    public enum EntityEventType
    {
        Created,
        Updated
    }

    public sealed class EntityChangedEventArgs<TEntity>
    {
        public EntityChangedEventArgs(EntityEventType eventType, TEntity entity)
        {
            EventType = eventType;
            Entity = entity;
        }

        public EntityEventType EventType { get; }

        public TEntity Entity { get; }
    }
}
