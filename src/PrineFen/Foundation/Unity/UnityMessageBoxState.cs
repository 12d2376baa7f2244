namespace PrineFen.Foundation.Unity
{
    /// <summary>
    /// Represents the MessageBox application state.
    /// </summary>
    public abstract class UnityMessageBoxState : UnityAppState
    {
        /// <summary>
        /// Closes this state with specified button id.
        /// </summary>
        /// <param name="buttonId">Identifier of a button which caused state close.</param>
        public abstract void Exit(PopupButtonId buttonId);
    }
}
