/*
 * On each enable, resets the sprite to white, then fades it to 0.2 alpha while rising two units
 * over two seconds.
 */
using UnityEngine;
using DG.Tweening;
using PathologicalGames;

public class FloatingSprite : MonoBehaviour 
{
	void OnEnable () 
	{
        GetComponent<SpriteRenderer>().color = Color.white;

		var sequence = DOTween.Sequence();
		sequence.Append(GetComponent<SpriteRenderer>().DOFade(0.2f, 2f))
		        .Join(transform.DOMoveY(transform.position.y + 2, 2f));
	}
}
