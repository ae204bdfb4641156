/*
 * The player's mailbox on the game's server: each mail is applied once (support drops give their
 * soft currency) and then deleted from the server.
 */
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Instances;
using UnityEngine;
using UPlatform;
using Zenject;

namespace CatCafe.Managers
{
    public class MailboxManager
    {
        private PlatformServer<WorldInstance, CatCafePublicData> _platformServer;
        private WorldManager _worldManager;
        private InventoryManager _inventoryManager;

        [Inject]
        private void Initialize(PlatformServer<WorldInstance, CatCafePublicData> platformServer, WorldManager worldManager, InventoryManager inventoryManager)
        {
            _platformServer = platformServer;
            _worldManager = worldManager;
            _inventoryManager = inventoryManager;
        }

        public void CheckForMail()
        {
            _platformServer.GetMail(HandleMailbox);
        }

        private void HandleMailbox(MailboxData mailbox)
        {
            if (mailbox == null || !mailbox.IsSuccessStatusCode || mailbox.mailItems == null)
            {
                return;
            }

            foreach (MailItem mail in mailbox.mailItems)
            {
                // A mail whose deletion did not reach the server comes back; it is not applied again.
                if (!_worldManager.WorldInstance.ReadMailIDs.Contains(mail.id))
                {
                    _worldManager.WorldInstance.ReadMailIDs.Add(mail.id);
                    ApplyMail(mail);
                }

                _platformServer.DeleteMail(mail.id, data => { });
            }
        }

        private void ApplyMail(MailItem mail)
        {
            Debug.LogFormat("Mail {0} from {1}, type {2}", mail.id, mail.sender, mail.data?.mailType);

            if (mail.data is SupportMailBody support)
            {
                _inventoryManager.ModifyCurrency(Currency.SC, support.amount);
            }
        }
    }
}
