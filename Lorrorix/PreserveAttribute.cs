/*
 * Declares a marker attribute with two boolean flags that can be placed on types and their
 * members.
 */
using System;
namespace Lorrorix
{
    /// <summary>
    /// One target may carry several instances, and derived types do not inherit it.
    /// </summary>
    [AttributeUsage (
    AttributeTargets.Class |
    AttributeTargets.Constructor |
    AttributeTargets.Field |
    AttributeTargets.Event |
    AttributeTargets.Interface |
    AttributeTargets.Method |
    AttributeTargets.Property |
    AttributeTargets.Struct,
    AllowMultiple = true,
    Inherited = false)]
    public sealed class PreserveAttribute : Attribute
    {
        /// <summary>
        /// Both flags default to false and are set as named arguments.
        /// </summary>
        public bool AllMembers;
        public bool Conditional;
    }
}
