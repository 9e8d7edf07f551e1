/*
 * Builds an in-memory library of vector element properties, keyed by class number plus protocol,
 * and answers lookups from it. Initialize cuts the flat resource list into batches of
 * ProgresDivider, stores each batch in the shared iResDescr field and runs ThreadWorker on the UI
 * dispatcher. ThreadWorker deserializes each descriptor and registers it under one Key in two
 * parallel dictionaries. The lookup methods read only those dictionaries, so they find nothing
 * until Initialize has filled them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using HEL;
using WELLERO.Model;
using Utils.IO;


namespace VelviBex.Model
{
    public static class VectorElementsManager
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Batch size and progress step: 25 descriptors give batches 0–9, 10–19 and 20–24, reported
        /// as progress 1, 2, 3.
        /// </summary>
        public const int ProgresDivider = 10;

        #region TypeNumberToResourceDescriptor colection
        private static Dictionary<Key, ResourceDescriptor> fTypeNumbersToResourceDescriptorsResourceDescriptors;
        private static Dictionary<Key, VEProperties> fTypeNumbersToVEPropertiesVEProperties;
        /// <summary>
        /// Hands the current batch from Initialize to ThreadWorker, which takes no parameters; it
        /// is replaced for every batch.
        /// </summary>
        private static List<ResourceDescriptor> iResDescr;

        /// <summary>
        /// Created on first use with room for 512 entries; it holds the same keys as
        /// TypeNumbersToVEProperties.
        /// </summary>
        private static Dictionary<Key, ResourceDescriptor> TypeNumbersToResourceDescriptors
        {
            get
            {
                if (fTypeNumbersToResourceDescriptorsResourceDescriptors == null)    fTypeNumbersToResourceDescriptorsResourceDescriptors = new Dictionary<Key, ResourceDescriptor>(512);
                return fTypeNumbersToResourceDescriptorsResourceDescriptors;
            }
        }

        private static Dictionary<Key, VEProperties> TypeNumbersToVEProperties
        {
            get
            {
                if (fTypeNumbersToVEPropertiesVEProperties == null)
                    fTypeNumbersToVEPropertiesVEProperties = new Dictionary<Key, VEProperties>(512); return fTypeNumbersToVEPropertiesVEProperties;
            }
        }
        #endregion

        #region Initialization
        public static void Initialize(IProgressContext progressContext, Dispatcher uiDispatcher)
        {
            try
            {                               
                List<ResourceDescriptor> list = LibraryDirectories.VectorElementsFlatListForResourcesOnly;
                int j = 0;
                for (int i = 0; i < list.Count; i += ProgresDivider)
                {
                    iResDescr = new List<ResourceDescriptor>();
                    
                    for (int k = i; k < i + ProgresDivider && k < list.Count; k++)
                    {
                        iResDescr.Add(list[k]);
                    }
                    // Invoke blocks until ThreadWorker has finished, so iResDescr is not replaced
                    // while the batch is still being read.
                    uiDispatcher.Invoke(DispatcherPriority.Normal, new Action(ThreadWorker));

                    if (progressContext != null)
                    {
                        j++;
                        progressContext.UpdateProgress(j);
                    }
                }
                // Not reached after an exception, which is only logged; the dictionaries then keep
                // whatever was added before the failure.
                if (progressContext != null) progressContext.Finish();
            }
            catch (Exception exception)
            {
                Log.Error("Error during library initialization.", exception);
            }
        }
        #endregion

        #region Services
        public static List<Key> AllVETypeNumbers
        {
            get { return TypeNumbersToResourceDescriptors.Keys.ToList(); }
        }
        
        public static ResourceDescriptor GetResourceDescriptorForTypeNumber(Key key)
        {
            // Throws KeyNotFoundException for a key that was never registered.
            return TypeNumbersToResourceDescriptors[key];
        }
        
        public static VEProperties GetVEPropertiesCloneForTypeNumber(Key key)
        {
            // Stays null when the key is missing or cloning fails; the error goes to the console
            // and is not rethrown.
            VEProperties ret = null;
            try
            {
                ret = TypeNumbersToVEProperties[key].CloneAsVEProperties();
            }
            catch (Exception ex)
            {
                Console.Write("GetVEPropertiesCloneForTypeNumber exception " + ex.ToString());
            }
            return ret;   
        }
        
        /// <summary>
        /// Returns the stored instance itself, so changes to it show up in every later clone.
        /// </summary>
        public static VEProperties GetDirectVEPropertiesReferenceForTypeNumber(Key key)
        {
            return TypeNumbersToVEProperties[key];
        }
        
        public static bool IsVEWithFileNamePresent(string veFileName)
        {
            // Compares file names case-insensitively through ToLower; SingleOrDefault throws if
            // more than one entry matches.
            VEProperties veProperty = TypeNumbersToVEProperties.Values.Where(b => !string.IsNullOrEmpty(b.VectorElementFileName) && b.VectorElementFileName.ToLower().Equals(veFileName.ToLower())).SingleOrDefault();
            return veProperty != null;
        }
        
        public static VEProperties GetDirectVEPropertiesReferenceForFileName(string veFileName)
        {
            // Single throws when no entry, or more than one entry, has this file name.
            return TypeNumbersToVEProperties.Values.Where(e => !string.IsNullOrEmpty(e.VectorElementFileName) && e.VectorElementFileName.ToLower().Equals(veFileName.ToLower())).Single();
        }
        #endregion

        #region Entry type
        /// <summary>
        /// Equals and GetHashCode compare by value, so a newly built Key finds an entry stored
        /// under another instance.
        /// </summary>
        public class Key
        {
            private int classID;
            private VEProtocol protocol;

            public Key(int Class, VEProtocol Protocol)
            {
                this.Class = Class;
                this.Protocol = Protocol;
            }

            /// <summary>
            /// A null or empty protocol yields the enum default; any other text must name a
            /// VEProtocol member, or Enum.Parse throws.
            /// </summary>
            public Key(int Class, string Protocol)
            {
                this.Class = Class;
                if (Protocol != null && Protocol.Length != 0)
                {
                    this.Protocol = (VEProtocol)Enum.Parse(typeof(VEProtocol), Protocol);
                }
                else
                {
                    this.Protocol = default(VEProtocol);
                }
            }

            public int Class { get { return classID; } set { classID = value; } }
            public VEProtocol Protocol { get { return protocol; } set { protocol = value; } }

            public override bool Equals(object obj)
            {
                Key other = obj as Key;
                if (other == null)
                {
                    return false;
                }
                return other.Class == Class && protocol == other.Protocol;
            }

            public override int GetHashCode()
            { 
                // Class 3 with protocol value 2 gives 17 * 3 + 2 = 53; keys that are equal always
                // get equal hashes.
                return 17 * Class.GetHashCode() + ((int)Protocol).GetHashCode();
            }
        }
        #endregion

        private static void ThreadWorker()
        {
            try
            {
                // An exception stops the rest of this batch only; Initialize goes on to the next
                // batch.
                foreach (ResourceDescriptor resDescr in iResDescr)
                {
                    VEProperties veProperty = VEProperties.BinaryDeserialize(resDescr);
                    // This name is what IsVEWithFileNamePresent and
                    // GetDirectVEPropertiesReferenceForFileName search for.
                    veProperty.VectorElementFileName = resDescr.FileNameWithoutExtension;
                    foreach (VSEInVEProperties vseInVEProperty in veProperty.VectorSubElements)
                    {
                        VSEProperties vseProperty = vseInVEProperty.VSE;
                    }
                    Key key = new Key(veProperty.Class, veProperty.Protocol);
                    // Add throws on a duplicate key; since this call comes first, a duplicate is
                    // added to neither dictionary.
                    TypeNumbersToResourceDescriptors.Add(key, resDescr);
                    TypeNumbersToVEProperties.Add(key, veProperty);
                }
            }
            catch (Exception exception)
            {
                Log.Error("Error during library initialization.", exception);
            }
        }
    }
}
