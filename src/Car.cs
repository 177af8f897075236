/*
 * Drives one player-controlled 2D car: physics movement, collision knockback, several death
 * styles, and a timed respawn. Run, Zoom and the turns push the Rigidbody2D only while isAlive is
 * true and isBlocking is false. Die and RespawnCore switch isAlive, and the UnityEvents let other
 * objects react to each stage of that cycle. OnGameReset cancels any pending respawn coroutine or
 * tween and returns the car to a full-size, opaque, stopped state. The blocking flag set there
 * must be cleared by other code before the car can move again.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using PathologicalGames;

[RequireComponent(typeof(SpriteRenderer))]
[RequireComponent(typeof(Collider2D))]
[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(Rigidbody2D))]
public class Car : MonoBehaviourEx
{
    public float normalSpeed = 25;
    public float turnSpeed = 180;
    public float impactForce = 15;
    public bool isAlive = true;
    public bool isBlocking = true;
    /// <summary>
    /// The sign given to Turn for a right turn; with -1, TurnRight lowers the rotation, which is
    /// clockwise in Unity 2D, and TurnLeft raises it.
    /// </summary>
    public int turnReverseFactor = -1;

    public string carID;

    public GameObject zoomEffect;
    public ParticleSystem dustEffect;

    public bool isZooming;

    [SerializeField]
    [HideInInspector]
    private CarAppearances m_appearance;

    [HideInInspector]
    public SpriteRenderer attachedSpriteRenderer;
    [HideInInspector]
    public Rigidbody2D attachedRigidbody2D;
    [HideInInspector]
    public Collider2D attachedCollider2D;
    [HideInInspector]
    public AudioSource attachedAudioSource;

    public GameObject lastAttacker;

    [System.Serializable]
    public class CollisionEvent : UnityEvent<Collision2D>
    {
    }

    [SerializeField]
    private UnityEvent m_OnDying = new UnityEvent();
    [SerializeField]
    private UnityEvent m_OnDied = new UnityEvent();
    [SerializeField]
    private UnityEvent m_OnAlive = new UnityEvent();
    [SerializeField]
    private UnityEvent m_OnRespawn = new UnityEvent();
    private CollisionEvent m_OnCollision = new CollisionEvent();

    /// <summary>
    /// Cached emission module; setting enabled on this struct copy still switches the particle
    /// system's dust on or off.
    /// </summary>
    private ParticleSystem.EmissionModule dustEffectEmission;

    public CarAppearances appearance
    {
        set
        {
            m_appearance = value;

            // Fetched here as well as in Awake, so setting the appearance before Awake runs still
            // finds the renderer.
            attachedSpriteRenderer = GetComponent<SpriteRenderer>(); 
            // Loads the sprite named "Car" plus the enum member's name from the Resources folder
            // Arts/Cars.
            attachedSpriteRenderer.sprite = Resources.Load<Sprite>(string.Format("Arts/Cars/Car{0}", m_appearance.ToString()));
        }
        get
        {
            return m_appearance;
        }
    }

    public UnityEvent onDying { set { m_OnDying = value; } get { return m_OnDying; } }
    public UnityEvent onDied { set { m_OnDied = value; } get { return m_OnDied; } }
    public UnityEvent onAlive { set { m_OnAlive = value; } get { return m_OnAlive; } }
    public UnityEvent onRespawn { set { m_OnRespawn = value; } get { return m_OnRespawn; } }
    public CollisionEvent onCollision { set { m_OnCollision = value; } get { return m_OnCollision; } }

    private Coroutine resetLastAttackerCoroutine;

    private Coroutine respawnCoroutine;
    private Tween dieTween, respawnTween;

    private void Awake()
    {
        attachedSpriteRenderer = GetComponent<SpriteRenderer>();
        attachedRigidbody2D = GetComponent<Rigidbody2D>();
        attachedCollider2D = GetComponent<Collider2D>();
        attachedAudioSource = GetComponent<AudioSource>();

        // Awake needs dustEffect assigned in the inspector, because the emission module is read
        // from it here.
        dustEffectEmission = dustEffect.emission;
    }

    private void OnCollisionEnter2D(Collision2D collisionInfo)
    {
        m_OnCollision.Invoke(collisionInfo);

        if (collisionInfo.collider.CompareTag("Car"))
        {
            // Stops the pending clear, so each new car hit gives the latest attacker a fresh timer
            // before lastAttacker is nulled.
            if (resetLastAttackerCoroutine != null)
            {
                StopCoroutine(resetLastAttackerCoroutine);
            }

            lastAttacker = collisionInfo.gameObject;

            resetLastAttackerCoroutine = Invoke(() => 
                {
                    lastAttacker = null; 
                }, 1f);

            // Zooming hits push harder: with impactForce 15 the impulse is 15 when driving
            // normally and 25.5 while zooming.
            float attenuation = isZooming ? 1.7f : 1;

            // Pushes the other car away along the first contact normal, negated, as an instant
            // impulse; this car gets no force from this code.
            collisionInfo.collider.GetComponent<Rigidbody2D>().AddForce(collisionInfo.contacts[0].normal * -impactForce * attenuation, ForceMode2D.Impulse);
        }
    }

    public void Run()
    {
        if(isAlive && !isBlocking)
        {
            isZooming = false;

            dustEffectEmission.enabled = false;
            zoomEffect.gameObject.SetActive(false);

            // Clearing spin stops any leftover turning rotation while the car drives straight.
            attachedRigidbody2D.angularVelocity = 0;
            attachedRigidbody2D.AddForce(transform.up * normalSpeed);
        }
    }

    public void Zoom()
    {
        if(isAlive && !isBlocking)
        {
            isZooming = true;

            dustEffectEmission.enabled = false;
            zoomEffect.gameObject.SetActive(true);

            attachedRigidbody2D.angularVelocity = 0;
            // Zoom pushes with 1.5 times normalSpeed, so 37.5 with the default 25.
            attachedRigidbody2D.AddForce(transform.up * normalSpeed * 1.5f);
        }
    }

    public void TurnRight()
    {
        Turn(turnReverseFactor);
    }

    public void TurnLeft()
    {
        Turn(-turnReverseFactor);
    }

    /// <summary>
    /// An empty dieType, "Fall", "Crash", "IceCrash" and "Destroy" each invoke onDied; any other
    /// string only marks the car dead, raises onDying and notifies the attacker.
    /// </summary>
    public void Die(string dieType = "")
    {
        isAlive = false;

        onDying.Invoke();

        if (lastAttacker != null)
        {
            // The car that hit this one in the last moments gets the kill message; no receiver on
            // that object is required.
            lastAttacker.SendMessage("OnKillOther", SendMessageOptions.DontRequireReceiver);
        }

        if (string.IsNullOrEmpty(dieType))
        {
            attachedAudioSource.Stop();

            onDied.Invoke();
        }
        else if (dieType == "Fall")
        {
            attachedCollider2D.enabled = false;
           
            onDied.Invoke();

            // A fall keeps the car visible but shrinks it to 0.7 scale over one second with a
            // bouncing ease, and the engine sound stops only when that shrink ends.
            dieTween = transform.DOScale(Vector3.one * 0.7f, 1f)
                .SetEase(Ease.InBounce)
                .OnComplete(()=> 
                            {
                                attachedAudioSource.Stop();
                            });
        }
        else if (dieType == "Crash")
        {
            attachedAudioSource.PlayOneShot(Resources.Load<AudioClip>("Audios/SoundEffects/Explosion"));

            // Crash deaths hide the car at zero scale at once and leave a pooled effect at its
            // position.
            transform.localScale = Vector3.zero;
            PoolManager.Pools["Effects"].Spawn("Explosion", transform.position, Quaternion.identity);

            onDied.Invoke();
        }
        else if (dieType == "IceCrash")
        {
            attachedAudioSource.PlayOneShot(Resources.Load<AudioClip>("Audios/SoundEffects/Explosion"));
            
            transform.localScale = Vector3.zero;
            PoolManager.Pools["Effects"].Spawn("Skull", transform.position, Quaternion.identity);
            
            onDied.Invoke();
        }
        else if(dieType == "Destroy")
        {
            attachedAudioSource.PlayOneShot(Resources.Load<AudioClip>("Audios/SoundEffects/Explosion"));

            attachedCollider2D.enabled = false;
            // Destroy stops the car's movement but keeps its scale, so the car stays visible.
            attachedRigidbody2D.velocity = Vector2.zero;
            onDied.Invoke();
        }
    }

    public void Respawn(Vector3 spawnPosition)
    {
        // The handle is kept so OnGameReset can stop a respawn still in progress.
        respawnCoroutine = StartCoroutine(RespawnCore(spawnPosition));
    }

    public void OnGameReset()
    {
        if (respawnCoroutine != null)
        {
            StopCoroutine(respawnCoroutine);
        }

        if (dieTween != null)
        {
            if (dieTween.IsActive())
            {
                dieTween.Kill();
            }
        }

        if (respawnTween != null)
        {
            if (respawnTween.IsActive())
            {
                respawnTween.Kill();
            }
        }

        dustEffectEmission.enabled = false;
        zoomEffect.gameObject.SetActive(false);

        // Undoes the shrink or zero scale left by Die and the alpha left by a stopped blink.
        transform.localScale = Vector3.one;

        Color wantedColor = attachedSpriteRenderer.color;
        wantedColor.a = 1;
        attachedSpriteRenderer.color = wantedColor;

        isAlive = true;
        // After a reset the car stays still until something clears isBlocking.
        isBlocking = true;

        attachedCollider2D.enabled = true;

        attachedRigidbody2D.velocity = Vector2.zero;
        attachedRigidbody2D.angularVelocity = 0f;
    }

    IEnumerator RespawnCore(Vector3 spawnPosition)
    {
        zoomEffect.gameObject.SetActive(false);

        attachedCollider2D.enabled = false;

        // The dead car waits 2 seconds with its collider off before it moves to the spawn point.
        yield return new WaitForSeconds(2f);

        transform.position = spawnPosition;
        transform.localScale = Vector3.one;
        // The car turns to face the world origin from its spawn point.
        transform.LookAt2D(Vector2.zero, Vector2.up);
        dustEffectEmission.enabled = false;

        m_OnRespawn.Invoke();

        // Blinks the sprite between its alpha and 0.2, each leg taking 0.2 seconds, looping until
        // it is killed.
        respawnTween = attachedSpriteRenderer.DOFade(0.2f, 0.2f).SetLoops(-1, LoopType.Yoyo);

        yield return new WaitForSeconds(1.5f);

        respawnTween.Kill();

        Color wantedColor = attachedSpriteRenderer.color;
        wantedColor.a = 1;
        attachedSpriteRenderer.color = wantedColor;

        // The car counts as alive again only after the 1.5-second blink, so it cannot drive during
        // it.
        isAlive = true;

        attachedCollider2D.enabled = true;

        m_OnAlive.Invoke();
    }
        
    void Turn(int turnFactor)
    {
        if(!isAlive || isBlocking)
        {
            return;
        }

        isZooming = false;

        dustEffectEmission.enabled = true;
       
        zoomEffect.gameObject.SetActive(false);

        // Turning still pushes forward at 0.8 times normalSpeed, and it turns on the dust effect
        // that Run and Zoom switch off.
        attachedRigidbody2D.AddForce(transform.up * normalSpeed * 0.8f);
        // Degrees per call scale with frame time: turnSpeed 180 at a 0.02 second frame turns 3.6
        // degrees.
        attachedRigidbody2D.MoveRotation(attachedRigidbody2D.rotation + turnSpeed * Time.deltaTime * turnFactor);
    }

    public void SlowDown(float duration)
    {
        StartCoroutine(SlowDownCore(duration));
    }

    IEnumerator SlowDownCore(float duration)
    {
        // Cuts speed and impact to a fifth, then multiplies them by 5 after the wait. Overlapping
        // calls stack: two calls bring 25 down to 1 until both waits end.
        normalSpeed *= 0.2f;
        impactForce *= 0.2f;

        yield return new WaitForSeconds(duration);

        normalSpeed *= 5;
        impactForce *= 5;
    }
}
