/*
 * Drives the player character from joystick input and nearby interactables. Each frame turns the
 * stick into a speed and a signed turn angle relative to the camera, feeds both to the animator,
 * and fires one-shot stop, turn and wall-hit clips. Trigger enter and exit keep a list of tagged
 * objects in reach; CheckActionButtonState derives a button state from the first of them and
 * raises OnActionChanged, and the HUD's action click dispatches on that state to pick up, attack,
 * drag, dig, change clothes, sit at the desk or confess. The inventory list and currentWeaponIndex
 * are shared by equipping, attacking and IK, and many actions lock input and restore it through
 * delayed calls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Appetizers;
using DG.Tweening;

public class PlayerController : BaseUnitController {

	/// <summary>
	/// Length in world units of the forward ray Update uses to detect a wall.
	/// </summary>
	private const int DIST_TO_WALL = 1;
	private const int INSANE_LAYER_INDEX = 4;
	/// <summary>
	/// Damping time given to Animator.SetFloat for the speed parameter.
	/// </summary>
	private const float SPEED_DAMP = 0.1f;

	/// <summary>
	/// Stick magnitude after the embarrassment scaling in Update; comparing it with walkSpeed
	/// decides walking versus running.
	/// </summary>
	public float currentSpeed;
	public float speed;
	/// <summary>
	/// Both the walk/run threshold and the multiplier applied while embarrassed. With walkSpeed 0.5
	/// a full stick gives 1 * 0.5 = 0.5, which is not greater than 0.5, so an embarrassed player
	/// never runs.
	/// </summary>
	public float walkSpeed;
	public float rotationSpeed;
	/// <summary>
	/// Set by CheckActionButtonState from the first interactable in reach; the action methods read
	/// it. It is not cleared when nothing is in reach, so it keeps the last object.
	/// </summary>
	public Transform target;
	public Rigidbody cachedRigidbody;


	/// <summary>
	/// One set of model references per outfit; only the entry at appearanceIndex is active.
	/// </summary>
	public PlayerPrefabReferences[] appearances;

	public bool IsInputEnabled { get; set; }

	/// <summary>
	/// Raised without a null check, so it needs a subscriber before the first
	/// CheckActionButtonState; Start calls HUD.SignOnPlayersEvents before the EquipWeapon that
	/// triggers it.
	/// </summary>
	public event System.Action<ActionButtonState> OnActionChanged;
	public event System.Action<Weapon.WeaponType> OnWeaponEquiped;

	/// <summary>
	/// Tagged interactables currently overlapping, in order of entry; only element 0 decides the
	/// button state.
	/// </summary>
	private List<Collider> colliders = new List<Collider>();
	/// <summary>
	/// Weapon types held; Start adds the empty slot first, and currentWeaponIndex points into this
	/// list.
	/// </summary>
	private List<Weapon.WeaponType> inventory = new List<Weapon.WeaponType>();
	private int appearanceIndex;
	private Joystick joystick;
	private Transform fancyCamera;
	private ActionButtonState actionButtonState;
	private int currentWeaponIndex;
	/// <summary>
	/// True from StartDrag to StopDrag; forces the stopDrag button state and blocks weapon
	/// switching.
	/// </summary>
	private bool isDragInProgress;
	private bool isEmbarrassed;
	/// <summary>
	/// Goes up by ROTATION_DAMP per reported NPC death and down by the same step every 60 seconds;
	/// IsInsane is true while it is above zero.
	/// </summary>
	private float insanityLayerWeight;
	/// <summary>
	/// Last frame's speed, used to catch the frame on which movement stops.
	/// </summary>
	private float prevSpeed;
	/// <summary>
	/// Head look-at is only enabled while sitting at the players' desk, aiming at headIkTarget.
	/// </summary>
	private bool canIkHead;
	private bool isDigging;
	private Transform headIkTarget;
	private bool isUsingPlayersDesk;
	private bool isSpotted;
	private CharacterSound characterSound;

	public PlayerPrefabReferences CurrentAppearance {
		get { return appearances[appearanceIndex]; }
	}

	/// <summary>
	/// Enables input, caches components, then subscribes to HUD and GameController events before
	/// touching the inventory.
	/// </summary>
	void Start () {
		base.Start();
		IsInputEnabled = true;
		cachedRigidbody = GetComponent<Rigidbody>();
		joystick = HUD.Instance().joystick;
		fancyCamera = GameObject.Find("FancyCamera").transform;
		HUD.Instance().SignOnPlayersEvents(this);
		HUD.Instance().OnActionButtonClick += OnActionButtonClick;
		HUD.Instance().OnSwitchWeapon += EquipNextWeapon;
		GameController.Instance().OnNpcDied += PlayerController_OnNpcDied;

		// EquipWeapon and HasWeaponInHands index inventory by currentWeaponIndex, so the list must
		// hold this entry before the first equip.
		inventory.Add(Weapon.WeaponType.empty);
		EquipWeapon(Weapon.WeaponType.empty);

		characterSound = GetComponentInChildren<CharacterSound>();

	}

	/// <summary>
	/// Hides the old outfit, shows the new one and swaps the avatar. Each appearance owns its own
	/// weapon objects, so the held weapon is re-enabled on the new model.
	/// </summary>
	public void SetAppearance(int appearanceIndex) {
		appearances[this.appearanceIndex].gameObject.SetActive(false);
		this.appearanceIndex = appearanceIndex;
		appearances[this.appearanceIndex].gameObject.SetActive(true);
		anim.avatar = CurrentAppearance.avatar;
		EnableWeapon(inventory[currentWeaponIndex]);
	}

	void Update () {
		Vector2 input = joystick.GetDirection();
		currentSpeed = input.magnitude;

		// Signed angle of the stick from straight down, positive when the stick leans left. Stick
		// (1,0): angle 90, dot with (-1,0) is -1, giving -90. Stick (0,1): angle 180, dot 0, and
		// Mathf.Sign(0) is 1, giving 180.
		float angle1 = Mathf.Sign(Vector2.Dot(input, -Vector2.right)) * Vector2.Angle(input, -Vector2.up);
		Vector2 forward = new Vector2(fancyCamera.forward.x, fancyCamera.forward.z);
		Vector2 right = new Vector2(fancyCamera.right.x, fancyCamera.right.z);
		Vector2 playerForward = new Vector2(cachedTransform.transform.forward.x, cachedTransform.transform.forward.z);
		// Signed angle between the player's flat facing and the camera's flat forward, so the
		// requested turn is measured against the camera.
		float angleToCameraForward = Mathf.Sign(Vector2.Dot(playerForward, -right)) * Vector2.Angle(playerForward, forward);
		// With no input the turn is zero, so releasing the stick does not rotate the character.
		float direction = input != Vector2.zero ? (angleToCameraForward + angle1) : (0);
		// Wraps the sum into -180..180. Example: -170 + -30 = -200 becomes 160.
		if(direction < -180) {
			direction = 360 + direction;
		}
		else if(direction > 180) {
			direction = direction - 360;
		}

		currentSpeed = currentSpeed * (isEmbarrassed ? walkSpeed : 1);

		bool isRunning = currentSpeed > walkSpeed;

		// A stop animation plays only on the frame speed drops to exactly zero. By then
		// currentSpeed is 0, so the speed before the stop picks the run or the walk stop clip.
		if(prevSpeed > 0 && currentSpeed == 0) {
			// The right foot being lower means the left foot is raised, which picks the matching
			// left or right stop clip.
			bool isLeftFootUp = CurrentAppearance.rightFoot.position.y < CurrentAppearance.leftFoot.position.y;
            if (prevSpeed > walkSpeed) {
				StartCoroutine(Actions.AnimateOnce(anim, isLeftFootUp ? hash.StopLeftRun : hash.StopRightRun));
			}
			else {
				StartCoroutine(Actions.AnimateOnce(anim, isLeftFootUp ? hash.StopLeftWalk : hash.StopRightWalk));
			}
		}
		// A running request to turn more than 140 degrees either way plays the 180-degree turn
		// clip for that side.
		if(isRunning) {
			if(direction < -140) {
				StartCoroutine(Actions.AnimateOnce(anim, hash.Turn180L));
			}
			else if(direction > 140) {
				StartCoroutine(Actions.AnimateOnce(anim, hash.Turn180R));
			}
		}
		prevSpeed = currentSpeed;

		RaycastHit hit;
		// The ray starts one unit above the pivot along the player's up axis and reaches
		// DIST_TO_WALL forward; on a miss hit stays default and its collider is null.
		Physics.Raycast (new Ray(cachedTransform.position + cachedTransform.up, cachedTransform.forward), out hit, DIST_TO_WALL);
		// A wall bump plays only when running within 10 degrees of straight ahead into something
		// not tagged NPC.
		if(Mathf.Abs(direction) < 10 && isRunning && hit.collider != null && hit.collider.tag != "NPC") {
			StartCoroutine(Actions.AnimateOnce(anim, hash.HitWall));
		}


		// Speed and turn go to the animator damped; the base update runs after the parameters are
		// set.
		anim.SetFloat (hash.speedFloat, currentSpeed, SPEED_DAMP, Time.deltaTime);
		anim.SetFloat (hash.rotateFloat, direction, ROTATION_DAMP, Time.deltaTime);
		base.Update();
	}

	void FixedUpdate () {
		base.FixedUpdate();
	}

	/// <summary>
	/// Only these seven tags count as interactables; every other trigger is passed to the base
	/// class alone.
	/// </summary>
	public void OnTriggerEnter(Collider other) {
		base.OnTriggerEnter(other);
		if(other.tag == "Weapon" || other.tag == "NPC" || other.tag == "Senpai" || other.tag == "Grave" || other.tag == "ChangingCloth" || other.tag == "Target" || other.tag == "PlayersDesk") {
			colliders.Add(other);
			CheckActionButtonState();
		}
	}

	public void OnTriggerExit(Collider other) {
		base.OnTriggerExit(other);
		if(other.tag == "Weapon" || other.tag == "NPC" || other.tag == "Senpai" || other.tag == "Grave" || other.tag == "ChangingCloth" || other.tag == "Target" || other.tag == "PlayersDesk") {
			// List.Remove is a no-op for a collider not in the list, so the call from PickWeapon
			// after it already removed the weapon is harmless.
			colliders.Remove(other);
			CheckActionButtonState();
		}
	}

	void OnAnimatorIK ()
	{
		// The right hand is pinned to the weapon grip target only while armed, in control and not
		// digging.
		if(HasWeaponInHands() && IsInputEnabled && !isDigging) {
			// Set the right hand target and the constraint weight
			anim.SetIKPositionWeight (AvatarIKGoal.RightHand, 1.0f);
			anim.SetIKRotationWeight (AvatarIKGoal.RightHand, 1.0f);  
			anim.SetIKPosition (AvatarIKGoal.RightHand, CurrentAppearance.rightHandWeaponIK.position);
			anim.SetIKRotation (AvatarIKGoal.RightHand, CurrentAppearance.rightHandWeaponIK.rotation);
		}
		if(canIkHead) {
			// While at the desk the look weight eases toward 1 at a rate set by lookSmoother.
			lookWeight = Mathf.Lerp(lookWeight, canIkHead ? 1 : 0, Time.deltaTime * lookSmoother);
			anim.SetLookAtWeight(lookWeight);
			anim.SetLookAtPosition(headIkTarget.position);
		}
		// While digging, the left hand is pulled to the outfit's left-hand weapon target instead.
		if(isDigging) {
			// Set the left hand target and the constraint weight
			anim.SetIKPositionWeight (AvatarIKGoal.LeftHand, 1.0f);
			anim.SetIKRotationWeight (AvatarIKGoal.LeftHand, 1.0f);
			anim.SetIKPosition (AvatarIKGoal.LeftHand, CurrentAppearance.leftHandWeaponIK.position);
		}
	}

	/// <summary>
	/// During a drag the state is always stopDrag; otherwise it follows the first interactable's
	/// tag, and for most tags also sets target. The result is raised through OnActionChanged.
	/// </summary>
	public void CheckActionButtonState() {
		if(!isDragInProgress) {
			if(colliders.Count == 0) {
				actionButtonState = ActionButtonState.none;
				OnActionChanged(actionButtonState);
			}
			else {
				switch(colliders[0].tag) {
				case "Weapon":
					actionButtonState = ActionButtonState.weapon;
					break;
				case "NPC":
					target = colliders[0].transform;
					// A living NPC offers attack when armed and dialog when not; a dead one offers
					// dragging. Example: unarmed near a living NPC gives dialog.
					actionButtonState = target.GetComponent<NpcController>().IsAlive ? (HasWeaponInHands() ? ActionButtonState.target : ActionButtonState.dialog) : ActionButtonState.deadTarget;
					break;
				case "Target":
					target = colliders[0].transform;
					actionButtonState = target.GetComponent<NpcController>().IsAlive ? (HasWeaponInHands() ? ActionButtonState.target : ActionButtonState.dialog) : ActionButtonState.deadTarget;
					break;
				case "Senpai":
					target = colliders[0].transform;
					actionButtonState = ActionButtonState.senpai;
					break;
				case "Grave":
					target = colliders[0].transform;
					actionButtonState = ActionButtonState.grave;
					break;
				case "ChangingCloth":
					actionButtonState = ActionButtonState.changingCloth;
					break;
				case "PlayersDesk":
					target = colliders[0].transform;
					actionButtonState = ActionButtonState.playersDesk;
					break;
				}
			}
		}
		else {
			actionButtonState = ActionButtonState.stopDrag;
		}
		OnActionChanged(actionButtonState);
	}

	/// <summary>
	/// Ignored while input is locked; otherwise runs the action matching the current button state.
	/// </summary>
	private void OnActionButtonClick() {
		if(!IsInputEnabled) {
			return;
		}
		switch(actionButtonState) {
		case ActionButtonState.none:
			break;
		case ActionButtonState.weapon:
			PickWeapon();
			break;
		case ActionButtonState.target:
			Attack();
			break;
		case ActionButtonState.dialog:
			HUD.Instance().OnDialog();
			break;
		case ActionButtonState.deadTarget:
			StartDrag();
			break;
		case ActionButtonState.stopDrag:
			StopDrag();
			break;
		case ActionButtonState.senpai:
			Confess();
			break;
		case ActionButtonState.grave:
			UseGrave();
			break;
		case ActionButtonState.changingCloth:
			ChangeCloth();
			break;
		case ActionButtonState.playersDesk:
			UsePlayersDesk();
			break;
		}
	}

	/// <summary>
	/// Toggles sitting at the desk. Sitting snaps to the desk anchor, freezes the body, moves the
	/// camera, aims the head, empties the hands, runs time at triple speed and shows the HUD timer;
	/// standing reverses each of these.
	/// </summary>
	private void UsePlayersDesk() {
		if(!isUsingPlayersDesk) {
			anim.SetBool(hash.SitDesk, true);
			StartCoroutine(UsableTalkBench.TweenPositionAndRotation(cachedTransform, target.Find("anchor")));
			isUsingPlayersDesk = true;
			cachedRigidbody.constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotation;
			TouchCamera.Instance().SetCameraForDesk(true, target.Find("CameraAnchorSitDesk"));
			canIkHead = true;
			headIkTarget = target.Find("headIkTarget");
			EquipWeapon(Weapon.WeaponType.empty);
			Time.timeScale = 3;
			HUD.Instance().fastTimer.SetActive(true);
		}
		else {
			anim.SetBool(hash.SitDesk, false);
			isUsingPlayersDesk = false;
			StartCoroutine(UsableTalkBench.TweenPositionAndRotation(cachedTransform, target.Find("anchor_2")));
			// Position stays frozen for 0.3 seconds while the tween to anchor_2 runs, then only
			// rotation remains frozen.
			StartCoroutine(Actions.DelayCall(()=>{
				cachedRigidbody.constraints = RigidbodyConstraints.FreezeRotation;
			}, 0.3f));
			TouchCamera.Instance().SetCameraForDesk(false, null);
			canIkHead = false;
			Time.timeScale = 1;
			HUD.Instance().fastTimer.SetActive(false);
		}
	}

	/// <summary>
	/// Locks input and fades. After 0.5 seconds the outfit flips: index 1 becomes 0 and any other
	/// becomes 1. Input returns after 2 seconds.
	/// </summary>
	private void ChangeCloth() {
		IsInputEnabled = false;
		HUD.Instance().ShowPinkFade();
		StartCoroutine(Actions.DelayCall(()=>{
			SetAppearance(appearanceIndex == 1 ? 0 : 1 );
		}, 0.5f));
		StartCoroutine(Actions.DelayCall(()=>{
			IsInputEnabled = true;
		}, 2f));
	}

	/// <summary>
	/// Faces the body on the horizontal plane and picks the draggable limb nearest the player.
	/// </summary>
	private void StartDrag() {
		Vector3 targetPosition = new Vector3(target.position.x, cachedTransform.position.y, target.position.z);
		cachedTransform.LookAt(targetPosition);

        var minDist = float.MaxValue;
        Transform dragTransform = null;

        // Find nearest dragging point
        foreach (var drag in target.GetComponent<NpcController>().npcPrefabReferences.draggableLimbs)
		{
            var dist = Vector3.Distance(cachedTransform.position, drag.position);

            if(dist < minDist)
            {
                minDist = dist;
                dragTransform = drag;
            }
        }


		// Hands are emptied and the drag flag set at once; the joint is attached after
		// ROTATION_DAMP seconds, at the limb's anchor position.
		EquipWeapon(Weapon.WeaponType.empty);
		anim.SetBool(hash.Drag, true);
		isDragInProgress = true;
		StartCoroutine(Actions.DelayCall(()=>{
			Rigidbody body = dragTransform.GetComponent<Rigidbody>();
			CharacterJoint joint = GetComponentInChildren<CharacterJoint>();
			joint.connectedBody = body;
			joint.connectedAnchor = body.GetComponent<AnchorPosition>().anchorPos;
			// Runs after isDragInProgress is set, so the button switches to stopDrag.
			CheckActionButtonState();
			StartCoroutine(CheckDragObjectDistance(body));
			StartCoroutine(ReduceVelocity());
		}, ROTATION_DAMP));
	}

	/// <summary>
	/// For about one second of fixed steps, zeroes the player's linear and angular velocity,
	/// stopping early if the drag ends. With fixedDeltaTime 0.02 that is 50 steps.
	/// </summary>
	private IEnumerator ReduceVelocity() {
		float timer = 1;
		while(isDragInProgress && timer > 0 ) {
			yield return new WaitForFixedUpdate();
			cachedRigidbody.angularVelocity = cachedRigidbody.velocity = Vector3.zero;
			timer -= Time.fixedDeltaTime;
		}
	}

	/// <summary>
	/// Every 0.5 seconds compares the player with the body's root, not the held limb; more than 5
	/// units apart ends the drag.
	/// </summary>
	private IEnumerator CheckDragObjectDistance(Rigidbody body) {
		while(isDragInProgress) {
			yield return new WaitForSeconds(0.5f);
			if(Vector3.Distance(cachedTransform.position, target.position) > 5) {
				StopDrag();
			}
		}
	}

	/// <summary>
	/// Detaches the joint, clears the flag and resets the drag animation; CaughtByTeacher also
	/// calls it when nothing is being dragged.
	/// </summary>
	private void StopDrag() {
		CharacterJoint joint = GetComponentInChildren<CharacterJoint>();
		joint.connectedBody = null;
		isDragInProgress = false;
		CheckActionButtonState();
		anim.SetBool(hash.Drag, false);
		CheckActionButtonState();
	}

	/// <summary>
	/// Acts only on the first Weapon-tagged collider. A type already held is left on the ground; a
	/// new type is added to the inventory at once and equipped, with the pickup destroyed, after
	/// 0.8 seconds.
	/// </summary>
	private void PickWeapon() {
		foreach(Collider col in colliders) {
			if(col.tag == "Weapon") {
				Weapon.WeaponType weaponType = col.GetComponent<Weapon>().weaponType;
				if(!inventory.Contains(weaponType)) {
					anim.SetTrigger(hash.Pick);
					inventory.Add(weaponType);

					StartCoroutine(Actions.DelayCall(()=>{
						EquipWeapon(weaponType);
						Destroy(col.gameObject);
					}, 0.8f));

					// Removing from colliders here changes the list being enumerated, which is why
					// the loop breaks straight after.
					colliders.Remove(col);
					OnTriggerExit(col);
				}
				break;
			}
		}
	}

	/// <summary>
	/// Without the shovel equipped the player only gets a speech bubble. Otherwise the timeline is:
	/// dig sound at 0.8 s, fade at 2 s, grave used at 2.5 s, pose restored and digging over at 4 s,
	/// input back at 4.5 s.
	/// </summary>
	private void UseGrave() {
		if(inventory[currentWeaponIndex] != Weapon.WeaponType.shovel) {
			HearedTalk(I18n.GetString("talk.confess_need_shovel"), gameObject, SpeechBubble.white);
		}
		else if(IsInputEnabled) {
			StartCoroutine(Actions.DelayCall(()=>{
				HUD.Instance().ShowPinkFade();
			}, 2));

			StartCoroutine(Actions.DelayCall(()=>{
                target.GetComponent<Grave>().Use();
			}, 2.5f));

			StartCoroutine(Actions.DelayCall(()=>{
				characterSound.PlayDigGrave();
			}, 0.8f));
		
			
			float digginTime = 4.5f;
			IsInputEnabled = false;
			// The weapon object at index 3 gets a fixed local pose for digging; its own pose is
			// saved here and put back by the delayed call.
			Transform shovelTrans = CurrentAppearance.weapons[3].transform;
			Vector3 shovelPos = shovelTrans.localPosition;
			Quaternion shovelRot = shovelTrans.localRotation;
			shovelTrans.localPosition = new Vector3(-0.203f, 0.338f, 0.697f);
			shovelTrans.localRotation = Quaternion.Euler(-52, -128.6f, 34.4f);
			isDigging = true;
			StartCoroutine(Actions.DelayCall(()=>{
				shovelTrans.localPosition = shovelPos;
				shovelTrans.localRotation = shovelRot;
			}, digginTime - 0.5f));
			StartCoroutine(Actions.DelayCall(()=>{
				isDigging = false;
			}, digginTime - 0.5f));
			StartCoroutine(Actions.DelayCall(()=>{
				IsInputEnabled = true;
				CheckActionButtonState();
			}, digginTime));
			anim.SetTrigger(hash.ShovelDig);
		}
	}

	/// <summary>
	/// Faces the target on the horizontal plane and runs the kill routine for the held weapon type;
	/// that routine's returned duration decides when input and the button state come back. A type
	/// matching no branch leaves animTime 0.
	/// </summary>
	private void Attack() {
		if(HasWeaponInHands() && IsInputEnabled) {
			cachedTransform.LookAt(new Vector3(target.position.x, cachedTransform.position.y, target.position.z));
			float animTime = 0;
			if(inventory[currentWeaponIndex] == Weapon.WeaponType.shovel) {
				animTime = Weapon.KillWithShovel(this, anim, target, hash);
				StartCoroutine(Actions.DelayCall(()=>{
					characterSound.PlayHitShovel();
				}, 0.75f));
			} else if(inventory[currentWeaponIndex] == Weapon.WeaponType.baseballBat) {
				animTime = Weapon.KillWithBat(this, anim, target, hash);
				StartCoroutine(Actions.DelayCall(()=>{
					characterSound.PlayHitBody();
				}, 1f));
				StartCoroutine(Actions.DelayCall(()=>{
					characterSound.PlayHitBat();
				}, 2.8f));
			}
			if(inventory[currentWeaponIndex] == Weapon.WeaponType.kitchenKnife || inventory[currentWeaponIndex] == Weapon.WeaponType.screwdriver) {
				animTime = Weapon.KillWithKnife(this, anim, target, hash);
				StartCoroutine(Actions.DelayCall(()=>{
					characterSound.PlayHitKnife();
				}, 0.5f));
			}
			IsInputEnabled = false;
			StartCoroutine(Actions.DelayCall(()=>{
				IsInputEnabled = true;
				CheckActionButtonState();
			}, animTime));
		}
	}

	/// <summary>
	/// prevWeaponIndex -1 means the slot being left is the current one. Example: inventory [empty,
	/// knife, big], switching from 2 to 0 passes 2; the big weapon is dropped and removed, leaving
	/// [empty, knife].
	/// </summary>
	private void EquipWeapon(Weapon.WeaponType value, int prevWeaponIndex = -1) {
		EnableWeapon(value);
		int removeWeaponIndex = prevWeaponIndex != -1 ? prevWeaponIndex : currentWeaponIndex;
		// A big weapon cannot be carried in the inventory. Switching away from it drops it into
		// the world and removes it from the list; the weapon being equipped is kept.
		if(Weapon.IsBigWeapon(inventory[removeWeaponIndex]) && inventory[removeWeaponIndex] != value) {
			DropWeapon(inventory[removeWeaponIndex]);
			inventory.Remove(inventory[removeWeaponIndex]);
		}
		// Looked up again because removing an entry shifts the indexes after it.
		currentWeaponIndex = inventory.IndexOf(value);
		anim.SetBool(hash.HasWeapon, HasWeaponInHands());
		if(OnWeaponEquiped != null) {
			OnWeaponEquiped(value);
		}
		CheckActionButtonState();
	}

	/// <summary>
	/// Hides every weapon object of the outfit, then shows the one whose position equals the enum
	/// value, so the weapons array order must follow the enum order.
	/// </summary>
	private void EnableWeapon(Weapon.WeaponType value) {
		foreach(GameObject go in CurrentAppearance.weapons) {
			go.SetActive(false);
		}
		CurrentAppearance.weapons[(int)value].SetActive(true);
	}

	public bool HasWeaponInHands() {
		return inventory[currentWeaponIndex] != Weapon.WeaponType.empty;
	}

	/// <summary>
	/// True when anything besides the initial empty slot is held.
	/// </summary>
	public bool HasWeaponInInventory() {
		return inventory.Count > 1;
	}

	/// <summary>
	/// Cycles through the inventory with wrap-around. With three entries, next from 2 goes to 0 and
	/// previous from 0 goes to 2. Blocked while dragging, sitting at the desk or with input locked.
	/// </summary>
	private void EquipNextWeapon(bool isNext) {
		if(inventory.Count == 0 || isDragInProgress || !IsInputEnabled || isUsingPlayersDesk) {
			return;
		}
		int prevWeaponIndex = currentWeaponIndex;
		if(isNext) {
			currentWeaponIndex = currentWeaponIndex >= inventory.Count - 1 ? 0 : currentWeaponIndex + 1;
		}
		else {
			currentWeaponIndex = currentWeaponIndex == 0 ? inventory.Count - 1 : currentWeaponIndex - 1;
		}
		EquipWeapon(inventory[currentWeaponIndex], prevWeaponIndex);
	}

	/// <summary>
	/// Spawns the weapon's resource half a unit forward, half a unit right and one unit up from the
	/// player; an empty path spawns nothing.
	/// </summary>
	private void DropWeapon(Weapon.WeaponType index) {
		string resourcepath = Weapon.WeaponResourcePath(index);
		if(resourcepath != string.Empty) {
			Instantiate(Resources.Load(resourcepath), cachedTransform.position + cachedTransform.forward * 0.5f + cachedTransform.right * 0.5f + Vector3.up, cachedTransform.rotation);
		}
	}

	private void PlayerController_OnNpcDied (NpcController obj)
	{
		// The decay starts with the first death while sane; later deaths only add to the weight.
		bool wasSane = !IsInsane();
		insanityLayerWeight += ROTATION_DAMP;
		if(wasSane)
			StartCoroutine(UpdateInsanity());
	}

	/// <summary>
	/// Lowers the weight one step per minute until it is no longer positive.
	/// </summary>
	private IEnumerator UpdateInsanity() {
		while(insanityLayerWeight > 0) {
			yield return new WaitForSeconds(60);
			insanityLayerWeight -= ROTATION_DAMP;
		}
	}

	/// <summary>
	/// Plays the caught animation, locks input and releases any drag. Making the body kinematic
	/// with root motion lets the clip move the player; GameController takes over after 6 seconds.
	/// </summary>
	public void CaughtByTeacher() {
		anim.SetTrigger(hash.Assassination);
		IsInputEnabled = false;
		StopDrag();
		cachedRigidbody.isKinematic = true;
		anim.applyRootMotion = true;
		StartCoroutine(Actions.DelayCall(()=>{
			GameController.Instance().CaughtByTeacher();
		}, 6));
	}

	public void HearedTalk(string text, GameObject target, Color color) {
		HUD.Instance().AddSpeechBubble(text, target, color);
	}

	public void SenpaiNear(bool value) {
		// Since && binds before ||, embarrassment is switched on only when sane, but switching it
		// off always applies; the HUD is told in both cases.
		if(!IsInsane() && value || !value) {
			isEmbarrassed = value;
			anim.SetBool(hash.Embarrassed, value);
		}
		HUD.Instance().SenpaiNear(value);
	}

	private bool IsInsane() {
		return insanityLayerWeight > 0;
	}

	private void Confess() {
		cachedTransform.LookAt(new Vector3(target.position.x, cachedTransform.position.y, target.position.z));
		// Counts every dead NPC and the target, and records whether any dead one was male or
		// female.
		List<GameObject> NPCGOs = new List<GameObject>(GameObject.FindGameObjectsWithTag("NPC"));
		// The target's body counts among the dead too.
		NPCGOs.AddRange(GameObject.FindGameObjectsWithTag("Target"));
		int deadCount = 0;
        bool isMale = false;
		bool isFemale = false;
		bool isTarget = false;
		foreach(GameObject go in NPCGOs) {
            NpcController npc = go.GetComponent<NpcController>();
			if(npc != null && !npc.IsAlive) {
				deadCount++;
				if(npc.npcMeta.isMale) {
					isMale = true;
				}
				else {
					isFemale = true;
				}
			}

		}

		GameObject targetObject = GameObject.FindGameObjectWithTag("Target");
		if(targetObject != null && !targetObject.GetComponent<NpcController>().IsAlive) {
			isTarget = true;
		}

		// Success needs a dead target and as many hidden bodies as dead NPCs; otherwise no deaths
		// gives the sane confession and any death the insane one.
		if(isTarget && GameController.Instance().HiddenBodies == GameController.Instance().DeadNpcCount) {
			ConfessSuccess();
		}
		else if(deadCount == 0) {
			ConfessSane();
		}
		else {
			ConfessInsane(deadCount, isMale, isFemale);
		}
	}

	/// <summary>
	/// The success result goes to GameController first; the dialog and its four lines, spaced 5
	/// seconds apart, play only if the Senpai is in its normal AI state.
	/// </summary>
	private void ConfessSuccess() {
		float waitTime = 5;
		GameController.Instance().ConfessSuccess(20);
		NpcController targetForDialog = target.GetComponent<NpcController>();
		if(!targetForDialog.GetAiEventsDetector().IsInNormaAiState()) {
			return;
		}
		EquipWeapon(Weapon.WeaponType.empty);
		IsInputEnabled = false;
		TouchCamera.Instance().SetCameraForDialog(true);
		targetForDialog.StartDialog(true);
		StartCoroutine(Actions.DelayCall(()=>{
			targetForDialog.anim.SetBool(hash.Embarrassed, true);
		}, 1));

		HearedTalk(I18n.GetString("talk.confess_love_success_1"), gameObject, SpeechBubble.white);
		StartCoroutine(Actions.DelayCall(()=>{
			targetForDialog.Talk(I18n.GetString("talk.confess_love_success_2"), SpeechBubble.white);
		}, 5));
		StartCoroutine(Actions.DelayCall(()=>{
			HearedTalk(I18n.GetString("talk.confess_love_success_3"), gameObject, SpeechBubble.white);
		}, 10));
		StartCoroutine(Actions.DelayCall(()=>{
			targetForDialog.Talk(I18n.GetString("talk.confess_love_success_4"), SpeechBubble.white);
		}, 15));
	}

	/// <summary>
	/// The game is paused for waitTime even if the Senpai cannot talk. Random.Range on integers
	/// excludes the upper bound, so the key suffix is 0 or 1.
	/// </summary>
	private void ConfessSane() {
		float waitTime = 5;
		GameController.Instance().isGameInProgress = false;
		StartCoroutine(Actions.DelayCall(()=>{
			GameController.Instance().isGameInProgress = true;
		}, waitTime));
		NpcController targetForDialog = target.GetComponent<NpcController>();
		if(!targetForDialog.GetAiEventsDetector().IsInNormaAiState()) {
			return;
		}
		EquipWeapon(Weapon.WeaponType.empty);
		IsInputEnabled = false;
		TouchCamera.Instance().SetCameraForDialog(true);
		targetForDialog.StartDialog(true);
		int randomLimit = 2;
		HearedTalk(I18n.GetString(string.Format("talk.confess_love_0-{0}", Random.Range(0, randomLimit))), gameObject, SpeechBubble.white);
		StartCoroutine(Actions.DelayCall(()=>{
			targetForDialog.anim.SetBool(hash.Embarrassed, true);
		}, 1));
		StartCoroutine(Actions.DelayCall(()=>{
			HUD.Instance().ShowPinkFade();
		}, waitTime - 0.5f));
		// At waitTime the player is moved back to the spawn point, and camera, input and the
		// Senpai's state are restored.
		StartCoroutine(Actions.DelayCall(()=>{
			Transform playerSpawn = GameObject.FindWithTag("PlayerSpawnPosition").transform;
			cachedTransform.position = playerSpawn.position;
			cachedTransform.rotation = playerSpawn.rotation;
			TouchCamera.Instance().SetCameraForDialog(false);

			IsInputEnabled = true;
			targetForDialog.StartDialog(false);
			targetForDialog.anim.SetBool(hash.Embarrassed, false);
		}, waitTime));
		StartCoroutine(Actions.DelayCall(()=>{
			HearedTalk(I18n.GetString(string.Format("talk.confess_love_1-0")), gameObject, SpeechBubble.white);
		}, waitTime + 1));
	}

	/// <summary>
	/// With one death exactly one of isMale and isFemale is set, so isMale picks the line; several
	/// deaths use the group line. The Senpai is terrified at 1.5 s, talks and ends the dialog at 3
	/// s, and the scare reaches GameController at 6 s.
	/// </summary>
	private void ConfessInsane(int deadCount, bool isMale, bool isFemale) {
		float waitTime = 3;
		NpcController targetForDialog = target.GetComponent<NpcController>();
		if(!targetForDialog.GetAiEventsDetector().IsInNormaAiState()) {
			return;
		}
		EquipWeapon(Weapon.WeaponType.empty);
		IsInputEnabled = false;
		TouchCamera.Instance().SetCameraForDialog(true);
		targetForDialog.StartDialog(true);
		int randomLimit = 2;
		if(deadCount == 1) {
			if(isMale) {
				HearedTalk(I18n.GetString("talk.confess_love_insane_male"), gameObject, SpeechBubble.red);
			}
			else {
				HearedTalk(I18n.GetString("talk.confess_love_insane_female"), gameObject, SpeechBubble.red);
			}
		}
		else {
			HearedTalk(I18n.GetString("talk.confess_love_insane_group"), gameObject, SpeechBubble.red);
		}
		StartCoroutine(Actions.DelayCall(()=>{
			targetForDialog.currenUsableObjectByNPC.StopUsing(targetForDialog);
			targetForDialog.anim.SetBool(hash.Terrified, true);
		}, waitTime * 0.5f));
		StartCoroutine(Actions.DelayCall(()=>{
			targetForDialog.TalkTerrifiedSenpai();
		}, waitTime));
		StartCoroutine(Actions.DelayCall(()=>{
			TouchCamera.Instance().SetCameraForDialog(false);
			IsInputEnabled = true;
			targetForDialog.StartDialog(false);
		}, waitTime));
		StartCoroutine(Actions.DelayCall(()=>{
			GameController.Instance().SenpaiScared();
		}, 6));
	}

	/// <summary>
	/// The alert sound plays only on the first sighting, half a second after it; isSpotted is never
	/// set back in this class.
	/// </summary>
	public void Spotted() {
		if(!isSpotted) {
			isSpotted = true;
			StartCoroutine(Actions.DelayCall(()=>{
				characterSound.PlayAlert();
			}, 0.5f));
		}
	}

	/// <summary>
	/// Button states chosen by CheckActionButtonState and dispatched by OnActionButtonClick.
	/// </summary>
	public enum ActionButtonState {none, weapon, target, dialog, deadTarget, stopDrag, senpai, grave, changingCloth, playersDesk}
}
