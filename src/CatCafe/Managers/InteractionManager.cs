/*
 * The interactions between the cats and their furniture: one per loaded cat.
 */
using System.Collections.Generic;
using Zenject;

namespace CatCafe.Managers
{
    public class InteractionManager
    {
        public Dictionary<string, string> CatInteractions { get; } = new Dictionary<string, string>();

        private WorldManager _worldManager;

        [Inject]
        private void Initialize(WorldManager worldManager)
        {
            _worldManager = worldManager;
        }

        public void InitializeLoadedCatInteractionInstances()
        {
            // The map is rebuilt from scratch on each call.
            CatInteractions.Clear();
            var furniture = _worldManager.WorldInstance.Furniture;
            for (int i = 0; i < _worldManager.WorldInstance.Cats.Count; i++)
            {
                // Cats take the owned furniture IDs in turn, wrapping with i % Count. With 5 cats
                // and 2 pieces, cats 0, 2 and 4 get piece 0, and cats 1 and 3 get piece 1. With no
                // furniture, every cat maps to null.
                CatInteractions[_worldManager.WorldInstance.Cats[i].ItemID] = furniture.Count > 0 ? furniture[i % furniture.Count] : null;
            }
        }
    }
}
