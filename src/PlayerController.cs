/*
 * Drives a Car from one Rewired player's input and takes over from the AIController while enabled,
 * handing control back when disabled or destroyed. Enabling subscribes to the car's collision,
 * respawn, alive and dying events and to the ScoreCounter's score event, and disabling removes
 * those listeners. After the car comes alive or the game resets, the car blinks with its collider
 * off until the player gives input. Each physics step then turns the held input into a turn, zoom
 * or run call. The two static clips are shared by every instance and loaded once.
 */
using DG.Tweening;
using Rewired;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Car))]
public class PlayerController : MonoBehaviourEx
{
    private Car car;
    private AIController aiController;
    public bool leftCtrl = false;
    public bool rightCtrl = false;
    public bool boostCtrl = false;
    /// <summary>
    /// True once the player has given input since the last reset; while it is false, FixedUpdate
    /// makes no movement call and the car blinks with its collider off.
    /// </summary>
    public bool hasBeenControlled = false;
    public GameObject playerIndexMark;

    public int playerIndex = -1;

    /// <summary>
    /// Shared by all instances; Awake loads each clip only while it is still null.
    /// </summary>
    public static AudioClip zoomClip;
    public static AudioClip hitClip;

    /// <summary>
    /// Latches during a continuous zoom so the zoom clip plays once per stretch rather than on
    /// every physics step.
    /// </summary>
    private bool playZoom = false;

    private Player playerInput;

    private void Awake()
    {
        car = GetComponent<Car>();
        aiController = GetComponent<AIController>();
        if (zoomClip == null)
        {
            zoomClip = Resources.Load<AudioClip>("Audios/SoundEffects/Zoom");
        }
        if (hitClip == null)
        {
            hitClip = Resources.Load<AudioClip>("Audios/SoundEffects/Hit");
        }
    }

    private void OnEnable()
    {
        // The Rewired player is looked up when the component is enabled, so playerIndex must be
        // set before that.
        playerInput = ReInput.players.GetPlayer(playerIndex);
        aiController.enabled = false;
        // Each listener is removed before it is added, so enabling the component again does not
        // register it twice.
        car.onCollision.RemoveListener(OnCollision);
        car.onCollision.AddListener(OnCollision);
        car.onRespawn.RemoveListener(OnRespawn);
        car.onRespawn.AddListener(OnRespawn);
        car.onAlive.RemoveListener(OnAlive);
        car.onAlive.AddListener(OnAlive);
        car.onDying.RemoveListener(OnDying);
        car.onDying.AddListener(OnDying);
        if (GetComponent<ScoreCounter>() != null)
        {
            GetComponent<ScoreCounter>().OnScore.RemoveListener(OnScore);
            GetComponent<ScoreCounter>().OnScore.AddListener(OnScore);
        }
        car.attachedCollider2D.enabled = true;
        // Killing the sprite renderer's tweens ends any blink started by ResetHasBeenControlled,
        // and that tween's OnKill callback restores full opacity.
        DOTween.Kill(car.attachedSpriteRenderer);
        // Setting this to true means a freshly enabled controller starts out driving instead of
        // waiting for input.
        hasBeenControlled = true;
    }

    private void OnDisable()
    {
        car.onCollision.RemoveListener(OnCollision);
        car.onRespawn.RemoveListener(OnRespawn);
        car.onAlive.RemoveListener(OnAlive);
        car.onDying.RemoveListener(OnDying);
        if (GetComponent<ScoreCounter>() != null)
        {
            GetComponent<ScoreCounter>().OnScore.RemoveListener(OnScore);
        }
        car.attachedCollider2D.enabled = true;
        DOTween.Kill(car.attachedSpriteRenderer);
        aiController.enabled = true;
        if (playerIndexMark != null && playerIndexMark.activeSelf)
        {
            // The index mark is returned to the UIElements pool and the reference is dropped, so
            // later OnRespawn and OnDying calls skip it.
            PathologicalGames.PoolManager.Pools["UIElements"].Despawn(playerIndexMark.transform);
            playerIndexMark = null;
        }
    }

