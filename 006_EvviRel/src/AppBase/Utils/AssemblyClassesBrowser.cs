/*
 * Collects types that satisfy a caller-supplied predicate, starting at the entry assembly and
 * walking the assemblies it references. FindType and FindTypes pick the starting point,
 * FindTypesInAssemblyRecurse walks the reference graph depth-first, and FindTypesInAssembly
 * appends one assembly's matches to a shared result list. A set of assembly full names, shared by
 * every level of the recursion, keeps each assembly from being scanned twice.
 */
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AppBase.Utils
{
    public class AssemblyClassesBrowser
    {
        #region public

        /// <summary>
        /// find all classes in given assembly fulfilling condition func
        /// </summary>
        public static List<Type> FindTypesInAssembly(List<Type> result, Assembly ass, Func<Type,bool> func)
        {
            
            // The predicate runs on every type the assembly defines, public or not; the query is
            // lazy and only runs when AddRange consumes it.
            var tlist = ass.GetTypes().Where(t => func(t)); 

            result.AddRange(tlist);

            return result; 
        }


        /// <summary>
        /// Top-level callers pass null for both collections; they are created here and handed down
        /// to every nested call, so all matches land in one list.
        /// </summary>
        public static List<Type> FindTypesInAssemblyRecurse(List<Type> result, Set<string> alreadyVisited, Assembly ass, Func<Type, bool> func)
        {
            if(result == null)
            {
                result = new List<Type>();
            }
            if(alreadyVisited == null)
            {
                alreadyVisited = new Set<string>();
            }

            Logger.info($"Entering {ass.GetName()}"); 
            alreadyVisited.Add(ass.FullName);
            FindTypesInAssembly(result, ass, func);

            var reffAss = ass.GetReferencedAssemblies().Where(a => a.Version.Revision == 0 
                                                                        && a.Version.Build == 0 
                                                                        && a.Version.Minor == 0 
                                                                        && (a.Version.Major == 0 || 
                                                                            a.Version.Major == 1) 
                                                                        && !alreadyVisited.Contains(a.FullName) ); 

                


            foreach (var a in reffAss)
            {
                // Marking the reference before it is loaded keeps the nested call from following
                // it again.
                alreadyVisited.Add(a.FullName);

                Assembly ass2 = Assembly.Load(a);
                FindTypesInAssemblyRecurse(result, alreadyVisited, ass2, func); 
            }

            return result; 
        }


        #region FindTypes

        /// <summary>
        /// find all classes with method func yields true in this and all referenced assemblies
        /// </summary>
        public static List<Type> FindTypes(Func<Type, bool> func) 
        {
            Assembly ass = Assembly.GetEntryAssembly();

            if(ass != null) 
            {
                return FindTypesInAssemblyRecurse(null, null, ass, func);
            }
            else
            {
                // Without an entry assembly, the search covers only assemblies already loaded in
                // the app domain and does not walk their references.
                Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
                var source = assemblies.SelectMany(a => a.GetTypes(), (a, b) => new { ass = a, type = b }).Where(item => func(item.type));
                return source.Select(item => item.type).ToList();
            }

        }

        /// <summary>
        /// like FindTypes but only if exactly 1 is found - otherwise the argument is "unprecise"
        /// </summary>
        public static Type FindType(Func<Type, bool> func)
        {
            List<Type> ts = FindTypes(func);

            if (ts.Count > 1)
            {
                throw new Exception("Found more than one type with search options: " + string.Join("\n", ts.Select(t => t.FullName)));
            }

            // Returns null when nothing matches.
            return ts.FirstOrDefault(); 
        }
        #endregion FindTypes

        #endregion
    }

}
