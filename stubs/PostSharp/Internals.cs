// Stand-in for PostSharp: the typed argument lists that woven code builds.
namespace PostSharp.Aspects.Internals
{
    public sealed class Arguments<T0> : Arguments
    {
        public Arguments() : base(new object[1]) { }
        public T0 Arg0 { get => (T0)GetArgument(0); set => SetArgument(0, value); }
    }

    public sealed class Arguments<T0, T1, T2> : Arguments
    {
        public Arguments() : base(new object[3]) { }
        public T0 Arg0 { get => (T0)GetArgument(0); set => SetArgument(0, value); }
        public T1 Arg1 { get => (T1)GetArgument(1); set => SetArgument(1, value); }
        public T2 Arg2 { get => (T2)GetArgument(2); set => SetArgument(2, value); }
    }

    public sealed class Arguments<T0, T1, T2, T3, T4> : Arguments
    {
        public Arguments() : base(new object[5]) { }
        public T0 Arg0 { get => (T0)GetArgument(0); set => SetArgument(0, value); }
        public T1 Arg1 { get => (T1)GetArgument(1); set => SetArgument(1, value); }
        public T2 Arg2 { get => (T2)GetArgument(2); set => SetArgument(2, value); }
        public T3 Arg3 { get => (T3)GetArgument(3); set => SetArgument(3, value); }
        public T4 Arg4 { get => (T4)GetArgument(4); set => SetArgument(4, value); }
    }
}
