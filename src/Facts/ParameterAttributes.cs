/*
 * Attributes that mark parameters of fact functions. OptionalFactParameterAttribute carries a
 * Default that DefaultParametersAttribute substitutes when a string argument is blank or an object
 * argument is Excel missing or empty. The date, quarter and day attributes hold no data, so only
 * their presence on a parameter matters. Each attribute can appear once per parameter and is not
 * inherited.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Windows.Forms;
using ExcelDna.Integration;
using RalvoNor.Addin.Excel.ApiClient;
using RalvoNor.Addin.Excel.Domain;
using RalvoNor.Addin.Excel.Properties;
using PostSharp.Aspects;
using PostSharp.Aspects.Configuration;
using PostSharp.Aspects.Dependencies;
using PostSharp.Aspects.Serialization;

namespace RalvoNor.Addin.Excel.Facts
{
    [SuppressMessage("ReSharper", "MayBeInvertedBoolVariable")]
    [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false, Inherited = false)]
    internal sealed class OptionalFactParameterAttribute : Attribute
    {
        /// <summary>
        /// Applied as its ToString() text for string parameters and as the object itself for object
        /// parameters. A null Default leaves the argument unchanged.
        /// </summary>
        public object Default { get; set; }
        
        public OptionalFactParameterAttribute()
        {

        }
    }

    [SuppressMessage("ReSharper", "MayBeInvertedBoolVariable")]
    [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false, Inherited = false)]
    internal sealed class DateFactParameterAttribute : Attribute
    {
        public DateFactParameterAttribute()
        {

        }
    }    
    
    [SuppressMessage("ReSharper", "MayBeInvertedBoolVariable")]
    [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false, Inherited = false)]
    internal sealed class QuarterFactParameterAttribute : Attribute
    {
        public QuarterFactParameterAttribute()
        {

        }
    }

    [SuppressMessage("ReSharper", "MayBeInvertedBoolVariable")]
    [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false, Inherited = false)]
    internal sealed class DayFactParameterAttribute : Attribute
    {
        public DayFactParameterAttribute()
        {
        }
    }
}
