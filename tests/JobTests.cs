/*
 * Drives a built level through scripted command lines (save, frames, hold, release, event,
 * gunevent, hit) and then checks the player, gun, targets, UI and audio. Play builds the level for
 * a mode and runs the lines. At runs one frame and moves the player before its own lines run. Anim
 * and Param read the player's animator. The tests also read static state: MasterAudio.Played,
 * DataSave.DataSaveCenter and Engine.Objects. The assembly attribute runs tests one at a time, so
 * no two tests touch that state at once.
 */
using System.Linq;
using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One test a job of shared/JOBS.md, then the rules they rest on, through the level that examples/Play builds.
public class JobTests
{
    /// <summary>
    /// Builds the level for the mode, then runs every line in order; the empty mode is the default
    /// that most tests use.
    /// </summary>
    private static Level Play(string mode, params string[] lines)
    {
        var level = Level.Build(mode);
        level.Run(lines);
        return level;
    }

    // After the first frame, with the player placed at x.
    private static Level At(float x, params string[] lines)
    {
        // The position is set after that first frame and before the given lines run, so those
        // lines start with the player at x.
        var level = Play("", "frames 1");
        level.Player.transform.position = new Vector3(x, 0, 0);
        level.Run(lines);
        return level;
    }

    /// <summary>
    /// Layer 0 holds body states and layer 1 holds gun actions such as ShotGun_Shoot and
    /// WaveGunPre, as the tests below read them.
    /// </summary>
    private static string Anim(Level level, int layer = 0) => level.Player.Myanimator.States[layer];
    private static object Param(Level level, string name) => level.Player.Myanimator.Parameters[name];

    /// <summary>
    /// The default mode keeps the saved damage and rush id. The infinite mode shows -20 and 2, and
    /// debug shows -10 and 2. In the default mode WeaponID 2 shows only sprite index 1; in the
    /// other modes only index 0 is shown.
    /// </summary>
    [Theory]
    [InlineData("", -50, 3, 2)]
    [InlineData("infinite", -20, 2, 1)]
    [InlineData("debug", -10, 2, 1)]
    public void StartUp(string mode, float damage, int rushId, int weapon)
    {
        var l = Play(mode, "save GunDamage -50", "save Rush_Id 3", "save WeaponID 2", "save AllSun 7", "frames 1");
        Assert.Equal(l.Player.GunPos.position, l.Gun.transform.position);
        Assert.Equal((damage, rushId), (l.Gun.Damage, l.Player.Rush_Id));
        Assert.Equal(new[] { weapon - 1 }, Enumerable.Range(0, 3).Where(i => l.Gun.AllGunSprite[i].spirte[0].activeSelf));
        Assert.Equal(("7", "100"), (l.Center.SunText.text, l.Center.BrainsText.text));
    }

    [Fact]
    public void WalkStopsAtTheWall()
    {
        // Five frames of full right input read as 0.5, so the input ramps up rather than jumping
        // to 1.
        var l = Play("", "frames 1", "hold Horizontal 1 0", "frames 5");
        Assert.Equal(0.5f, l.Player.Get_input_horizontal(), 3);
        l.Run("frames 55");
        Assert.Equal(4f, l.Player.RunSpeedAdd, 3);
        // After 30 frames for the reversal to settle, 60 frames of walking left move exactly 4
        // units with Back set and the run bonus reset to 0.
        l.Run("hold Horizontal -1 0", "frames 30");
        var x = l.Player.transform.position.x;
        l.Run("frames 60");
        Assert.True((bool)Param(l, "Back"));
        Assert.Equal(0f, l.Player.RunSpeedAdd);
        Assert.Equal(x - 4, l.Player.transform.position.x, 2);
        // The wall on the left stops only input into it.
        l.Player.transform.position = new Vector3(-9, 0, 0);
        l.Run("frames 60");
        // With left still held, the player stops between -9.6 and -9.4, and right input then
        // carries them back past -9.
        Assert.InRange(l.Player.transform.position.x, -9.6f, -9.4f);
        l.Run("hold Horizontal 1 0", "frames 30");
        Assert.True(l.Player.transform.position.x > -9);
    }