    private void FixedUpdate()
    {
        // A dead or blocked car takes no input, and the control flags keep their last values.
        if (!car.isAlive || car.isBlocking)
        {
            return;
        }

        float xAxis = playerInput.GetAxisRaw("Horizontal");
        float yAxis = playerInput.GetAxisRaw("Vertical");

        // Stick and buttons combine: an xAxis of 0.4 with Left held sets both flags, and the
        // branch below treats that as a zoom.
        rightCtrl = xAxis > 0 || playerInput.GetButton("Right");
        leftCtrl = xAxis < 0 || playerInput.GetButton("Left");
        boostCtrl = yAxis> 0;

        var isBothControlled = rightCtrl && leftCtrl;
        // Any direction, boost or a press of the Confrim button ends the waiting state,
        // re-enabling the collider and ending the blink.
        if (rightCtrl || leftCtrl || boostCtrl || playerInput.GetButtonDown("Confrim"))
        {
            if (!hasBeenControlled)
            {
                hasBeenControlled = true;
                car.attachedCollider2D.enabled = true;
                DOTween.Kill(car.attachedSpriteRenderer);
            }
        }
        if (!hasBeenControlled)
        {
            return;
        }

        // Left or right turns only when the other is not also held. Both together, or an upward
        // vertical axis, zoom, and no input at all runs.
        if (leftCtrl && !isBothControlled)
        {
            playZoom = false;
            car.TurnLeft();
        }
        else if (rightCtrl && !isBothControlled)
        {
            playZoom = false;
            car.TurnRight();
        }
        else if (isBothControlled || boostCtrl)
        {
            if (!playZoom)
            {
                car.attachedAudioSource.PlayOneShot(zoomClip);
                playZoom = true;
            }

            car.Zoom();
        }
        else
        {
            playZoom = false;
            car.Run();
        }
    }

    private void OnDestroy()
    {
        aiController.enabled = true;
        car.onCollision.RemoveListener(OnCollision);
    }

    public void OnGameReset()
    {
        car.attachedCollider2D.enabled = true;
        DOTween.Kill(car.attachedSpriteRenderer);
        // The control flags are cleared; only an enabled controller restarts the waiting blink and
        // shows its index mark.
        leftCtrl = rightCtrl = false;
        if (this.enabled)
        {
            ResetHasBeenControlled();
            playerIndexMark.gameObject.SetActive(true);
        }
    }

    public void ResetHasBeenControlled()
    {
        hasBeenControlled = false;
        car.attachedCollider2D.enabled = false;
        // Fades alpha to 0.2 and back over 0.6 s, looping without end. The loop stops only when
        // the renderer's tweens are killed, and OnKill then sets alpha back to 1.
        car.attachedSpriteRenderer.DOFade(0.2f, 0.6f).SetLoops(-1, LoopType.Yoyo).OnKill(() =>
        {
            if (car != null)
            {
                Color color = car.attachedSpriteRenderer.color;
                color.a = 1;
                car.attachedSpriteRenderer.color = color;
            }
        });
        // Hands MonoBehaviourEx.Invoke a callback that re-enables the collider and ends the blink,
        // together with a predicate that returns the current hasBeenControlled.
        Invoke(() =>
        {
            car.attachedCollider2D.enabled = true;
            DOTween.Kill(car.attachedSpriteRenderer);
        }, () =>
        {
            return hasBeenControlled;
        });
    }

    private void OnCollision(Collision2D collisionInfo)
    {
        // Only hits against objects tagged Car play the hit sound.
        if (collisionInfo.collider.CompareTag("Car"))
        {
            car.attachedAudioSource.PlayOneShot(hitClip);
        }
    }

    private void OnScore(int score)
    {
        // Matches the per-step points that ScoreCounter sends; 0 and any other value spawn no
        // popup.
        if (score == 500)
        {
            PathologicalGames.PoolManager.Pools["UIElements"].Spawn("Score500", transform.position, Quaternion.identity);
        }
        else if (score == 1000)
        {
            PathologicalGames.PoolManager.Pools["UIElements"].Spawn("Score1000", transform.position, Quaternion.identity);
        }
    }

    private void OnRespawn()
    {
        if (playerIndexMark != null)
        {
            playerIndexMark.SetActive(true);
        }
    }

    private void OnDying()
    {
        if (playerIndexMark != null)
        {
            playerIndexMark.SetActive(false);
        }

    }

    /// <summary>
    /// Each return to life puts the car back into the waiting, blinking state.
    /// </summary>
    private void OnAlive()
    {
        ResetHasBeenControlled();
    }
}
