/*
 * Groups ResourceDescriptor entries under a settable name, with a list that callers fill and read
 * directly.
 */
using System;
using System.Collections.Generic;

namespace Utils.IO
{
    public class ResourceDescriptorBag
    {
        private List<ResourceDescriptor> resourceDescriptors;
        private String name;

        public ResourceDescriptorBag()
        {
            ResourceDescriptors = new List<ResourceDescriptor>();
        }

        public String Name
        {
            get { return name; }
            set { name = value; }
        }

        public List<ResourceDescriptor> ResourceDescriptors
        {
            get { return resourceDescriptors; }
            // Only the constructor assigns this list, so ResourceDescriptors is never null once an
            // instance exists.
            private set { resourceDescriptors = value; }
        }
    }
}
