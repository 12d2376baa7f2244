/*
 * Scrolls an object sideways at a constant speed and wraps it to the opposite edge once it passes
 * just beyond the camera's view. Start must run first, because it computes both borders and caches
 * the transform and start position that Update reads each frame.
 */
using UnityEngine;

public class Clouds : MonoBehaviour
{
	private enum EMoveDirection
	{
		Forward,
		Backwards
	}

	private const float cLeftBorderScreenOffset = -0.1f;
	private const float cRightBorderScreenOffset = 1.1f;
	private const float cBordersMiddleScreenPosition = 0.5f;

	[SerializeField]
	private EMoveDirection _moveDirection;

	[SerializeField]
	private float _moveSpeed;

	[SerializeField]
	private Camera _camera;

	private Vector3 _leftBorder;
	private Vector3 _rightBorder;
	private Vector3 _originPos;
	private Transform _cloudTransform;

	public void Start()
	{
		// The borders sit at viewport x -0.1 and 1.1, a tenth of the screen past each side, at the
		// cloud's distance from the camera, so the jump is off screen.
		float distance = Vector3.Distance( _camera.transform.position, transform.position );
		Vector3 screenPoint = new Vector3( cLeftBorderScreenOffset, cBordersMiddleScreenPosition, distance );
		_leftBorder = _camera.ViewportToWorldPoint( screenPoint );
		screenPoint = new Vector3( cRightBorderScreenOffset, cBordersMiddleScreenPosition, distance );
		_rightBorder = _camera.ViewportToWorldPoint( screenPoint );

		if( _moveDirection == EMoveDirection.Backwards )
		{
			_moveSpeed = -_moveSpeed;
		}

		_cloudTransform = transform;
		_originPos = gameObject.transform.position;
	}

	public void Update()
	{
		// Forward moves along local -x; speed 2 at 0.02 s per frame gives 0.04 units per frame.
		Vector3 moveDir = Vector3.left * Time.deltaTime * _moveSpeed;
		_cloudTransform.Translate(moveDir);
		if( _cloudTransform.position.x < _leftBorder.x )
		{
			// Only x changes; y and z return to their Start values.
			_originPos.x = _rightBorder.x;
			_cloudTransform.position = _originPos;
		}
		if( _cloudTransform.position.x > _rightBorder.x )
		{
			_originPos.x = _leftBorder.x;
			_cloudTransform.position = _originPos;
		}
	}
}