    [Fact]
    public void Run()
    {
        // Run turns on only once Rush is held and RushOver has fired; after that it follows the
        // Rush button.
        var l = Play("", "frames 1", "hold Rush", "event RushOver", "frames 1");
        Assert.True((bool)Param(l, "Run"));
        l.Run("release Rush");
        Assert.False((bool)Param(l, "Run"));
    }

    [Fact]
    public void DashWaitsForTheCooldown()
    {
        // A dash while moving right plays Rush_2 and puts the player on layer 8. RushMove with 60
        // moves them exactly 1 unit.
        var l = Play("", "frames 1", "hold Horizontal 1 0", "frames 1", "hold Rush");
        Assert.Equal(("Rush_2", 8), (Anim(l), l.Player.gameObject.layer));
        var x = l.Player.transform.position.x;
        l.Run("event RushMove 60");
        Assert.Equal(x + 1, l.Player.transform.position.x, 3);
        // A second press before RushCDOVER leaves the player on layer 9 and plays no second sound,
        // so the list holds only the first dash's sound.
        l.Run("event RushOver", "release Rush", "hold Horizontal -1 0", "frames 1", "hold Rush");
        Assert.Equal(9, l.Player.gameObject.layer);
        Assert.Equal(new[] { "瞬移" }, MasterAudio.Played);
        // After the cooldown event, the dash with left input still held plays RushBack_2.
        l.Run("release Rush", "event RushCDOVER", "hold Rush");
        Assert.Equal("RushBack_2", Anim(l));
    }

    [Fact]
    public void JumpFallLand()
    {
        // The first press sets isjump to 1 with upward speed, and releasing Jump cuts the vertical
        // speed to 0.
        var l = Play("", "frames 10", "hold Jump", "frames 10");
        Assert.Equal(("Jump", 1), (Anim(l), l.Player.isjump));
        Assert.True(l.Player.Myrigidbody2d.velocity.y > 0);
        l.Run("release Jump");
        Assert.Equal(0f, l.Player.Myrigidbody2d.velocity.y);
        // A press while airborne makes isjump 2. Ninety frames later the player has landed at y 0
        // with isjump reset.
        l.Run("hold Jump", "frames 1", "release Jump", "hold Jump");
        Assert.Equal(2, l.Player.isjump);
        l.Run("release Jump", "frames 90");
        Assert.Equal(("Jump_fall_down", 0), (Anim(l), l.Player.isjump));
        Assert.Equal(0f, l.Player.transform.position.y, 3);
        // At x 45 the player falls and ends at exactly y -5.
        l.Player.transform.position = new Vector3(45, 0, 0);
        l.Run("frames 60");
        Assert.Equal(-5f, l.Player.transform.position.y);
        // A jump tapped on the ground that leaves the foot probes in one frame is no landing.
        l.Player.transform.position = Vector3.zero;
        // With isjump still 1 from the tap, this shows the frame-one probe check did not count as
        // a landing.
        l.Player.JumpStrenth = new Vector2(0, 1500);
        l.Run("frames 1", "hold Jump", "release Jump", "frames 1");
        Assert.Equal(1, l.Player.isjump);
    }

    [Fact]
    public void FallIsJudgedAfterSixFramesWithoutRise()
    {
        // The loop steps one frame at a time until upward speed ends. Jump then holds for five
        // frames and turns into Jump_fall on the sixth.
        var l = Play("", "frames 10", "hold Jump", "frames 5");
        while (l.Player.Myrigidbody2d.velocity.y > 0) l.Run("frames 1");
        l.Run("frames 5");
        Assert.Equal("Jump", Anim(l));
        l.Run("frames 1");
        Assert.Equal("Jump_fall", Anim(l));
    }

    [Fact]
    public void AimBySwipe()
    {
        var l = Play("", "frames 1");
        var up = l.Player.BodyBone.up;
        // A 49-unit upward swipe from the start point, held for nine frames, changes the body
        // bone's up vector.
        l.Run("hold StartPos_2 1300 500", "hold Swap_2 0 49", "frames 9");
        Assert.NotEqual(up, l.Player.BodyBone.up);
        // Aim raised to 800: 90.7 degrees from the facing, just outside the 60..90 dead band, so it turns.
        l.Run("hold Swap_2 -100 0", "frames 2");
        Assert.Equal(-1, l.Player.FaceDirection);
        Assert.True(l.Player.transform.localScale.x < 0);
        Assert.True(l.Center.MainCamera.position.x < l.Player.transform.position.x);
    }

