using UnityEngine;

/// <summary>
/// Flag snatching, on every car: a car in play that touches the flag takes it, from its carrier
/// too, and scores a snatch once it has held it for carryTime seconds. The flag then respawns at a
/// random flag point, as it does when its carrier dies first.
/// </summary>
[RequireComponent(typeof(Car))]
public class TargetCarrier : MonoBehaviour
{
    /// <summary>
    /// At most one car carries the flag at a time.
    /// </summary>
    private static TargetCarrier carrier;

    public float carryTime = 3f;

    private Car car;

    private void Awake()
    {
        car = GetComponent<Car>();
        car.onDying.AddListener(OnDying);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // A blocked car (in the countdown, or once time is up) is not in play, so a flag it touches
        // after the round has ended can't score on the results board.
        if (carrier == this || !car.isAlive || car.isBlocking || other.transform != SingletonEx<TargetSpawner>.instance.currentTarget)
        {
            return;
        }

        carrier = this;
        // Every bot now chases this car, and this car's own AI heads for the arena centre.
        SingletonEx<GameFlowManager>.instance.target = gameObject;
        // Creating the timer again restarts it for the new carrier.
        ActionTimerManager.Create((name) =>
        {
            carrier = null;
            GetComponent<ScoreCounter>().snatchFlagCount++;
            RespawnTarget();
        }, (remainTime) =>
        {
        }, carryTime, "FlagHasBeenCarried");
    }

    private void LateUpdate()
    {
        // The flag rides on its carrier.
        if (carrier == this)
        {
            SingletonEx<TargetSpawner>.instance.currentTarget.position = transform.position;
        }
    }

    private void OnDying()
    {
        if (carrier == this)
        {
            carrier = null;
            ActionTimerManager.Cancel("FlagHasBeenCarried");
            RespawnTarget();
        }
    }

    private void OnGameReset()
    {
        carrier = null;
    }

    private static void RespawnTarget()
    {
        var spawnPointsRoot = SingletonEx<TargetSpawner>.instance.spawnPointsRoot;
        var spawnPoint = spawnPointsRoot.GetChild(Random.Range(0, spawnPointsRoot.childCount));
        SingletonEx<TargetSpawner>.instance.Spawn(spawnPoint.position);
    }
}
