// Stand-in for PostSharp: the order in which aspects run, from their roles.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PostSharp.Aspects.Dependencies;

namespace PostSharp.Aspects.Configuration
{
    public static class AspectRoleOrder
    {
        /// <summary>
        /// Keeps the declared order, except that an aspect ordered before a role runs ahead of
        /// every aspect that provides that role.
        /// </summary>
        public static IReadOnlyList<Aspect> Sort(IList<Aspect> aspects)
        {
            var sorted = new List<Aspect>();
            foreach (var aspect in aspects)
            {
                var before = aspect.GetType().GetCustomAttributes<AspectRoleDependencyAttribute>()
                    .Where(d => d.Action == AspectDependencyAction.Order && d.Position == AspectDependencyPosition.Before)
                    .Select(d => d.Role).ToList();
                var index = sorted.FindIndex(a => before.Contains(a.GetType().GetCustomAttribute<ProvideAspectRoleAttribute>()?.Role));
                sorted.Insert(index < 0 ? sorted.Count : index, aspect);
            }
            return sorted;
        }
    }
}
