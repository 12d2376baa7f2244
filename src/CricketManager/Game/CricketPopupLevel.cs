/*
 * Base class for popup level roots. On start it scales the first CanvasScaler found among its
 * children by the smaller screen-to-reference ratio. Subclasses supply FinishScene, which
 * CricketPopupState calls to run the popup's exit before closing.
 */
using System;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public abstract class CricketPopupLevel : UnityLevelBehaviour<CricketPopupState, AppRoot>, ISceneFinisher
    {
        readonly Vector2 _referenceScreenResolution = new Vector2(2048f, 1536f);

        public abstract void FinishScene(Action callback);

        public override void OnStart()
        {
            base.OnStart();

            CanvasScaler canvasScaler = gameObject.GetComponentInChildren<CanvasScaler>();
            // The smaller ratio is used so the whole reference fits. For 1920x1080,
            // min(0.703, 0.9375) = 0.703.
            float heightRatio = Screen.height / _referenceScreenResolution.y;
            float widthRatio = Screen.width / _referenceScreenResolution.x;
            float minRatio = Mathf.Min(heightRatio, widthRatio);
            canvasScaler.scaleFactor = minRatio;
        }
    }
}
