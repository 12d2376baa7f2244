/*
 * Shows special-moment and transition images with optional completion callbacks, and raises events
 * when an image is shown or hidden.
 */
using System;

namespace CricketManager.Game
{
    public interface ISpecialMomentImagesController
    {
        void SetupPopup();

        void Dispose();

        void AnimateSpecialMoment(ESpecialMoments specialMomentType, Action callback = null);

        void AnimateTransitionImage(Action callback = null);

        void HideSpecialImage();

        event EventHandler OnSpecialMomentImageShowed;

        event EventHandler OnSpecialMomentImageHided;
    }
}
