/*
 * Downloadable content: the manifest comes from the platform server, and each file it lists (the
 * bundles and the strings) is downloaded into persistentDataPath unless it is there already.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CatCafe.Injection;
using CI.HttpClient;
using Newtonsoft.Json;
using UnityEngine;
using Zenject;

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
        private readonly HttpClient _client = new HttpClient();
        private GlobalSettings _globalSettings;

        public DLCManifest Manifest { get; private set; }

        [Inject]
        private void Initialize(GlobalSettings globalSettings)
        {
            _globalSettings = globalSettings;
        }

        /// <summary>
        /// Gets the manifest, then downloads the files it lists that are missing (every file when
        /// forceDownload), then calls onComplete. A failed request logs and stops there.
        /// </summary>
        public void RetrieveManifestAndRequiredDLC(bool forceDownload, Action onComplete)
        {
            _client.Get<string>(new Uri(_globalSettings.PlatformServerUrl + "dlc/manifest"), response =>
            {
                if (!response.IsSuccessStatusCode)
                {
                    Debug.LogError("Could not retrieve the DLC manifest");
                    return;
                }

                Manifest = JsonConvert.DeserializeObject<DLCManifest>(response.Data);
                var files = new List<string>(Manifest.Bundles);
                if (!string.IsNullOrEmpty(Manifest.StringsFile))
                {
                    files.Add(Manifest.StringsFile);
                }

                Download(files.Where(file => forceDownload || !File.Exists(LocalPath(file))).ToList(), onComplete);
            });
        }

        private void Download(List<string> files, Action onComplete)
        {
            if (files.Count == 0)
            {
                Debug.Log("DLC up to date");
                onComplete?.Invoke();
                return;
            }

            string file = files[0];
            _client.Get<byte[]>(new Uri(_globalSettings.PlatformServerUrl + "dlc/files/" + Uri.EscapeDataString(file)), response =>
            {
                if (!response.IsSuccessStatusCode)
                {
                    Debug.LogError("Could not download DLC " + file);
                    return;
                }

                File.WriteAllBytes(LocalPath(file), response.Data);
                Debug.Log("DLC downloaded: " + file);
                Download(files.Skip(1).ToList(), onComplete);
            });
        }

        private static string LocalPath(string file) => Path.Combine(Application.persistentDataPath, file);
    }
}
