/*
 * Snapshot mode: tells listeners when a snapshot is about to be taken (so UI such as customer
 * notes hides) and when it is done, and whether it was of the full cafe.
 */
namespace CatCafe.UI
{
    using System;

    public class SnapshotModeUIController
    {
        public event Action OnSnapshotReady;
        public event Action<bool> OnSnapshotComplete;

        public void SnapshotReady()
        {
            if (this.OnSnapshotReady != null)
                this.OnSnapshotReady();
        }

        public void SnapshotComplete(bool fullCafe)
        {
            if (this.OnSnapshotComplete != null)
                this.OnSnapshotComplete(fullCafe);
        }
    }
}
