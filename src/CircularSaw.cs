/*
 * A saw that travels through its waypoints at 6 units per second, jumps from the last waypoint
 * back to the first, and kills the player on contact. Activation lays path sprites along the
 * waypoints; they come from the reusable-object factory when a GameManager exists and are
 * instantiated otherwise. Activation also creates a separate mini sprite that plays show and hide
 * animations at the ends of the jump. A shield hit turns the saw into a falling projectile that
 * deactivates once it is fast enough. The waypoints, name and rotation are saved and restored
 * through a memento.
 */
using UnityEngine;
using FrozenFramework.ReusableObject;
using FrozenFramework.Patterns;

public class CircularSaw : MonoBehaviour, IReusableObject<ReusableObjectType>, IOriginator {    
    
    #region public vars
    public GameObject _circularSawPathPrefab;
    public GameObject _circularSawMiniPrefab;        
    /// <summary>
    /// World-space waypoints. Index 0 is the start point and the point the saw jumps back to after
    /// the last one.
    /// </summary>
    public Vector3[] _sequencePositions;
    #endregion
    
    #region private vars
    /// <summary>
    /// Index of the waypoint being approached. It is 1 after activation and after each jump back.
    /// </summary>
    private int _nextPosition = 0;
    private PackedSprite _sprite;
    private bool _killedByShield;
    /// <summary>
    /// Velocity while the saw falls after a shield hit. It is unused on the path.
    /// </summary>
    private Vector3 _vectorSpeed;
    /// <summary>
    /// The mini sprite is a separate instantiated object, not pooled, and is destroyed in
    /// OnDestroy.
    /// </summary>
    private PackedSprite _mini;
    private Transform _player;
    #endregion
    
    private Transform Player {
        get {
            if(_player == null) {
                _player = GameObject.Find("Player").transform;
            }
            return _player;
        }
    }

	// Use this for initialization
	void Start () {
        if(Application.loadedLevelName != "gameplay") {
            // The application is debugging circularsaw so it have to be started as activated
            // Is done because this class is normally activated by ReusableFactory
            // But it have to work alone wen is not part of the LevelManager game 
            Activate();
        }
	}
	
	// Update is called once per frame
	void Update () {            
        if(IsActive) {
            // When game is locked delete all saw movement
            if(GameManager.HaveInstance && GameManager.IsLocked) {
                return;
            }            
            // Falling: gravity is added to the velocity each frame. The saw deactivates once its
            // squared speed exceeds 2000, which is about 44.7 units per second.
            if(_killedByShield) {
                _vectorSpeed += Physics.gravity * Time.deltaTime;
                transform.position += _vectorSpeed * Time.deltaTime;
                if(_vectorSpeed.sqrMagnitude > 2000) {
                    Deactivate();
                }
                // Faces along its velocity, turned by 180 degrees.
                transform.eulerAngles = new Vector3(0,0,180 + Mathf.Rad2Deg * Mathf.Atan2(_vectorSpeed.y, _vectorSpeed.x));
            } else {
                // Steps toward the current waypoint. Arrival is detected when the direction to
                // that waypoint no longer matches the direction just travelled, which also covers
                // landing exactly on it.
                Vector3 lastPosition = _sequencePositions[_sequencePositions.Length - 1];
                Vector3 currPosition = transform.position;
                Vector3 nextPosition = _sequencePositions[_nextPosition];      
                bool justReached = _nextPosition == _sequencePositions.Length - 1;
                Vector3 direction = (nextPosition - currPosition).normalized;
                float speed = 6;
                transform.position += direction * speed * Time.deltaTime;
                if((nextPosition - transform.position).normalized != direction) {
                    // After the last waypoint, the saw teleports to waypoint 0 and heads for
                    // waypoint 1. On an open path, the mini plays hide at the last waypoint.
                    if(justReached) {
                        _nextPosition = 1;
                        transform.position = _sequencePositions[0];
                        if(lastPosition != _sequencePositions[0]) {
                            _mini.transform.position = lastPosition;
                            _mini.Hide(false);
                            _mini.PlayAnim("hide");
                        }
                    }else {
                        // The saw is not snapped to an intermediate waypoint, so any small
                        // overshoot carries over into the next leg.
                        _nextPosition++;                
                    }
                }
                // Within 2 units of the end of an open path, the mini plays show at the start
                // point. Requiring it to be hidden means this happens once per lap.
                if(Vector3.Distance(transform.position, lastPosition) < 2.0f && 
                    lastPosition != _sequencePositions[0] &&
                    _mini.IsHidden()){
                    _mini.transform.position = _sequencePositions[0];
                    _mini.Hide(false);
                    _mini.PlayAnim("show");
                }
            }
            if(GameManager.FX_SawArea != null) {
                // Effect volume is updated from the saw-to-player distance every active frame.
                float distance = Vector3.Distance(transform.position, Player.position);
                GameManager.FX_SawArea.UpdateVolume(distance);
            }
        }
	}    
    
