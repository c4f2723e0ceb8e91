// Stand-in for PostSharp: the serialization types the add-in's aspects name. The weaver
// serialized aspect instances at build time; here AspectSerializer builds them once per method.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PostSharp.Aspects.Configuration;

namespace PostSharp.Serialization
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PSerializableAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SerializerAttribute : Attribute
    {
        public SerializerAttribute(Type serializerType)
        {
            SerializerType = serializerType;
        }

        public Type SerializerType { get; }
    }

    public interface IArgumentsWriter
    {
    }

    public interface IArgumentsReader
    {
    }

    public sealed class PortableFormatterConstructorContext
    {
    }

    public abstract class ReferenceTypeSerializer
    {
        public abstract void SerializeObject(object obj, IArgumentsWriter constructorArguments, IArgumentsWriter initializationArguments);
        public abstract void DeserializeFields(object obj, IArgumentsReader initializationArguments);
        public abstract object CreateInstance(Type type, IArgumentsReader constructorArguments);
    }
}

namespace PostSharp.Aspects.Serialization
{
    /// <summary>The aspects applied to a method, created and initialised once, in run order.</summary>
    public static class AspectSerializer
    {
        private static readonly ConcurrentDictionary<MethodBase, IReadOnlyList<Aspect>> Aspects =
            new ConcurrentDictionary<MethodBase, IReadOnlyList<Aspect>>();

        public static IReadOnlyList<Aspect> GetAspects(MethodBase method)
        {
            return Aspects.GetOrAdd(method, m =>
            {
                // PostSharp also applies aspects multicast from a class or assembly; this stub
                // reads only attributes placed on the method itself, and not inherited ones.
                var aspects = m.GetCustomAttributes(typeof(Aspect), false).Cast<Aspect>().ToList();
                aspects.ForEach(aspect => aspect.CompileTimeInitialize(m, new AspectInfo()));
                return AspectRoleOrder.Sort(aspects);
            });
        }
    }
}
