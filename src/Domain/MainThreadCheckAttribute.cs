/*
 * PostSharp aspect that checks the thread on entry to a method or property it is applied to and
 * refuses calls made off the main thread. The check treats managed thread id 1 as the main thread.
 * The nested serializer lets PostSharp store and rebuild the aspect; because the aspect has no
 * fields, nothing is written, and rebuilding just calls the protected constructor.
 */
using System;
using System.Threading;
using Common.Logging;
using PostSharp.Aspects;
using PostSharp.Serialization;

// ReSharper disable once CheckNamespace

namespace RalvoNor.Addin.Excel.Domain;

[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
[Serializer(typeof(MainThreadCheckAttribute.Serializer))]
// ReSharper disable once UnusedType.Global
public sealed class MainThreadCheckAttribute : OnMethodBoundaryAspect
{
    private static readonly ILog Commonlogger = LogManager.GetLogger<MainThreadCheckAttribute>();

    #region OnEntry

    public override void OnEntry(MethodExecutionArgs args)
    {
        var managedThreadId = Thread.CurrentThread.ManagedThreadId;
        // On any other thread it sets the flow to return, logs a fatal message with the current
        // stack trace, then throws, so the target body never runs.
        if (managedThreadId != 1)
        {
            args.FlowBehavior = FlowBehavior.Return;
            var logMessage =
                $"Attempting to access Method/Property marked as Main-Thread-Only, off the Main Thread!  {Environment.StackTrace}";
            Commonlogger.Fatal(logMessage);
            throw new Exception(logMessage);
        }
    }

    #endregion

    #region constructors

    // ReSharper disable once UnusedMember.Global
    public MainThreadCheckAttribute()
    {
    }

    /// <remarks>
    ///  Remember!  This Overloaded Constructor is for 'internal use' by the PostSharp custom serialization.
    /// </remarks>
    // ReSharper disable once UnusedMember.Global
    protected MainThreadCheckAttribute(PortableFormatterConstructorContext context)
    {
    }

    #endregion

    public class Serializer : ReferenceTypeSerializer
    {
        #region constructors

        // ReSharper disable once UnusedMember.Global
        public Serializer()
        {
        }

        #endregion

        #region SerializeObject

        /// <summary>
        /// The aspect has no state, so no constructor or initialization arguments are written; the
        /// cast only confirms the object type.
        /// </summary>
        public override void SerializeObject(
            object obj,
            IArgumentsWriter constructorArguments,
            IArgumentsWriter initializationArguments
        )
        {
            // ReSharper disable once UnusedVariable
            var foo = (MainThreadCheckAttribute)obj;
        }

        #endregion

        #region DeserializeFields

        public override void DeserializeFields(object obj, IArgumentsReader initializationArguments)
        {
            // ReSharper disable once UnusedVariable
            var foo = (MainThreadCheckAttribute)obj;
        }

        #endregion

        #region CreateInstance

        /// <summary>
        /// Ignores the reader and builds the instance through the protected constructor with a null
        /// context.
        /// </summary>
        public override object CreateInstance(Type type, IArgumentsReader constructorArguments)
        {
            return new MainThreadCheckAttribute((PortableFormatterConstructorContext)null);
        }

        #endregion
    }
}
