/*
 * Spawns 3D dice for engine Die objects under DiceParent, lays them out on a pool grid, and runs
 * either a physics roll or an instant roll for a RollDiceActivation. ConfigureWithActivation
 * stores the activation and its start and completion handlers. Update then raycasts taps onto the
 * dice to start a roll. HandleDieRolled and ArrangeRolledDice move the settled dice into the pool
 * and run the completion handler once. Spawned dice are tracked in AllDice, which FindDie
 * searches, plus lists for ready, rolling, rolled and pooled dice. RollingInProgress on this box
 * and on OtherDiceBox blocks any new roll while one is underway.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;
using Handelabra.OneDeckDungeon.Engine.Model;
using UnityEngine;
using UnityEngine.Events;


namespace Handelabra.OneDeckDungeon.View
{
	public class DiceBox : MonoBehaviour
	{
		// Prefabs and other inspector references
		public DiceMaster.Dice AgilityDiePrefab;
		public DiceMaster.Dice HeroicDiePrefab;
		public DiceMaster.Dice MagicDiePrefab;
		public DiceMaster.Dice StrengthDiePrefab;
		public DiceMaster.Dice PoisonDiePrefab;

		public GameObject DiceParent;
		public Camera Camera;
		public Camera UICamera;
		public GameObject RollingTable;

		// Throwing Settings

		//Scale of the die and throw forces
		public float DieScale;
		public float ThrowStrength;
		public float ThrowRandomStrengthOffset;

		public Vector3 ThrowDirectionMinimum;
		public Vector3 ThrowDirectionMaximum;

		//Throw torque is a constant torque on the die. Higher number will make the die spin more
		public float RotationTorque;
		public float RotationRandomTorqueOffset;

		/// <summary>
		/// Origin of the pool grid in DiceParent local space: each DieType gets a row offset by
		/// PoolOffsetZ, and each index a column offset by PoolOffsetX.
		/// </summary>
		public Vector3 PoolGridStartPosition;
		public float PoolOffsetX;
		public float PoolOffsetZ;

		/// <summary>
		/// Update will not start a roll here while this other box reports RollingInProgress.
		/// </summary>
		public DiceBox OtherDiceBox;

		/// <summary>
		/// Every die made by SpawnDie is added here, and FindDie searches only this list, so a die
		/// must be in it to be rolled, dimmed or found.
		/// </summary>
		public List<DiceMaster.Dice> AllDice = new List<DiceMaster.Dice>();
		public List<DiceMaster.Dice> ReadyToRollDice = new List<DiceMaster.Dice>();
		public List<DiceMaster.Dice> RollingDice = new List<DiceMaster.Dice>();
		public List<DiceMaster.Dice> RolledDice = new List<DiceMaster.Dice>();
		public List<DiceMaster.Dice> PoolDice = new List<DiceMaster.Dice>();

		public GameDieEvent OnDieDragStart;
		public GameDieEvent OnDieDragged;
		public GameDieEvent OnDieDragEnd;

		public GameDie.CheckDieMovable CheckDieMovableHandler;
		/// <summary>
		/// Must return true for Update to accept taps; when it is null, no roll can start.
		/// </summary>
		public Func<bool> CanRollDiceHandler;

		/// <summary>
		/// Screen-pixel distance of the four diagonal points probed around a tap, so near misses
		/// still hit a die.
		/// </summary>
		public float InputFuzziness = 20f;
		/// <summary>
		/// A rolling die farther than this from DiceParent's origin is treated as escaped and put
		/// back at (0, 6, 0).
		/// </summary>
		public float DistanceSanityCheck = 50f;

		/// <summary>
		/// Height used by GetDieLocalPosition when no y is passed; RollingDieY is the height dice
		/// are lifted to before being thrown.
		/// </summary>
		public float DefaultDieY = 1.5f;
		public float RollingDieY = 6f;
		public float DraggingDieY = 2f;
		public float PlacedDieY = 1f;

		public bool OverrideForeground;

		/// <summary>
		/// Local Euler angles indexed by face minus one, so entry 0 shows face 1; ShowFace and
		/// MoveDie both rely on this order.
		/// </summary>
		[NonSerialized]
		private Vector3[] ViewingFaceAngles = new Vector3[]
		{
			new Vector3(0f, 90f, 90f),
			new Vector3(0f, -90f, 0f),
			new Vector3(-90f, 180f, 0f),
			new Vector3(90f, 180f, 0f),
			new Vector3(0f, 90f, 180f),
			new Vector3(0f, 90f, -90f)
		};

		public bool RollingInProgress { get; private set; }

		/// <summary>
		/// Set by ConfigureWithActivation and cleared after the completion handler runs; taps are
		/// only accepted while it is non-null and enabled.
		/// </summary>
		[NonSerialized]
		private RollDiceActivation _rollDiceActivation;
		[NonSerialized]
		private Dictionary<DieType, DiceMaster.Dice> _prefabs = new Dictionary<DieType, DiceMaster.Dice>();

		private Action _rollDiceActivationStartHandler;
		private Action _rollDiceActivationCompletionHandler;

		/// <summary>
		/// Maps each DieType to its prefab for SpawnDieAt, and creates any drag event left null in
		/// the inspector so DiceBox can invoke them.
		/// </summary>
		void Start()
		{
			//Setup Mechanics
			_prefabs[DieType.Strength] = StrengthDiePrefab;
			_prefabs[DieType.Agility] = AgilityDiePrefab;
			_prefabs[DieType.Magic] = MagicDiePrefab;
			_prefabs[DieType.Heroic] = HeroicDiePrefab;
			_prefabs[DieType.Poison] = PoisonDiePrefab;

			if (OnDieDragStart == null)
			{
				OnDieDragStart = new GameDieEvent();
			}
			if (OnDieDragged == null)
			{
				OnDieDragged = new GameDieEvent();
			}
			if (OnDieDragEnd == null)
			{
				OnDieDragEnd = new GameDieEvent();
			}
		}

		void Update()
		{
			var dialog = CanRollDiceHandler != null && CanRollDiceHandler();
			var otherBoxRolling = OtherDiceBox != null && OtherDiceBox.RollingInProgress;
			// A tap is only checked when neither box is rolling, the handler allows it and the
			// activation is enabled.
			if (!RollingInProgress && !otherBoxRolling && dialog && _rollDiceActivation != null && _rollDiceActivation.IsEnabled)
			{
				var inputPositions = new List<Vector3>();
				// Touches take priority; with no touches, the mouse position counts while the left
				// button is pressed or held.
				if (Input.touchCount > 0)
				{
					for (var touchIndex = 0; touchIndex < Input.touchCount; touchIndex++)
					{
						inputPositions.Add(Input.touches[touchIndex].position);
					}
				}
				else if (Input.GetMouseButtonDown(0))
				{
					inputPositions.Add(Input.mousePosition);
				}
				else if (Input.GetMouseButton(0))
				{
					inputPositions.Add(Input.mousePosition);
				}

				// Stops at the first position that starts a roll, so several touches in one frame
				// start only one roll.
				foreach (var inputPosition in inputPositions)
				{
					if (CheckForInputFuzzy(inputPosition))
					{
						break;
					}
				}
			}

			// Physics can push dice out of the box, so rolling dice are checked every frame and
			// put back if they got too far.
			if (RollingInProgress)
			{
				foreach (var die in RollingDice)
				{
					var sanityCheck = Vector3.Distance(Vector3.zero, die.transform.localPosition);
					if (sanityCheck > DistanceSanityCheck)
					{
						Debug.LogWarning("Die got outside the box: " + sanityCheck, die);
						die.transform.localPosition = new Vector3(0, 6f, 0);
					}
				}
			}
		}

		public void MakeForeground(bool foreground)
		{
			// Unity's overloaded equality makes this true after the object has been destroyed, so
			// a late call does nothing.
			if (this == null || gameObject == null)
			{
				//Whoops.
				return;
			}

			if (Camera != null)
			{
				// OverrideForeground keeps the camera at depth 0 even when asked to go to the
				// background at -2.
				foreground |= OverrideForeground;
				Camera.depth = foreground ? 0 : -2;
			}
		}

		/// <summary>
		/// Tries the exact point, then four diagonal neighbours; with fuzziness 20, a tap at (100,
		/// 200) also probes (80, 220), (120, 220), (80, 180) and (120, 180).
		/// </summary>
		private bool CheckForInputFuzzy(Vector3 inputPosition)
		{
			var offsetX = InputFuzziness * (Vector3.up + Vector3.left);
			var offsetY = InputFuzziness * (Vector3.up + Vector3.right);
			var offsetZ = InputFuzziness * (Vector3.down + Vector3.left);
			var offsetW = InputFuzziness * (Vector3.down + Vector3.right);

			return (CheckForInputExact(inputPosition)
				|| CheckForInputExact(inputPosition + offsetX)
				|| CheckForInputExact(inputPosition + offsetY)
				|| CheckForInputExact(inputPosition + offsetZ)
				|| CheckForInputExact(inputPosition + offsetW));
		}

		/// <summary>
		/// The ray must hit the transform of a die in the activation's DiceToRoll. The flag is set
		/// before RollDice because the non-animated path of RollDice clears it again at its end.
		/// </summary>
		private bool CheckForInputExact(Vector3 inputPosition)
		{
			var ray = Camera.ScreenPointToRay(inputPosition);
			RaycastHit hit;
			if (RollingInProgress == false && Physics.Raycast(ray, out hit))
			{
				foreach (var die in _rollDiceActivation.DiceToRoll)
				{
					var gameObject = FindDie(die);
					if (gameObject != null && gameObject.transform == hit.transform)
					{
						Debug.LogFormat("Clicked a die to roll: {0} {1}", gameObject.name + name, die);
						_rollDiceActivationStartHandler();
						RollingInProgress = true;
						RollDice();
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Clears the rolling state and shows a random face with the unrolled material on dice that
		/// already have a value, so a reroll doesn't show the old result.
		/// </summary>
		public void ConfigureWithActivation(RollDiceActivation rda, Action startHandler, Action completionHandler)
		{
			_rollDiceActivation = rda;
			_rollDiceActivationStartHandler = startHandler;
			_rollDiceActivationCompletionHandler = completionHandler;
			RollingDice.Clear();
			RolledDice.Clear();
			foreach (var die in rda.DiceToRoll.Where(d => d.HasCurrentValue))
			{
				var gameObject = FindDie(die);
				if (gameObject != null)
				{
					ShowFace(gameObject, UnityEngine.Random.Range(1, 7), false);
					gameObject.GetComponent<GameDie>().UseUnrolledMaterial();
				}
			}
		}

		/// <summary>
		/// Each child is detached before Destroy because Destroy takes effect later; otherwise
		/// childCount would not drop and the loop would never end.
		/// </summary>
		public void CleanupAllDice()
		{
			while (DiceParent.transform.childCount > 0)
			{
				var child = DiceParent.transform.GetChild(0);
				child.SetParent(null);
				GameObject.Destroy(child.gameObject);
			}
			AllDice.Clear();
			ReadyToRollDice.Clear();
			RolledDice.Clear();
			RollingDice.Clear();
			PoolDice.Clear();
		}

		/// <summary>
		/// Removes the die from every tracking list before destroying it, so no list keeps a
		/// destroyed die.
		/// </summary>
		public void RemoveDie(DiceMaster.Dice die)
		{
			AllDice.RemoveAll(d => d == die);
			ReadyToRollDice.RemoveAll(d => d == die);
			RollingDice.RemoveAll(d => d == die);
			RolledDice.RemoveAll(d => d == die);
			PoolDice.RemoveAll(d => d == die);
			die.transform.SetParent(null);
			GameObject.Destroy(die.gameObject);
		}

		/// <summary>
		/// Out-of-range faces are clamped, so 0 shows face 1 and 9 shows face 6; the animated form
		/// tweens over DiceRotateDuration.
		/// </summary>
		public void ShowFace(DiceMaster.Dice die, int face, bool animated = false)
		{
			if (face < 1)
			{
				Debug.LogError("ShowFace called with invalid face " + face, die);
				face = 1;
			}
			else if (face > 6)
			{
				Debug.LogError("ShowFace called with invalid face " + face, die);
				face = 6;
			}

			var target = ViewingFaceAngles[face - 1];

			if (animated)
			{
				die.transform.DORotate(target, GameConstants.DiceRotateDuration);
			}
			else
			{
				die.transform.localEulerAngles = target;
			}
		}

		/// <summary>
		/// Instantiates under DiceParent, lifts the die one unit, shows a random face from 1 to 6
		/// and registers it in AllDice.
		/// </summary>
		private DiceMaster.Dice SpawnDie(DiceMaster.Dice prefab)
		{
			var dice = Instantiate<DiceMaster.Dice>(prefab, DiceParent.transform);
			dice.gameObject.SetActive(true);
			dice.transform.localPosition += Vector3.up;
			ShowFace(dice, UnityEngine.Random.Range(1, 7));
			AllDice.Add(dice);
			return dice;
		}

		/// <summary>
		/// The name is set to the DieType text, which ArrangeRolledDice uses to group dice. The die
		/// is kinematic, so it stays still until RollDice turns physics on.
		/// </summary>
		public DiceMaster.Dice SpawnDieAt(DieType type, RectTransform t, float localScale)
		{
			var prefab = _prefabs[type];
			var dice = SpawnDie(prefab);
			dice.name = type.ToString();
			dice.GetComponent<Rigidbody>().isKinematic = true;
			dice.transform.localPosition = GetDieLocalPosition(t);
			dice.transform.localScale = Vector3.one * localScale;
			return dice;
		}

		/// <summary>
		/// Binds the GameDie to its engine die and this box, forwards its drag events, and shows
		/// the engine value if there is one.
		/// </summary>
		public DiceMaster.Dice SpawnDieAt(Die die, RectTransform t)
		{
			var dice = SpawnDieAt(die.DieType, t, DieScale);

			var gameDie = dice.GetComponent<GameDie>();
			gameDie.Configure(die, this, CheckDieMovableHandler);
			ObserveDie(gameDie);
			if (die.HasCurrentValue == true)
			{
				ShowFace(dice, die.CurrentValue.Value);
			}

			return dice;
		}

		/// <summary>
		/// For each kind from Strength to Heroic, dice are sorted by value and the n-th one goes to
		/// column n of that kind's row. Valued dice join PoolDice and unvalued ones join
		/// ReadyToRollDice.
		/// </summary>
		public void SpawnPoolDice(IEnumerable<Die> dice)
		{
			for (var kind = DieType.Strength; kind <= DieType.Heroic; kind++)
			{
				var thisKind = dice.Where(d => d.DieType == kind).OrderBy(d => d.CurrentValue);
				for (var index = 0; index < thisKind.Count(); index++)
				{
					var die = thisKind.ElementAt(index);
					var dice2 = SpawnDieAt(die, null);
					dice2.transform.localPosition = GetPoolPosition(kind, index);
					if (die.HasCurrentValue == true)
					{
						PoolDice.Add(dice2);
					}
					else
					{
						ReadyToRollDice.Add(dice2);
					}
				}
			}
		}

		/// <summary>
		/// The attempt counter is shared by all dice of one kind. If columns 0 and 1 are taken, the
		/// first die lands in column 2 and the next search starts at column 3. After more than 20
		/// attempts, the position is used anyway.
		/// </summary>
		public void SpawnSelectionDice(IEnumerable<Die> dice)
		{
			// Dice are sorted by DieType, then spawned from the top left to the bottom right, increasing values on axis z
			for (var kind = DieType.Strength; kind <= DieType.Heroic; kind++)
			{
				var thisKind = dice.Where(d => d.DieType == kind).OrderBy(d => d.CurrentValue);
				var attenpts = 0;
				for (var index = 0; index < thisKind.Count(); index++)
				{
					var die = thisKind.ElementAt(index);

					var dice2 = SpawnDieAt(die, null);
					while (true)
					{
						var newPosition = GetPoolPosition(kind, attenpts);
						attenpts += 1;
						if (IsDieAtPosition(newPosition) == false || attenpts > 20)
						{
							dice2.transform.localPosition = newPosition;
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Maps a UI rect to screen space with UICamera, then into the world with Camera, then into
		/// DiceParent local space; a null rect gives (0, y, 0).
		/// </summary>
		public Vector3 GetDieLocalPosition(RectTransform t, float? y = null)
		{
			var position = Vector3.zero;
			if (t != null)
			{
				var point = RectTransformUtility.WorldToScreenPoint(UICamera, t.position);
				var worldPosition = Camera.ScreenToWorldPoint(point);
				position = DiceParent.transform.InverseTransformPoint(worldPosition);
			}
			position.y = y ?? DefaultDieY;
			return position;
		}

		public void RollDice()
		{
			PointerSFX.PlayPickupDieSound();

			// Defaults to animated rolling when the preference has never been set.
			var animateDice = PlayerPrefsX.GetBool("ShowDiceRollAnimation", true);
			if (animateDice)
			{
				RollingTable.SetActive(true);
				foreach (var die in _rollDiceActivation.DiceToRoll)
				{
					var dice = FindDie(die);
					if (dice != null)
					{
						RollingDice.Add(dice);
						// Removing the listener before adding it keeps a die that is rolled again
						// from reporting twice.
						dice.onShowNumber.RemoveListener(HandleDieRolled);
						dice.onShowNumber.AddListener(HandleDieRolled);
						dice.rb.isKinematic = false;
						dice.Collider.enabled = true;

						var position = dice.transform.localPosition;
						position.y = RollingDieY;
						dice.transform.localPosition = position;

						var direction = Vector3.up * UnityEngine.Random.Range(ThrowDirectionMinimum.y, ThrowDirectionMaximum.y);
						direction.x = UnityEngine.Random.Range(ThrowDirectionMinimum.x, ThrowDirectionMaximum.x);
						direction.z = UnityEngine.Random.Range(ThrowDirectionMinimum.z, ThrowDirectionMaximum.z);
						direction = direction.normalized;

						var force = ThrowStrength + UnityEngine.Random.Range(-ThrowRandomStrengthOffset, ThrowRandomStrengthOffset);

						// Euler angles lie in 0 to 360, so this normalized torque axis never has a
						// negative component.
						var torque = UnityEngine.Random.rotationUniform.eulerAngles.normalized;
						var torqueForce = RotationTorque + UnityEngine.Random.Range(-RotationRandomTorqueOffset, RotationRandomTorqueOffset);
						dice.rb.AddForce(direction * force, ForceMode.Impulse);
						dice.rb.AddTorque(torque * torqueForce, ForceMode.Impulse);
					}
					else
					{
						Debug.LogError("Could not find die to roll: " + die);
					}
				}
			}
			else
			{
				// Skip the animations
				foreach (var die in _rollDiceActivation.DiceToRoll)
				{
					var dice = FindDie(die);
					if (dice != null)
					{
						PoolDice.Add(dice);
						var number = dice.GetShownNumber();
						Debug.Log("Got " + number + " on " + die);

						var gameDie = dice.GetComponent<GameDie>();
						gameDie.UseRolledMaterial();
					}
				}

				RollingInProgress = false;

				// The handler and activation are cleared so completion fires only once per
				// configuration.
				if (_rollDiceActivationCompletionHandler != null)
				{
					_rollDiceActivationCompletionHandler();
					_rollDiceActivationCompletionHandler = null;
					_rollDiceActivation = null;
				}
			}
		}

		/// <summary>
		/// A number of zero or less means the die fell off, so it is knocked back up with an
		/// impulse of (0, 6, -2). Once no rolling dice remain, arranging starts.
		/// </summary>
		public void HandleDieRolled(DiceMaster.Dice die, int number)
		{
			if (number <= 0)
			{
				// Die fell off the table
				die.rb.AddForce(0, 6, -2, ForceMode.Impulse);
			}
			else
			{
				if (RollingDice.Contains(die))
				{
					RollingDice.Remove(die);
					RolledDice.Add(die);
				}
				if (RollingDice.Count == 0)
				{
					StartCoroutine(ArrangeRolledDice());
				}
			}
		}

		/// <summary>
		/// Coroutine that turns physics off, moves each rolled die to a pool slot one at a time and
		/// waits DiceArrangeDuration per die, then finishes the roll.
		/// </summary>
		public IEnumerator ArrangeRolledDice()
		{
			// Disable physics and collisions
			foreach (var die in RolledDice)
			{
				die.rb.isKinematic = true;
				die.Collider.enabled = false;
			}
			RollingTable.SetActive(false);

			var duration = GameConstants.DiceArrangeDuration;

			var nextPosition = PoolGridStartPosition;
			for (var type = DieType.Strength; type <= DieType.Heroic; type++)
			{
				// Groups dice by the GameObject name that SpawnDieAt set to the DieType text.
				var dice = RolledDice.Where(d => d.name == type.ToString());
				var sortedDice = dice.OrderBy(d => d.GetLastNumber());
				foreach (var die in sortedDice)
				{
					// When the pool already holds dice, a free slot is searched for instead of
					// using the next grid position.
					if (PoolDice.Count > 0)
					{
						nextPosition = GetNextPoolPosition(type);
					}
					MoveDie(die, nextPosition, duration, true);
					nextPosition.x += PoolOffsetX;
					yield return new WaitForSeconds(duration);
					// The collider is switched back on after each move so IsDieAtPosition's
					// raycast sees this die when the next slot is sought.
					die.Collider.enabled = true;
				}

				nextPosition.x = PoolGridStartPosition.x;
				nextPosition.z += PoolOffsetZ;
			}
			yield return new WaitForSeconds(duration);

			foreach (var die in RolledDice)
			{
				die.Collider.enabled = true;
			}

			PoolDice.AddRange(RolledDice);
			RolledDice.Clear();

			RollingInProgress = false;

			if (_rollDiceActivationCompletionHandler != null)
			{
				_rollDiceActivationCompletionHandler();
				_rollDiceActivationCompletionHandler = null;
				_rollDiceActivation = null;
			}
		}

		/// <summary>
		/// DOTween moves the die and, when tidyRotation is set, turns it to show its last number;
		/// that number must be 1 to 6 to index ViewingFaceAngles.
		/// </summary>
		public void MoveDie(DiceMaster.Dice die, Vector3 position, float duration, bool tidyRotation)
		{
			die.transform.DOMove(position, duration);
			if (tidyRotation)
			{
				var target = ViewingFaceAngles[die.GetLastNumber() - 1];
				die.transform.DORotate(target, duration);
			}
			EffectsHelper.PlayEffect("DieAlign", true);
		}

		/// <summary>
		/// Searches the requested type's row first, then the other rows in enum order, 8 columns
		/// each, skipping used positions and occupied slots. If none is free, it returns the last
		/// position tried.
		/// </summary>
		public Vector3 GetNextPoolPosition(DieType type, IEnumerable<Vector3> usedPositions = null)
		{
			var result = Vector3.zero;

			var order = new List<DieType>();
			order.Add(type);
			for (var other = DieType.Strength; other <= DieType.Heroic; other++)
			{
				if (other != type)
				{
					order.Add(other);
				}
			}

			foreach (var nextType in order)
			{
				for (var index = 0; index < 8; index++)
				{
					result = GetPoolPosition(nextType, index);
					if (usedPositions == null || usedPositions.Any(t => Vector3.Distance(t, result) < 0.00001f) == false)
					{
						if (IsDieAtPosition(result) == false)
						{
							return result;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Projects the point to the screen and casts a ray from the camera; the slot counts as
		/// occupied only if the first hit is a die.
		/// </summary>
		private bool IsDieAtPosition(Vector3 position)
		{
			var camp = Camera.WorldToScreenPoint(position);
			var ray = Camera.ScreenPointToRay(camp);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit) && hit.transform.GetComponent<DiceMaster.Dice>() != null)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// With a start of (0, 1, 0), PoolOffsetX of 1.5, PoolOffsetZ of -2, a type value of 2 and
		/// index 3, this gives (4.5, 1, -4).
		/// </summary>
		public Vector3 GetPoolPosition(DieType type, int index)
		{
			var position = PoolGridStartPosition;
			position.z += (int)type * PoolOffsetZ;
			position.x += (index * PoolOffsetX);
			return position;
		}

		/// <summary>
		/// Linear search of AllDice by the engine die bound to each GameDie; returns null when that
		/// die was never spawned here.
		/// </summary>
		public DiceMaster.Dice FindDie(Die die)
		{
			var allDice = AllDice;
			var dice = allDice.Where(d => d.GetComponent<GameDie>().Die == die).FirstOrDefault();

			return dice;
		}

		/// <summary>
		/// Dice in heroic feat storage are never dimmed. Challenge box dice fade to alpha 0.85, the
		/// others to 0.7, and undimming restores 1.
		/// </summary>
		public void DimAllDice(bool dim)
		{
			foreach (var die in AllDice)
			{
				var gameDie = die.GetComponent<GameDie>();

				if (gameDie.Die.OwnerLocation.IsHeroicFeatStorage == true)
				{
					//Dice in heroic feat can not be dimmed.
					continue;
				}

				var maxDim = gameDie.Die.OwnerLocation.IsChallengeBox == true ? 0.85f : 0.7f;
				var target = dim ? maxDim : 1f;
				var light = gameDie.MeshRenderer.material.color;
				light.a = target;
				gameDie.MeshRenderer.material.DOColor(light, GameConstants.FadeDuration);
			}
		}

		private void ObserveDie(GameDie die)
		{
			die.OnDieDragStart.AddListener(DieDragStartHandler);
			die.OnDieDragged.AddListener(DieDraggedHandler);
			die.OnDieDragEnd.AddListener(DieDragEndHandler);
		}

		/// <summary>
		/// Plays the pickup sound, then forwards the event to listeners of this box.
		/// </summary>
		public void DieDragStartHandler(GameDie die, bool dieIsLocked)
		{
			PointerSFX.PlayPickupDieSound();

			if (OnDieDragStart != null)
			{
				OnDieDragStart.Invoke(die, dieIsLocked);
			}
		}

		public void DieDraggedHandler(GameDie die, bool dieIsLocked)
		{
			if (OnDieDragged != null)
			{
				OnDieDragged.Invoke(die, dieIsLocked);
			}
		}

		public void DieDragEndHandler(GameDie die, bool dieIsLocked)
		{
			if (OnDieDragEnd != null)
			{
				OnDieDragEnd.Invoke(die, dieIsLocked);
			}
		}
	}
}