    /// <summary>
    /// The rows differ in one value each: start x 1200 or 1300, dx -80 or -100, dy 50 or 0. In none
    /// of them does the player turn.
    /// </summary>
    [Theory]
    [InlineData(1200, -100, 0)]
    [InlineData(1300, -80, 0)]
    [InlineData(1300, -100, 50)]
    public void SwipeThresholds(float startX, float dx, float dy)
    {
        var l = Play("", "frames 1", $"hold StartPos_0 {startX} 500", $"hold Swap_0 {dx} {dy}", "frames 2");
        Assert.Equal(1, l.Player.FaceDirection);
    }

    /// <summary>
    /// With no pass-through the prop ahead drops to 10 and the enemy stays at 100. With
    /// BulletThrough 1 the enemy also falls to 60.
    /// </summary>
    [Theory]
    [InlineData(0, 100f)]
    [InlineData(1, 60f)]
    public void FireHurtsTargetsAhead(int through, float enemyHealth)
    {
        var l = Play("", $"save BulletThrough {through}", "frames 1", "hold Fire", "frames 1", "event ShootBullet");
        Assert.Equal("ShotGun_Shoot", Anim(l, 1));
        Assert.Equal((10f, enemyHealth), (l.Prop.CurrentHealth, l.Enemy.CurrentHealth));
    }

    [Fact]
    public void ReloadBlocksFireUntilItEnds()
    {
        // While Reload holds, both animators show Reload and layer 1 has no state. After the gun's
        // ReloadOver event and one frame, the held Fire shoots.
        var l = Play("", "frames 1", "hold Reload", "hold Fire", "frames 1");
        Assert.Equal(("Reload", "Reload"), (Anim(l), l.Gun.MyAnimator.States[0]));
        Assert.False(l.Player.Myanimator.States.ContainsKey(1));
        l.Run("gunevent ReloadOver", "frames 1");
        Assert.Equal("ShotGun_Shoot", Anim(l, 1));
    }

    /// <summary>
    /// Thirty AddMeleePower events give WaveGun and leave the prop at 14; twenty-five give WaveGun2
    /// and 20.
    /// </summary>
    [Theory]
    [InlineData(25, "WaveGun2", 20f)]
    [InlineData(30, "WaveGun", 14f)]
    public void GunMeleeChargesOverThreshold(int powerFrames, string swing, float propHealth)
    {
        var l = At(3, "hold Melee", "event MeleePrepare");
        Assert.Equal("WaveGunPre", Anim(l, 1));
        Assert.True(l.Gun.PrepareLight.activeSelf);
        for (int i = 0; i < powerFrames; i++) l.Run("event AddMeleePower");
        l.Run("release Melee", "event MeleeBeginAttack", "event PhysicsAttack", "event PhysicsAttack");
        Assert.Equal((swing, true), (Anim(l, 1), l.Gun.TrailFx.gameObject.activeSelf));
        Assert.Equal(propHealth, l.Prop.CurrentHealth, 3);
        l.Run("event WaveGunOver", "event SetMeleeZero");
        Assert.False(l.Gun.TrailFx.gameObject.activeSelf || l.Gun.PrepareLight.activeSelf);
        Assert.Equal(0f, l.Gun.MeleeValue);
    }

    [Fact]
    public void BodyBlowHurtsEachTargetOncePerSwing()
    {
        // Two BodyAttack events in one swing hurt the enemy once, 100 to 70, shake the camera and
        // spawn the effect.
        var l = At(5, "event BodyPhysicsAttackBegin", "event BodyAttack", "event BodyAttack");
        Assert.Equal(70f, l.Enemy.CurrentHealth);
        Assert.NotEqual(Vector3.zero, l.Center.CameraShake.transform.localPosition);
        var fx = Engine.Objects.Single(o => o.name == "FightActionFx(Clone)");
        Assert.True(fx.activeSelf);
        // After 125 frames the effect is hidden. A new swing hits again, 70 to 40, and reuses the
        // single effect clone.
        l.Run("frames 125", "event BodyPhysicsAttackOver", "event BodyPhysicsAttackBegin");
        Assert.False(fx.activeSelf);
        l.Run("event BodyAttack");
        Assert.Equal(40f, l.Enemy.CurrentHealth);
        Assert.Single(Engine.Objects, o => o.name == "FightActionFx(Clone)");
    }

