/*
 * Downloadable content. There is no content server here: retrieving the manifest gives an empty
 * manifest (no bundles, no strings) and completes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CatCafe.Managers
{
    public class DLCManifest
    {
        public List<string> Bundles = new List<string>();
        /// <summary>
        /// Strings file under persistentDataPath, when the content brings strings.
        /// </summary>
        public string StringsFile;
    }

    public class DLCManager
    {
        public DLCManifest Manifest { get; private set; }

        public void RetrieveManifestAndRequiredDLC(bool forceDownload, Action onComplete)
        {
            Manifest = new DLCManifest();
            Debug.Log("DLC manifest retrieved: nothing to download");
            onComplete?.Invoke();
        }
    }
}
