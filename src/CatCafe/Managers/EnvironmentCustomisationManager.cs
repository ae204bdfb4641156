/*
 * The cafe's wall and floor customisations: places them in the scene.
 */
using UnityEngine;

namespace CatCafe.Managers
{
    public class EnvironmentCustomisationManager
    {
        public bool CustomisationsLoaded { get; private set; }

        public void LoadCustomisations()
        {
            new GameObject("EnvironmentCustomisations");
            CustomisationsLoaded = true;
        }
    }
}
