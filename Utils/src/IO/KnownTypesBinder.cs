using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace Utils.IO
{
    /// <summary>
    /// Lets a BinaryFormatter build only the types that a file of ours holds: the given types, the
    /// types of the given assemblies, and lists of them. Any other type named in the stream stops
    /// the reading with a SerializationException. Assemblies are found by their simple name, as
    /// the formatter itself finds them, so a file written by another version is still read.
    /// </summary>
    public class KnownTypesBinder : SerializationBinder
    {
        private readonly Type[] fKnownTypes;
        private readonly Assembly[] fKnownAssemblies;

        public KnownTypesBinder(Type[] knownTypes, params Assembly[] knownAssemblies)
        {
            fKnownTypes = knownTypes;
            fKnownAssemblies = knownAssemblies;
        }

        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + new AssemblyName(assemblyName).Name);
            if (type == null || !IsKnown(type))
                throw new SerializationException("Type not allowed in this file: " + typeName);
            return type;
        }

        private bool IsKnown(Type type)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return Array.TrueForAll(type.GetGenericArguments(), IsKnown);
            return Array.IndexOf(fKnownTypes, type) >= 0 || Array.IndexOf(fKnownAssemblies, type.Assembly) >= 0;
        }
    }
}
