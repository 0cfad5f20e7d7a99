/*
 * Base of every level object. It stores the tile position and the owning Level, draws its sprite
 * at the tile's pixel position, and runs an activity timer. Activate refills IdleCounter to
 * MAX_IDLE_TIME, and each Idle call while active subtracts the elapsed time and deactivates the
 * object at zero or below. The sprite field is not serialized, so after deserialization it stays
 * null until Load sets it.
 */
using System;
using System.Drawing;
using BDCore.Helpers;

namespace BDGame.World
{
    [Serializable]
    internal abstract class GameObject
    {
        #region Protected Fields

        /// <summary>
        /// Milliseconds of idle time before an active object deactivates; at 50 ms per Idle call
        /// that is 20 calls.
        /// </summary>
        protected const int MAX_IDLE_TIME = 1000;

        #endregion Protected Fields

        #region Private Fields

        [NonSerialized]
        private ISprite m_Sprite;

        #endregion Private Fields

        #region Protected Constructors

        protected GameObject(int x, int y)
        {
            TileX = x;
            TileY = y;
        }

        #endregion Protected Constructors

        #region Public Properties

        public int IdleCounter { get; protected set; }

        public ISprite Sprite
        {
            get { return m_Sprite; }
            protected set { m_Sprite = value; }
        }

        /// <summary>
        /// Set from outside; Remove and subclasses reach the level grid through it.
        /// </summary>
        public Level World { get; set; }

        public int TileX { get; protected set; }

        public int TileY { get; protected set; }

        public bool Active { get; protected set; }

        #endregion Public Properties

        #region Public Methods

        public virtual void Tick(int elapsed)
        {
        }

        public abstract void Load();

        public virtual void Render(Texture t, Point offset, int elapsed)
        {
            if (Sprite != null)
            {
                int x = offset.X + TileX * Tile.TILE_WIDTH;
                int y = offset.Y + TileY * Tile.TILE_HEIGHT;

                Sprite.Render(t, elapsed, new Point(x, y));
            }
        }

        public virtual bool CanActivate()
        {
            return false;
        }

        public virtual void Deactivate()
        {
            Active = false;
        }

        public virtual void Activate()
        {
            Active = true;
            ResetIdle();
        }

        public virtual void Idle(int elapsed)
        {
            if (!Active)
            {
                return;
            }

            IdleCounter -= elapsed;
            // The <= test means a counter that overshoots below zero still deactivates.
            if (IdleCounter <= 0)
            {
                Deactivate();
            }
        }

        public virtual void ResetIdle()
        {
            IdleCounter = MAX_IDLE_TIME;
        }

        public virtual void Remove()
        {
            // Requires World to be set; the tile is activated before its slot is cleared.
            World.Activate(TileX, TileY);
            World[TileX, TileY] = null;
            Deactivate();
        }

        #endregion Public Methods
    }
}
