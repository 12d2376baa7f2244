/*
 * Serializable inspector pair of a row's root object and its HealingPlayersPanel, wrapped by a
 * scrolling-list element that copies the panel and caches the root's transform and CanvasGroup at
 * construction.
 */
using System;
using UnityEngine;

namespace CricketManager.Game
{
    [Serializable]
    public class UiElemContainerHospitalPlayers
    {
        [SerializeField] private GameObject _elementGo;
        [SerializeField] private HealingPlayersPanel _panel;
        public GameObject ElementGo
        { get { return _elementGo; } }

        public HealingPlayersPanel Panel
        {
            get { return _panel; }
        }
    }

    public class UiElementHospitalPlayers : IUIScrollingElement
    {
        public UiElementHospitalPlayers(UiElemContainerHospitalPlayers buttonObject)
        {
            UiGameObject = buttonObject.ElementGo;
            UiTransform = UiGameObject.transform;
            // GetComponent yields null if the root has no CanvasGroup; the root itself must be
            // assigned or the previous line throws.
            UiCanvasGroup = UiGameObject.GetComponent<CanvasGroup>();
            Panel = buttonObject.Panel;
        }

        public CanvasGroup UiCanvasGroup { get; private set; }
        public GameObject UiGameObject { get; private set; }
        public Transform UiTransform { get; private set; }
        public HealingPlayersPanel Panel { get; private set; }
        public float Offset { get; set; }
    }
}
