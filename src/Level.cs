/*
 * Holds one play area: a level model whose bones give its size and lamp position, a grid of
 * one-unit cells listing the game objects registered in each, and lists of game objects, enemies,
 * obstacles, floating labels and point lights. Each frame update adds the lamp light, then updates
 * players, game objects, enemies, particles and marks, fades the labels, and last publishes lights
 * to the shared DrawableObject arrays; draw then renders everything with the blended lighting. The
 * static model must be loaded with loadContent before a Level is constructed. Grid queries return
 * one reused list and share a visited-stamp array, so a result must be used before the next query.
 */
using System;
using System.Collections.Generic;
using BloodMarks = Snakes.Blood.BloodMarks;
using EntrailsMarks = Snakes.Entrails.EntrailsMarks;
using JigLibX.Collision;
using JigLibX.Geometry;
using JigLibX.Math;
using JigLibX.Physics;
using JigLibX.Utils;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Snakes;


namespace Snakes
{
	public class Level
	{
		private GameObject levelBody;
		private static Model levelModel;
		/// <summary>
		/// Indexed [column][row]; each cell lists objects registered at that integer position.
		/// Callers add and remove entries with addToCollisionGrid and removeFromCollisionGrid,
		/// while updateGameObjects sweeps out marked ones.
		/// </summary>
		private List<List<List<GameObject>>> collisionGrid;
		private int collisionGridColumns;
		private int collisionGridRows;
		/// <summary>
		/// Static, so every Level instance draws and updates the same particles; clear empties it.
		/// </summary>
		private static ParticleManager particleManager = new ParticleManager();
		/// <summary>
		/// Fixed pool sized to what the shader arrays hold; addLight only replaces slots whose
		/// light is MarkedForRemove.
		/// </summary>
		private PointLight[] lights = new PointLight[DrawableObject.MaxPointLights];

		/// <summary>
		/// Result buffer reused by both getPossibleCollisions overloads; each call clears it, so a
		/// caller must finish with one result before querying again.
		/// </summary>
		private List<GameObject> possibleCollisionsList = new List<GameObject>();
		public List<Obstacle> Obstacles
		{
			get { return obstacles; }
			set { obstacles = value; }
		}
		List<Obstacle> obstacles = new List<Obstacle>();

		public float Darkness
		{
			get { return darkness; }
			// Only read by blendToLighting at night, where 1 gives the darkest ambient floor of
			// 0.1 and 0 gives 0.25.
			set { darkness = MathHelper.Clamp(value, 0f, 1f); }
		}
		float darkness = 1f;

		/// <summary>
		/// Blended by blendToLighting and copied into the draw parameters; both start at zero until
		/// the first blend.
		/// </summary>
		private Vector3 currentAmbient;
		private Vector3 currentDiffuse;

		public List<FloatingString> FloatingStrings
		{
			get { return floatingStrings; }
			set { floatingStrings = value; }
		}
		List<FloatingString> floatingStrings = new List<FloatingString>();
		/// <summary>
		/// A rising, fading label: update lowers alpha by 0.5 per second and raises offset2D by 30
		/// pixels per second, removing it once alpha reaches zero, so a label added at alpha 1
		/// lives two seconds.
		/// </summary>
		public class FloatingString
		{
			public string text;
			public Vector3 position3D;
			public float alpha;
			public float offset2D;
			public Color color;
		}

		Vector2 size;
		public static Level Get
		{
			get { return TheGame.Get.Level; }
		}
		public Obstacle ObstacleGhost
		{
			get { return obstacleGhost; }
			set { obstacleGhost = value; }
		}
		Obstacle obstacleGhost;
		public List<Enemy> Enemies
		{
			get { return enemies; }
			set { enemies = value; }
		}
		List<Enemy> enemies = new List<Enemy>();



		public GameObject LevelBody
		{
			get { return levelBody; }
			set { levelBody = value; }
		}

		public BloodMarks bloodMarks = new BloodMarks();

		EntrailsMarks entrailsMarks = new EntrailsMarks();

