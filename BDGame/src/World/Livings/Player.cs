/*
 * Keyboard-controlled player. Activate subscribes its key handlers and makes it Game.Controller,
 * and Deactivate unsubscribes them. The handlers only set flags, and Think reads those flags
 * whenever the player is idle. When a move runs into an object, OnCollision decides what happens.
 * Dirt is dug, items are picked up and a diamond triggers the win check. Pushable objects are
 * shoved sideways. If the target tile is then free, the player steps in.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BDCore;
using BDCore.Helpers;
using BDGame.Helpers;
using BDGame.World.Abstract;
using BDGame.World.Interfaces;
using BDGame.World.Items;
using BDGame.World.Misc;

namespace BDGame.World.Livings
{
    [Serializable]
    internal class Player : AbstractLiving
    {
        /// <summary>
        /// Key state flags, set on key press and cleared on key up. Control has no key-up case:
        /// m_PlaceDynamite is cleared only when Think consumes it.
        /// </summary>
        private bool m_KeyDown;
        private bool m_KeyLeft;
        private bool m_KeyRight;
        private bool m_KeyUp;
        private bool m_PlaceDynamite;
        private bool m_Snapping;

        public Player(int x, int y) : base(x, y)
        {
        }

        /// <summary>
        /// The Active guard stops a second call from subscribing the handlers twice.
        /// </summary>
        public override void Activate()
        {
            if (Active)
            {
                return;
            }
            Log.Line("+ Player activate");
            base.Activate();
            Keyboard.KeyPress += KeyPress;
            Keyboard.KeyUp += KeyUp;
            Game.Controller = this;
        }

        public override void Load()
        {
            Sprite = Tileset.Get("players", 1, 1);
        }

        private void KeyPress(object sender, PreviewKeyDownEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Down:
                    m_KeyDown = true;
                    break;
                case Keys.Up:
                    m_KeyUp = true;
                    break;
                case Keys.Left:
                    m_KeyLeft = true;
                    break;
                case Keys.Right:
                    m_KeyRight = true;
                    break;
                case Keys.ControlKey:
                    m_PlaceDynamite = true;
                    break;
                case Keys.ShiftKey:
                    m_Snapping = true;
                    break;
            }
        }

        private void KeyUp(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Down:
                    m_KeyDown = false;
                    break;
                case Keys.Up:
                    m_KeyUp = false;
                    break;
                case Keys.Left:
                    m_KeyLeft = false;
                    break;
                case Keys.Right:
                    m_KeyRight = false;
                    break;
                case Keys.ShiftKey:
                    m_Snapping = false;
                    break;
            }
        }

        /// <summary>
        /// While Shift is held the base movement is skipped, so the player stays on its tile.
        /// </summary>
        protected override void MoveInternal(Point d)
        {
            if (m_Snapping)
            {
                return;
            }
            base.MoveInternal(d);
        }

        /// <summary>
        /// Handlers are removed before base.Deactivate; the guard mirrors Activate so they are
        /// never removed twice.
        /// </summary>
        public override void Deactivate()
        {
            if (!Active)
            {
                return;
            }
            Log.Line("- Player deactivate");
            Keyboard.KeyUp -= KeyUp;
            Keyboard.KeyPress -= KeyPress;
            base.Deactivate();
        }

        public override void Think()
        {
            if (!Moving)
            {
                // The tile is captured before moving so dynamite lands on the tile being left.
                int x = TileX;
                int y = TileY;
                // Only one direction is taken per step, in the priority left, right, down, up.
                if (m_KeyLeft)
                {
                    Move(Helpers.Direction.Left);
                }
                else if (m_KeyRight)
                {
                    Move(Helpers.Direction.Right);
                }
                else if (m_KeyDown)
                {
                    Move(Helpers.Direction.Down);
                }
                else if (m_KeyUp)
                {
                    Move(Helpers.Direction.Up);
                }
                // Dynamite is placed only if a move actually started. The request is consumed even
                // when none remains.
                if (Moving && m_PlaceDynamite)
                {
                    m_PlaceDynamite = false;
                    if (Dynamite.DynamiteRemaining > 0)
                    {
                        Dynamite.DynamiteRemaining--;
                        World.AddRuntime(new BurningDynamite(x, y));
                    }
                }
            }
        }

        protected override void OnCollision(GameObject o, Point vel)
        {
            base.OnCollision(o, vel);
            bool ok = false;
            if (o is IDigable)
            {
                ((IDigable) o).Dig();
                ok = true;
            }
            else if (o is IPickupable)
            {
                ((IPickupable) o).Pickup(this);
                o.Remove();
                ok = true;
                if (o is ICollectableDiamond)
                {
                    CheckWin();
                }
            }
            else if (o is IPushable && o is AbstractMoveable)
            {
                // Pushing works only sideways. The pushed object is ticked with zero elapsed time
                // first, then moved only if it is not already moving.
                if (vel == Helpers.Direction.Left || vel == Helpers.Direction.Right)
                {
                    var m = (AbstractMoveable) o;
                    m.Tick(0);
                    if (!m.Moving)
                    {
                        m.Move(vel);
                        ok = true;
                    }
                }
            }
            // After digging, pickup or a push, CheckCollision tells whether the target tile is now
            // free; if it is, the player moves into it.
            if (ok && !CheckCollision(vel, out o))
            {
                Move(vel);
            }
        }

        /// <summary>
        /// Base.Die runs first, then an explosion of saturation 1 is created at the player's tile.
        /// That saturation spreads once, to neighbours with saturation 0. Closing the dialog resets
        /// the level.
        /// </summary>
        public override void Die()
        {
            Game.Dialog = "You just died!";
            Game.DialogClosedEvent = (a, b) => Game.ResetLevel();
            base.Die();
            Explosion.Create(this, 1);
        }

        /// <summary>
        /// Pauses the game while the dialog is open; closing it loads the next level and unpauses.
        /// </summary>
        public void CheckWin()
        {
            if (World.DiamondsRemaining <= 0)
            {
                Game.Paused = true;
                Game.Dialog = "You found enough Diamonds!";
                Game.DialogClosedEvent = (a, b) =>
                {
                    Game.NextLevel();
                    Game.Paused = false;
                };
            }
        }
    }
}
