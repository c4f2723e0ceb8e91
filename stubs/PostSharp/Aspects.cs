// Stand-in for PostSharp (a build-time weaver that cannot be had here): the aspect types the
// add-in names. What the weaver would weave in is done at run time by AspectRunner in Advices.cs.
using System;
using System.Reflection;
using PostSharp.Extensibility;

namespace PostSharp.Extensibility
{
    public abstract class MulticastAttribute : Attribute
    {
        /// <summary>
        /// PostSharp leaves an aspect off a target that carries it with AttributeExclude set; in
        /// this stub nothing reads the flag, so such an aspect on a method still runs.
        /// </summary>
        public bool AttributeExclude { get; set; }
        public bool AttributeReplace { get; set; }
    }
}

namespace PostSharp.Aspects
{
    public abstract class Aspect : MulticastAttribute
    {
        /// <summary>
        /// PostSharp calls this once at build time; in this stub AspectSerializer calls it at run
        /// time, the first time a method's aspects are looked up.
        /// </summary>
        public virtual void CompileTimeInitialize(MethodBase method, AspectInfo aspectInfo)
        {
        }
    }

    public sealed class AspectInfo
    {
    }

    public enum FlowBehavior
    {
        Default,
        Continue,
        RethrowException,
        Return,
        ThrowException
    }

    public abstract class OnMethodBoundaryAspect : Aspect
    {
        public virtual void OnEntry(MethodExecutionArgs args)
        {
        }

        public virtual void OnSuccess(MethodExecutionArgs args)
        {
        }
    }

    public abstract class MethodInterceptionAspect : Aspect
    {
        public virtual void OnInvoke(MethodInterceptionArgs args)
        {
            args.Proceed();
        }
    }

    public class Arguments
    {
        private readonly object[] _values;

        public Arguments(object[] values)
        {
            _values = values;
        }

        public int Count => _values.Length;

        public object GetArgument(int index) => _values[index];

        public void SetArgument(int index, object value) => _values[index] = value;

        public object[] ToArray() => (object[])_values.Clone();
    }

    public class MethodExecutionArgs
    {
        public MethodExecutionArgs(object instance, Arguments arguments)
        {
            Instance = instance;
            Arguments = arguments;
        }

        public object Instance { get; }
        public Arguments Arguments { get; }
        public MethodBase Method { get; set; }
        public FlowBehavior FlowBehavior { get; set; }
        public object ReturnValue { get; set; }
        public object MethodExecutionTag { get; set; }
    }

    public class MethodInterceptionArgs
    {
        private readonly Func<Arguments, object> _proceed;

        public MethodInterceptionArgs(MethodBase method, Arguments arguments, Func<Arguments, object> proceed)
        {
            Method = method;
            Arguments = arguments;
            _proceed = proceed;
        }

        public MethodBase Method { get; }
        public Arguments Arguments { get; }
        public object ReturnValue { get; set; }

        /// <summary>Runs the rest of the chain with the (possibly changed) arguments.</summary>
        public void Proceed()
        {
            ReturnValue = _proceed(Arguments);
        }
    }
}

namespace PostSharp.Aspects.Dependencies
{
    public enum AspectDependencyAction
    {
        None,
        Order,
        Require,
        Conflict,
        Commute
    }

    public enum AspectDependencyPosition
    {
        Any,
        Before,
        After
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class AspectRoleDependencyAttribute : Attribute
    {
        public AspectRoleDependencyAttribute(AspectDependencyAction action, AspectDependencyPosition position, string role)
        {
            Action = action;
            Position = position;
            Role = role;
        }

        public AspectDependencyAction Action { get; }
        public AspectDependencyPosition Position { get; }
        public string Role { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ProvideAspectRoleAttribute : Attribute
    {
        public ProvideAspectRoleAttribute(string role)
        {
            Role = role;
        }

        public string Role { get; }
    }
}

namespace PostSharp.Patterns.Diagnostics
{
    /// <summary>Tracing; it traces nothing here.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
    public sealed class LogAttribute : Aspects.OnMethodBoundaryAspect
    {
    }
}
