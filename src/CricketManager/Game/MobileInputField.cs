/*
 * An InputField that, on mobile, slides a shared screen root up so the focused field clears the
 * on-screen keyboard, and can buffer text to restore it when editing ends. Every instance joins a
 * static list and shares static state: one keyboard-tracking coroutine, one slide coroutine with
 * its owner, the keyboard size and the target root position. A selected field is processed at once
 * in the editor or on non-mobile platforms, and on mobile once the tracker sees a keyboard.
 * Processing fixes initial positions, computes a target and starts the slide; ending the edit sets
 * the target back to the rest position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class MobileInputField : InputField
    {
        private const float cMovementTime = 0.3f;

        /// <summary>
        /// Keyboard heights at or below this count as not yet shown, so processing waits.
        /// </summary>
        private const float cFloatMinPrecision = 0.001f;

        [SerializeField] private Transform _screenRoot;
        
        [SerializeField]
        private Transform _fadingPanel;

        [SerializeField] private bool _useMultiLineFix;

        /// <summary>
        /// Static so only one slide runs at a time across all fields; _movementOwner records which
        /// field started it.
        /// </summary>
        private static Coroutine _movementCoroutine;
        private static MobileInputField _movementOwner;
        private static Coroutine _keyboardSizeTracker;

        private CanvasScaler _canvasScaler;
        private RectTransform _rectTransform;
        private Vector3 _initialRootPosition;
        private Vector3 _initialInputPosition;

        private bool _initialPositionSet;
        private bool _isOverlap;
        private bool _isEditing;
        private bool _requireProcessing;
        private bool _isCaretMovedToEnd;
        private string _bufferText = string.Empty;

        private static List<MobileInputField> _mobileInputFields = new List<MobileInputField>();

        private static Vector2 _keyboardSize = Vector2.zero;
        private static Vector3 _targetRootPosition = Vector3.zero;

        protected override void Start()
        {
            base.Start();
            _mobileInputFields.Add(this);

            // These listeners are added even without a screen root; with one, end edit also runs
            // ResetRootPosition after the text restore registered here.
            if (_useMultiLineFix)
            {
                onValueChanged.AddListener(OnValueChanged);
                onEndEdit.AddListener(OnTextEditingFinished);
            }

            if (_screenRoot == null)
            {
                return;
            }

            _initialRootPosition = _screenRoot.position;
            _rectTransform = GetComponent<RectTransform>();
            _canvasScaler = GetComponentInParent<CanvasScaler>();
            onEndEdit.AddListener(s => { ResetRootPosition(); });
        }

        public override void OnSelect(UnityEngine.EventSystems.BaseEventData eventData)
        {
            base.OnSelect(eventData);
            _isEditing = true;
            _requireProcessing = true;

            if (Application.isEditor || !Application.isMobilePlatform)
            {
                ProcessSelection();
            }
            else
            {
                // The tracker is static, so one coroutine serves every field; it runs on whichever
                // field started it.
                if (_keyboardSizeTracker == null)
                {
                    _keyboardSizeTracker = StartCoroutine(TrackKeyboardSize());
                }
            }
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();
            if (!_useMultiLineFix)
            {
                return;
            }

            // While the keyboard is hidden the flag is armed; on the first frame it is visible
            // again the text is reassigned through an empty string, so this happens once per
            // keyboard opening.
            if (!TouchScreenKeyboard.visible)
            {
                _isCaretMovedToEnd = true;
            }

            if (TouchScreenKeyboard.visible && _isCaretMovedToEnd)
            {
                var tempText = text;
                text = string.Empty;
                text = tempText;
                _isCaretMovedToEnd = false;
            }
        }

        private void ProcessSelection()
        {
            // Every registered field records its position first, so this field's
            // _initialInputPosition is set before CalculateTargetPosition uses it.
            foreach (var mobileInput in _mobileInputFields)
            {
                if (mobileInput != null)
                {
                    mobileInput.SetInitialPosition();
                }
            }

            if (_screenRoot != null)
            {
                CalculateTargetPosition();
                MoveRoot();
            }

            placeholder.gameObject.SetActive(false);
        }

        private void SetInitialPosition()
        {
            // Captured once only, so positions read later while the root is raised do not replace
            // the rest position.
            if (!_initialPositionSet)
            {
                _initialInputPosition = transform.position;
                _initialPositionSet = true;
            }
        }

        private void ResetRootPosition()
        {
            _requireProcessing = false;
            _isEditing = false;
            _targetRootPosition = _initialRootPosition;
            placeholder.gameObject.SetActive(true);
            var placeholderText = placeholder.GetComponent<Text>();
            if (placeholderText != null && string.IsNullOrEmpty(text))
            {
                placeholderText.enabled = true;
            }

            MoveRoot();
        }

        private void MoveRoot()
        {
            // If a slide is already running no new one starts; the running coroutine sees the
            // changed static target on its next frame and retargets.
            if (_movementCoroutine == null && _screenRoot != null)
            {
                _movementOwner = this;
                _movementCoroutine = StartCoroutine(ProcessRootMovement());
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // If the owning field is disabled mid-slide, the static handles are cleared so a later
            // MoveRoot can start again, and the fading panel is moved back.
            if (_movementOwner == this && _movementCoroutine != null)
            {
                _movementCoroutine = null;
                _movementOwner = null;
                LockInput(false);
            }
        }

        private void CalculateTargetPosition()
        {
            // Bottom edge of the field: initial y minus height times pivot y times canvas scale.
            // For y 300, height 100, pivot 0.5 and scale 2 the edge is at 200; a keyboard 500 high
            // overlaps, so the root target rises by 300. Without overlap the target keeps its
            // previous value.
            var inputYCoordinate = _initialInputPosition.y - _rectTransform.rect.height * _rectTransform.pivot.y * _canvasScaler.scaleFactor;
            _isOverlap = inputYCoordinate < _keyboardSize.y;
            if (_isOverlap)
            {
                var yOffset = _keyboardSize.y - inputYCoordinate;
                _targetRootPosition = _initialRootPosition + new Vector3(0f, yOffset, 0f);
            }
        }

        private IEnumerator ProcessRootMovement()
        {
            Vector3 startPosition = _screenRoot.transform.position;
            Vector3 targetPosition = _targetRootPosition;
            float timer = 0f;
            LockInput(true);
            // Runs for cMovementTime seconds; a target change mid-way resets the timer and starts
            // from the current position. Lerp clamps at 1, so the last frame lands exactly on the
            // target.
            while (timer < cMovementTime)
            {
                if (targetPosition != _targetRootPosition)
                {
                    timer = 0f;
                    startPosition = _screenRoot.transform.position;
                    targetPosition = _targetRootPosition;
                }

                timer += Time.deltaTime;
                var lerpValue = timer / cMovementTime;
                _screenRoot.transform.position = Vector3.Lerp(startPosition, targetPosition, lerpValue);
                yield return null;
            }

            _movementCoroutine = null;
            _movementOwner = null;
            LockInput(false);
        }

        /// <summary>
        /// Loops while any field is editing; proceedTracking is decided before processing, so the
        /// final pass still runs. Each field flagged by OnSelect is processed once, after the
        /// keyboard height passes the threshold. On exit the size resets to zero and the handle
        /// clears so the next selection restarts tracking.
        /// </summary>
        private static IEnumerator TrackKeyboardSize()
        {
            var proceedTracking = true;
            while (proceedTracking)
            {
                var tracker = false;
                foreach (var mobileInput in _mobileInputFields)
                {
                    if (mobileInput._isEditing)
                    {
                        tracker = true;
                        break;
                    }
                }

                proceedTracking = tracker;

                _keyboardSize = TouchScreenKeyboard.area.size;
                if (_keyboardSize.y > cFloatMinPrecision)
                {
                    foreach (var mobileInput in _mobileInputFields)
                    {
                        if (mobileInput._requireProcessing)
                        {
                            mobileInput.ProcessSelection();
                            mobileInput._requireProcessing = false;
                        }
                    }
                }

                yield return null;
            }

            _keyboardSize = Vector2.zero;
            _keyboardSizeTracker = null;
        }
        
        private void LockInput(bool lockInput)
        {
            // Locking activates the fading panel and moves it last so it draws above its siblings;
            // unlocking only moves it first, leaving it active.
            if (lockInput)
            {
                _fadingPanel.gameObject.SetActive(true);
                _fadingPanel.SetAsLastSibling();
            }
            else
            {
                _fadingPanel.SetAsFirstSibling();
            }
        }

        private void OnValueChanged(string newText)
        {
            // On mobile only changes typed while the keyboard is open are kept, and end edit
            // writes them back as the final text.
            if (TouchScreenKeyboard.visible || Application.isEditor || !Application.isMobilePlatform)
            {
                _bufferText = newText;
            }
        }

        private void OnTextEditingFinished(string editedText)
        {
            text = _bufferText;
        }
    }
}
