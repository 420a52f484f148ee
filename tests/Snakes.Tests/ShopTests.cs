using System.Linq;
using Microsoft.Xna.Framework;
using Xunit;

namespace Snakes.Tests
{
    /// <summary>
    /// The day's shop (DayMode), driven by left clicks at the crosshair as a player drives it, and
    /// what it sells at work in the night that follows.
    /// </summary>
    [Collection("Game")]
    public class ShopTests
    {
        // Store indices (Store.loadContent): 0 wooden, 1 steel, 2 turret, 3 pistol, 4 Uzi.
        const int WoodenIndex = 0, SteelIndex = 1, TurretIndex = 2, PistolIndex = 3, UziIndex = 4;

        readonly GameFixture fixture;

        public ShopTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        // DayMode's layout: rows 36 px apart from (30, 170), the ammo column 520 px and the mount
        // column 880 px right of the row; "Place" above "Start night" in the bottom-right corner.
        static Vector2 row(int index) { return new Vector2(40, 170 + 36 * index + 18); }
        static Vector2 ammoAt(int index) { return row(index) + new Vector2(520, 0); }
        static Vector2 mount(int index) { return row(index) + new Vector2(880, 0); }
        // The viewport is read on the game thread: while it draws, a render target's can be set.
        Vector2 place() { return fixture.Run(() => RenderTools.CurrentViewportSize) - new Vector2(75, 105); }
        Vector2 startNight() { return fixture.Run(() => RenderTools.CurrentViewportSize) - new Vector2(75, 35); }

        /// <summary>A new game's day with this cash, the player on the cell at the level centre.</summary>
        void startDay(float cash)
        {
            fixture.NewGame();
            fixture.Run(() =>
            {
                TheGame.Get.startMode(DayMode.Get);
                Store.Get.Cash = cash;
                TheGame.Get.Players[0].Position = new Vector2(14.5f, 13.5f);
            });
        }

        [Fact]
        public void BuyingAWeaponAndAmmoChargesTheCashAndStocksTheStore()
        {
            startDay(1000);
            float price = fixture.Run(() => Store.Get.getItemPrice(UziIndex, false) + Store.Get.getItemPrice(UziIndex, true));

            fixture.Click(row(UziIndex));
            fixture.Click(ammoAt(UziIndex));

            Store.StoreItem uzi = fixture.Run(() => Store.Get.Items[UziIndex]);
            Assert.Equal(1, uzi.available);
            Assert.Equal(1, uzi.availableAmmo);
            Assert.Equal(1000 - price, fixture.Run(() => Store.Get.Cash));
        }

        [Fact]
        public void ABoughtObstacleFollowsThePlayerAndIsPlacedOnItsCell()
        {
            startDay(1000);

            fixture.Click(row(WoodenIndex));
            Obstacle ghost = fixture.Run(() => Level.Get.ObstacleGhost);
            Assert.IsType<WoodenObstacle>(ghost);
            Assert.Equal(new Vector2(14.5f, 13.5f), fixture.Run(() => ghost.Position));

            // The night waits until what was bought is placed.
            fixture.Click(startNight());
            Assert.Same(DayMode.Get, fixture.Run(() => TheGame.Get.CurrentMode));

            fixture.Click(place());
            Assert.Null(fixture.Run(() => Level.Get.ObstacleGhost));
            Assert.Contains(ghost, fixture.Run(() => Level.Get.Obstacles.ToArray()));
            Assert.Equal(new Vector2(14.5f, 13.5f), ghost.Position);
        }

        [Fact]
        public void AnOwnedWeaponIsMountedOnTheTurretThePlayerStandsOn()
        {
            startDay(10000);

            fixture.Click(row(TurretIndex));
            fixture.Click(place());
            fixture.Click(row(UziIndex));
            fixture.Click(mount(UziIndex));

            Assert.Equal(Weapon.Uzi, fixture.Run(() => Level.Get.getTurret().getWeapon().getWeaponId()));
            Assert.Equal(0, fixture.Run(() => Store.Get.Items[UziIndex].available));
        }

        [Fact]
        public void EachDayRepairsTheObstaclesStillStanding()
        {
            startDay(1000);
            fixture.Click(row(WoodenIndex));
            fixture.Click(place());
            Obstacle wooden = fixture.Run(() => Level.Get.Obstacles[0]);

            // A wooden palisade has 1.5 life: two hits of 1 with a day between leave it standing.
            fixture.Run(() => wooden.getHit(1, new Vector3(1, 0, 0), Vector3.Zero));
            fixture.Run(() => DayMode.Get.start());
            fixture.Run(() => wooden.getHit(1, new Vector3(1, 0, 0), Vector3.Zero));

            Assert.False(fixture.Run(() => wooden.IsDestroyed));
        }

