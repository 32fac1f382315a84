// Stand-in for Addressables' UnityEngine.ResourceManagement.ResourceLocations and .Exceptions (the package is not on this machine): a plain resource location and the invalid-key error.
using System;
using System.Collections.Generic;

namespace UnityEngine.ResourceManagement.ResourceLocations
{
    public class ResourceLocationBase : IResourceLocation
    {
        readonly List<IResourceLocation> dependencies;

        public ResourceLocationBase(string name, string id, string providerId, params IResourceLocation[] dependencies)
        {
            PrimaryKey = name;
            InternalId = id;
            ProviderId = providerId;
            this.dependencies = new List<IResourceLocation>(dependencies ?? new IResourceLocation[0]);
        }

        public string InternalId { get; }
        public string ProviderId { get; }
        public string PrimaryKey { get; }
        public IList<IResourceLocation> Dependencies => dependencies;
        public bool HasDependencies => dependencies.Count > 0;
        public override string ToString() => InternalId;
    }
}

namespace UnityEngine.ResourceManagement.Exceptions
{
    // The OperationException of a load whose key holds nothing.
    public class InvalidKeyException : Exception
    {
        public object Key { get; }
        public InvalidKeyException(object key) : base("No asset found for key '" + key + "'.") { Key = key; }
    }
}
