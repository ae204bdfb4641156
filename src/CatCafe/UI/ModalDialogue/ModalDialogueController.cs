/*
 * Shows modal dialogues one at a time, in the order they were queued.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CatCafe.UI.ModalDialogue
{
    public class ModalDialogueController
    {
        public Queue<FirstTimePlayingDialogueBase> DialogueQueue { get; } = new Queue<FirstTimePlayingDialogueBase>();

        public void AddModalDialogueToQueue(FirstTimePlayingDialogueBase dialogue)
        {
            DialogueQueue.Enqueue(dialogue);
            Debug.Log("Modal dialogue queued: " + dialogue.TitleKey);
        }
    }
}
