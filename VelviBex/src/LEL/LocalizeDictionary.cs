using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Threading;

namespace LEL.Localization
{
    /// <summary>
    /// Looks localized objects up in the resource classes (the *_Res classes generated from .resx
    /// files) of the program's assemblies, in the culture chosen for the program.
    /// </summary>
    public class LocalizeDictionary
    {
        private static readonly LocalizeDictionary instance = new LocalizeDictionary();

        /// <summary>
        /// Resource managers found so far, by "assembly:dictionary"
        /// </summary>
        private readonly Dictionary<string, ResourceManager> resourceManagers = new Dictionary<string, ResourceManager>();

        private CultureInfo culture;

        private LocalizeDictionary()
        {
        }

        /// <summary>
        /// The one dictionary of the program
        /// </summary>
        public static LocalizeDictionary Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Culture the lookups use; the current UI culture until the program sets one
        /// </summary>
        public CultureInfo Culture
        {
            get { return culture ?? Thread.CurrentThread.CurrentUICulture; }
            set { culture = value; }
        }

        /// <summary>
        /// Name under which GetLocizedObject finds the assembly
        /// </summary>
        public string GetAssemblyName(Assembly assembly)
        {
            return assembly.GetName().Name;
        }

        /// <summary>
        /// Returns the object stored under resourceKey in the resource class named resourceDictionary
        /// (e.g. "WorkingFolder_Res") of the assembly named resourceAssembly, in the given culture or,
        /// failing that, its parent cultures down to the neutral resources.
        /// A missing dictionary or key throws ArgumentException when throwException is true and gives
        /// null otherwise; a value that is not a T gives null.
        /// </summary>
        public T GetLocizedObject<T>(string resourceAssembly, string resourceDictionary, string resourceKey,
                                     bool throwException, CultureInfo culture) where T : class
        {
            ResourceManager resourceManager = GetResourceManager(resourceAssembly, resourceDictionary);
            object value = null;
            if (resourceManager != null)
            {
                try
                {
                    value = resourceManager.GetObject(resourceKey, culture);
                }
                catch (MissingManifestResourceException)
                {
                    value = null;
                }
            }

            if (value == null && throwException)
            {
                throw new ArgumentException(string.Format("No resource \"{0}\" in \"{1}\" of assembly \"{2}\"",
                    resourceKey, resourceDictionary, resourceAssembly), "resourceKey");
            }

            return value as T;
        }

        /// <summary>
        /// The ResourceManager of the class named resourceDictionary in the named assembly, or null
        /// when the assembly has no such class
        /// </summary>
        private ResourceManager GetResourceManager(string resourceAssembly, string resourceDictionary)
        {
            string cacheKey = resourceAssembly + ":" + resourceDictionary;
            lock (resourceManagers)
            {
                ResourceManager resourceManager;
                if (resourceManagers.TryGetValue(cacheKey, out resourceManager))
                    return resourceManager;

                // The resources of a Res class are embedded under the class's full name, so the
                // class is found from the resource name without loading every type of the assembly.
                Assembly assembly = FindAssembly(resourceAssembly);
                if (assembly != null)
                {
                    string suffix = "." + resourceDictionary + ".resources";
                    foreach (string resourceName in assembly.GetManifestResourceNames())
                    {
                        if (!resourceName.EndsWith(suffix, StringComparison.Ordinal))
                            continue;

                        Type type = assembly.GetType(resourceName.Substring(0, resourceName.Length - ".resources".Length));
                        PropertyInfo property = type == null ? null : type.GetProperty("ResourceManager",
                            BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                        if (property != null && typeof(ResourceManager).IsAssignableFrom(property.PropertyType))
                        {
                            resourceManager = (ResourceManager)property.GetValue(null, null);
                            break;
                        }
                    }
                }

                // Only found managers are kept, so an assembly loaded later is still searched.
                if (resourceManager != null)
                    resourceManagers[cacheKey] = resourceManager;
                return resourceManager;
            }
        }

        private static Assembly FindAssembly(string name)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.GetName().Name == name)
                    return assembly;
            }

            try
            {
                return Assembly.Load(new AssemblyName(name));
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
