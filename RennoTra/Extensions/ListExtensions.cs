/*
 * Builds a list of new T2 objects whose public properties are copied by name from each item of a
 * T1 list, using reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RennoTra.Extensions
{
    public static class ListExtensions
    {
        /// <summary>
        /// A null source replaces dest with a new empty list. Otherwise items are appended, so any
        /// existing entries in dest remain. T2 needs a public parameterless constructor, or
        /// CreateInstance throws and the exception propagates.
        /// </summary>
        public static void Clone<T1,T2>(this List<T1> source,ref List<T2> dest) where T1: class where T2 : class
        {
            if (source == null)
            {
                dest = new List<T2>();
                return;
            }
            if (dest == null)
                dest = new List<T2>();
            foreach (var sourceItem in source)
            {

                try
                {
                    var destItem = (T2)Activator.CreateInstance(typeof(T2));
                    // A null item in the source list makes GetType throw inside this call, and
                    // that ends the whole copy.
                    Clone(sourceItem, ref destItem);
                    dest.Add(destItem);
                }
                catch { throw; }

            }
            
        }
        /// <summary>
        /// Copies values only between properties with the same name. Reference-type values are
        /// assigned, so source and destination then share the same objects.
        /// </summary>
        static void Clone<T1,T2>(T1 source,ref T2 dest)
        {
            try
            {
                var sourceProperties = source.GetType().GetProperties();
                var destProperties = dest.GetType().GetProperties();

                foreach (var property in sourceProperties)
                {
                    // Names are compared case-sensitively. A read-only or type-mismatched property
                    // makes SetValue throw, and the empty catch below skips it silently.
                    var destProperty = destProperties.Where(p => p.Name == property.Name).FirstOrDefault();
                    if (destProperty != null)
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
            catch (Exception ex )
            {
                throw ex;
            }
        }
    }
}
