/*
 * Builds an endless track of pooled blocks along z and scatters pooled diamonds on each new block.
 * Block types follow the serialized pattern in a loop. A new block is spawned once the ball passes
 * an advancing update mark, and the oldest live block is recycled. Clouds spawn around the ball at
 * separate session and idle rates. The FootGame session events switch between these modes: start
 * resets the track, and finish resets the clouds.
 */
using DG.Tweening;
using Foot;
using Foot.Snow;
using Snow.Core;
using Snow.Game;
using System.Collections.Generic;
using UnityEngine;

public class GameEnvironment : Snow.Core.Object
{
    [SerializeField]   
    private int _blocksCount = 3;

    [Header("Blocks")]
    [SerializeField]
    private Transform _blocksParent;

    [SerializeField]
    Foot.BlockType[] _pattern;

    [Header("Collectibles")]
    [SerializeField]
    private Foot.Snow.SimplePool _diamondsPool;
    [SerializeField]
    private int _diamondsPerBlock;
    [SerializeField]
    private float _diamondsRadius;
    [SerializeField]
    private Vector3 _diamondsPositionScale;

    BlocksPool _blocksPool;

    Queue<Foot.Block> _blocks;
    Stack<Foot.BlockType> _blockStack;

    /// <summary>
    /// Half-width used by FootBall; beyond it in x the ball's sideways velocity is cancelled.
    /// </summary>
    public readonly float XBoundOffset = 1100f;

    int _currentPatternIndex;

    float _firstPos;
    /// <summary>
    /// The z the ball must pass by more than 100 to spawn the next block. It advances by each
    /// spawned block's length.
    /// </summary>
    float _nextBlockUpdateZ = -100f;
    float _nextBlockSpawnZ;

    Foot.Block _firstBlock;
    Foot.Block _lastBlock;

    [Header("Clouds")]
    [SerializeField]
    private CloudsManager _cloudsPool;
    [SerializeField]
    private float _cloudsMinY;
    [SerializeField]
    private float _cloudsMaxY;

    [Header("Session Clouds")]
    [SerializeField]
    private Vector3 _cloudsMinOffset;
    [SerializeField]
    private Vector3 _cloudsMaxOffset;
    [SerializeField]
    private float _cloudSessionSpawnInterval;

    [Header("Idle Clouds")]
    [SerializeField]
    private Vector3 _cloudsIdleMinOffset;
    [SerializeField]
    private Vector3 _cloudsIdleMaxOffset;
    [SerializeField]
    private float _cloudIdleSpawnInterval;

    private float _lastSpawnedCloudTime;

    FootSession _session;
    Transform _ball;
    bool _started;

    void Awake()
    {
        _blocksPool = transform.getChild<BlocksPool>();
        transform.getParent<FootGame>().OnSessionReady += OnSessionInit;

        _firstBlock = _blocksParent.GetChild(0).GetComponent<Foot.Block>();

        _lastBlock = _firstBlock;
        _firstPos = -1f * _firstBlock.BlockLength;
    }

    void Start()
    {
        ResetBlocks();
    }

    void Update()
    {
        if (_started)
        {
            OnSessionUpdate();
        }

        CloudsUpdate();
    }

    /// <summary>
    /// For example, with the mark at 500 and the ball at z 650, zDist is -150, so one block is
    /// spawned and the mark moves on by that block's length.
    /// </summary>
    void BlocksUpdate()
    {
        float ballZ = _ball.position.z;
        float zDist = _nextBlockUpdateZ - ballZ;

        if (zDist < -100f)
        {
            NextBlock(true);
        }
    }

    /// <summary>
    /// Cycles through _pattern, so a pattern of A, B gives A, B, A, B and so on. An empty pattern
    /// has no entry to return.
    /// </summary>
    private Foot.BlockType GetNextType()
    {
        var type = _pattern[_currentPatternIndex];

        _currentPatternIndex++;

        if (_currentPatternIndex >= _pattern.Length)
        {
            _currentPatternIndex = 0;
        }

        return type;
    }

