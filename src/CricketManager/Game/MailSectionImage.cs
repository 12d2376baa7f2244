/*
 * Serializable inspector entry pairing a name and a letter content type with a sprite; code can
 * only read the three values, which come from serialization.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    [Serializable]
    public class MailSectionImage
    {
        [SerializeField]
        private string _imageName;
        [SerializeField]
        private Sprite _mailImage;
        [SerializeField]
        private ELetterContentType _letterContentType;

        public string ImageName
        {
            get { return _imageName; }
        }

        public Sprite MailImage
        {
            get { return _mailImage; }
        }

        public ELetterContentType LetterContentType
        {
            get { return _letterContentType; }
        }
    }
}