        [Theory]
        [InlineData(UziIndex, false, true, false)]      // short of cash
        [InlineData(PistolIndex, false, false, false)]  // a weapon already owned
        [InlineData(PistolIndex, true, false, false)]   // the pistol's free ammo
        [InlineData(SteelIndex, false, false, true)]    // a second obstacle while one is carried
        public void RefusedPurchasesChangeNothing(int index, bool ammo, bool shortOfCash, bool carrying)
        {
            startDay(5000);
            if (carrying)
                fixture.Click(row(WoodenIndex));
            if (shortOfCash)
                fixture.Run(() => Store.Get.Cash = Store.Get.getItemPrice(index, ammo) - 1);
            float cash = fixture.Run(() => Store.Get.Cash);
            Obstacle ghost = fixture.Run(() => Level.Get.ObstacleGhost);
            Store.StoreItem item = fixture.Run(() => Store.Get.Items[index]);
            int available = item.available, availableAmmo = item.availableAmmo;

            fixture.Click(ammo ? ammoAt(index) : row(index));

            Assert.Equal(cash, fixture.Run(() => Store.Get.Cash));
            Assert.Equal(available, item.available);
            Assert.Equal(availableAmmo, item.availableAmmo);
            Assert.Same(ghost, fixture.Run(() => Level.Get.ObstacleGhost));
        }

        [Theory]
        [InlineData(14.5f, 13.5f)]  // a cell that holds an obstacle
        [InlineData(17.5f, 16.5f)]  // the lamp's cell
        [InlineData(21.5f, 13.5f)]  // more than 6 from the level centre
        public void PlacementIsRefusedWhereCanPlaceItemSaysNo(float x, float y)
        {
            startDay(1000);
            fixture.Run(() =>
            {
                // Placed as the shop places it: the day lets the player walk onto obstacles.
                SteelObstacle steel = new SteelObstacle();
                steel.Position = new Vector2(14.5f, 13.5f);
                steel.CollisionEnabled = false;
                steel.addToLevel();
            });
            fixture.Click(row(WoodenIndex));
            fixture.Run(() => TheGame.Get.Players[0].Position = new Vector2(x, y));

            fixture.Click(place());

            Assert.IsType<WoodenObstacle>(fixture.Run(() => Level.Get.ObstacleGhost));
            Assert.Single(fixture.Run(() => Level.Get.Obstacles.ToArray()));
        }

        [Fact]
        public void AtNightTheMouseSwitchesToTheBoughtUziWhichReloadsFromTheStoreAmmoOnly()
        {
            startDay(1000);
            fixture.Click(row(UziIndex));
            fixture.Click(ammoAt(UziIndex));
            fixture.Click(startNight());
            fixture.WaitFor(() => TheGame.Get.CurrentMode is NightMode && NightMode.Get.nightDurationTime > 1);
            Player player = fixture.Run(() => TheGame.Get.Players[0]);
            Store.StoreItem uzi = fixture.Run(() => Store.Get.Items[UziIndex]);
            Assert.IsType<Pistol>(fixture.Run(() => player.getCurrentWeapon()));

            fixture.RightButton(true);
            fixture.WaitFor(() => player.getCurrentWeapon() is Uzi, 5);
            fixture.RightButton(false);
            Weapon weapon = fixture.Run(() => player.getCurrentWeapon());

            // A magazine fired empty takes one ammo from the store and is full again.
            fixture.LeftButton(true);
            fixture.WaitFor(() => (float)GameFixture.Field(weapon, "ammoLeft") <= 0, 10);
            fixture.LeftButton(false);
            fixture.WaitFor(() => (float)GameFixture.Field(weapon, "ammoLeft") == 1, 5);
            Assert.Equal(0, uzi.availableAmmo);

            // With the store out of ammo, an empty Uzi stays empty.
            fixture.LeftButton(true);
            fixture.WaitFor(() => (float)GameFixture.Field(weapon, "ammoLeft") <= 0, 10);
            fixture.LeftButton(false);
            float emptiedAt = fixture.Run(() => NightMode.Get.nightDurationTime);
            fixture.WaitFor(() => NightMode.Get.nightDurationTime > emptiedAt + (float)GameFixture.Field(weapon, "reloadTime"), 10);
            Assert.True(fixture.Run(() => (float)GameFixture.Field(weapon, "ammoLeft") <= 0 && weapon.getAmmoBarValue() == 0));

            fixture.WheelStepUp();
            fixture.WaitFor(() => player.getCurrentWeapon() is Pistol, 5);
        }

        [Fact]
        public void AMountedTurretKillsZombiesUntilItsAmmoIsOutThenZombiesDestroyIt()
        {
            startDay(10000);
            fixture.Click(row(TurretIndex));
            fixture.Click(place());
            fixture.Click(row(UziIndex));
            fixture.Click(ammoAt(UziIndex));
            fixture.Click(mount(UziIndex));
            Turret turret = fixture.Run(() => Level.Get.getTurret());
            fixture.Click(startNight());

            // The player does not shoot.
            fixture.WaitFor(() => Store.Get.Killed > 0, 60);
            fixture.WaitFor(() => turret.IsDestroyed, 120);
            Assert.DoesNotContain(turret, fixture.Run(() => Level.Get.Obstacles.ToArray()));
        }
    }
}
