/*
 * Serializable inspector container holding one mail-contact row's root object, texts, online
 * toggle, buttons and avatars, plus a scrolling-list element that copies those references. The
 * constructor taking the container also caches the root's transform and CanvasGroup, so the
 * container's root object must be assigned. The parameterless constructor leaves every reference
 * null. Offset and ContentIndex are the only members settable after construction.
 */
using System;
using CricketManager.Game;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    /// <summary>
    /// Fields are filled only through Unity serialization; the class exposes them read-only.
    /// </summary>
    [Serializable]
    public class UiElementContainerMailContacts
    {
        [SerializeField] private GameObject _elementGo;
        [SerializeField] private Text _nameText;
        [SerializeField] private Text _teamNameText;
        [SerializeField] private Text _responseText;
        [SerializeField] private Toggle _onlineToggle;
        [SerializeField] private Button _sellButton;
        [SerializeField] private Button _buyButton;
        [SerializeField] private Button _responseButton;
        [SerializeField] private Image _userAvatar;
        [SerializeField] private Image _teamAvatar;
        [SerializeField] private Button _closeButton;

        public Button CloseButton
        {
            get { return _closeButton; }
        }

        public GameObject ElementGo
        {
            get { return _elementGo; }
        }

        public Text NameText
        {
            get { return _nameText; }
        }

        public Text ResponseText
        {
            get { return _responseText; }
        }

        public Text TeamNameText
        {
            get { return _teamNameText; }
        }

        public Toggle OnlineToggle
        {
            get { return _onlineToggle; }
        }

        public Button SellButton
        {
            get { return _sellButton; }
        }

        public Button BuyButton
        {
            get { return _buyButton; }
        }

        public Button ResponseButton
        {
            get { return _responseButton; }
        }

        public Image UserAvatar
        {
            get { return _userAvatar; }
        }

        public Image TeamAvatar
        {
            get { return _teamAvatar; }
        }
    }
}

public class UiElementMailContacts : IUIScrollingElement
{
    /// <summary>
    /// Copies the references one to one; Offset and ContentIndex start at zero.
    /// </summary>
    public UiElementMailContacts(UiElementContainerMailContacts buttonObject)
    {
        UserAvatar = buttonObject.UserAvatar;
        TeamAvatar = buttonObject.TeamAvatar;
        NameText = buttonObject.NameText;
        ResponseText = buttonObject.ResponseText;
        TeamNameText = buttonObject.TeamNameText;
        OnlineToggle = buttonObject.OnlineToggle;
        SellButton = buttonObject.SellButton;
        BuyButton = buttonObject.BuyButton;
        ResponseButton = buttonObject.ResponseButton;
        UiGameObject = buttonObject.ElementGo;
        // Transform and CanvasGroup are derived from ElementGo, so it must be assigned;
        // GetComponent yields null when no CanvasGroup is attached.
        UiTransform = UiGameObject.transform;
        UiCanvasGroup = UiGameObject.GetComponent<CanvasGroup>();
        CloseButton = buttonObject.CloseButton;
    }

    /// <summary>
    /// Leaves all references null and both numeric members zero.
    /// </summary>
    public UiElementMailContacts()
    {
    }

    public Button CloseButton { get; private set; }
    public CanvasGroup UiCanvasGroup { get; private set; }
    public GameObject UiGameObject { get; private set; }
    public Transform UiTransform { get; private set; }
    public Text NameText { get; private set; }
    public Text ResponseText { get; private set; }
    public Text TeamNameText { get; private set; }
    public Toggle OnlineToggle { get; private set; }
    public Button SellButton { get; private set; }
    public Button BuyButton { get; private set; }
    public Button ResponseButton { get; private set; }
    public Image UserAvatar { get; private set; }
    public Image TeamAvatar { get; private set; }
    public float Offset { get; set; }
    /// <summary>
    /// Set by neither constructor; callers assign it.
    /// </summary>
    public int ContentIndex { get; set; }
}
