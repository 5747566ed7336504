using System;
using DG.Tweening;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Model;
using UnityEngine;

namespace Handelabra.OneDeckDungeon.View
{
    /// <summary>
    /// Ties a die of the dice box to the engine's die: its look (rolled, unrolled, bound to a skill or an armor box),
    /// and dragging it with the pointer (its dice box passes the drags on to the die targets).
    /// </summary>
    public class GameDie : MonoBehaviour
    {
        /// <summary>
        /// Returns null when the die may move, or the reason it is locked.
        /// </summary>
        public delegate CannotMoveDieReason? CheckDieMovable(Die die);

        /// <summary>
        /// Only one die is dragged at a time across all instances. OnMouseDown refuses while this
        /// is set, and only OnMouseUp and OnDestroy clear it.
        /// </summary>
        public static GameDie DieBeingDragged { get; private set; }

        public MeshRenderer MeshRenderer;
        public Material UnrolledMaterial;
        public Material RolledMaterial;
        public Material MustSpendOnSkillMaterial;
        public Material MustCoverArmorBoxMaterial;

        // Pointer distance (pixels) at which a locked die counts as pulled all the way.
        public float LockedPullDistance = 100f;

        public GameDieEvent OnDieDragStart = new GameDieEvent();
        public GameDieEvent OnDieDragged = new GameDieEvent();
        public GameDieEvent OnDieDragEnd = new GameDieEvent();

        public Die Die { get; private set; }
        public DiceBox DiceBox { get; private set; }
        public RectTransform StickyControl { get; private set; }

        [NonSerialized]
        private CheckDieMovable _checkDieMovable;
        [NonSerialized]
        private bool _dragIsLocked;
        [NonSerialized]
        private Vector3 _dragOriginScreenPosition;

        /// <summary>
        /// Until this is called Die stays null, so UpdateMaterial and the mouse handlers do
        /// nothing.
        /// </summary>
        public void Configure(Die die, DiceBox diceBox, CheckDieMovable checkDieMovable)
        {
            this.Die = die;
            this.DiceBox = diceBox;
            this._checkDieMovable = checkDieMovable;
            if (this.MeshRenderer == null)
            {
                this.MeshRenderer = GetComponent<MeshRenderer>();
            }
            UpdateMaterial();
        }

        public void UseUnrolledMaterial()
        {
            SetMaterial(this.UnrolledMaterial);
        }

        public void UseRolledMaterial()
        {
            SetMaterial(this.RolledMaterial);
        }

        /// <summary>
        /// Shows the die as the engine has it now: bound to a skill or an armor box, rolled, or not yet rolled.
        /// </summary>
        public void UpdateMaterial()
        {
            if (this.Die == null)
            {
                return;
            }
            // The order is the priority: a skill binding beats an armor-box binding, which beats
            // the rolled state. A binding whose material is unset falls through to the next case.
            if (this.Die.MustSpendOnSkill && this.MustSpendOnSkillMaterial != null)
            {
                SetMaterial(this.MustSpendOnSkillMaterial);
            }
            else if (this.Die.MustCoverArmorBox && this.MustCoverArmorBoxMaterial != null)
            {
                SetMaterial(this.MustCoverArmorBoxMaterial);
            }
            else if (this.Die.HasCurrentValue)
            {
                UseRolledMaterial();
            }
            else
            {
                UseUnrolledMaterial();
            }
        }

        /// <summary>
        /// A missing renderer or material leaves the current material in place.
        /// </summary>
        private void SetMaterial(Material material)
        {
            if (this.MeshRenderer != null && material != null)
            {
                // Keep the dimming (alpha) the die has now.
                var alpha = this.MeshRenderer.material != null ? this.MeshRenderer.material.color.a : 1f;
                // Works on a copy so setting alpha does not alter the shared material asset.
                var copy = new Material(material);
                var color = copy.color;
                color.a = alpha;
                copy.color = color;
                this.MeshRenderer.material = copy;
            }
        }

        /// <summary>
        /// Keeps the die over a control of the UI (a skill it pays for) until it is dragged away.
        /// </summary>
        public void StickToControl(RectTransform control)
        {
            this.StickyControl = control;
            FollowStickyControl();
        }

        private void FollowStickyControl()
        {
            if (this.StickyControl != null && this.DiceBox != null)
            {
                // Keeps the die at PlacedDieY height over the control.
                this.transform.localPosition = this.DiceBox.GetDieLocalPosition(this.StickyControl, this.DiceBox.PlacedDieY);
            }
        }

        /// <summary>
        /// Runs after every Update in the frame, so the die follows where the control ended up. It
        /// is skipped while this die is being dragged.
        /// </summary>
        void LateUpdate()
        {
            if (DieBeingDragged != this)
            {
                FollowStickyControl();
            }
        }

        /// <summary>
        /// How far the pointer has pulled from where the drag began, from 0 to 1.
        /// </summary>
        public float GetDistanceFromDragOrigin()
        {
            // Screen pixels. With LockedPullDistance 100, a pointer 50 px away gives 0.5, and 250
            // px away gives 1.
            var distance = Vector3.Distance(Input.mousePosition, this._dragOriginScreenPosition);
            return Mathf.Clamp01(distance / this.LockedPullDistance);
        }

        void OnMouseDown()
        {
            if (this.Die == null || DieBeingDragged != null)
            {
                return;
            }
            // A die that may not move can still be pulled at: it stays put and its drag is reported as locked.
            var reason = this._checkDieMovable != null ? this._checkDieMovable(this.Die) : null;
            if (reason != null)
            {
                Debug.Log("Die is locked: " + reason, this);
            }

            // The die is claimed even when locked, so drag events still fire for it with the
            // locked flag.
            DieBeingDragged = this;
            this._dragIsLocked = reason != null;
            this._dragOriginScreenPosition = Input.mousePosition;
            if (!this._dragIsLocked)
            {
                // An unlocked drag detaches the die from its control and stops its tweens, so
                // neither moves it against the pointer.
                this.StickyControl = null;
                this.transform.DOKill();
            }
            this.OnDieDragStart.Invoke(this, this._dragIsLocked);
        }

        void OnMouseDrag()
        {
            if (DieBeingDragged != this)
            {
                return;
            }
            if (!this._dragIsLocked)
            {
                var camera = this.DiceBox.Camera;
                var screen = Input.mousePosition;
                // Uses the die's current depth from the camera so the pointer maps onto the plane
                // the die lies in. Its height is then forced to DraggingDieY.
                screen.z = camera.WorldToScreenPoint(this.transform.position).z;
                var local = this.DiceBox.DiceParent.transform.InverseTransformPoint(camera.ScreenToWorldPoint(screen));
                local.y = this.DiceBox.DraggingDieY;
                this.transform.localPosition = local;
            }
            this.OnDieDragged.Invoke(this, this._dragIsLocked);
        }

        void OnMouseUp()
        {
            if (DieBeingDragged != this)
            {
                return;
            }
            if (!this._dragIsLocked)
            {
                var local = this.transform.localPosition;
                // Drops the die back to DefaultDieY at the x and z where it was released.
                local.y = this.DiceBox.DefaultDieY;
                this.transform.localPosition = local;
            }
            // Cleared before OnDieDragEnd, so listeners already see no die being dragged.
            DieBeingDragged = null;
            this.OnDieDragEnd.Invoke(this, this._dragIsLocked);
        }

        void OnDestroy()
        {
            // Without this, a die destroyed mid-drag would block every other die from starting a
            // drag.
            if (DieBeingDragged == this)
            {
                DieBeingDragged = null;
            }
        }
    }
}