		Character streetLight;
		/// <summary>
		/// Grid dimensions come from the LEVEL_SIZE_ bone: a size of 20 by 20 gives Ceiling(21) =
		/// 21 columns and rows, indices 0 to 20, so floored positions on the far edge still fit;
		/// 20.3 would give 22.
		/// </summary>
		public Level()
		{
			LevelBody = new GameObject();
			LevelBody.setModel(levelModel);
			size = levelBody.getBonePosition("LEVEL_SIZE_").toVector2();
			collisionGridColumns = (int)Math.Ceiling(Size.X + 1);
			collisionGridRows = (int)Math.Ceiling(Size.Y + 1);
			collisionGrid = new List<List<List<GameObject>>>();

			collisionGridFieldsVisited = new int[collisionGridColumns][];

			for (int a = 0; a < collisionGridColumns; a++)
			{
				collisionGrid.Add(new List<List<GameObject>>());
				collisionGridFieldsVisited[a] = new int[collisionGridRows];
				for (int b = 0; b < collisionGridRows; b++)
				{
					collisionGrid[a].Add(new List<GameObject>());
					// Preallocated capacities avoid list growth during play.
					collisionGrid[a][b].Capacity = 10;
				}
			}
			this.possibleCollisionsList.Capacity = 40;

			// A dead Character with a tiny radius registered at the floored LIGHT_POS_ cell; clear
			// re-adds it, so the cell keeps this entry after a reset.
			streetLight = new Character();
			streetLight.Position = levelBody.getBonePosition("LIGHT_POS_").toVector2();
			streetLight.CollisionRadius = 0.1f;
			streetLight.IsDead = true;
			addToCollisionGrid(streetLight, streetLight.Position.floor());
		}

		public void removeFromCollisionGrid(GameObject gameObject, Vector2 position)
		{
			if (position.X < 0 && position.Y < 0)
				return;
			collisionGrid[(int)position.X][(int)position.Y].Remove(gameObject);
		}
		/// <summary>
		/// Casts truncate, so callers pass an already floored in-range position, as the constructor
		/// and clear do with floor().
		/// </summary>
		public void addToCollisionGrid(GameObject gameObject, Vector2 position)
		{
			collisionGrid[(int)position.X][(int)position.Y].Add(gameObject);
		}
		/// <summary>
		/// Per-cell stamp of the last search ID that read the cell; bumping
		/// possibleCollisionSearchID invalidates every stamp without clearing the array.
		/// </summary>
		int[][] collisionGridFieldsVisited;
		int possibleCollisionSearchID;

		/// <summary>
		/// Walks the segment in steps of at most one unit and gathers the 3 by 3 cells around each
		/// sample, reading each cell once per call. Example: (2,2) to (5,2) has distance 3, so
		/// samples at x = 2, 3, 4, 5 cover columns 1 to 6 and rows 1 to 3. Cells outside the grid
		/// are skipped.
		/// </summary>
		public List<GameObject> getPossibleCollisions(Vector2 startPoint, Vector2 endPoint)
		{
			possibleCollisionsList.Clear();
			possibleCollisionSearchID++;
			float dist = Vector2.Distance(startPoint, endPoint);

			// At least one step, so a zero-length segment samples its point instead of 0 / 0.
			int steps = Math.Max(1, (int)Math.Ceiling(dist));

			// Inclusive bound so both endpoints are sampled.
			for (int a = 0; a <= steps; a++)
			{
				Vector2 point = startPoint + ((float)a / (float)steps * (endPoint - startPoint));
				for (int x = (int)point.X - 1; x <= (int)point.X + 1; x++)
				{
					if ((x >= 0) && (x < collisionGrid.Count))
					{
						for (int y = (int)point.Y - 1; y <= (int)point.Y + 1; y++)
						{
							if ((y >= 0) && (y < collisionGrid[x].Count) && (collisionGridFieldsVisited[x][y] != possibleCollisionSearchID))
							{
								possibleCollisionsList.AddRange(collisionGrid[x][y]);
								collisionGridFieldsVisited[x][y] = possibleCollisionSearchID;
							}
						}
					}
				}
			}

			return possibleCollisionsList;
		}

