/*
 * Moves objects tile by tile. Move checks the target tile and either reports a collision or claims
 * the new grid slot at once. Tick then slides the pixel position (RealX, RealY) toward that slot
 * over several frames. TileX/TileY jump immediately while RealX/RealY lag behind, so collision
 * uses tiles and rendering uses pixels. A non-zero Velocity marks a step in progress: Move refuses
 * while it is set, and Tick clears it once the remaining distance is used up.
 */
using System;
using System.Drawing;
using BDCore.Helpers;
using BDGame.Helpers;

namespace BDGame.World.Abstract
{
    [Serializable]
    internal abstract class AbstractMoveable : GameObject
    {
        /// <summary>
        /// Speed is eight tiles per second on each axis.
        /// </summary>
        public const float X_UNITS_PER_SECOND = Tile.TILE_WIDTH * 8;
        public const float Y_UNITS_PER_SECOND = Tile.TILE_HEIGHT * 8;

        protected AbstractMoveable(int x, int y)
            : base(x, y)
        {
            RealX = x * Tile.TILE_WIDTH;
            RealY = y * Tile.TILE_HEIGHT;
        }

        public float RealX { get; protected set; }

        public float RealY { get; protected set; }

        public float RemainingMovementX { get; protected set; }

        public float RemainingMovementY { get; protected set; }

        public Point Velocity { get; protected set; }

        public bool Moving
        {
            get { return Velocity != Direction.None; }
        }

        public bool Move(Point d)
        {
            // Only one step at a time: while sliding, a new move is refused without any collision
            // handling.
            if (Moving)
            {
                return false;
            }

            GameObject collided;

            if (CheckCollision(d, out collided))
            {
                // Out-of-bounds collisions carry no object, so OnCollision is skipped for them.
                if (collided != null)
                {
                    OnCollision(collided, d);
                }

                return false;
            }

            MoveInternal(d);

            return true;
        }

        protected virtual void MoveInternal(Point d)
        {
            Velocity = d;

            // Both axes get a full tile even for a straight move. The unused axis still drains,
            // with a velocity component of 0, so the step ends only when both reach zero.
            RemainingMovementX = Tile.TILE_WIDTH;
            RemainingMovementY = Tile.TILE_HEIGHT;

            MoveTile(d);   
        }

        public void MoveTile(Point d)
        {
            // clear old reference
            World[TileX, TileY] = null;

            // set new reference
            World[TileX + d.X, TileY + d.Y] = this;

            World.Activate(TileX, TileY);

            TileX += d.X;
            TileY += d.Y;

            World.Activate(TileX, TileY);
        }

        public bool CheckCollision(Point vel, out GameObject obj)
        {
            int x = TileX + vel.X;
            int y = TileY + vel.Y;

            // Leaving the level counts as a collision with a null object.
            if (x < 0 || y < 0 || x >= World.Width || y >= World.Height)
            {
                obj = null;
                return true;
            }

            obj = World[x, y];
            return obj != null;
        }

        protected virtual void OnCollision(GameObject o, Point vel)
        {
        }

        public override void Tick(int elapsed)
        {
            // At eight tiles per second, a 125 ms frame covers exactly one tile, and a 50 ms frame
            // covers 0.4 of a tile on each axis.
            if (Velocity != Direction.None)
            {
                // be relative on how fast we are
                float x = (X_UNITS_PER_SECOND * elapsed) / 1000.0f;
                float y = (Y_UNITS_PER_SECOND * elapsed) / 1000.0f;

                // clip on how much we can move without over shoot ;)
                x = Math.Min(x, RemainingMovementX);
                y = Math.Min(y, RemainingMovementY);

                // remove from remaining movement
                RemainingMovementX -= x;
                RemainingMovementY -= y;

                // apply movement to real location
                RealX += Velocity.X * x;
                RealY += Velocity.Y * y;

                // A long frame only finishes the current step; leftover time is not carried into a
                // next step.
                if (RemainingMovementX <= 0 && RemainingMovementY <= 0)
                {
                    Velocity = Direction.None;
                }

                // Moving keeps the object awake; only stationary ticks count down through Idle.
                ResetIdle();
            }
            else
            {
                Idle(elapsed);
            }
        }

        public override void Render(Texture t, Point offset, int elapsed)
        {
            if (Sprite != null)
            {
                // The pixel position is used so the sprite slides between tiles instead of jumping
                // with TileX/TileY.
                int x = offset.X + (int)RealX;
                int y = offset.Y + (int)RealY;

                Sprite.Render(t, elapsed, new Point(x, y));
            }
        }

        public override bool CanActivate()
        {
            return true;
        }
    }
}
