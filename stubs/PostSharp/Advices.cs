// Stand-in for PostSharp: runs a method with its aspects as the woven method would run.
using System.Reflection;
using PostSharp.Aspects.Serialization;

namespace PostSharp.Aspects.Advices
{
    public static class AspectRunner
    {
        public static object Invoke(MethodInfo method, object[] arguments)
        {
            return Run(method, 0, new Arguments(arguments));
        }

        private static object Run(MethodInfo method, int index, Arguments arguments)
        {
            var aspects = AspectSerializer.GetAspects(method);
            if (index == aspects.Count)
            {
                return method.Invoke(null, arguments.ToArray());
            }

            switch (aspects[index])
            {
                case MethodInterceptionAspect interception:
                    var invocation = new MethodInterceptionArgs(method, arguments, a => Run(method, index + 1, a));
                    interception.OnInvoke(invocation);
                    return invocation.ReturnValue;
                case OnMethodBoundaryAspect boundary:
                    var execution = new MethodExecutionArgs(null, arguments) { Method = method };
                    boundary.OnEntry(execution);
                    if (execution.FlowBehavior == FlowBehavior.Return)
                    {
                        return execution.ReturnValue;
                    }
                    // Unlike PostSharp, no OnException or OnExit is called here, so an exception
                    // from the inner call leaves this aspect having seen only OnEntry.
                    execution.ReturnValue = Run(method, index + 1, arguments);
                    boundary.OnSuccess(execution);
                    return execution.ReturnValue;
                default:
                    return Run(method, index + 1, arguments);
            }
        }
    }
}
