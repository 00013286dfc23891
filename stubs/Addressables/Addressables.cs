// Plain stand-in of Addressables (UnityEngine.AddressableAssets and UnityEngine.ResourceManagement) for running the game without Unity.
using System;
using System.Collections.Generic;
using UnityEngine.AddressableAssets.ResourceLocators;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace UnityEngine.AddressableAssets
{
    /// <summary>
    /// A catalog filled by the host; every operation completes at once. An asset's address (its locations' PrimaryKey)
    /// is the first key it was registered under; later keys act as labels.
    /// </summary>
    public static class Addressables
    {
        private class Location : IResourceLocation
        {
            public string PrimaryKey { get; set; }
            public Object asset;
        }

        private static readonly Dictionary<object, List<Object>> _catalog = new Dictionary<object, List<Object>>();
        private static readonly Dictionary<Object, string> _addresses = new Dictionary<Object, string>();

        static Addressables() => EngineLoop.Resetting += () =>
        {
            _catalog.Clear();
            _addresses.Clear();
        };

        /// <summary>Stand-in: the host adds an asset under a key or label.</summary>
        public static void RegisterAsset(object key_or_label, Object asset)
        {
            if (!_catalog.TryGetValue(key_or_label, out List<Object> assets)) _catalog[key_or_label] = assets = new List<Object>();
            assets.Add(asset);
            _addresses.TryAdd(asset, key_or_label.ToString());
        }

        /// <summary>
        /// The result is null here, while Addressables completes with the content catalog's
        /// resource locator.
        /// </summary>
        public static AsyncOperationHandle<IResourceLocator> InitializeAsync() => new AsyncOperationHandle<IResourceLocator>(null, AsyncOperationStatus.Succeeded);

        public static AsyncOperationHandle<IList<IResourceLocation>> LoadResourceLocationsAsync(object key, Type type = null)
        {
            List<IResourceLocation> locations = new List<IResourceLocation>();
            if (_catalog.TryGetValue(key, out List<Object> assets))
            {
                foreach (Object asset in assets)
                {
                    if (type == null || type.IsInstanceOfType(asset)) locations.Add(new Location { PrimaryKey = _addresses[asset], asset = asset });
                }
            }

            return new AsyncOperationHandle<IList<IResourceLocation>>(locations, AsyncOperationStatus.Succeeded);
        }

        /// <summary>
        /// This stub returns the registered object at once, while Addressables loads the asset
        /// asynchronously. A location not made by this stub throws an InvalidCastException here.
        /// </summary>
        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(IResourceLocation location)
            => ((Location)location).asset is TObject result
                ? new AsyncOperationHandle<TObject>(result, AsyncOperationStatus.Succeeded)
                : new AsyncOperationHandle<TObject>(default, AsyncOperationStatus.Failed);
    }

    [Serializable]
    public class AssetReference
    {
        [SerializeField] private string _key;

        public AssetReference(string guid) => _key = guid;

        public virtual object RuntimeKey => _key;
    }
}

namespace UnityEngine.AddressableAssets.ResourceLocators
{
    public interface IResourceLocator { }
}

namespace UnityEngine.ResourceManagement.ResourceLocations
{
    public interface IResourceLocation
    {
        string PrimaryKey { get; }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus
    {
        None,
        Succeeded,
        Failed
    }

    /// <summary>Handles are made finished, so a Completed handler added to one is called at once.</summary>
    public struct AsyncOperationHandle<TObject>
    {
        internal AsyncOperationHandle(TObject result, AsyncOperationStatus status)
        {
            Result = result;
            Status = status;
        }

        public TObject Result { get; }
        public AsyncOperationStatus Status { get; }
        public bool IsDone => Status != AsyncOperationStatus.None;

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add => value?.Invoke(this);
            remove { }
        }

        public TObject WaitForCompletion() => Result;
    }
}
