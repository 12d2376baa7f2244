using System;
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
    /// <summary>
    /// Represents MessageBox app. state parameters.
    /// </summary>
    internal class MessageBoxParams : IPopupController
    {
        private MessageBoxState _parentState;

        public string Title;
        public string Message;
        public MessageTypeId MessageType;
        public Action<PopupButtonId> CloseHandler;

        /// <summary>
        /// Set when Dispose runs before a state is attached, so the close can be applied once the
        /// box is shown.
        /// </summary>
        internal bool NeedClose { get; private set; }

        /// <summary>
        /// Resets this instance to default values.
        /// </summary>
        /// <param name="parentState">MessageBox state owning this parameters instance.</param>
        internal void Reset(MessageBoxState parentState)
        {
            _parentState = parentState;
        }

        #region IPopupController Members

        /// <inheritdoc />
        public PopupTypeId PopupType { get; set; }

        /// <inheritdoc />
        public bool IsVisible
        {
            // Visibility means only that a state is attached through Reset.
            get { return _parentState != null; }
        }

        public void Dispose()
        {
            // close the MessageBox state if it is shown, otherwise mark it to be closed later
            if (_parentState != null)
            {
                _parentState.Exit();
            }
            else
            {
                NeedClose = true;
            }
        }

        #endregion //IPopupController Members

        public override string ToString()
        {
            return string.Format("{{Type={0}, MessageType={1}, Text='{2}'}}", PopupType, MessageType, Message);
        }
    }
}
