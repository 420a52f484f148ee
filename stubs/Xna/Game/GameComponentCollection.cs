// Stand-in for XNA Framework 3.1's GameComponentCollection, not the original.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Components added before the game initialises its components wait for Game.Initialize; later ones
    /// are initialised when added, on the adding thread. Add and Remove may come from any thread: the
    /// game walks a copy of the list each frame.
    /// </summary>
    public sealed class GameComponentCollection : Collection<IGameComponent>
    {
        readonly object sync = new object();
        readonly List<IGameComponent> pending = new List<IGameComponent>();
        bool initialized;

        internal GameComponentCollection() { }

        protected override void InsertItem(int index, IGameComponent item)
        {
            bool initializeNow;
            lock (sync)
            {
                base.InsertItem(index, item);
                initializeNow = initialized;
                if (!initializeNow)
                    pending.Add(item);
            }
            if (initializeNow)
                item.Initialize();
        }

        protected override void RemoveItem(int index)
        {
            lock (sync)
            {
                pending.Remove(this[index]);
                base.RemoveItem(index);
            }
        }

        /// <summary>Initialises the waiting components, then lets later ones initialise when added.</summary>
        internal void InitializePending()
        {
            while (true)
            {
                IGameComponent component;
                lock (sync)
                {
                    if (pending.Count == 0)
                    {
                        initialized = true;
                        return;
                    }
                    component = pending[0];
                    pending.RemoveAt(0);
                }
                component.Initialize();
            }
        }

        internal IGameComponent[] Snapshot()
        {
            lock (sync)
            {
                IGameComponent[] copy = new IGameComponent[Count];
                CopyTo(copy, 0);
                return copy;
            }
        }
    }
}
