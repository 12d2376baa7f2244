/*
 * Share popups: each Show method takes its subject, such as an image type, characteristic, skill,
 * contract, building with level, currency or trophy index. Each also takes a SharePopupInfo and an
 * onShareClick callback that receives a SharePopupInfo. Initialize takes animation, game data,
 * sounds and resources.
 */
using System;

namespace CricketManager.Game
{
    public interface ISharePopup
    {
        bool CanShowPopup { get; set; }

        SharePopupInfo NewLevelShare { get; set; }

        void Initialize(IUiAnimationAlternative uiAnimation, IUserGameData gameData,
            ISoundsController soundsController, IResourcesManager resourcesManager);

        void ShowPopup(EShareImageType shareType,
            SharePopupInfo popupInfo,
            Action<SharePopupInfo> onShareClick);

        void ShowTrainingCharacteristicPopup(EPlayerCharacteristicType characteristicType,
            SharePopupInfo popupInfo,
            Action<SharePopupInfo> onShareClick);

        void ShowTrainingSkillPopup(ESpecializationType skillType,
            SharePopupInfo popupInfo,
            Action<SharePopupInfo> onShareClick);

        void ShowContractPopup(EContractTypes contractTypes,
            SharePopupInfo popupInfo,
            Action<SharePopupInfo> onShareClick);

        void ShowBuildingUpgradedPopup(EShareImageType buildingType,
            int level,
            SharePopupInfo popupInfo,
            Action<SharePopupInfo> onShareClick);

        void ShowDailyBonusPopup(ECurrencyType currencyType,
            SharePopupInfo popupInfo,
            Action<SharePopupInfo> onShareClick);

        /// <summary>
        /// Trophies are picked by an int index, not by an enum.
        /// </summary>
        void ShowTrophiePopup(int trophyIndex,
            SharePopupInfo popupInfo,
            Action<SharePopupInfo> onShareClick);
    }
}
