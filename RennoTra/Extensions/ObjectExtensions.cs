/*
 * Reflection helpers that read one public property by name, or copy same-named writable properties
 * from one object to another in either call direction.
 */
using System;
using System.Linq;
using System.Reflection;

namespace RennoTra.Extensions
{    public static class ObjectExtentions
    {
        public static object GetPropertyValue(this object obj, string propertyName)
        {
            // SingleOrDefault throws if two public properties share the name, as can happen when a
            // derived class hides a base property. A missing name yields null, just like a null
            // value.
            var prop = obj.GetType().GetProperties().SingleOrDefault(pi => pi.Name == propertyName);    
            return prop == null ? null : prop.GetValue(obj, null);
        }

        /// <summary>
        /// Skipped names are matched against source property names, case-sensitively. A null source
        /// or dest throws at GetType.
        /// </summary>
        public static void Clone<T1,T2>(this T1 source,ref T2 dest , params string[] ignored) where T1 : class
        {
            
            try
            {
                var sourceProperties = source.GetType().GetProperties();
                var destProperties = dest.GetType().GetProperties();

                foreach (var property in sourceProperties)
                {
                    if (ignored != null && ignored.Contains(property.Name))
                        continue;
                    var destProperty = destProperties.FirstOrDefault(p => p.Name == property.Name);
                    // The CanWrite check skips read-only targets. A type mismatch still throws
                    // inside SetValue and is silently ignored.
                    if (destProperty != null && destProperty.CanWrite)
                    {
                        {
                            try
                            {
                                destProperty.SetValue(dest, property.GetValue(source));

                            }
                            catch { }
                        }
                    }

                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The reverse call shape: the receiver is the target. For example, a.CloneSource(b) copies
        /// b's values into a, like b.Clone(ref a) but with no ignore list.
        /// </summary>
        public static void CloneSource<T1, T2>(this T1 dest, T2 source) where T1 : class
        {
            try
            {
                var destProperties = dest.GetType().GetProperties();
                var sourceProperties = source.GetType().GetProperties();

                foreach (var property in sourceProperties)
                {
                    var destProperty = destProperties.FirstOrDefault(p => p.Name == property.Name);
                    if (destProperty != null && destProperty.CanWrite)
                    {
                        {
                            try
                            {
                                destProperty.SetValue(dest, property.GetValue(source));

                            }
                            catch { }
                        }
                    }

                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
