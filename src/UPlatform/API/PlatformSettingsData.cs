/*
 * The platform settings the server sends: maintenance flag, version limits and error codes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UPlatform.API
{
    [Serializable]
    public class PlatformSettingsData
    {
        public bool maintenance;
        public int min_version;
        public int recommended_version;
        public List<int> errors = new List<int>();

        public bool HasErrors(bool logErrors)
        {
            if (errors == null || errors.Count == 0)
                return false;
            if (logErrors)
                Debug.LogError("Platform settings errors: " + string.Join(", ", errors));
            return true;
        }
    }
}
