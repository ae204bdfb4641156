/*
 * Daily mini interactions, open from MINI_INTERACTION_LEVEL.
 */
namespace CatCafe.Managers
{
    public class MiniInteractionManager
    {
        private const int MINI_INTERACTION_LEVEL = 3;

        public bool PlayerEligible { get; private set; }

        /// <summary>
        /// The caller supplies the level: level 3 or above makes the player eligible, and level 2
        /// does not.
        /// </summary>
        public void CheckIfPlayerEligibleForMiniInteractions(int playerLevel)
        {
            PlayerEligible = playerLevel >= MINI_INTERACTION_LEVEL;
        }
    }
}
