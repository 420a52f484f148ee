/*
 * Keeps global sound volume and a per-frame keep-alive for looping sounds. One-shot sounds play at
 * once at user volume times game volume times their own volume. A continuous instance starts on
 * its first playContinuousSound call and must be requested again before each update. update stops
 * and forgets every instance not marked since the previous update, then clears all marks.
 * loadContent must run before Get is used.
 */
#region Using statements
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
#endregion

namespace Snakes
{
    public class SoundManager
    {
        private static SoundManager instance;

        private float userSoundVolume = 0.6f;
        private float gameSoundVolume = 1f;

        /// <summary>
        /// Reusable key buffer, so update can change the dictionary while walking a snapshot of its
        /// keys; it only ever grows.
        /// </summary>
        private SoundEffectInstance[] playedInstancesKeys = new SoundEffectInstance[1];
        /// <summary>
        /// Maps each playing continuous instance to whether it was requested since the last update.
        /// </summary>
        private Dictionary<SoundEffectInstance,bool> playedInstances = new Dictionary<SoundEffectInstance,bool>();

        /// <summary>
        /// Returns global SoundManager
        /// </summary>
        public static SoundManager Get
        {
            get { return instance; }
        }

        /// <summary>
        /// Loads content and initializes the SoundManager
        /// </summary>
        public static void loadContent()
        {
            instance = new SoundManager();
        }

        /// <summary>
        /// Updates the player.
        /// </summary>
        public void update( float time )
        {
            if ( playedInstances.Keys.Count > playedInstancesKeys.Length )
            {
                playedInstancesKeys = new SoundEffectInstance[playedInstances.Keys.Count];
            }

            // The buffer may be longer than the key count, so stale entries are cleared before the
            // copy and skipped as null below.
            for ( int i = 0; i < playedInstancesKeys.Length; i++ )
            {
                playedInstancesKeys[i] = null;
            }
            playedInstances.Keys.CopyTo(playedInstancesKeys, 0);

            // remove unused continuous sounds
            foreach (SoundEffectInstance instance in playedInstancesKeys)
            {
                if (instance != null && !playedInstances[instance])
                {
                    // Stop(true) stops the instance immediately instead of letting it finish.
                    instance.Stop(true);
                    playedInstances.Remove(instance);
                }
            }
            
            // reset
            {
                for ( int i = 0; i < playedInstancesKeys.Length; i++ )
                {
                    playedInstancesKeys[i] = null;
                }
                // Keys are copied again because the sweep above may have removed some.
                playedInstances.Keys.CopyTo(playedInstancesKeys, 0);

                foreach (SoundEffectInstance instance in playedInstancesKeys)
                {
                    if ( instance != null )
                    {
                        playedInstances[instance] = false;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the volume requested by the user
        /// </summary>
        /// <returns>Volume</returns>
        public float UserSoundVolume
        {
            get { return userSoundVolume; }
            // Clamped to the range 0 to 1, while GameVolume is stored unclamped.
            set { userSoundVolume = MathHelper.Clamp( value, 0f, 1f ); }
        }

        /// <summary>
        /// Gets or sets the game volume of sound.
        /// </summary>
        /// <value>The game volume.</value>
        public float GameVolume
        {
            get { return gameSoundVolume; }
            set { gameSoundVolume = value; }
        }

        /// <summary>
        /// Returns the global volume.
        /// </summary>
        /// <returns></returns>
        float getGlobalVolume()
        {
            // For example, a user volume of 0.6 times a game volume of 1 gives 0.6, and a relative
            // volume of 0.5 then plays at 0.3.
            return userSoundVolume * gameSoundVolume;
        }

        /// <summary>
        /// Plays single sound.
        /// </summary>
        /// <param name="soundEffect">Sound effect.</param>
        /// <param name="volume">Relative volume.</param>
        public void playSingleSound(SoundEffect soundEffect, float volume)
        {
            soundEffect.Play(getGlobalVolume() * volume, 0, 0);
        }

        /// <summary>
        /// Plays continuous sound.
        /// </summary>
        /// <param name="soundEffectInstance">Sound effect instance.</param>
        /// <param name="volume">Relative volume.</param>
        public void playContinuousSound(SoundEffectInstance soundEffectInstance, float volume)
        {
            // Play is called only on the first request; later requests just renew the mark, while
            // the volume is set again on every call.
            if ( !playedInstances.ContainsKey( soundEffectInstance ) )
            {
                playedInstances.Add( soundEffectInstance, true );
                soundEffectInstance.Play();
            }
            else
            {
                playedInstances[soundEffectInstance] = true;
            }

            soundEffectInstance.Volume = getGlobalVolume() * volume;
        }
    }
}