		/// <summary>
		/// Samples three points per unit of rounded-up length and checks only the single cell under
		/// each, returning true at the first obstacle that is neither a Turret nor destroyed.
		/// Sampling starts at a = 1, so the start cell counts only if a later sample lands in it; a
		/// zero-length line has no samples and returns false.
		/// </summary>
		public bool lineContainsObstacles(Vector2 startPoint, Vector2 endPoint)
		{
			possibleCollisionSearchID++;
			float dist = Vector2.Distance(startPoint, endPoint);

			int steps = (int)Math.Ceiling(dist) * 3;

			for (int a = 1; a <= steps; a++)
			{
				Vector2 point = startPoint + ((float)a / (float)steps * (endPoint - startPoint));
				int x = (int)point.X;
				if ((x >= 0) && (x < collisionGrid.Count))
				{
					int y = (int)point.Y;
					if ((y >= 0) && (y < collisionGrid[x].Count) && (collisionGridFieldsVisited[x][y] != possibleCollisionSearchID))
					{
						foreach (var gameObject in collisionGrid[x][y])
						{
							if (gameObject is Obstacle && !(gameObject is Turret) && !(gameObject as Obstacle).IsDestroyed)
								return true;
						}
						// Marked only after a full scan finds nothing, so a revisited cell is
						// skipped; stamps left by an early return are made irrelevant by the next
						// search ID.
						collisionGridFieldsVisited[x][y] = possibleCollisionSearchID;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Point query: floors the position and returns the contents of the 3 by 3 cells around it;
		/// no stamps are needed since each cell is read once.
		/// </summary>
		public List<GameObject> getPossibleCollisions(Vector2 position)
		{
			possibleCollisionsList.Clear();
			position = position.floor();
			for (int x = (int)position.X - 1; x <= (int)position.X + 1; x++)
			{
				if ((x >= 0) && (x < collisionGrid.Count))
				{
					for (int y = (int)position.Y - 1; y <= (int)position.Y + 1; y++)
					{
						if ((y >= 0) && (y < collisionGrid[x].Count))
						{
							possibleCollisionsList.AddRange(collisionGrid[x][y]);
						}
					}
				}
			}

			return possibleCollisionsList;
		}
		/// <summary>
		/// Must run before any Level is constructed, since the constructor reads bone positions
		/// from this model.
		/// </summary>
		public static void loadContent()
		{
			levelModel = TheGame.Get.Content.Load<Model>("Level/level");
		}
		public BloodMarks existingBloodMarks
		{
			get { return bloodMarks; }
			set { bloodMarks = value; }
		}
		internal EntrailsMarks existingEntrailsMarks
		{
			get { return entrailsMarks; }
			set { entrailsMarks = value; }
		}
		List<VertexPositionColorTexture> verts = new List<VertexPositionColorTexture>();

		VertexPositionColorTexture[] vertsArray = new VertexPositionColorTexture[64];

		public void draw(DrawParameters drawParameters)
		{
			Profiler.start("Level.draw");
			// Lighting comes from the values blendToLighting last produced.
			drawParameters.ambientColor = this.currentAmbient;

			drawParameters.diffuseColor = this.currentDiffuse;
			// The shadow-casting light sits 2 units above the LIGHT_POS_ bone with a 150 degree,
			// square, 0.1 to 10 unit frustum.
			drawParameters.lightProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(150), 1, .1f, 10.0f);
			Vector3 lightSourcePos = levelBody.getBonePosition("LIGHT_POS_") + new Vector3(0, 0, 2);
			drawParameters.lightViewMatrix = Matrix.CreateLookAt(lightSourcePos, lightSourcePos + Vector3.Forward, Vector3.Up);
			Profiler.start("Level.levelbody.draw");
			this.levelBody.draw(drawParameters);
			Profiler.end("Level.levelbody.draw");

			Profiler.start("Level.Bloodmarks.draw");
			this.existingBloodMarks.draw(drawParameters);
			this.existingEntrailsMarks.draw(drawParameters);
			Profiler.end("Level.Bloodmarks.draw");

			Profiler.start("Level.enemies.draw");
			DrawableObject.renderOptionState[0] = DrawableObject.RenderOptionState.Unknown;
			DrawableObject.renderOptionState[1] = DrawableObject.RenderOptionState.Unknown;
			DrawableObject.renderOptionState[2] = DrawableObject.RenderOptionState.Unknown;
			foreach (Enemy enemy in enemies)
			{
				if (!enemy.MarkedForRemove)
					enemy.draw(drawParameters);
			}
			Profiler.end("Level.enemies.draw");

			Profiler.start("Level.gameObjects.draw");
			foreach (GameObject gameObject in gameObjects)
			{
				if (!gameObject.MarkedForRemove)
					gameObject.draw(drawParameters);
			}
			Profiler.end("Level.gameObjects.draw");
			if (obstacleGhost != null)
				obstacleGhost.draw(drawParameters);
			Profiler.start("Player.draw");

			foreach (Player player in TheGame.Get.Players)
			{
				if (!player.MarkedForRemove)
					player.draw(drawParameters);
			}

			Profiler.end("Player.draw");
			Profiler.start("Level.ParticleManager.Draw");
			this.ParticleManager.draw(drawParameters);
			Profiler.end("Level.ParticleManager.Draw");

			// Floating labels are screen-space sprites, so they are left out of the shadow map
			// pass.
			if (!drawParameters.isRenderingShadowMap)
			{
				TheGame.Get.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.FrontToBack, SaveStateMode.SaveState);

				foreach (FloatingString floatingString in this.FloatingStrings)
				{
					Vector2 pos = RenderTools.projection2D(floatingString.position3D, drawParameters);
					pos.Y -= floatingString.offset2D;
					// Drawn in a 1200 by 400 box centred on the projected point, lifted by
					// offset2D, with alpha capped at 0.6 so even fresh labels stay translucent.
					RenderTools.drawTextLine(TheGame.Get.SpriteBatch, pos - new Vector2(600, 200), new Vector2(1200, 400), true, floatingString.text,
							new Color(floatingString.color, Math.Min(floatingString.alpha, 0.6f)), 0.2f);
				}

				TheGame.Get.SpriteBatch.End();
			}
			Profiler.end("Level.draw");
		}
		private void updatePlayer(float time)
		{
			Profiler.start("Level.updatePlayer");
			foreach (Player player in TheGame.Get.Players)
			{
				if (!player.MarkedForRemove)
					player.update(time);
			}
			Profiler.end("Level.updatePlayer");
		}
		private void updateLights(float time)
		{
			// Each light is updated before its MarkedForRemove check, so a light that expires in
			// this update is disabled in the same frame; disabled slots also get range 0.
			for (int a = 0; a < lights.Length; a++)
			{
				lights[a].update(time);
				if (!lights[a].MarkedForRemove)
				{
					var pointLight = lights[a];
					DrawableObject.PointLightsColors[a] = (pointLight.color * pointLight.power).toVector4();
					DrawableObject.PointLightsEnabled[a] = true;
					DrawableObject.PointLightsPositions[a] = pointLight.position.toVector4();
					DrawableObject.PointLightsRanges[a] = pointLight.range;
				}
				else
				{
					DrawableObject.PointLightsEnabled[a] = false;
					DrawableObject.PointLightsRanges[a] = 0;
				}
			}

			// One-frame lights get a further update after their values are published for this
			// frame.
			for (int a = 0; a < lights.Length; a++)
			{
				if (this.lights[a].isOneFrame)
					this.lights[a].update(time);
			}
		}
		/// <summary>
		/// Fills the first slot holding a removed light; when every slot is live the new light is
		/// not stored.
		/// </summary>
		public void addLight(PointLight light)
		{
			for (int a = 0; a < lights.Length; a++)
			{
				if (lights[a].MarkedForRemove)
				{
					lights[a] = light;
					return;
				}
			}
		}
		public Vector2 Size
		{
			get { return size; }
		}

		private List<GameObject> gameObjects = new List<GameObject>();
		public List<GameObject> GameObjects
		{
			get { return this.gameObjects; }
		}
		public void addGameObject(GameObject gameObject)
		{
			this.gameObjects.Add(gameObject);
		}

		/// <summary>
		/// Allows a 5 unit margin past every edge before an object counts as outside.
		/// </summary>
		private bool isOutsideLevel(Vector2 position)
		{
			return position.X < -5 || position.Y < -5 || position.X > Size.X + 5 || position.Y > Size.Y + 5;
		}

		GameObject[] gameObjectsCopy = new GameObject[5];

		/// <summary>
		/// Iterates a snapshot so update calls may add or remove entries without disturbing the
		/// loop; objects added during this pass wait until the next call. Marked or outside objects
		/// leave the list, and a second pass removes every marked object from every grid cell.
		/// </summary>
		public void updateGameObjects(float time)
		{
			Profiler.start("Level.updateGameObjects");
			if (gameObjectsCopy.Length < gameObjects.Count)
				gameObjectsCopy = new GameObject[gameObjects.Count * 2];
			gameObjects.CopyTo(gameObjectsCopy);
			int count = gameObjects.Count;
			for (int a = 0; a < count; a++)
			{
				GameObject gameObject = gameObjectsCopy[a];
				gameObject.update(time);
				if (isOutsideLevel(gameObject.Position))
				{
					gameObject.MarkedForRemove = true;
				}

				if (gameObject.MarkedForRemove)
				{
					gameObjects.Remove(gameObject);
				}
			}
			// Clears the whole buffer so it keeps no references to removed objects between frames.
			for (int a = 0; a < gameObjectsCopy.Length; a++)
				gameObjectsCopy[a] = null;

			for (int x = 0; x < collisionGrid.Count; x++)
			{
				for (int y = 0; y < collisionGrid[x].Count; y++)
				{

					count = collisionGrid[x][y].Count;
					if (count != 0)
					{
						if (gameObjectsCopy.Length < count)
							gameObjectsCopy = new GameObject[count * 2];
						// Copied because Remove inside the loop would shift the live cell list.
						collisionGrid[x][y].CopyTo(gameObjectsCopy);



						for (int a = 0; a < count; a++)
						{
							GameObject gameObject = gameObjectsCopy[a];
							if (gameObject.MarkedForRemove)
								collisionGrid[x][y].Remove(gameObject);
						}
					}
				}
			}
			Profiler.end("Level.updateGameObjects");
		}



		public void update(float time)
		{
			Profiler.start("Level.update");
			// The lamp is re-added every frame as a one-frame light whose strength is lampValue,
			// which blendToLighting drives between 0 and 0.6.
			var light = new PointLight();
			light.color = new Vector3(1, 1, 1);
			light.position = this.levelBody.getBonePosition("LIGHT_POS_");
			light.range = 8;
			light.isOneFrame = true;
			light.oneFrameValue = this.lampValue;
			Get.addLight(light);

			this.updatePlayer(time);
			this.updateGameObjects(time);
			this.updateEnemies(time);
			particleManager.update(time);
			this.existingBloodMarks.update(time);
			this.existingEntrailsMarks.update(time);
			foreach (FloatingString floatingString in this.FloatingStrings)
			{
				floatingString.alpha -= time * 0.5f;
				floatingString.offset2D += time * 30;
			}
			this.floatingStrings.RemoveAll(delegate(FloatingString floatingString) { return floatingString.alpha <= 0; });

			// Lights are published last, after everything this frame may have added through
			// addLight.
			this.updateLights(time);
			Profiler.end("Level.update");
		}

		/// <summary>
		/// Enemies are updated in a foreach, so an enemy's update must not add to or remove from
		/// this list; removals happen afterwards from a snapshot in the shared buffer, whose slots
		/// are nulled as they are read.
		/// </summary>
		private void updateEnemies(float time)
		{
			foreach (Enemy enemy in enemies)
			{
				enemy.update(time);
			}
			if (gameObjectsCopy.Length < enemies.Count)
				gameObjectsCopy = new GameObject[enemies.Count * 2];
			for (int a = 0; a < enemies.Count; a++)
				gameObjectsCopy[a] = enemies[a];
			for (int a = 0, count = enemies.Count; a < count; a++)
			{
				Enemy enemy = (Enemy)gameObjectsCopy[a];
				if (enemy.MarkedForRemove)
					enemies.Remove(enemy);
				gameObjectsCopy[a] = null;
			}
		}

		public ParticleManager ParticleManager
		{
			get { return particleManager; }
		}



		/// <summary>
		/// Marks objects before dropping them so anything still holding a reference sees them as
		/// removed. Players and lights are left untouched, and the street light entry is
		/// re-registered after the grid is emptied.
		/// </summary>
		public void clear()
		{
			foreach (GameObject gameObject in GameObjects)
			{
				gameObject.MarkedForRemove = true;
			}
			this.gameObjects.Clear();
			this.ParticleManager.clear();
			this.bloodMarks.clear();
			this.entrailsMarks.clear();
			this.possibleCollisionsList.Clear();
			this.floatingStrings.Clear();
			for (int x = 0; x < collisionGridColumns; x++)
			{
				for (int y = 0; y < collisionGridRows; y++)
				{
					collisionGrid[x][y].Clear();
				}
			}
			foreach (Enemy enemy in Enemies)
			{
				enemy.MarkedForRemove = true;
			}
			this.Enemies.Clear();
			foreach (Obstacle obstacle in this.Obstacles)
			{
				obstacle.MarkedForRemove = true;
			}
			this.Obstacles.Clear();
			this.obstacleGhost = null;
			addToCollisionGrid(streetLight, streetLight.Position.floor());
		}
		/// <summary>
		/// Fixed direction (0, 1, 1) normalized to about (0, 0.707, 0.707).
		/// </summary>
		public Vector3 LightDirection
		{
			get
			{
				Vector3 direction = new Vector3(0, 1, 1);
				direction.Normalize();
				return direction;
			}
		}
		float lampValue = 0.5f;

		/// <summary>
		/// Moves lighting one step toward day or night per call. Day raises ambient by 0.05 and
		/// diffuse by 0.1 per second, capped at 0.4 and 0.8, and lowers lampValue by 0.2 per second
		/// to 0; night does the reverse, down to ambient 0.25 - 0.15 * darkness and diffuse 0, and
		/// lamp up to 0.6. Example: night, darkness 1, ambient 0.4, time 0.5 gives 0.375, bottoming
		/// at 0.1.
		/// </summary>
		public void blendToLighting(bool day, float time)
		{
			Vector3 targetAmbient;
			Vector3 targetDiffuse;
			float targetLampValue;

			float multiplier;
			if (day)
			{
				targetAmbient = new Vector3(0.4f);
				targetDiffuse = new Vector3(0.8f);
				targetLampValue = 0;
				multiplier = 1;
			}
			else
			{
				targetAmbient = new Vector3(0.25f - 0.15f * this.darkness);
				targetDiffuse = new Vector3(0);
				targetLampValue = 0.6f;
				multiplier = -1;
			}

			currentAmbient = currentAmbient + new Vector3(multiplier * time * 0.05f);
			currentDiffuse = currentDiffuse + new Vector3(multiplier * time * 0.1f);
			lampValue -= multiplier * time * 0.2f;


			// Clamps only on the target's side, so a value already past the target on that side
			// snaps to it at once.
			if (day)
			{
				currentAmbient = new Vector3(Math.Min(currentAmbient.X, targetAmbient.X), Math.Min(currentAmbient.Y, targetAmbient.Y), Math.Min(currentAmbient.Z, targetAmbient.Z));
				currentDiffuse = new Vector3(Math.Min(currentDiffuse.X, targetDiffuse.X), Math.Min(currentDiffuse.Y, targetDiffuse.Y), Math.Min(currentDiffuse.Z, targetDiffuse.Z));
				lampValue = Math.Max(lampValue, targetLampValue);
			}
			else
			{
				currentAmbient = new Vector3(Math.Max(currentAmbient.X, targetAmbient.X), Math.Max(currentAmbient.Y, targetAmbient.Y), Math.Max(currentAmbient.Z, targetAmbient.Z));
				currentDiffuse = new Vector3(Math.Max(currentDiffuse.X, targetDiffuse.X), Math.Max(currentDiffuse.Y, targetDiffuse.Y), Math.Max(currentDiffuse.Z, targetDiffuse.Z));
				lampValue = Math.Min(lampValue, targetLampValue);
			}
		}
		public bool canMountWeapon()
		{
			return getTurret() != null;
		}
		/// <summary>
		/// Looks only in player 0's own cell and returns the first Turret there, or null.
		/// </summary>
		public Turret getTurret()
		{
			Vector2 posFloor = TheGame.Get.Players[0].Position.floor();
			foreach (var obj in collisionGrid[(int)posFloor.X][(int)posFloor.Y])
			{
				if (obj is Turret)
				{
					return obj as Turret;
				}
			}
			return null;
		}
		/// <summary>
		/// Player 0 may place an item only in a cell with no Obstacle, not the lamp's cell, and
		/// within 6 units of the level centre. Example: in a 20 by 20 level the centre is (10, 10),
		/// so cell (17, 10) at distance 7 is rejected.
		/// </summary>
		public bool canPlaceItem()
		{
			Vector2 pos = TheGame.Get.Players[0].Position.floor();

			foreach (var obj in collisionGrid[(int)pos.X][(int)pos.Y])
			{
				if (obj is Obstacle)
				{
					return false;
				}
			}
			if (pos == levelBody.getBonePosition("LIGHT_POS_").toVector2().floor())
				return false;
			if ((pos - Get.Size / 2).Length() > 6)
				return false;

			return true;
		}

		public void ragdollUpdate(float time)
		{
			foreach (var enemy in this.Enemies)
				enemy.ragdollUpdate(time);
		}

		/// <summary>
		/// Text goes through makeStringSafe with the main font before storage; labels start opaque
		/// at the given world position.
		/// </summary>
		public void addFloatingString(string text, Microsoft.Xna.Framework.Graphics.Color color, Vector3 position)
		{
			var floatingString = new FloatingString();
			floatingString.text = RenderTools.makeStringSafe(text, GameUI.MainFont);
			floatingString.alpha = 1;
			floatingString.color = color;
			floatingString.position3D = position;
			floatingString.offset2D = 0;
			this.FloatingStrings.Add(floatingString);
		}

	}
}
