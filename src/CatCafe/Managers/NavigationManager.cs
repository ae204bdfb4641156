/*
 * The grid that cats and customers walk on, one cell a unit of the cafe's bounds.
 */
using Zenject;

namespace CatCafe.Managers
{
    public class NavigationManager
    {
        public bool[,] Grid { get; private set; }

        private ExpansionManager _expansionManager;

        [Inject]
        private void Initialize(ExpansionManager expansionManager)
        {
            _expansionManager = expansionManager;
        }

        /// <summary>
        /// Every cell starts walkable.
        /// </summary>
        public void RebuildNavigationGrid()
        {
            Grid = new bool[(int)_expansionManager.Bounds.x, (int)_expansionManager.Bounds.y];

            for (int x = 0; x < Grid.GetLength(0); x++)
            {
                for (int y = 0; y < Grid.GetLength(1); y++)
                {
                    Grid[x, y] = true;
                }
            }
        }
    }
}
