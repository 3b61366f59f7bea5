// Stand-in for the Entitas library core: the exceptions an entity throws on misuse. Not Entitas's code.
using System;

namespace Entitas
{
    public class EntitasException : Exception
    {
        public EntitasException(string message, string hint) : base(hint != null ? message + "\n" + hint : message)
        {
        }
    }

    public class EntityAlreadyHasComponentException : EntitasException
    {
        public EntityAlreadyHasComponentException(int index, string message, string hint)
            : base(message + "\nEntity already has a component at index " + index + "!", hint)
        {
        }
    }

    public class EntityDoesNotHaveComponentException : EntitasException
    {
        public EntityDoesNotHaveComponentException(int index, string message, string hint)
            : base(message + "\nEntity does not have a component at index " + index + "!", hint)
        {
        }
    }

    public class EntityIsNotEnabledException : EntitasException
    {
        public EntityIsNotEnabledException(string message) : base(message + "\nEntity is not enabled!", "The entity has already been destroyed.")
        {
        }
    }

    public class EntityIsAlreadyRetainedByOwnerException : EntitasException
    {
        public EntityIsAlreadyRetainedByOwnerException(Entity entity, object owner)
            : base("'" + owner + "' cannot retain " + entity + "!\nEntity is already retained by this object!", "The entity must be released by this object first.")
        {
        }
    }

    public class EntityIsNotRetainedByOwnerException : EntitasException
    {
        public EntityIsNotRetainedByOwnerException(Entity entity, object owner)
            : base("'" + owner + "' cannot release " + entity + "!\nEntity is not retained by this object!", "An entity can only be released from objects that retain it.")
        {
        }
    }
}
