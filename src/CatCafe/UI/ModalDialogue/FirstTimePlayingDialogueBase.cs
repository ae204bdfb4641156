/*
 * The dialogue shown to a player on their first game: a title and its description lines, keyed by
 * localisation keys.
 */
using System;
using CatCafe.Enums;
using UnityEngine;

namespace CatCafe.UI.ModalDialogue
{
    public class FirstTimePlayingDialogueBase
    {
        public string TitleKey { get; }
        public Sprite Icon { get; }
        public bool ShowCloseButton { get; }
        public ModalDialogueType DialogueType { get; }
        public Action OnClosed { get; }
        public string[] DescriptionKeys { get; }

        public FirstTimePlayingDialogueBase(string titleKey, Sprite icon, bool showCloseButton, ModalDialogueType dialogueType, Action onClosed, params string[] descriptionKeys)
        {
            TitleKey = titleKey;
            Icon = icon;
            ShowCloseButton = showCloseButton;
            DialogueType = dialogueType;
            OnClosed = onClosed;
            DescriptionKeys = descriptionKeys;
        }
    }
}