    [Fact]
    public void PropInTheWayTakesTheBodyBlow()
    {
        // At x 4 the prop stands in the way: it falls to 20 and the enemy keeps 100.
        var l = At(4, "event BodyPhysicsAttackBegin", "event BodyAttack", "event BodyAttack");
        Assert.Equal((100f, 20f), (l.Enemy.CurrentHealth, l.Prop.CurrentHealth));
    }

    [Fact]
    public void FootstepsAndVoice()
    {
        // The footstep requested while standing is not played. While walking the step and the
        // voice both play, and at x 25 the step sound becomes 踩房顶.
        var l = Play("", "frames 1", "event PlayAudio_Daifu 踩草地", "hold Horizontal 1 0", "frames 1",
            "event PlayAudio_Daifu 踩草地", "event PlayAudio_Daifu 挥刀");
        l.Player.transform.position = new Vector3(25, 0, 0);
        l.Run("frames 1", "event PlayAudio_Daifu 踩草地");
        Assert.Equal(new[] { "踩草地", "挥刀", "踩房顶" }, MasterAudio.Played);
    }

    [Fact]
    public void CollectSun()
    {
        // 5 saved plus 25 collected gives 30.
        var l = Play("", "save AllSun 5", "frames 1", "event AddSunAmount 25");
        Assert.Equal("30", l.Center.SunText.text);
    }

    [Theory]
    [InlineData("", 40)]
    [InlineData("infinite", 0)]
    public void HurtAndDieOnce(string mode, int savedSun)
    {
        // A 30 hit shows 70 brains and knocks the player left. The 80 hit kills them, and later
        // hits and input are ignored with one death sound. DieUI appears only after 25 more
        // frames. The infinite mode saves 0 sun, while the default keeps 40.
        var l = Play(mode, "save AllSun 40", "frames 1", "hit 30", "frames 1");
        Assert.Equal("70", l.Center.BrainsText.text);
        Assert.True(l.Player.Myrigidbody2d.velocity.x < 0);
        l.Run("hit 80", "hit 10", "hold Horizontal 1 0", "frames 100");
        Assert.Equal(("Die", false), (Anim(l), l.Player.CanControl));
        Assert.Equal(new[] { "吃掉脑子" }, MasterAudio.Played);
        Assert.Equal(0f, l.Player.Get_input_horizontal());
        Assert.False(l.Center.DieUI.activeSelf);
        l.Run("frames 25");
        Assert.True(l.Center.DieUI.activeSelf);
        Assert.Equal(savedSun, DataSave.DataSaveCenter.AllSun);
    }

    [Fact]
    public void ReachTheExitOnce()
    {
        // Walking right from x 34 reaches the exit. The 5 sun and the 50 hit after completion are
        // not counted, so AllSun stays 25 and health stays 100.
        var l = At(34, "event AddSunAmount 25", "hold Horizontal 1 0", "frames 40", "event AddSunAmount 5", "frames 1", "hit 50");
        Assert.True(l.Center.CompleteUI.activeSelf);
        Assert.Equal(25, DataSave.DataSaveCenter.AllSun);
        Assert.False(l.Player.CanControl);
        Assert.Equal(100f, l.Player.myhealth.CurrentHealth);
    }

    [Fact]
    public void SwitchWeapon()
    {
        // SetGun 3 shows only sprite index 2 and switches to sniper bullets.
        var l = Play("", "frames 1", "event SetGun 3");
        Assert.Equal(new[] { false, false, true }, l.Gun.AllGunSprite.Select(s => s.spirte[0].activeSelf));
        Assert.Equal(BulletType.Sniper, l.Gun.bullet_type);
    }

    /// <summary>
    /// Passes if the OnDrawGizmosSelected event runs without throwing.
    /// </summary>
    [Fact]
    public void EditorGizmos() => Play("", "frames 1", "event OnDrawGizmosSelected");
}
