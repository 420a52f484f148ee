using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;


namespace Snakes	{
	/// <summary>
	/// class used to play music during game
	/// </summary>
	public class MusicManager	{
		/// <summary>
		/// A named group of songs loaded from "Music/&lt;name&gt;/&lt;name&gt;N".
		/// </summary>
		public class SongsSet {
			public string name;
			public List<Song> songs = new List<Song>();
		};
		/// <summary>
		/// Sets are appended in load order; index 0 is the set both playNightMusic and playDayMusic
		/// rely on.
		/// </summary>
		public static List<SongsSet> songsSets = new List<SongsSet>();

		private static MusicManager instance;
		/// <summary>
		/// music volume defined by user, situated in main menu setup
		/// </summary>
		private float userMusicVolume = 0.5f;
		/// <summary>
		/// attenuation of volume, used for making it lower, when e.g. player is dead
		/// </summary>
		private float gameMusicVolume = 1.0f;
		private int currentSet = 0;

		/// <summary>
		/// Null until loadContent() has run.
		/// </summary>
		public static MusicManager Get {
			get { return instance; }
		}

		/// <summary>
		/// music volume set by main menu
		/// </summary>
		public float UserMusicVolume {
			get { return userMusicVolume; }
			set { userMusicVolume = MathHelper.Clamp(value, 0.0f, 1.0f); applyVolume(); }
		}

		/// <summary>
		/// Not clamped, unlike UserMusicVolume; callers keep it in range.
		/// </summary>
		public float GameMusicVolume {
			get { return gameMusicVolume; }
			set { gameMusicVolume = value; applyVolume(); }
		}
		/// <summary>
		/// sets final volume
		/// </summary>
		private void applyVolume()
		{
			// When the user plays their own music the game may not change the player volume.
			if (MediaPlayer.GameHasControl) {
				// The final volume is capped at 40%, e.g. user 0.5 and game 1.0 give 0.2.
				MediaPlayer.Volume = userMusicVolume * gameMusicVolume * 0.4f;
			}
		}

		public string PlayedNow {
			get { return playedNow; }
			set { playedNow = value; }
		}

		private string playedNow = "";
		private static void loadSongsSet(string name, int numSongs)
		{
			SongsSet newSet = new SongsSet();
			newSet.name = name;
			for (int i = 0; i < numSongs; i++ ) {
				// Song numbers start at 1, so with numSongs 2 the assets are "...Game Music1" and
				// "...Game Music2".
				newSet.songs.Add(TheGame.Get.Content.Load<Song>("Music/" + name + "/" + name + (i + 1)));
			}
			songsSets.Add(newSet);
		}

		public static void loadContent()
		{
			instance = new MusicManager();
			// The second song of this set is used by playDayMusic, so fewer than two songs would
			// fail there.
			loadSongsSet("Game Music", 2);
		}

		public int NumSongsSets {
			get { return songsSets.Count; }
		}

		public int CurrentSet {
			get { return currentSet; }
			set { currentSet = value; }
		}
		/// <summary>
		/// called by game mode's module before the actual game starts
		/// </summary>
		public void playNightMusic()
		{
			// Playback errors are swallowed so music problems never stop the game.
			try {
				if (MediaPlayer.GameHasControl && currentSet == 0) {
					MediaPlayer.IsRepeating = true;
					MediaPlayer.Play(songsSets[0].songs[0]);
				}
			} catch (Exception) {
			}
		}
		/// <summary>
		/// called by the logo screen - only it can reset the sound state with pause and play
		/// </summary>
		public void playDayMusic(bool onStartup)
		{
			try {
				if (MediaPlayer.GameHasControl) {
					if (currentSet == 0) {
						MediaPlayer.IsRepeating = true;
						MediaPlayer.Play(songsSets[0].songs[1]);
					}
					else if(onStartup) {
						playRandomFromCurrentSet();
					}
				}
			}
			catch(Exception) {
			}
		}

        public void playRandomFromCurrentSet()
        {
            
        }

        public void update(float time)
        {
            
        }

	}
}
