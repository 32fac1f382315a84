// Stand-in for the Addressables 0.x operation types in UnityEngine.ResourceManagement (the package is not on this machine): yieldable operations with status, result and a Completed event.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.ResourceManagement
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    // A coroutine can `yield return` an operation: MoveNext stays true until it is done.
    public interface IAsyncOperation : IEnumerator
    {
        AsyncOperationStatus Status { get; }
        bool IsDone { get; }
        float PercentComplete { get; }
        Exception OperationException { get; }
        event Action<IAsyncOperation> Completed;
        void Release();
    }

    public interface IAsyncOperation<TObject> : IAsyncOperation
    {
        TObject Result { get; }
        new event Action<IAsyncOperation<TObject>> Completed;
    }

    // Where an asset lives: its address (PrimaryKey) and its internal id (path).
    public interface IResourceLocation
    {
        string InternalId { get; }
        string ProviderId { get; }
        string PrimaryKey { get; }
        IList<IResourceLocation> Dependencies { get; }
        bool HasDependencies { get; }
    }
}
