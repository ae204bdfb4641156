/*
 * Asset bundles. The art ships with the program here, so registering the bundle manifest only
 * records that it is registered.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Talbefen.Extensions.Managers
{
    public class AssetBundleManager
    {
        public bool ManifestRegistered { get; private set; }

        public IEnumerator RegisterBundleManifestFromStreamingAssets(bool forceReload, Action onRegistered, bool logErrors)
        {
            yield return null;
            ManifestRegistered = true;
            Debug.Log("Asset bundle manifest registered");
            onRegistered?.Invoke();
        }
    }
}