    #region IReusableObject implementation
    public void Activate() {
        if(_sprite == null) {
            _sprite = GetComponent<PackedSprite>();
        }
        // The mini is created once, registered with the gameplay sprite manager when a GameManager
        // exists, and starts hidden.
        if(_mini == null) {
            _mini = ((GameObject)Instantiate(_circularSawMiniPrefab)).GetComponent<PackedSprite>();
            if(GameManager.HaveInstance) {
                _mini.Managed = true;
                GameManager.GamePlaySpriteManager.AddSprite(_mini);
            }
            _mini.Hide(true);
            _mini.SetAnimCompleteDelegate(MiniAnimComplete);
        }
        gameObject.active = true;        
        IsActive = true;
        _nextPosition = 1;
        _sprite.PlayAnim("active");
        collider.enabled = true;                
        // Each activation lays a full set of path pieces.
        FillPath();
        if(GameManager.FX_SawArea != null) {
            GameManager.FX_SawArea.PlayFX();
        }
    }
    
    private void MiniAnimComplete(SpriteBase sprite) {
        // After its hide animation the mini is hidden, which arms the show step near the end of
        // the next lap.
        if(_mini.GetCurAnim().name == "hide") {
            _mini.Hide(true);
        }
    }
    
    /// <summary>
    /// Places a piece at every waypoint and at steps of one path-sprite width along each segment.
    /// Example: waypoints (0,0,0) and (5,0,0) with width 2 give pieces at x = 0, 2, 4 and 5. A
    /// single waypoint gives one piece.
    /// </summary>
    private void FillPath() {
        Vector3 position = _sequencePositions[0];
        for(int i=1; i<_sequencePositions.Length;i++) {
            Vector3 nextPosition = _sequencePositions[i];            
            CreatePath(position);
            Vector3 direction = (nextPosition - position).normalized;            
            float pathSize = _circularSawPathPrefab.GetComponent<PackedSprite>().width;
            while(Vector3.Distance(position, nextPosition) > pathSize) {
                position += direction * pathSize;
                CreatePath(position);
            }
            position = nextPosition;
        }            
        CreatePath(position);
    }
    
    private void CreatePath(Vector3 position) {
        if(GameManager.HaveInstance) {
            // First try geting one object from reusable object factory
            BasicReusableObject path = (BasicReusableObject)GameManager.ReusableObjectsFactory.RiseReusableObject(ReusableObjectType.CircularSawPath);
            path.Activate();
            path.transform.position = position;
            PackedSprite sprite = path.GetComponent<PackedSprite>();            
            if(!sprite.Managed) {
                sprite.Managed = true;
                GameManager.GamePlaySpriteManager.AddSprite(sprite);
            }                        
        } else {
            GameObject path = (GameObject)Instantiate(_circularSawPathPrefab);
            path.transform.position = position;
        }   
    }
    
    public void Deactivate() {
        // Clears the shield fall so a reused saw starts back on its path. The saw is then returned
        // to the factory.
        _killedByShield = false;
        _vectorSpeed = Vector3.zero;
        gameObject.active = false;
        transform.position = new Vector3(0, 0, -200);
        IsActive = false;
        GameManager.ReusableObjectsFactory.DownReusableObject(this);
    }
    
    public ReusableObjectType Type {
        get { return ReusableObjectType.CircularSaw; }
    }
    
    public bool IsActive {
        get;
        private set;
    }
    #endregion
    
    #region IOriginator implementation
    /// <summary>
    /// Rebuilds the waypoint array from float triples and places the saw on waypoint 0. The cast
    /// throws for any memento that is not a CircularSawMemento.
    /// </summary>
    public void SetMemento(IMemento memento) {
        CircularSawMemento mem = (CircularSawMemento)memento;
        transform.eulerAngles = new Vector3(mem.RotationX, mem.RotationY, mem.RotationZ);
        name = mem.Name;        
        _sequencePositions = new Vector3[mem.SequencePositions.Length];
        for(int i=0;i<mem.SequencePositions.Length; i++) {
            _sequencePositions[i].x = mem.SequencePositions[i][0];
            _sequencePositions[i].y = mem.SequencePositions[i][1];
            _sequencePositions[i].z = mem.SequencePositions[i][2];
        }
        transform.position = _sequencePositions[0];
    }
    
    public IMemento CreateMemento() {        
        // Saves name, waypoints, rotation and type; position is not saved because SetMemento
        // derives it from waypoint 0.
        return new CircularSawMemento(name, _sequencePositions, 
            transform.rotation.eulerAngles, Type);
    }
    #endregion
    
    void OnTriggerEnter(Collider other) {
        if(other.tag == "Player") {
            other.GetComponent<Player>().DieByCircularSaw();
        }
    }
    
    /// <summary>
    /// Knocks the saw away from dirPosition at speed 20 and disables its collider; repeated hits
    /// are ignored. Example: a saw at (3,0,0) hit from the origin starts moving at (20,0,0).
    /// </summary>
    public void KilledByShield(Vector3 dirPosition) {
        if(!_killedByShield) {
            collider.enabled = false;
            _killedByShield = true;
            _vectorSpeed = (transform.position - dirPosition).normalized * 20;
        }
        
    }
    
    void OnDestroy() {        
        // On Destroy if circularSawMini is not hided is destroyed
        if(_mini != null) {
            Destroy(_mini.gameObject);
        }
    }
}
