// The engine's part: builds in code the small level that the scene would hold, and runs the start's
// commands on it (save, hold, release, frames, event, gunevent, hit, state).
using System;
using System.Globalization;
using System.Linq;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class Level
{
    public GameCenter Center;
    public Daifu Player;
    public Gun Gun;
    public Health Enemy;
    public Health Prop;

    public static Level Build(string mode = "")
    {
        Engine.Clear();
        MasterAudio.Played.Clear();
        DataSave.DataSaveCenter = new DataSave();
        var level = new Level();

        var center = level.Center = new GameObject("GameCenter").AddComponent<GameCenter>();
        center.Set_Infinit_Mode = mode == "infinite";
        center.MainCamera = new GameObject("MainCamera").transform;
        center.MainCamera.position = new Vector3(0, 0, -10);
        center.CameraShake = Child(center.MainCamera, "Camera", 0, 0).gameObject.AddComponent<CameraShake>();
        center.SunText = new GameObject("SunText").AddComponent<Text>();
        center.BrainsText = new GameObject("BrainsText").AddComponent<Text>();
        center.DieUI = Hidden(new GameObject("DieUI"));
        center.CompleteUI = Hidden(new GameObject("CompleteUI"));
        center.AllPrefabs["FightActionFx"] = Hidden(new GameObject("FightActionFx"));

        Box<BoxCollider2D>("草地", 3, "草地", -5, -1, 50, 1);
        Box<BoxCollider2D>("瓦片屋顶", 3, "瓦片", 30, -1, 20, 1);
        Box<BoxCollider2D>("Wall", 14, "Wall", -11.5f, 0, 1, 10);
        level.Prop = Box<BoxCollider2D>("木箱", 7, "Untagged", 4.2f, 0, 0.4f, 2).AddComponent<Health>();
        level.Prop.CurrentHealth = 50;
        level.Prop.gameObject.AddComponent<Tools>();
        level.Enemy = Box<BoxCollider2D>("Enemy", 7, "Enemy", 6, 0, 1, 2).AddComponent<Health>();
        Box<BoxCollider2D>("Exit", 0, "Exit", 36, 0, 1, 3).GetComponent<Collider2D>().isTrigger = true;

        var body = Box<CapsuleCollider2D>("Player", 9, "Player", 0, 0, 1, 2);
        var player = level.Player = center.Player = body.AddComponent<Daifu>();
        player.Debug_MODE = mode == "debug";
        player.Myrigidbody2d = body.AddComponent<Rigidbody2D>();
        player.Myrigidbody2d.gravityScale = 3;
        player.Myanimator = body.AddComponent<Animator>();
        player.myhealth = body.AddComponent<Health>();
        player.LeftPosOffset = -0.5f;
        player.RightPosOffset = 0.5f;
        player.MaxJumpCount = 2;
        player.JumpStrenth = new Vector2(0, 700);
        player.HeadPos = Child(body.transform, "HeadPos", 0, 2);
        player.RightHandPos = Child(body.transform, "RightHandPos", 0.4f, 1.1f);
        player.BodyBone = Child(body.transform, "BodyBone", 0, 1.4f);
        player.GunPos = Child(player.BodyBone, "GunPos", 0, -0.6f);
        player.BodyAttackPos = Child(body.transform, "BodyAttackPos", 1.2f, 1);

        var gun = level.Gun = player.HandGun = Child(player.RightHandPos, "Gun", 0, 0).gameObject.AddComponent<Gun>();
        gun.Damage = -10;
        gun.BulletCount = 1;
        gun.AdditiveMeleeDamage = -15;
        gun.MyAnimator = gun.gameObject.AddComponent<Animator>();
        gun.TrailFx = Child(gun.transform, "TrailFx", 0, 0);
        gun.TrailFx.gameObject.SetActive(false);
        gun.PrepareLight = Hidden(Child(gun.transform, "PrepareLight", 0, 0).gameObject);
        foreach (var weapon in new[] { "ShotGun", "Rifle", "Sniper" })
        {
            gun.AllGunSprite.Add(new GunSprite { spirte = { Child(gun.transform, weapon, 0, 0).gameObject } });
        }

        return level;
    }

    private static GameObject Box<T>(string name, int layer, string tag, float x, float y, float width, float height)
        where T : Collider2D, new()
    {
        var obj = new GameObject(name) { layer = layer, tag = tag };
        obj.transform.position = new Vector3(x, y, 0);
        var box = obj.AddComponent<T>();
        box.size = new Vector2(width, height);
        box.offset = new Vector2(0, height / 2);
        return obj;
    }

    private static Transform Child(Transform parent, string name, float x, float y)
    {
        var child = new GameObject(name).transform;
        child.parent = parent;
        child.localPosition = new Vector3(x, y, 0);
        return child;
    }

    private static GameObject Hidden(GameObject obj)
    {
        obj.SetActive(false);
        return obj;
    }

    public void Run(params string[] lines)
    {
        foreach (var line in lines) Command(line);
    }

    public void Command(string line)
    {
        var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0 || w[0].StartsWith("#")) return;
        var xy = w.Length > 3 ? new Vector2(Number(w[2]), Number(w[3])) : (Vector2?)null;
        switch (w[0])
        {
            case "save":
                var field = typeof(DataSave).GetField(w[1]) ?? throw new ArgumentException("no save field " + w[1]);
                field.SetValue(DataSave.DataSaveCenter, Convert.ChangeType(Number(w[2]), field.FieldType));
                break;
            case "hold":
                Action(w[1]).Set(xy ?? new Vector2(1, 0));
                break;
            case "release":
                Action(w[1]).Set(Vector2.zero);
                break;
            case "frames":
                for (int i = int.Parse(w[1]); i > 0; i--) Engine.Frame();
                break;
            case "event":
                Player.gameObject.SendMessage(w[1], w.ElementAtOrDefault(2));
                break;
            case "gunevent":
                Gun.gameObject.SendMessage(w[1], w.ElementAtOrDefault(2));
                break;
            case "hit":
                Player.myhealth.Dodelta(-Number(w[1]), xy ?? Vector2.left, Player.transform.position, HitType.Melee);
                break;
            case "state":
                Console.WriteLine(State());
                break;
            default:
                throw new ArgumentException("unknown command " + w[0]);
        }
    }

    private InputAction Action(string name) =>
        (InputAction)(typeof(PlayerInput.DaifuActions).GetField(name) ?? throw new ArgumentException("no action " + name))
        .GetValue((Player.MyPlayerInput ?? throw new InvalidOperationException("no input before the first frame")).Daifu);

    private static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    public string State()
    {
        var body = Player.Myrigidbody2d;
        var animator = Player.Myanimator;
        return $"pos {Player.transform.position} vel {body.velocity} face {Player.FaceDirection} layer {Player.gameObject.layer} " +
            $"jumps {Player.isjump} run {Player.RunSpeedAdd:0.##} anim {string.Join(",", animator.States.Select(s => $"{s.Key}:{s.Value}"))} " +
            $"params {string.Join(",", animator.Parameters.Select(p => $"{p.Key}={p.Value:0.##}"))} " +
            $"gun {Gun.Damage}/{Gun.BulletCount}/{Gun.BulletThrough}/{Gun.AdditiveMeleeDamage} {Gun.bullet_type} reloading {Gun.Reloading} " +
            $"enemy {Enemy.CurrentHealth} prop {Prop.CurrentHealth} sun {Center.SunText.text} brains {Center.BrainsText.text} " +
            $"die {Center.DieUI.activeSelf} complete {Center.CompleteUI.activeSelf} camera {Center.MainCamera.position}";
    }
}
