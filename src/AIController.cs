/*
 * Steers a Car toward the target object along an A* path from the attached Seeker. Every 0.2
 * seconds UpdateRepeating requests a new path if the target has moved, then turns the angle to the
 * current waypoint into the leftCtrl and rightCtrl flags. FixedUpdate advances the waypoint index
 * and maps those flags to car commands.
 */
using UnityEngine;
using System.Linq;
using Pathfinding;

[RequireComponent(typeof(Car))]
public class AIController : MonoBehaviour {
    private Car car;
    public GameObject target;
    public int AIlevel = -1;
    public bool leftCtrl = false;
    public bool rightCtrl = false;
    private Seeker seeker;
    /// <summary>
    /// Differs from the zero vector used when there is no target, so the first tick requests a path
    /// even then.
    /// </summary>
    private Vector3 lastTargetPoint = new Vector3(-1, -1, -1);
    private Path path;
    private int currentWayIndex = 0;
    private Vector3 wayPoint;
    void Awake() {
        car = GetComponent<Car>();
        seeker = GetComponent<Seeker>();
        // The car has moved on respawn, so the path is rebuilt from its new position at once
        // instead of waiting for the target to move.
        car.onRespawn.AddListener(() => {
            Vector3 newTargetPoint = new Vector3();
            if(target != null && target != gameObject) {
                newTargetPoint = target.transform.position;            
            }
            lastTargetPoint = newTargetPoint;
            seeker.StartPath(transform.position, newTargetPoint, OnPathComplete);
        });
    }

    void Start () {
        if(AIlevel == -1) {
            // An unset level becomes 2, which enables the zoom rule below.
            AIlevel = 2;
        }
        AstarPath.OnLatePostScan += OnLatePostScan;
        InvokeRepeating("UpdateRepeating", 0.0f, 0.2f);
    }

    // The scan event is static, so a destroyed car must leave it.
    void OnDestroy() {
        AstarPath.OnLatePostScan -= OnLatePostScan;
    }

    void OnLatePostScan(AstarPath ap) {
        Reseek();
    }

    public void OnPathComplete (Path p) {
        // A failed search keeps the previous path and index.
        if (!p.error) {
            currentWayIndex = 0;
            path = p;
        }
    }

    void UpdateRepeating () {
        Vector3 newTargetPoint = new Vector3();
        if (target != null && target != gameObject) {
            newTargetPoint = target.transform.position;
        }
        if (lastTargetPoint != newTargetPoint) {
            lastTargetPoint = newTargetPoint;
            seeker.StartPath(transform.position, newTargetPoint, OnPathComplete);
        }
        if (path != null) {
            if (currentWayIndex < path.vectorPath.Count) {
                wayPoint = path.vectorPath[currentWayIndex];
            } else {
                // Once past the end of the path, keep aiming at its final point.
                wayPoint = path.vectorPath.Last();
            }
            leftCtrl = false;
            rightCtrl = false;
            
            // Degrees between heading and waypoint in the XY plane: above 25 turns, 8 to 25 just
            // runs, and below 8 zooms from level 2 up.
            float angle = Vector2.Angle(wayPoint - transform.position, (Vector2)transform.up);
            if (angle > 25) {
                // The cross product's z picks the side: heading (0,1) with the waypoint at (-1,0)
                // gives z = -1, so turn left.
                if (Vector3.Cross(wayPoint - transform.position, transform.up).z < 0) {
                    leftCtrl = true;
                } else {
                    rightCtrl = true;
                }
            }
            else if (angle < 8 && AIlevel >= 2) {
                leftCtrl = true;
                rightCtrl = true;
            }
        }
    }

    void FixedUpdate() {
        if (!car.isAlive || car.isBlocking) return;

        if (path != null) {
            if (currentWayIndex < path.vectorPath.Count &&
                Vector3.Distance(transform.localPosition, path.vectorPath[currentWayIndex]) < 2f) {
                currentWayIndex++;
            }
            if (leftCtrl && rightCtrl) {
                car.Zoom();
            } else if (leftCtrl) {
                car.TurnLeft();
            } else if (rightCtrl) {
                car.TurnRight();
            } else {
                car.Run();
            }
        }
    }

    #region 公共方法

    public void Reseek() {
        seeker.StartPath(transform.position, lastTargetPoint, OnPathComplete);
    }

    #endregion
}
