using System.Collections;
using System.Collections.Generic;
using UnityEngine.ResourceManagement.AsyncOperations;

public static class AddressablesHelper
{
    /// <summary>
    /// Yields until every handle in the list is done.
    /// </summary>
    public static IEnumerator WaitForHandles<T>(List<AsyncOperationHandle<T>> handles)
    {
        while (!handles.TrueForAll(handle => handle.IsDone))
            yield return null;
    }
}
