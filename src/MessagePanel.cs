/*
 * Slides two message bars in from opposite sides over one second, holds them five seconds, then
 * slides them back out the way they came.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class MessagePanel : MonoBehaviour
{
	public RectTransform messageTop;

	public RectTransform messageBottom;

	private IEnumerator Start()
	{
		messageTop.anchoredPosition = new Vector2(-1920f, messageTop.anchoredPosition.y);
		messageBottom.anchoredPosition = new Vector2(1920f, messageBottom.anchoredPosition.y);
		messageTop.DOLocalMoveX(0f, 1f);
		messageBottom.DOLocalMoveX(0f, 1f);
		yield return new WaitForSeconds(5f);
		messageTop.DOLocalMoveX(-1920f, 1f);
		messageBottom.DOLocalMoveX(1920f, 1f);
	}
}
