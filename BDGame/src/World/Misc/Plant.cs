/*
 * Spreading growth with a limited lifespan, driven by two countdowns on each tick. About every 200
 * ms it scans the 3x3 block around itself. Each in-bounds tile must pass a random chance, and then
 * an empty tile gets a new plant, or a diggable tile is dug and then gets one. When its life runs
 * out it switches to the other sprite set, deactivates and calls OnDeath.
 */
using System;
using BDCore.Helpers;
using BDGame.World.Stones;
using BDGame.World.Interfaces;

namespace BDGame.World.Misc
{
    [Serializable]
    class Plant : GameObject
    {
        /// <summary>
        /// 10 seconds of life, counted down in ms by Tick.
        /// </summary>
        protected const int LIFE_TIME = 10 * 1000;
        protected const int SPAWN_CHECK_TICK = 200;
        protected const int SPAWN_PART_CHANCE = 1;

        public Plant(int x, int y)
            : base(x, y)
        {
            LifeDeakkumulator = LIFE_TIME;
            TickDeakkumulator = SPAWN_CHECK_TICK;
        }

        protected int LifeDeakkumulator
        {
            get;
            set;
        }

        protected int TickDeakkumulator
        {
            get;
            set;
        }

        protected bool Alive
        { 
            get { return LifeDeakkumulator > 0; }
        }

        public override void Tick(int elapsed)
        {
            LifeDeakkumulator -= elapsed;
            TickDeakkumulator -= elapsed;

            if (TickDeakkumulator < 0)
            {
                // Adding instead of resetting keeps any overshoot: a counter at -5 becomes -5 +
                // 200 plus a jitter of up to ±20, so roughly 175 to 215.
                TickDeakkumulator += SPAWN_CHECK_TICK + Utils.Random(-20, 20);

                for (int xt = TileX - 1; xt <= TileX + 1; xt++)
                {
                    for (int yt = TileY - 1; yt <= TileY + 1; yt++)
                    {
                        if (xt >= 0 && yt >= 0 && xt < Game.World.Width && yt < Game.World.Height)
                        {
                            if (Utils.Chance(SPAWN_PART_CHANCE))
                            {
                                GameObject at = World[xt, yt];

                                bool spawn = false;

                                if (at == null)
                                {
                                    spawn = true;
                                }

                                // A diggable tile is dug first and then gets a plant.
                                if (at is IDigable)
                                {
                                    ((IDigable)(at)).Dig();
                                    spawn = true;
                                }

                                if (spawn)
                                {
                                    SpawnPlant(xt, yt);
                                }
                            }
                        }
                    }
                }
            }

            if (LifeDeakkumulator <= 0)
            {
                SetSprite(false);
                Deactivate();
                OnDeath();
            }
        }

        public override void Idle(int elapsed)
        {
        }

        public override bool CanActivate()
        {
            // Dead plants cannot be activated again.
            return Alive;
        }

        public override void Load()
        {
            SetSprite(Alive);
        }

        protected void SetSprite(bool active)
        {
            // Dead plants shift the first argument by 3; both states pick a random variant, so
            // sprites differ between plants and between loads.
            Sprite = Tileset.Get("plant", (active ? 0 : 3) + Utils.Random(1, 3), Utils.Random(1, 2));
        }

        public virtual void SpawnPlant(int x, int y)
        {
            // Virtual so that subclasses spread their own type instead of a plain Plant.
            World.AddRuntime(new Plant(x, y));
        }

        protected virtual void OnDeath()
        {
        }
    }
}
