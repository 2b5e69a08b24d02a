/*
 * Moves a roaming character through the Waypoints array in a loop with its CharacterController,
 * playing the run animation and applying its own gravity. Each frame, Update faces the current
 * waypoint and moves forward. It starts the GameManager's LevelFailed coroutine when the escape
 * waypoint becomes current, and fills or clears the WatchedBy lists of watched objects depending
 * on whether the watching waypoint is current. GroundChecking decides whether falling speed builds
 * up or resets. Start must run first to cache the controller that Update uses.
 */
using UnityEngine;


[RequireComponent(typeof(CharacterController))]
[RequireComponent(typeof(DamageManager))]
public class Enemy : MonoBehaviour
{
    /// <summary>
    /// Vertical speed in units per second; for example, with GravityMult 1, one airborne second
    /// brings it to -90.
    /// </summary>
    private float fallvelocity;
    private Vector3 moveDirection;
    public Transform Myself;
    public AudioClip[] footstepSound;
    public Vector3 targetPosition;
    public int timethink;
    public bool isRoam;
    int state;
    private CharacterController characterController;
    public GameObject[] Waypoints;
    /// <summary>
    /// Index into Waypoints that wraps back to 0 after the last entry.
    /// </summary>
    public int currentWaypoint=0;
    public GameObject[] watchingWho;
    public int watchingWaypoint;
    public bool isPatrolWatching;
    public bool allowEscape;
    public int escapeWaypoint;

    //adjustable

    public float GravityMult = 1f;
    public float Slip = 10f;
    public float Speed = 3f;
    public string RunPose = "Run";
    public string IdlePose = "Idle1";
    public float DistanceToGround = 0.1f;

    bool isGrounded;


    void Start()
    {
        if (Myself == null)
        {
            Myself = gameObject.transform;
        }
        characterController = GetComponent<CharacterController>();
        Myself.GetComponent<Animation>().PlayQueued("Idle1");

    }


    void Update()
    {
            if (isRoam == true)
            {
                GetComponent<Animation>()["Run"].speed = 0.5f;
                Myself.GetComponent<Animation>().CrossFade("Run");

                // Turning first means transform.forward points at the waypoint when Move runs
                // below.
                transform.LookAt(Waypoints[currentWaypoint].transform.position);

                if (allowEscape && currentWaypoint == escapeWaypoint)
                {
                    // Cleared before the coroutine starts, so LevelFailed is started only once.
                    allowEscape = false;
                    GameObject.Find("GameManager").GetComponent<GameManager>().StartCoroutine("LevelFailed");
                }

                if (isPatrolWatching && watchingWho != null)
                {
                    foreach (GameObject watched in watchingWho)
                    {
                        if (watched != null)
                        {
                            // A watched object gets this patrol added only while its list is
                            // empty, so repeated frames at the waypoint add no duplicates.
                            if (watchingWaypoint == currentWaypoint && watched.GetComponent<WatchedBy>().watchedByPatrol.Count == 0)
                            {
                                watched.GetComponent<WatchedBy>().watchedByPatrol.Add(this.gameObject);
                            }
                            else if (watchingWaypoint != currentWaypoint && watched.GetComponent<WatchedBy>().watchedByPatrol.Count != 0)
                            {
                                watched.GetComponent<WatchedBy>().watchedByPatrol.Clear();
                                this.gameObject.GetComponent<WatchedBy>().allowWatchedBy = true;
                            }
                        }

                    }
                }

                // Within 0.5 units the next waypoint becomes current; with 3 waypoints, index 2
                // advances to 3, equals Length, and resets to 0.
                if (Vector3.Distance(transform.position, Waypoints[currentWaypoint].transform.position) < 0.5f)
                {
                    currentWaypoint++;
                    if (currentWaypoint == Waypoints.Length)
                    {
                        currentWaypoint = 0;
                    }
                }

                isGrounded = GroundChecking();
                // This follows LookAt, so forward points at the current waypoint; fallvelocity pulls it down.
                characterController.Move((transform.forward * Speed + Vector3.up * fallvelocity) * Time.deltaTime);
            }

        // While airborne the fall speed grows each frame; once grounded it resets to 0 so no fall
        // speed carries over.
        if (!isGrounded)
        {
            fallvelocity -= 90f * GravityMult * Time.deltaTime;
        }
        else
        {
            fallvelocity = 0;
        }
    }


    /// <summary>
    /// Returns true when the controller reports grounded or the downward ray hits something, and
    /// false when there is no Collider.
    /// </summary>
    public bool GroundChecking()
    {
        if (GetComponent<Collider>())
        {
            if (characterController.isGrounded)
            {
                return true;
            }
            else
            {
                RaycastHit hitinfo;
                // The ray is cast from the collider's centre and reaches DistanceToGround + 0.1 below
                // its bottom.
                if (Physics.Raycast(GetComponent<Collider>().bounds.center, -Vector3.up, out hitinfo, GetComponent<Collider>().bounds.extents.y + DistanceToGround + 0.1f))
                {
                    return true;
                }
            }
        }
        return false;

    }
}
