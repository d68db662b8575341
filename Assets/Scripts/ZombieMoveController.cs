/*
 * Moves one zombie along a waypoint path with HOTween and handles its hits, death, revival and
 * scoring. StartMove takes the waypoints from pathContainer. Move either snaps to the current
 * waypoint or first tweens onto the path through MoveToPath. CreateTween builds one paused path
 * tween over wpPos, and NextWaypoint plays it one segment at a time, stopping at points with a
 * StopAtPoint delay and sending per-waypoint messages, after which ReachedEnd reshapes wpPos by
 * looptype and restarts NextWaypoint. Trigger hits lower hp and start ZombieHit, ZombieDie or
 * ZombieDieRevival, coroutines that share the tween, waiting, isHitEffect, isRevival and isHitTNT
 * with the movement code.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

public class ZombieMoveController : MonoBehaviour
{
    public int index;
    public PathManager pathContainer;
    [HideInInspector]
    public List<MessageOptions> _messages = new List<MessageOptions>();
    public PathType pathtype = PathType.Curved;
    public bool onStart = false;
    public bool moveToPath = false;
    public bool closePath = false;
    public bool orientToPath = false;
    public bool local = false;
    public float lookAhead = 0f;
    /// <summary>
    /// Vertical offset added to every waypoint's y before it is copied into wpPos or used as a
    /// position. For example, 0.5 lifts a waypoint at y = 0 to y = 0.5.
    /// </summary>
    public float sizeToAdd = 0f;
    [HideInInspector]
    public float[] StopAtPoint;
    public EaseType easetype = EaseType.Linear;
    /// <summary>
    /// Filled from pathContainer in StartMove. wpPos holds the same points with the sizeToAdd
    /// offset, in the order the current tween follows, which may be reversed or shuffled.
    /// </summary>
    Transform[] waypoints;
	[HideInInspector]
	public int currentPoint = 0;
    /// <summary>
    /// True while a pingPong path is being walked backwards over the reversed wpPos.
    /// </summary>
    bool repeat;
    public Axis lockAxis;
    public Axis lockPosition;
    public TimeValue timeValue = TimeValue.speed;
    public LoopType looptype = LoopType.loop;
    System.Random rand = new System.Random();
    [HideInInspector] public Animation anim;
    public AnimationClip walkAnim;
    public AnimationClip deathAnim;
    public AnimationClip defenceIdleAnim;
    public AnimationClip defenceReadyAnim;
    public bool crossfade = false;
    /// <summary>
    /// A single tweener over the whole wpPos path. It is created paused with AutoKill off, so
    /// NextWaypoint can replay it piece by piece with UsePartialPath.
    /// </summary>
    public Tweener tween;
    Vector3[] wpPos;
    TweenParms tParms;
    PlugVector3Path plugPath;
    /// <summary>
    /// rndArray[i] is the original waypoint index of the shuffled wpPos[i], and rndIndex is the
    /// position NextWaypoint has reached in it.
    /// </summary>
    int[] rndArray;
    int rndIndex = 0;
	/// <summary>
	/// Set by Pause and ZombieDieRevival and cleared by Resume. NextWaypoint holds before each
	/// segment while it is set, and it also ends a WaitDelay early.
	/// </summary>
	bool waiting = false;
    
    public GameObject zombieObject;
    public ZombieType zombieType;
    public string dieSoundName = "std_zombie_die";
    public float speed = 5f;
    public float walkAnimSpeed = 1f;
    public float deathAnimSpeed = 1f;
    /// <summary>
    /// Hp restored by OnStart. A revived zombie gets half of this value.
    /// </summary>
    public float defaultHp = 100f;    
    public float hp = 100f;
    public float damage = 10f;
    public float dieBombDamage = 10f;
    public int headShotScore;
    public int bodyShotScore;

    public bool isDie = false;
    public GameObject socreParenObject;
    public GameObject socreObject;

    public GameObject damageParenObject;
    public GameObject damageObject;

    /// <summary>
    /// Seconds the hit scale and color stay before they are restored. ZombieDie subtracts it from
    /// its 2 second wait, so the fade starts about 2 s after death with the flash included.
    /// </summary>
    public float hitEffectShowTimw = 0.15f;
    public Color hitColor = Color.red;
    /// <summary>
    /// Overwritten in Start with the zombie's scale plus 0.2 on each axis.
    /// </summary>
    public Vector3 hitScale = new Vector3(1.2f, 1.2f, 1.2f);
    /// <summary>
    /// Set by the survivor shot zone triggers. A long-zone zombie scores 1.5 times in OnHitScore,
    /// and both flags are cleared whenever a score is sent.
    /// </summary>
    public bool isInShortZone = false;
    public bool isInLongZone = false;

    /// <summary>
    /// For the Revival type, true once the zombie has risen again, so the next lethal hit kills it
    /// for good. isRevivalAnimPlaing blocks trigger handling and makes Update keep the tween
    /// paused.
    /// </summary>
    public bool isRevival = false;
    public bool isRevivalAnimPlaing = false;
    /// <summary>
    /// Multipliers applied after revival. For example, speed 5 times revivalWalkSpeed 3 gives 15,
    /// and walk animation speed 1 times revivalAnimSpeed 3 gives 3.
    /// </summary>
    public float revivalAnimSpeed = 3f;
    public float revivalWalkSpeed = 3f;
    public Color revivalChangeColor = Color.red;
    /// <summary>
    /// Keeps one bomb from dealing damage more than once. ZombieHit, the death paths and
    /// ZombieDieRevival clear it again.
    /// </summary>
    private bool isHitTNT = false;
    private int tntHitCount = 0;
    public bool isBossNoDamage = false;
    
    public GameObject bossWalkingEffectLeft;
    public GameObject bossWalkingEffectRight;
    public GameObject bossDefenceEffect;

    private StageController stageController;
    /// <summary>
    /// Captured from speed and walkAnimSpeed on the first OnStart while they are still zero. Later
    /// calls restore the working values to them.
    /// </summary>
    private float defaultSpeed = 0f;
    private float defaultWalkAnimSpeed = 0f;

    public bool isInCamera = false;
    /// <summary>
    /// When positive, Update checks once, about 3 s after OnStart, whether the zombie has moved. If
    /// it has not, Update forces this speed and resumes the tween.
    /// </summary>
    public float forceSpeed = 0;
    private bool isLiveZombieStopChecked = false;
    private float liveZombieStopTime = 3f;
    private Vector3 liveZombieStopPosition = Vector3.zero;
    /// <summary>
    /// The speed at StartMove, used as the tween's speed or duration. ChangeSpeed scales timeScale
    /// relative to it instead of rebuilding the tween.
    /// </summary>
    private float originSpeed = 0;
    private bool isHitEffect = false;

    public enum LoopType
    {
        none = 0,
        loop = 1,
        pingPong = 2,
        random = 3
    }

    public enum TimeValue
    {
        time = 0,
        speed = 1
    }

	/// <summary>
	/// The parent is the waypoint holder, and its parent carries the StageController. A boss's hit
	/// scale comes from its own scale, while other zombies use the stage's zombieScale, so a
	/// zombieScale of 1 gives a hitScale of (1.2, 1.2, 1.2).
	/// </summary>
	void Start()
    {
        GameObject _waypoint = transform.parent.gameObject;
        stageController = _waypoint.transform.parent.gameObject.GetComponent<StageController>();

        if (zombieType == ZombieType.Zombie_Boss)
        {
            hitScale = new Vector3(gameObject.transform.localScale.x + 0.2f, gameObject.transform.localScale.y + 0.2f, gameObject.transform.localScale.z + 0.2f);
        }
        else
        {
            hitScale = new Vector3(stageController.zombieScale + 0.2f, stageController.zombieScale + 0.2f, stageController.zombieScale + 0.2f);
        }
    }
    public void OnStart()
    {
        // The first call records the inspector speed. Later calls put speed back after revival or
        // a forced speed, and they go through ChangeSpeed so that a running tween's timeScale
        // follows.
        if (defaultSpeed <= 0)
        {
            defaultSpeed = speed;
        }
        if (defaultSpeed > 0 && speed != defaultSpeed)
        {
            speed = defaultSpeed;
            ChangeSpeed(speed);
        }

        if(defaultWalkAnimSpeed <= 0)
        {
            defaultWalkAnimSpeed = walkAnimSpeed;
        }
        if (defaultWalkAnimSpeed > 0)
        {
            // Together the two comparisons mean "differs", and they undo the walk animation boost
            // applied by revival.
            if(walkAnimSpeed > defaultWalkAnimSpeed || walkAnimSpeed < defaultWalkAnimSpeed)
                walkAnimSpeed = defaultWalkAnimSpeed;
        }
        
        // OnStart serves as the respawn reset: hp, zone and hit flags and the stop check are reset
        // for the next wave.
        tntHitCount = 0;
        isHitTNT = false;
        isHitEffect = false;
		isInShortZone = false;
		isInLongZone = false;
        isDie = false;
        hp = defaultHp;

        if (!anim) anim = this.gameObject.GetComponentInChildren<Animation>();
        
        // Movement starts before the stop-check fields below are reset. This order causes no harm,
        // because only Update reads those fields.
        if (onStart) StartMove();
        // A zero liveZombieStopPosition tells Update to take a fresh sample of the position for
        // this spawn.
        isLiveZombieStopChecked = false;
        liveZombieStopTime = 3;
        liveZombieStopPosition = Vector3.zero;
    }
    /// <summary>
    /// Rebuilds wpPos in the path's own order, which replaces any reversed or shuffled order left
    /// by ReachedEnd.
    /// </summary>
    void InitWaypoints()
    {
        wpPos = new Vector3[waypoints.Length];
        for (int b = 0; b < wpPos.Length; b++)
        {
            wpPos[b] = waypoints[b].position + new Vector3(0, sizeToAdd, 0);
        }
    }
    public void StartMove()
    {
        if (pathContainer == null)
        {
            Debug.LogWarning(gameObject.name + " has no path! Please set Path Container.");
            return;
        }
        waypoints = pathContainer.waypoints;
        originSpeed = speed;
        // Shorter arrays are copied into a new one of waypoints.Length. For example, 3 values on a
        // 5-point path become those 3 values followed by two zeros. Longer arrays are left as they
        // are.
        if (StopAtPoint == null)
        {
            StopAtPoint = new float[waypoints.Length];
        }
        else if (StopAtPoint.Length < waypoints.Length)
        {
            //Resize Variable
            float[] _originSizeValue = new float[StopAtPoint.Length];
            Array.Copy(StopAtPoint, _originSizeValue, StopAtPoint.Length);
            StopAtPoint = new float[waypoints.Length];
            Array.Copy(_originSizeValue, StopAtPoint, _originSizeValue.Length);
        }

        // The message list is only padded when someone has already configured messages.
        if (_messages.Count > 0)
            InitializeMessageOptions();

        StartCoroutine(Move());
    }
    /// <summary>
    /// A random loop skips CreateTween here, because ReachedEnd shuffles wpPos first and then
    /// builds the tween itself.
    /// </summary>
    IEnumerator Move()
    {
        if (moveToPath)
        {
            yield return StartCoroutine(MoveToPath());
			
        }
        else
        {
            InitWaypoints();
            // set initial position and orientation
            transform.position = waypoints[currentPoint].position + new Vector3(0, sizeToAdd, 0);
            // Faces the next waypoint, unless currentPoint is the last one.
            if (orientToPath && currentPoint < wpPos.Length - 1)
            {
                transform.LookAt(wpPos[currentPoint + 1]);
            }
        }

        if(looptype == LoopType.random)
        {
            StartCoroutine(ReachedEnd());
        }
        else
        {
            CreateTween();
            StartCoroutine(NextWaypoint());
        }
    }
    /// <summary>
    /// Builds a short path from the current position onto the route. With 10 waypoints, max is 4
    /// and wpPos is [current, wp0, wp1, wp2]. With 2 waypoints, wpPos is [current, wp0].
    /// </summary>
    IEnumerator MoveToPath()
    {
        int max = (waypoints.Length <= 4) ? waypoints.Length : 4;
        wpPos = new Vector3[max];
        for (int b = 1; b < max; b++)
        {
            wpPos[b] = waypoints[b - 1].position + new Vector3(0, sizeToAdd, 0);
        }
        wpPos[0] = transform.position;

        CreateTween();
        if (tween.isPaused)
        {
            tween.Play();
        }
        // The partial path ends at wpPos index 1, which holds waypoints[0].
        yield return StartCoroutine(tween.UsePartialPath(-1, 1).WaitForCompletion());
        // Clearing the flag makes a later StartMove snap to the waypoint instead. The short tween
        // is discarded, and wpPos is rebuilt for the full path so that Move's CreateTween uses it.
        moveToPath = false;
        tween.Kill();
        tween = null;
        InitWaypoints();
    }
    /// <summary>
    /// In speed mode, originSpeed is units per second with linear easing. In time mode, it is the
    /// total duration with easetype. The tween stays paused until NextWaypoint or ReachedEnd plays
    /// it.
    /// </summary>
    void CreateTween()
    {
        PlayWalk();

        plugPath = new PlugVector3Path(wpPos, true, pathtype);
        if (orientToPath || lockAxis != Axis.None)
        {
            plugPath.OrientToPath(lookAhead, lockAxis);
        }
        if (lockPosition != Axis.None)
        {
            plugPath.LockPosition(lockPosition);
        }
        if (closePath)
        {
            plugPath.ClosePath(true);
        }

        tParms = new TweenParms();
        if (local)
        {
            tParms.Prop("localPosition", plugPath);
        }
        else
        {
            tParms.Prop("position", plugPath);
        }

        tParms.AutoKill(false);
        tParms.Pause(true);
        tParms.Loops(1);
        if (timeValue == TimeValue.speed)
        {
            tParms.SpeedBased();
            tParms.Ease(EaseType.Linear);
        }
        else
        {
            tParms.Ease(easetype);
        }

        tween = HOTween.To(transform, originSpeed, tParms);
        // The tween is built at originSpeed. If speed has changed since StartMove, ChangeSpeed
        // carries the difference as a timeScale.
        if (originSpeed != speed)
        {
            ChangeSpeed(speed);
        }
    }
    IEnumerator NextWaypoint()
    {
        // Walks segment point to point + 1 through wpPos. On a 4-point loop, the segments are 0-1,
        // 1-2 and 2-3, and currentPoint goes from 0 to 3.
        for (int point = 0; point < wpPos.Length - 1; point++)
        {
			// call the coroutine that will send the messages
			StartCoroutine(SendMessages());

			if (StopAtPoint[currentPoint] > 0)
			{
				yield return StartCoroutine(WaitDelay());
			}
			// Holds here while Pause or a revival is in progress, so that the tween is not
			// restarted under them.
			while (waiting)
			{
				yield return null;
			}
			PlayWalk();

			tween.Play();

			yield return StartCoroutine(tween.UsePartialPath(point, point + 1).WaitForCompletion());
			// currentPoint tracks the original waypoint index, so a backwards pass counts down and
			// a random pass reads the next entry from rndArray.
			if (repeat)
			{
				currentPoint--;
			}
			else  
			if (looptype == LoopType.random)
			{
				rndIndex++;
				currentPoint = rndArray[rndIndex];
			}
			else
			{
				currentPoint++;
			}
		}

        // The end point's messages and delay are only handled here for none and loop. For pingPong
        // and random, the next pass starts at that point and handles it in its first iteration.
        if (looptype != LoopType.pingPong && looptype != LoopType.random)
        {
            StartCoroutine(SendMessages());
            if (StopAtPoint[currentPoint] > 0)
            {
                yield return StartCoroutine(WaitDelay());
            }
        }
        StartCoroutine(ReachedEnd());
    }
    /// <summary>
    /// Pauses the tween, stops the animation and waits StopAtPoint[currentPoint] seconds of
    /// Time.time. If waiting becomes true, it returns early, and NextWaypoint's waiting loop takes
    /// over.
    /// </summary>
    IEnumerator WaitDelay()
    {
        tween.Pause();
        PlayIdle();

        float timer = Time.time + StopAtPoint[currentPoint];
        while (!waiting && Time.time < timer)
        {
            yield return null;
        }
    }
    /// <summary>
    /// Sends each non-empty message of currentPoint's entry through Unity's SendMessage, with the
    /// argument chosen by its type. DontRequireReceiver means a missing handler raises no error.
    /// The coroutine finishes in the frame it starts.
    /// </summary>
    IEnumerator SendMessages()
    {
        if(_messages.Count == waypoints.Length)
        {
            for (int b = 0; b < _messages[currentPoint].message.Count; b++)
            {
                if (_messages[currentPoint].message[b] == string.Empty) continue;
                switch (_messages[currentPoint].type[b])
                {
                    case MessageOptions.ValueType.None:
                        SendMessage(_messages[currentPoint].message[b], SendMessageOptions.DontRequireReceiver);
                        break;
                    case MessageOptions.ValueType.Object:
                        SendMessage(_messages[currentPoint].message[b], _messages[currentPoint].obj[b], SendMessageOptions.DontRequireReceiver);
                        break;
                    case MessageOptions.ValueType.Text:
                        SendMessage(_messages[currentPoint].message[b], _messages[currentPoint].text[b], SendMessageOptions.DontRequireReceiver);
                        break;
                    case MessageOptions.ValueType.Numeric:
                        SendMessage(_messages[currentPoint].message[b], _messages[currentPoint].num[b], SendMessageOptions.DontRequireReceiver);
                        break;
                    case MessageOptions.ValueType.Vector2:
                        SendMessage(_messages[currentPoint].message[b], _messages[currentPoint].vect2[b], SendMessageOptions.DontRequireReceiver);
                        break;
                    case MessageOptions.ValueType.Vector3:
                        SendMessage(_messages[currentPoint].message[b], _messages[currentPoint].vect3[b], SendMessageOptions.DontRequireReceiver);
                        break;
                }
            }
        }
        yield break;
    }
    /// <summary>
    /// Pads the list with one-slot empty entries or trims it from the end. For example, 2 entries
    /// on a 5-point path gain 3.
    /// </summary>
    internal void InitializeMessageOptions()
    {
        if (_messages.Count < waypoints.Length)
        {
            for (int a = _messages.Count; a < waypoints.Length; a++)
            {
                MessageOptions _opt = AddMessageToOption(new MessageOptions());
                _messages.Add(_opt);
            }
        }
        else if (_messages.Count > waypoints.Length)
        {
            for (int a = _messages.Count - 1; a >= waypoints.Length; a--)
            {
                _messages.RemoveAt(a);
            }
        }
    }
    /// <summary>
    /// Appends one empty slot to every parallel list, so they keep equal counts. SendMessages
    /// relies on this when it reads type[b], obj[b], text[b] and the others at the same index.
    /// </summary>
    internal MessageOptions AddMessageToOption(MessageOptions opt)
    {
        opt.message.Add(string.Empty);
        opt.type.Add(MessageOptions.ValueType.None);
        opt.obj.Add(null);
        opt.text.Add(null);
        opt.num.Add(0);
        opt.vect2.Add(Vector2.zero);
        opt.vect3.Add(Vector3.zero);

        return opt;
    }
    /// <summary>
    /// Decides what follows the last segment. Every case except none restarts NextWaypoint, so the
    /// path repeats until Stop is called.
    /// </summary>
    IEnumerator ReachedEnd()
    {
        switch (looptype)
        {
            case LoopType.none:
                tween.Kill();
                tween = null;
                PlayIdle();
                yield break;

            case LoopType.loop:
                // A closed path plays its remaining part from currentPoint before starting over at
                // waypoint 0. The tween is reused, not rebuilt.
                if (closePath)
                {
                    tween.Play();
                    PlayWalk();

                    yield return StartCoroutine(tween.UsePartialPath(currentPoint, -1).WaitForCompletion());
                }
                currentPoint = 0;
                break;

            case LoopType.pingPong:
                tween.Kill();
                tween = null;
                // Alternates between reversed and forward wpPos. On a 4-point path, the reversed
                // pass is wp3, wp2, wp1, wp0, while currentPoint counts down from 3 to 0.
                if (repeat == false)
                {
                    repeat = true;
                    for (int a = 0; a < wpPos.Length; a++)
                    {
                        wpPos[a] = waypoints[waypoints.Length - 1 - a].position + new Vector3(0, sizeToAdd, 0);
                    }
                }
                else
                {
                    InitWaypoints();
                    repeat = false;
                }
                CreateTween();
                break;

            case LoopType.random:
                rndIndex = 0;
                InitWaypoints();
                if (tween != null)
                {
                    tween.Kill();
                    tween = null;
                }

                // create randomized array of waypoints
                rndArray = new int[wpPos.Length];
                for (int a = 0; a < rndArray.Length; a++)
                {
                    rndArray[a] = a;
                }
                {
                    int n = wpPos.Length;
                    // A Fisher-Yates shuffle of wpPos. rndArray is swapped in step, so rndArray[i]
                    // stays the original index of wpPos[i].
                    while (n > 1)
                    {
                      int k = rand.Next(n--);
                      Vector3 tempwp = wpPos[n];
                      wpPos[n] = wpPos[k];
                      wpPos[k] = tempwp;
                      int tempr = rndArray[n];
                      rndArray[n] = rndArray[k];
                      rndArray[k] = tempr;
                    }                
                }
                // make sure the current waypoint comes first
                Vector3 first = wpPos[0];
                int rndFirst = rndArray[0];
                // Moves the entry for currentPoint to the front so the next pass starts where the
                // zombie stands. For example, with currentPoint 2 and a shuffle of [3,0,2,1],
                // index 2 swaps with index 0, which gives [2,0,3,1].
                for (int a = 0; a < wpPos.Length; a++)
                {
                    if (rndArray[a] == currentPoint)
                    {
                        rndArray[a] = rndFirst;
                        wpPos[0] = wpPos[a];
                        wpPos[a] = first;  
                    }
                }
                rndArray[0] = currentPoint;
                CreateTween();
                break;
        }
        StartCoroutine(NextWaypoint());
    }
    /// <summary>
    /// No idle clip is played; every animation is simply stopped.
    /// </summary>
    void PlayIdle()
    {
        anim.Stop();
    }
    /// <summary>
    /// The crossfade branch does not apply walkAnimSpeed; only the direct play sets the clip speed.
    /// </summary>
    void PlayWalk()
    {
        if (walkAnim)
        {
            if (crossfade)
            {
                anim.CrossFade(walkAnim.name, 0.2f);
            }
            else
            {
                anim.GetComponent<Animation>()[walkAnim.name].speed = walkAnimSpeed;
                anim.Play(walkAnim.name);
            }
        }
    }
    /// <summary>
    /// Stops everything and restarts from waypoint 0 of the new path.
    /// </summary>
    public void SetPath(PathManager newPath)
    {
        Stop();
        pathContainer = newPath;
        currentPoint = 0;
        StartMove();
    }
    /// <summary>
    /// Ends every coroutine on this component, including the hit, death and revival ones, and kills
    /// every HOTween tween that targets this transform.
    /// </summary>
    public void Stop()
    {
        StopAllCoroutines();
        HOTween.Kill(transform);
        plugPath = null;
        tween = null;
        PlayIdle();
    }
    /// <summary>
    /// waypoints is only assigned in StartMove, so the snap back to the first point needs StartMove
    /// to have run once.
    /// </summary>
    public void Reset()
    {
        Stop();
        currentPoint = 0;
        if (pathContainer)
        {
            transform.position = waypoints[currentPoint].position + new Vector3(0, sizeToAdd, 0);
        }
    }
    /// <summary>
    /// HOTween.Pause(transform) pauses every tween targeting this transform, and waiting keeps
    /// NextWaypoint from replaying the tween.
    /// </summary>
    public void Pause()
    {
		waiting = true;
        HOTween.Pause(transform);
        PlayIdle();
    }
    public void Resume()
    {
		waiting = false;
        HOTween.Play(transform);
        PlayWalk();
    }
    /// <summary>
    /// The value stored in duration becomes tween.timeScale relative to originSpeed. In speed mode,
    /// an origin of 5 and a value of 15 give 3. In time mode, a shorter time means faster, so an
    /// origin of 10 s and a value of 5 give 2. A value of 0 in speed mode freezes the tween.
    /// </summary>
    public void ChangeSpeed(float value)
    {
        float duration;
        if (timeValue == TimeValue.speed)
        {
            duration = value / originSpeed;
        }
        else
        {
            duration = originSpeed / value;
        }
        speed = value;

        if (tween != null)
        {
            tween.timeScale = duration;
        }
    }
    //Sets up a MessageOptions class, just as if the user set it via the editor.
    public MessageOptions GetMessageOption(int waypointID, int messageID)
    {
        // Pads the list to the waypoint count, then pads the chosen entry's slots up to messageID.
        // For example, messageID 2 on an entry with one slot adds two slots. waypoints must
        // already have been set by StartMove.
        InitializeMessageOptions();
        MessageOptions m = _messages[waypointID];
        for (int i = m.message.Count; i <= messageID; i++)
            AddMessageToOption(m);
        return m;
    }
    

    /// <summary>
    /// Ignored while the zombie is dead or rising from revival. Each branch compares the other
    /// collider's tag and reacts to it.
    /// </summary>
    public void OnTriggerEnter(Collider col)
    {
        if (isDie || isRevivalAnimPlaing)
            return;
        
        // The zombie reached the player. Sounds, effects, player damage and the stage count are
        // applied only while the multi result container is inactive, but the zombie is removed in
        // both cases.
        if (col.gameObject.tag == "Player")
        {
            this.isDie = true;
            
            if (!Common.InGameController.multiResultContainer.gameObject.activeInHierarchy)
            {
                SoundManager.Instance.PlaySFX(dieSoundName);
                BulletHitEffectController.Instance.OnBodyHitEffect(1.8f, this.gameObject.transform.position);
                SoundManager.Instance.PlaySFX("std_player_hit");
                Common.InGameController.playerController.UpdatePlayerHp(damage * -1, this.zombieType);
                UpdateCreatedZombieCount();

                // A revived Revival zombie has its speed, walk animation speed and color restored
                // before removal, so the next spawn does not start boosted.
                if (this.zombieType == ZombieType.Zombie_Revival && isRevival)
                {
                    SkinnedMeshRenderer target_MeshRender = zombieObject.GetComponent<SkinnedMeshRenderer>();
                    ChangeSpeed(defaultSpeed);
                    isRevival = false;
                    hp = hp / 2;
                    walkAnimSpeed = defaultWalkAnimSpeed;
                    anim.GetComponent<Animation>()[walkAnim.name].speed = walkAnimSpeed;
                    target_MeshRender.materials[0].color = Assets.Scripts.Util.FMUtil.ColorPercentFromBinary(255, 255, 255, 255);
                }
            }
            HOTween.Kill(transform);
            plugPath = null;
            tween = null;
            anim.Stop();
            Stop();
            // The local position is reset before deactivation, so the object sits at its parent's
            // origin when it is next enabled.
            this.gameObject.transform.localPosition = Vector3.zero;
            this.gameObject.SetActive(false);
        }

        // Removes the zombie like a player hit, but without damage, sounds or effects.
        if (col.gameObject.tag == "MiniGameDeadZone")
        {
            this.isDie = true;
            HOTween.Kill(transform);
            plugPath = null;
            tween = null;
            anim.Stop();
            UpdateCreatedZombieCount();
            Stop();
            this.gameObject.transform.localPosition = Vector3.zero;
            this.gameObject.SetActive(false);
        }

        // A TNT or bomb gimmick deals a flat 100 damage once per isHitTNT cycle. A boss with
        // isBossNoDamage takes none of it. The local damage shadows the field, so the field's
        // player damage stays unchanged.
        if (col.gameObject.tag == "TNT" || col.gameObject.tag == "MapGimmickBomb")
        {
            if (!isDie && !isHitTNT)
            {
                if (col.gameObject.tag == "TNT" || (col.gameObject.tag == "MapGimmickBomb" && col.gameObject.GetComponent<MapGimmickObject>().mapGimmickController.gimmickType == MapGimmickType.Bomb))
                {
                    if (zombieType == ZombieType.Zombie_Boss && !isBossNoDamage && !isDie && !isHitTNT)
                    {
                        float damage = 100f;
                        isHitTNT = true;
                        HitBullet(damage);
                        OnHitScore(bodyShotScore, false);
                    }
                    else if(zombieType != ZombieType.Zombie_Boss && !isDie && !isHitTNT)
                    {
                        float damage = 100f;
                        isHitTNT = true;
                        HitBullet(damage);
                        OnHitScore(bodyShotScore, false);
                    }
                }
                else if (col.gameObject.tag == "MapGimmickBomb" && col.gameObject.GetComponent<MapGimmickObject>().mapGimmickController.gimmickType == MapGimmickType.Stop)
                {
                    // A stop gimmick freezes the zombie for the gimmick's stopTime instead of
                    // damaging it.
                    StartCoroutine(GimmickHitStop(col.gameObject.GetComponent<MapGimmickObject>().mapGimmickController.stopTime));
                }
            }
        }

        if (col.gameObject.tag == "SurvivorsShotZoneShort" && !this.isInShortZone)
        {
            this.isInShortZone = true;
        }

        if (col.gameObject.tag == "SurvivorsShotZoneLong" && !this.isInLongZone)
        {
            this.isInLongZone = true;
        }

        // There is no isHitTNT guard here, so every entry into a die-bomb trigger deals that
        // bomb's dieBombDamage.
        if (col.gameObject.tag == "ZombieDieBomb" && !this.isDie)
        {
            HitBullet(col.gameObject.GetComponent<ZombieDieBombController>().dieBombDamage);
            OnHitScore(bodyShotScore, false);
        }
    }

    /// <summary>
    /// For example, hp 100 and a hit of 30 leave 70, and ZombieHit flashes. A lethal hit on a
    /// Revival zombie that has not yet revived starts ZombieDieRevival, and any other lethal hit
    /// starts ZombieDie. The previous damage digits are cleared before the new ones are shown.
    /// </summary>
    public void HitBullet(float hitDamage)
    {
        this.hp -= hitDamage;
        
        if (this.hp <= 0)
        {
            if (this.zombieType == ZombieType.Zombie_Revival && !isRevival)
            {
                StartCoroutine(ZombieDieRevival());
            }
            else
            {
                StartCoroutine(ZombieDie());
            }
        }
        else
        {
            StartCoroutine(ZombieHit());
        }
        DamageObjectDestroy();
        HitDamageEffect((int)hitDamage);

        // A boss also updates the top view HP and passes the hit on through SendHitBoss.
        if (this.zombieType == ZombieType.Zombie_Boss)
        {
            Common.InGameController.multiTopViewContainer.UpdateBossHP((int)hp);
            Common.InGameController.SendHitBoss((int)hitDamage, (int)hp);
        }
    }

    /// <summary>
    /// Matches HitBullet but never calls SendHitBoss.
    /// </summary>
    public void RecvHitBullet(float hitDamage)
    {
        this.hp -= hitDamage;

        if (this.hp <= 0)
        {
            if (this.zombieType == ZombieType.Zombie_Revival && !isRevival)
            {
                StartCoroutine(ZombieDieRevival());
            }
            else
            {
                StartCoroutine(ZombieDie());
            }
        }
        else
        {
            StartCoroutine(ZombieHit());
        }
        DamageObjectDestroy();
        HitDamageEffect((int)hitDamage);

        if (this.zombieType == ZombieType.Zombie_Boss)
        {
            Common.InGameController.multiTopViewContainer.UpdateBossHP((int)hp);
        }
    }

    /// <summary>
    /// isHitEffect keeps flashes from overlapping. A second flash would otherwise record the hit
    /// color and scale as its start and then restore to them. isHitTNT is cleared afterwards so a
    /// later bomb can deal damage again.
    /// </summary>
    public IEnumerator ZombieHit()
    {
        if (isHitEffect == false)
        {
            isHitEffect = true;

            SkinnedMeshRenderer target_MeshRender = zombieObject.GetComponent<SkinnedMeshRenderer>();
            Color startColor = new Color(target_MeshRender.materials[0].color.r, target_MeshRender.materials[0].color.g, target_MeshRender.materials[0].color.b, target_MeshRender.materials[0].color.a);
            Color targetColor = hitColor;
            Vector3 startScale = new Vector3(gameObject.transform.localScale.x, gameObject.transform.localScale.y, gameObject.transform.localScale.z);
            Vector3 targetScale = hitScale;

            gameObject.transform.localScale = targetScale;
            target_MeshRender.materials[0].color = targetColor;
            
            yield return new WaitForSeconds(hitEffectShowTimw);
            
            gameObject.transform.localScale = startScale;
            target_MeshRender.materials[0].color = startColor;

            isHitEffect = false;
        }

        if (isHitTNT)
        {
            isHitTNT = false;
        }
    }

    /// <summary>
    /// Sequence: the death clip plays, a flash lasts hitEffectShowTimw, and the wait runs to about
    /// 2 s. Then a Bomb zombie hands off to ZombieBombReadyEffect, while any other zombie fades out
    /// and is deactivated. isDie is set before the first yield, so an OnHitScore call right after
    /// HitBullet already sees the zombie as dead.
    /// </summary>
    IEnumerator ZombieDie()
    {
        if (zombieType == ZombieType.Zombie_Tutorial)
        {
            this.gameObject.transform.Find("TriangleObject").gameObject.SetActive(false);
        }

        SkinnedMeshRenderer target_MeshRender = zombieObject.GetComponent<SkinnedMeshRenderer>();

        // A revived Revival zombie gets its speed, walk animation speed and color back.
        if (this.zombieType == ZombieType.Zombie_Revival && isRevival)
        {
            ChangeSpeed(defaultSpeed);
            isRevival = false;
            hp = hp / 2;
            walkAnimSpeed = defaultWalkAnimSpeed;
            anim.GetComponent<Animation>()[walkAnim.name].speed = walkAnimSpeed;
            target_MeshRender.materials[0].color = Assets.Scripts.Util.FMUtil.ColorPercentFromBinary(255, 255, 255, 255);
        }
        isDie = true;
        SoundManager.Instance.PlaySFX(dieSoundName);
        isRevival = false;
        HOTween.Kill(transform);
        plugPath = null;
        tween = null;
        anim.Stop();

        anim.GetComponent<Animation>()[deathAnim.name].speed = deathAnimSpeed;
        anim.Play(deathAnim.name);
        // Reports the death to the stage and hides the TNT warning.
        UpdateCreatedZombieCount();

        if (isHitEffect == false)
        {
            isHitEffect = true;

            Color startColor = new Color(target_MeshRender.materials[0].color.r, target_MeshRender.materials[0].color.g, target_MeshRender.materials[0].color.b, target_MeshRender.materials[0].color.a);
            Color targetColor = hitColor;
            Vector3 startScale = new Vector3(gameObject.transform.localScale.x, gameObject.transform.localScale.y, gameObject.transform.localScale.z);
            Vector3 targetScale = hitScale;

            gameObject.transform.localScale = targetScale;
            target_MeshRender.materials[0].color = targetColor;

            yield return new WaitForSeconds(hitEffectShowTimw);

            gameObject.transform.localScale = startScale;
            target_MeshRender.materials[0].color = startColor;

            isHitEffect = false;
        }

		yield return new WaitForSeconds(2f - hitEffectShowTimw);

        if (zombieType == ZombieType.Zombie_Bomb && this.gameObject.transform.Find("Bomb").gameObject != null)
        {
            StartCoroutine(ZombieBombReadyEffect(target_MeshRender));
        }
        else
        {
            // Alpha runs from its current value to 0 over 0.8 s, so it is halved after 0.4 s. The
            // loop ends early if the renderer is destroyed.
            float lerpDuration = 0.8f;
            Color startLerp = new Color(target_MeshRender.materials[0].color.r, target_MeshRender.materials[0].color.g, target_MeshRender.materials[0].color.b, target_MeshRender.materials[0].color.a);
            Color targetLerp = new Color(target_MeshRender.materials[0].color.r, target_MeshRender.materials[0].color.g, target_MeshRender.materials[0].color.b, 0f);
            float lerpStart_Time = Time.time;
            bool lerping = true;

            while (lerping)
            {
                yield return new WaitForEndOfFrame();
                float lerpProgress = Time.time - lerpStart_Time;
                if (target_MeshRender != null)
                {
                    target_MeshRender.materials[0].color = Color.Lerp(startLerp, targetLerp, lerpProgress / lerpDuration);
                }
                else
                {
                    lerping = false;
                }

                if (lerpProgress >= lerpDuration)
                {
                    lerping = false;
                }
            }
            Stop();
            isHitTNT = false;
            this.gameObject.SetActive(false);
            this.gameObject.transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Plays the death clip and holds the path through waiting and the pause. After 2 s, it boosts
    /// speed and walk animation speed, sets hp to half of defaultHp, and plays the death clip
    /// backwards from its end. It then tints toward revivalChangeColor over 1.5 s and resumes. For
    /// example, defaultHp 100 gives 50 hp, and speed 5 becomes 15.
    /// </summary>
    IEnumerator ZombieDieRevival()
    {
        anim.Stop(walkAnim.name);
		isRevival = true;
        isRevivalAnimPlaing = true;

        SkinnedMeshRenderer target_MeshRender = zombieObject.GetComponent<SkinnedMeshRenderer>();
		waiting = true;
        HOTween.Pause(this.gameObject.transform);

        anim.GetComponent<Animation>()[deathAnim.name].speed = deathAnimSpeed;
        anim.Play(deathAnim.name);

        // isDie is never set on this path, so OnHitScore sends no score for the first death.
        yield return new WaitForSeconds(2f);

        ChangeSpeed(speed * revivalWalkSpeed);
        hp = defaultHp / 2;
        walkAnimSpeed = walkAnimSpeed * revivalAnimSpeed;
        anim.GetComponent<Animation>()[walkAnim.name].speed = walkAnimSpeed;
        anim.GetComponent<Animation>()[deathAnim.name].speed = deathAnimSpeed * -1;
        // A negative speed with the time set to the clip length plays the clip in reverse from its
        // last frame.
        anim.GetComponent<Animation>()[deathAnim.name].time = anim.GetComponent<Animation>()[deathAnim.name].length;
        anim.Play(deathAnim.name);

        float lerpDuration = 1.5f;
        Color startLerp = new Color(target_MeshRender.materials[0].color.r, target_MeshRender.materials[0].color.g, target_MeshRender.materials[0].color.b, target_MeshRender.materials[0].color.a);
        Color targetLerp = revivalChangeColor;
        float lerpStart_Time = Time.time;
        bool lerping = true;
        while (lerping)
        {
            yield return new WaitForEndOfFrame();
            float lerpProgress = Time.time - lerpStart_Time;
            if (target_MeshRender != null)
            {
                target_MeshRender.materials[0].color = Color.Lerp(startLerp, targetLerp, lerpProgress / lerpDuration);
            }
            else
            {
                lerping = false;
            }

            if (lerpProgress >= lerpDuration)
            {
                lerping = false;
            }
        }
        // Resume clears waiting, restarts the tweens on this transform and plays the walk clip.
        isRevivalAnimPlaing = false;

		Resume();
        isHitTNT = false;
        tntHitCount = 0;
    }

    private void Update()
    {
        // Keeps the tweens paused while the zombie rises, even if something else has restarted
        // them.
        if(isRevival && isRevivalAnimPlaing && HOTween.IsTweening(this.gameObject.transform))
        {
            HOTween.Pause(this.gameObject.transform);
        }

        if (this.gameObject.activeInHierarchy && !this.isDie)
        {
            if (stageController.barricade.transform)
            {
                if (!Common.InGameController.tntWarnigAlarmUI.activeInHierarchy && this.zombieType != ZombieType.Zombie_Tutorial)
                {
                    Vector3 toTnt = (stageController.barricade.transform.position - this.gameObject.transform.position);
                    float distanceSquaredTnt = toTnt.sqrMagnitude;

                    // The squared distance is compared with tntWarringDistance directly, so that
                    // setting works in squared units. For example, a value of 25 raises the
                    // warning within 5 units of the barricade.
                    if (distanceSquaredTnt < stageController.tntWarringDistance && !Common.InGameController.tntWarnigAlarmUI.activeInHierarchy)
                    {
                        Common.InGameController.OnTntWarringlarmUI(true);
                    }
                }
            }
        }

        // Runs once per spawn, only while the zombie is alive and forceSpeed is positive. The
        // first frame samples the local position, about 3 s later the local position is compared
        // with that sample, and only an exact match forces the speed.
        if (this.gameObject.activeInHierarchy && !this.isDie && isLiveZombieStopChecked == false && forceSpeed > 0 && this.zombieType != ZombieType.Zombie_Tutorial)
        {
            liveZombieStopTime -= Time.deltaTime;

            if (liveZombieStopPosition == Vector3.zero)
            {
                liveZombieStopPosition = this.gameObject.transform.localPosition;
            }

            if (liveZombieStopTime <= 0)
            {
                isLiveZombieStopChecked = true;

                if(liveZombieStopPosition == this.gameObject.transform.localPosition)
                {
                    ChangeSpeed(forceSpeed);
                    Resume();
                }
            }
        }
    }

    /// <summary>
    /// Hides the TNT warning, which other zombies' Update shows again if they are still close, and
    /// tells the stage that this type died.
    /// </summary>
    public void UpdateCreatedZombieCount()
    {
        if (Common.InGameController.tntWarnigAlarmUI.activeInHierarchy)
            Common.InGameController.OnTntWarringlarmUI(false);
        this.stageController.ZombieDie(this.zombieType);
    }

    /// <summary>
    /// A score is sent only when the zombie is dead or is a boss. A long-zone hit is multiplied by
    /// 1.5 and truncated, so 15 becomes 22.
    /// </summary>
    public void OnHitScore(int score, bool isHeadShot, bool isSurvivorShot = false)
    {
        if (isDie || this.zombieType == ZombieType.Zombie_Boss)
        {
            if (this.isInLongZone)
            {
                Common.InGameController.UpdateScore((int)(score * 1.5f), isHeadShot, this.zombieType, isSurvivorShot);
            }
            else
            {
                Common.InGameController.UpdateScore(score, isHeadShot, this.zombieType, isSurvivorShot);
            }
            this.isInShortZone = false;
            this.isInLongZone = false;
        }
    }

    /// <summary>
    /// Spawns one prefab per decimal digit, so 120 loads number_1, number_2 and number_0. The
    /// UIGrid lays them out, the parent turns toward the player camera, and the pop tween replays.
    /// </summary>
    private void HitScoreEffect(int score)
    {
        socreObject.SetActive(true);
        
        for (int i = 0; i < score.ToString().Length; i++)
        {
            var scoreType = "number_" + score.ToString()[i];

            GameObject _scoreObject = Instantiate(Common.ResourceLoad("Prefabs/Score/" + scoreType, FileType.prefab), Vector3.zero, Quaternion.identity, socreObject.transform) as GameObject;
            _scoreObject.transform.localRotation = Quaternion.identity;
            _scoreObject.transform.localPosition = Vector3.zero;
            _scoreObject.transform.localScale = Vector3.one;
        }

        socreObject.GetComponent<UIGrid>().repositionNow = true;
        socreObject.GetComponent<UIGrid>().Reposition();

        this.socreParenObject.transform.LookAt(Common.InGameController.playerController.playerCamera.transform.position);

        UIHelper.ResetForwardTweener(this.socreObject, true);
    }

    /// <summary>
    /// Removes the digit objects spawned by HitScoreEffect.
    /// </summary>
    private void ScoreObjectDestroy()
    {
        foreach (Transform child in socreObject.transform)
        {
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Same digit scheme with the Damage_ prefix. HitBullet truncates the damage to int first, so
    /// 12.7 shows as 12.
    /// </summary>
    public void HitDamageEffect(int damage)
    {
        damageObject.SetActive(true);

        for (int i = 0; i < damage.ToString().Length; i++)
        {
            var damageType = "Damage_" + damage.ToString()[i];

            GameObject _damageObject = Instantiate(Common.ResourceLoad("Prefabs/Score/" + damageType, FileType.prefab), Vector3.zero, Quaternion.identity, damageObject.transform) as GameObject;
            _damageObject.transform.localRotation = Quaternion.identity;
            _damageObject.transform.localPosition = Vector3.zero;
            _damageObject.transform.localScale = Vector3.one;
        }

        damageObject.GetComponent<UIGrid>().repositionNow = true;
        damageObject.GetComponent<UIGrid>().Reposition();

        this.damageParenObject.transform.LookAt(Common.InGameController.playerController.playerCamera.transform.position);

        UIHelper.ResetForwardTweener(this.damageObject, true);
    }

    /// <summary>
    /// Called before HitDamageEffect, so the previous hit's digits do not stay next to the new
    /// ones.
    /// </summary>
    public void DamageObjectDestroy()
    {
        foreach (Transform child in damageObject.transform)
        {
            Destroy(child.gameObject);
        }
    }

    #region 보스좀비 걷는 사운드 Event호출
    /// <summary>
    /// Plays the boss footstep and spawns a walking effect under the left anchor. The world
    /// position is set and then the local position, so the effect ends up at the anchor's origin.
    /// </summary>
    public void OnPlayBossWalkingSoundLeft()
    {
        SoundManager.Instance.PlaySFX("std_bosswalking");

        GameObject _bossWalkingEffectLeft = Instantiate(Common.ResourceLoad("Prefabs/Effect/BossWalkingEffect", FileType.prefab), Vector3.zero, Quaternion.identity, bossWalkingEffectLeft.transform) as GameObject;
        _bossWalkingEffectLeft.transform.position = Vector3.zero;
        _bossWalkingEffectLeft.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Mirrors the left version, using the right anchor.
    /// </summary>
    public void OnPlayBossWalkingSoundRight()
    {
        SoundManager.Instance.PlaySFX("std_bosswalking");

        GameObject _bossWalkingEffectRight = Instantiate(Common.ResourceLoad("Prefabs/Effect/BossWalkingEffect", FileType.prefab), Vector3.zero, Quaternion.identity, bossWalkingEffectRight.transform) as GameObject;
        _bossWalkingEffectRight.transform.position = Vector3.zero;
        _bossWalkingEffectRight.transform.localPosition = Vector3.zero;
    }
    #endregion

    /// <summary>
    /// Spawns the defence effect at the origin of the bossDefenceEffect anchor.
    /// </summary>
    public void OnPlayBossDefenceEffect()
    {
        GameObject _bossDefenceEffect = Instantiate(Common.ResourceLoad("Prefabs/Effect/BossDefenceEffect", FileType.prefab), Vector3.zero, Quaternion.identity, bossDefenceEffect.transform) as GameObject;
        _bossDefenceEffect.transform.position = Vector3.zero;
        _bossDefenceEffect.transform.localPosition = Vector3.zero;
    }

    //10. 해당 좀비에 Hit Stop
    IEnumerator GimmickHitStop(float stopTime)
    {
        ChangeSpeed(0);
        anim.Stop(walkAnim.name);

        yield return new WaitForSeconds(stopTime);

        if (!this.isDie)
        {
            ChangeSpeed(defaultSpeed);
            anim.Play(walkAnim.name);
        }
    }

    /// <summary>
    /// Flashes six times, alternating toward revivalChangeColor and back, and then shows the Bomb
    /// child and an explosion effect. Finally it removes the zombie the same way ZombieDie does.
    /// </summary>
    IEnumerator ZombieBombReadyEffect(SkinnedMeshRenderer target_MeshRender)
    {
        // Same color as the mesh, but with alpha 0; setting it after the flashes hides the mesh.
        Color startColor = new Color(target_MeshRender.materials[0].color.r, target_MeshRender.materials[0].color.g, target_MeshRender.materials[0].color.b, 0f);

        Color startLerp = new Color(target_MeshRender.materials[0].color.r, target_MeshRender.materials[0].color.g, target_MeshRender.materials[0].color.b, target_MeshRender.materials[0].color.a);
        Color targetLerp = revivalChangeColor;
        float lerpDuration = 0.25f;
        float lerpStart_Time = Time.time;
        bool lerping = true;
        bool isRed = true;

        int count = 0;
        while (count < 6)
        {
            float lerpProgress;
            while (lerping)
            {
                yield return new WaitForEndOfFrame();
                lerpProgress = Time.time - lerpStart_Time;
                if (target_MeshRender != null)
                {
                    if (isRed)
                    {
                        target_MeshRender.materials[0].color = Color.Lerp(startLerp, targetLerp, lerpProgress / lerpDuration);
                    }
                    else
                    {
                        target_MeshRender.materials[0].color = Color.Lerp(targetLerp, startLerp, lerpProgress / lerpDuration);
                    }
                }
                else
                {
                    lerping = false;
                }

                if (lerpProgress >= lerpDuration)
                {
                    lerping = false;
                }
            }
            count++;

            if (isRed)
            {
                isRed = false;
            }
            else
            {
                isRed = true;
            }

            // Per flash, the durations trace to 0.25, 0.25, 0.15, 0.15, 0.1 and 0.1 seconds, about
            // 1 s in all.
            if (count == 2 || count == 3)
            {
                lerpDuration = 0.15f;
            }
            else if (count > 3)
            {
                lerpDuration = 0.1f;
            }

            lerpStart_Time = Time.time;
            lerpProgress = 0;
            lerping = true;
        }

        yield return new WaitForSeconds(0.1f);
        target_MeshRender.materials[0].color = startColor;
        this.gameObject.transform.Find("Bomb").gameObject.SetActive(true);
        // The effect is parented to the zombie and placed 1.2 units along its local z axis at 1.5
        // times scale.
        GameObject zombie_Bomb_Effect = Instantiate(Common.ResourceLoad("Prefabs/Effect/Zombie_Bomb_Effect", FileType.prefab), this.gameObject.transform ) as GameObject;
        zombie_Bomb_Effect.transform.localRotation = Quaternion.identity;
        zombie_Bomb_Effect.transform.localPosition = new Vector3(0f, 0f, 1.2f);
        zombie_Bomb_Effect.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);

        // The Bomb child is shown for 0.1 s before the sound plays and the child is hidden again.
        // The zombie is deactivated 0.9 s later.
        yield return new WaitForSeconds(0.1f);
        SoundManager.Instance.PlaySFX("std_zombie_bomb");
        this.gameObject.transform.Find("Bomb").gameObject.SetActive(false);
        yield return new WaitForSeconds(0.9f);
        Stop();
        isHitTNT = false;
        this.gameObject.SetActive(false);
        this.gameObject.transform.localPosition = Vector3.zero;
    }
}
