/*
 * Starts the managers that run only once the game is up (the store) and tells whether it is up.
 */
using Zenject;

namespace CatCafe.Managers
{
    public class StartableManager
    {
        private bool _gameStarted;
        private StorefrontManager _storefrontManager;

        [Inject]
        private void Initialize(StorefrontManager storefrontManager)
        {
            _storefrontManager = storefrontManager;
        }

        public void GameStarted()
        {
            _storefrontManager.InitialisePurchasing();
            _gameStarted = true;
        }

        public bool IsGameStarted()
        {
            return _gameStarted;
        }
    }
}
