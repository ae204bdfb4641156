/*
 * The back button (Android back, Escape): registered actions run from the highest priority down
 * until one reports it handled the press.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Talbefen.Extensions.Managers
{
    public enum BackButtonMethodIndex
    {
        Low,
        Medium,
        High
    }

    public class BackButtonManager
    {
        private readonly Dictionary<string, KeyValuePair<BackButtonMethodIndex, Func<bool>>> _actions = new Dictionary<string, KeyValuePair<BackButtonMethodIndex, Func<bool>>>();

        /// <summary>
        /// Adds the action under its key, replacing one added before under the same key.
        /// </summary>
        public void AddBackButtonAction(string key, Func<bool> action, BackButtonMethodIndex index)
        {
            _actions[key] = new KeyValuePair<BackButtonMethodIndex, Func<bool>>(index, action);
        }

        public void TriggerBackButton()
        {
            foreach (var action in _actions.Values.OrderByDescending(a => a.Key).ToList())
            {
                if (action.Value())
                {
                    return;
                }
            }
        }
    }
}
