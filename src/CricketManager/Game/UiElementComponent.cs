/*
 * Empty MonoBehaviour marked Serializable; it adds no fields or behaviour.
 */
namespace CricketManager.Game {
    using System;
    using UnityEngine;

    [Serializable]
    public class UiElementComponent : MonoBehaviour{
    }
}