    internal Foot.Block NextBlock(bool updateZ = true)
    {
        // Once the number of blocks spawned since the last reset reaches _blocksCount, each new
        // block returns the oldest queued one to the pool. That caps the live spawned blocks at
        // _blocksCount.
        if (_blockStack.Count >= _blocksCount)
        {
            _blocksPool.Pool(_blocks.Dequeue());
        }

        var type = GetNextType();
        var next = _blocksPool.GetNext(type);

        // The length of the new block, used to advance both spawn and update marks.
        float nextBlockLength = next.BlockLength;
        var nextBlockPos = Vector3.zero;
        nextBlockPos.z = _nextBlockSpawnZ;

        next.transform.SetParent(_blocksParent);
        next.transform.localPosition = nextBlockPos;
        next.transform.localScale = Vector3.one;
        next.transform.localEulerAngles = Vector3.zero;

        // The final world placement butts the new block against the end of the previous block, at
        // its ZMin plus its length.
        next.transform.position = new Vector3(0, 0, _lastBlock.ZMin + _lastBlock.BlockLength);

        if (next.DiamondsSpawnPoint != null && next.DiamondsSpawnPoint.Length > 0)
        {
            // Integer division shares diamonds evenly between spawn points, and any remainder is
            // dropped. 10 diamonds over 3 points place 3 each, 9 in all.
            var countPerPoint = _diamondsPerBlock / next.DiamondsSpawnPoint.Length;
            foreach (var point in next.DiamondsSpawnPoint)
            {
                for (int i = 0; i < countPerPoint; i++)
                {
                    var diamond = _diamondsPool.ActivateNext();
                    var posOffset = point.position;
                    var randomOffset = Random.insideUnitSphere * _diamondsRadius;
                    randomOffset = Vector3.Scale(randomOffset, _diamondsPositionScale);
                    // The random spread is scaled per axis, then flattened so diamonds stay at
                    // their spawn point's height.
                    randomOffset.y = 0;
                    posOffset += randomOffset;

                    diamond.transform.position = posOffset;
                }
            }
        }

        _nextBlockSpawnZ -= nextBlockLength;
        if (updateZ)
        {
            _nextBlockUpdateZ += nextBlockLength;
        }

        _blocks.Enqueue(next);
        _blockStack.Push(next.Type);

        _lastBlock = next;

        return next;
    }

    /// <summary>
    /// Restarts the track: the spawn mark goes back to minus the first block's length, and the
    /// update mark goes 2000 behind the first block's far end. Every child except index 0 is
    /// pooled, so the first block always stays. Two blocks are then pre-spawned without moving the
    /// update mark.
    /// </summary>
    internal void ResetBlocks()
    {
        _blocks = new Queue<Foot.Block>();
        _blockStack = new Stack<Foot.BlockType>();

        _nextBlockSpawnZ = _firstPos;
        _nextBlockUpdateZ = _firstBlock.transform.localPosition.z + _firstBlock.BlockLength - 2000;

        _currentPatternIndex = 0;
        int startChildCount = _blocksParent.childCount;

        for (int i = startChildCount - 1; i > 0; i--)
        {
            var t = _blocksParent.GetChild(i);
            _blocksPool.Pool(t.GetComponent<Foot.Block>());
        }

        _lastBlock = _firstBlock;

        _diamondsPool.PoolAll();

        NextBlock(false);
        NextBlock(false);
    }
    /// <summary>
    /// Spawns two clouds per interval, using the session interval while a session runs and the idle
    /// interval otherwise.
    /// </summary>
    private void CloudsUpdate()
    {
        float spawnInterval = _started ? _cloudSessionSpawnInterval : _cloudIdleSpawnInterval;
        if (Time.time - _lastSpawnedCloudTime >= spawnInterval)
        {
            _lastSpawnedCloudTime = Time.time;
            NextCloud();
            NextCloud();
        }
    }

    private void NextCloud()
    {
        var cloud = _cloudsPool.ActivateNext();
        var offsetMinValue = _started ? _cloudsMinOffset : _cloudsIdleMinOffset;
        var offsetMaxValue = _started ? _cloudsMaxOffset : _cloudsIdleMaxOffset;
        // All three axes are randomised between the min and max offsets.
        var offset = Rand.Vector(offsetMinValue, offsetMaxValue);
        // Without a ball the clouds are placed around the origin. After a session _ball keeps its
        // last transform, so idle clouds keep gathering there. Height is always clamped to the
        // configured band.
        var pos = Vector3.zero + offset;

        if (_ball)
        {
            pos = _ball.position + offset;
        }

        pos.y = Mathf.Clamp(pos.y, _cloudsMinY, _cloudsMaxY);

        // A reused cloud first shrinks for 0.3 s in place, then jumps to its new spot and grows
        // over 0.7 s. A fresh cloud just grows from zero.
        if (_cloudsPool.LastActiveRequest.isReused)
        {
            cloud.DOScale(0, .3f).onComplete += () =>
            {
                cloud.position = pos;
                cloud.localScale = Vector3.zero;
                cloud.DOScale(1, .7f);
            };
        }
        else
        {
            cloud.position = pos;
            cloud.localScale = Vector3.zero;
            cloud.DOScale(1, .7f);
        }
    }
    /// <summary>
    /// Zeroing the timer makes the next Update spawn clouds as soon as Time.time reaches the
    /// interval.
    /// </summary>
    private void ResetClouds()
    {
        _lastSpawnedCloudTime = 0;
        _cloudsPool.PoolAll();
    }

    /// <summary>
    /// Called through FootGame's OnSessionReady. The session is cast to FootSession before its
    /// start and finish events are hooked.
    /// </summary>
    private void OnSessionInit(Session session)
    {
        _session = session as FootSession;

        _session.OnStart += OnSessionStart;
        _session.OnFinish += OnSessionFinish;
    }

    private void OnSessionStart()
    {
        // The ball transform must be set before _started, because Update's block check reads its
        // position.
        _ball = _session.get<FootBall>(FootSession.Keys.Ball).transform;
        _started = true;

        ResetBlocks();
    }

    private void OnSessionUpdate()
    {
        BlocksUpdate();
    }

    private void OnSessionFinish(Snow.Core.Map instance)
    {
        _started = false;
        ResetClouds();
    }
}
