/*
 * Shows a brief three-point line between two transforms. It fades in to half alpha over 0.2 s,
 * fades out over 0.2 s, then disables itself through Stop. The public Start overload activates and
 * launches it, and Update keeps the points on the moving transforms while both stay active. Points
 * are in the object's local space, and the object is placed at EndTransform.
 */
using DG.Tweening;
using UnityEngine;

public class GhostChunk : MonoBehaviour
{
	private LineRenderer _line;

	private float _width;

	private Transform _start;

	private Transform _end;

	private Vector3 _startPos;

	private Vector3 _endPos;

	private Color _colour;

	private DG.Tweening.Color2 _fadeOutColour;

	private DG.Tweening.Color2 _fadeInColour;

	private void Start()
	{
		_line = GetComponent<LineRenderer>();
		_line.enabled = false;
		_fadeOutColour = new DG.Tweening.Color2(new Color(0f, 0f, 0f, 0f), new Color(0f, 0f, 0f, 0f));
		// Unity's Start leaves the object inactive until the public Start overload switches it on.
		base.gameObject.SetActive(false);
	}

	private void Update()
	{
		if ((bool)_line && (bool)_start && (bool)_end && _line.enabled && _start.gameObject.activeSelf && _end.gameObject.activeSelf)
		{
			_startPos = base.transform.InverseTransformPoint(_start.position);
			_endPos = base.transform.InverseTransformPoint(_end.position);
			// The first point's z is offset by the line width, and the midpoint below is computed
			// from this offset point.
			_startPos.z += _line.startWidth;
			_line.SetPosition(0, _startPos);
			_line.SetPosition(1, _startPos + (_endPos - _startPos) * 0.5f);
			_line.SetPosition(2, _endPos);
		}
	}

	private void CreateLine()
	{
		_line.positionCount = 3;
		_line.SetPosition(0, base.transform.InverseTransformPoint(_start.position));
		_line.SetPosition(1, base.transform.InverseTransformPoint(_start.position) + (base.transform.InverseTransformPoint(_end.position) - base.transform.InverseTransformPoint(_start.position)) * 0.5f);
		_line.SetPosition(2, base.transform.InverseTransformPoint(_end.position));
		_fadeInColour = new DG.Tweening.Color2(AWUtils.SetAlpha(_colour, 0.5f), AWUtils.SetAlpha(_colour, 0.5f));
		_fadeOutColour = new DG.Tweening.Color2(AWUtils.SetAlpha(_colour, 0f), AWUtils.SetAlpha(_colour, 0f));
		_line.DOColor(_fadeOutColour, _fadeOutColour, 0f);
		_line.DOColor(_fadeOutColour, _fadeInColour, 0.2f).OnComplete(FadeOutLine);
	}

	private void FadeOutLine()
	{
		_line.DOColor(_fadeInColour, _fadeOutColour, 0.2f).OnComplete(Stop);
	}

	public void Start(Transform StartTransform, Transform EndTransform, float Width, Color Colour)
	{
		base.gameObject.SetActive(true);
		// The transforms are stored crosswise, so the line runs from EndTransform to
		// StartTransform.
		_start = EndTransform;
		_end = StartTransform;
		if (!_line)
		{
			_line = GetComponent<LineRenderer>();
		}
		_line.startWidth = Width;
		base.transform.position = EndTransform.position;
		_line.enabled = true;
		// Makes the line transparent at once (zero duration) before CreateLine tweens it in.
		_line.DOColor(_fadeOutColour, _fadeOutColour, 0f);
		_colour = Colour;
		CreateLine();
	}

	public void Stop()
	{
		_line.DOKill();
		_line.enabled = false;
		base.gameObject.SetActive(false);
	}
}
