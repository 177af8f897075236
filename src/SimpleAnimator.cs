/*
 * Steps the SpriteRenderer through sprites every rate seconds, starting over on each enable;
 * without autoDestruct it loops forever, otherwise after the last frame's wait it despawns via
 * SelfDestruct, deactivates, or destroys the object.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class SimpleAnimator : MonoBehaviour
{
	public Sprite[] sprites;
	public bool autoDestruct;
	public float rate = 0.2f;
	public bool onlyDeactivate = true;
	public bool deactiveByObjectPool = true;

	SpriteRenderer spriteRenderer;
	int i;
	Coroutine loadingAnimation;

	void Awake()
	{
		spriteRenderer = GetComponent<SpriteRenderer>();
	}

	System.Collections.IEnumerator Animating()
	{
		i = 0;
		while (i < sprites.Length)
		{
			spriteRenderer.sprite = sprites[i++];
			if (i == sprites.Length)
			{
				// Rewinding i keeps the while condition true, so only autoDestruct lets the loop
				// finish.
				if (!autoDestruct)
				{
					i = 0;
				}
			}
			yield return new WaitForSeconds(rate);
		}
		if (onlyDeactivate)
		{
			var selfDesruct = GetComponent<SelfDestruct>();

			if (deactiveByObjectPool && selfDesruct)
			{
				selfDesruct.DespawnImmediately();
			}
			else
			{
				gameObject.SetActive(false);
			}
		}
		else
		{
			Destroy(gameObject);
		}
	}

	void OnEnable()
	{
		// Stopping the earlier run keeps one coroutine writing sprites.
		if (loadingAnimation != null)
		{
			StopCoroutine(loadingAnimation);

		}

		loadingAnimation = StartCoroutine(Animating());
	}

	void OnDiable()
	{
		StopCoroutine(loadingAnimation);
		loadingAnimation = null;
	}
}
