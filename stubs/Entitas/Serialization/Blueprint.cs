// Stand-in for the Entitas library core (Entitas.Serialization.Blueprints): a saved set of
// components that Entity.ApplyBlueprint puts on an entity. Not Entitas's code.
using System;
using System.Reflection;

namespace Entitas.Serialization.Blueprints
{
    public class Blueprint
    {
        public ComponentBlueprint[] components;
    }

    public class SerializableMember
    {
        public string name;
        public object value;
    }

    public class ComponentBlueprint
    {
        public int index;
        public string fullTypeName;
        public SerializableMember[] members;

        /// <summary>Takes a component from the entity's pool for the index and sets the members.</summary>
        public IComponent CreateComponent(Entity entity)
        {
            Type type = entity.poolMetaData.componentTypes != null ? entity.poolMetaData.componentTypes[index] : Type.GetType(fullTypeName, true);
            IComponent component = entity.CreateComponent(index, type);
            foreach (SerializableMember member in members ?? new SerializableMember[0])
            {
                FieldInfo field = type.GetField(member.name);
                field.SetValue(component, member.value);
            }
            return component;
        }
    }
}
