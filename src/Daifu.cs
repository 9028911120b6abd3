/*
 * Drives a 2D player character. It reads a generated PlayerInput, moves by translating the
 * transform, detects ground with two downward raycasts, and turns a body bone toward an aim point
 * built from touch swipes. Awake loads gun stats, subscribes button callbacks in Click_Input, and
 * adds MyUpdate plus HoldPress_Input to MyBaseUpdate, so per-frame work runs only through that
 * event. Jump state is shared by isjump, JudgeState and FallSpeedSettoZero: Jump sets Jump_Up,
 * JudgeIsFall or releasing jump sets Sky_Fall, and the IsGround setter resets all three on
 * landing. Many public methods are not called within this class and are driven from outside it.
 */
using System;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class Daifu : SpawnBase
{
    /// <summary>
    /// When set, ReadPlayerData applies neither the saved stats nor the infinite-mode values, so
    /// the gun keeps its inspector values.
    /// </summary>
    public bool Debug_MODE;
    public bool CanControl = true;
    public PlayerInput MyPlayerInput;
    public Rigidbody2D Myrigidbody2d;
    public CapsuleCollider2D MyCollider2D;
    public Animator Myanimator;

    /// <summary>
    /// Takes the values "Ground", "Jump_Up" or "Sky_Fall". The IsGround setter only tests
    /// Contains("Sky_Fall").
    /// </summary>
    private string JudgeState = "Ground";
    [NonSerialized] public string NowAnimationName = "";
    /// <summary>
    /// 1-based: SetGun indexes AllGunSprite[ID - 1] and casts ID to BulletType.
    /// </summary>
    [NonSerialized] public int WeaponID = 1;

    public Transform HeadPos;

    public Transform RightHandPos;

    public Transform mTransform;

    #region 挑逗变量

    public Transform BodyAttackPos;

    #endregion

    /// <summary>
    /// Horizontal offsets from transform.position for the left and right probes. Move uses them for
    /// its wall rays, and MyUpdate widens them by 0.2 for its ground rays.
    /// </summary>
    public float LeftPosOffset;
    public float RightPosOffset;
    /// <summary>
    /// Jump.started only jumps while isjump &lt; MaxJumpCount. With 1 there is no second jump until
    /// landing resets isjump.
    /// </summary>
    public int MaxJumpCount = 1;
    private float size = 1;

    /// <summary>
    /// Awake copies this into Move_Speed. AutoFace then copies Move_Speed into NowMoveSpeed each
    /// frame, or a third less when backpedalling on the ground.
    /// </summary>
    public float Player_Move_Speed = 6;
    public float Move_Speed = 6;
    private bool stop;
    private bool CantTurn;
    private bool Attacking;

    /// <summary>
    /// 跑步附加速度
    /// </summary>
    public float RunSpeedAdd;

    /// <summary>
    /// Latch that lets JudgeIsFall enter Sky_Fall once per airborne phase. The landing reset in
    /// IsGround clears it.
    /// </summary>
    private bool FallSpeedSettoZero;

    [Tooltip("面朝方向")] public int FaceDirection = 1;

    public int Input_Direction = 1;
    public int runDirection = 1;
    [Tooltip("鼠标指向")] public int MouseDirection = 1;

    public GameObject ColliderObj;

    [Tooltip("跳跃强度")] public Vector2 JumpStrenth = new Vector2(0, 100);

    public float AttackCD = 1;
    public float RushCD = 10;
    /// <summary>
    /// Newest-first histories capped at 100 entries, filled only while CanControl is true.
    /// JudgeIsFall reads the six most recent velocities.
    /// </summary>
    [NonSerialized] public List<float> prevelocity = new List<float>();
    [NonSerialized] public List<bool> IsGrounds = new List<bool>();
    public bool isground;
    private bool isgroundJudge;

    public Transform GunPos;
    public Transform BodyBone;
    public Gun HandGun;
    public int AllSun;
    /// <summary>
    /// Landing sets this to 0. While it is above 0, releasing jump does not call CancelJump.
    /// </summary>
    public int SkyShootForceTimes;
    private int rushdirection = 1;


    public bool IsGround
    {
        set
        {
            // Landing only resets state when the player was in a Sky_Fall phase. It clears the
            // jump count and the air-shot counter, zeroes velocity, plays the landing animation
            // and re-arms the fall detection in JudgeIsFall. Leaving the ground (value false)
            // resets nothing.
            if (value && JudgeState.Contains("Sky_Fall"))
            {
                isjump = 0;
                SkyShootForceTimes = 0;
                Myrigidbody2d.velocity = Vector2.zero;
                Myanimator.Play("Jump_fall_down");
                JudgeState = "Ground";
                FallSpeedSettoZero = false;
            }

            isground = value;
        }
        get => isground;
    }

    /// <summary>
    /// Sends the running total, not the added amount, to GameCenter.
    /// </summary>
    public void AddSunAmount(int Amount)
    {
        AllSun += Amount;
        GameCenter.instance.AddSunAmount(AllSun);
    }

    /// <summary>
    /// ReadPlayerData runs first so SetGun has the weapon ID before anything else uses the gun.
    /// PlayerInput is created and enabled before Click_Input subscribes to its actions.
    /// </summary>
    private void Awake()
    {
        ReadPlayerData();
        HandGun.transform.parent = GunPos.transform;
        HandGun.transform.localPosition = Vector3.zero;


        Move_Speed = Player_Move_Speed;
        NowMoveSpeed = Move_Speed;
        MyCollider2D = GetComponent<CapsuleCollider2D>();
        mTransform = GetComponent<Transform>();
        MyPlayerInput = new PlayerInput();
        MyPlayerInput.Enable();
        Click_Input();

        MyBaseUpdate.AddListener(delegate
        {
            MyUpdate();
            HoldPress_Input();
        });
    }

    /// <summary>
    /// Handles three cases. Normal play loads the saved stats. Infinite mode without Debug_MODE
    /// writes fixed values (-20 damage, 2 bullets) to GameCenter.instance.Player.HandGun.
    /// Debug_MODE changes nothing. GetAttack is subscribed to OnStart as well as OnHurt, so the
    /// health display is filled at start.
    /// </summary>
    private void ReadPlayerData()
    {
        myhealth.OnStart += GetAttack;
        myhealth.OnHurt += GetAttack;
        myhealth.OnDie += PlayerOnDie;
        myhealth.OnStart += delegate
        {
            AllSun = DataSave.DataSaveCenter.AllSun;
            GameCenter.instance.AddSunAmount(AllSun);
        };
        if (!(GameCenter.instance.Set_Infinit_Mode || Debug_MODE))
        {
            HandGun.Damage = DataSave.DataSaveCenter.GunDamage;
            HandGun.BulletCount = DataSave.DataSaveCenter.BulletCount;
            HandGun.BulletThrough = DataSave.DataSaveCenter.BulletThrough;
            HandGun.AdditiveMeleeDamage = DataSave.DataSaveCenter.MeleeDamage;
            Rush_Id = DataSave.DataSaveCenter.Rush_Id;
            WeaponID = DataSave.DataSaveCenter.WeaponID;
        }
        else if (!Debug_MODE)
        {
            GameCenter.instance.Player.HandGun.Damage = -20;
            GameCenter.instance.Player.HandGun.BulletCount = 2;
            GameCenter.instance.Player.HandGun.BulletThrough = 0;
            GameCenter.instance.Player.HandGun.AdditiveMeleeDamage = -30;
        }

        SetGun(WeaponID);
    }

    /// <summary>
    /// Hides every sprite of every entry, then shows only entry ID - 1, so ID 1 shows index 0. An
    /// ID of 0 or above the entry count falls outside AllGunSprite.
    /// </summary>
    public void SetGun(int ID)
    {
        foreach (var a in GameCenter.instance.Player.HandGun.AllGunSprite)
        {
            foreach (var b in a.spirte)
            {
                b.SetActive(false);
            }
        }

        foreach (var c in GameCenter.instance.Player.HandGun.AllGunSprite[ID - 1].spirte)
        {
            c.SetActive(true);
        }

        GameCenter.instance.Player.HandGun.bullet_type = (BulletType)ID;
        WeaponID = ID;
    }

    public bool Stop
    {
        get => stop;
        set => stop = value;
    }

    /// <summary>
    /// True only between a jump and the landing reset. Walking off a ledge leaves isjump at 0, so
    /// this stays false.
    /// </summary>
    public bool IsSky
    {
        get
        {
            if (isjump > 0)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// 身体大小
    /// </summary>
    [Tooltip("身体大小")] [SerializeField] private List<Vector3> MyBodySize;


    /// <summary>
    /// Clamped to the range 1 to 2: 2.5 is stored as 2 and 0.5 as 1.
    /// </summary>
    public float Size
    {
        set => size = Mathf.Clamp(value, 1, 2);
        get => size;
    }

    public void SetNowAnimation(string animationname)
    {
        NowAnimationName = animationname;
    }


    [Tooltip("移动速度")] private float NowMoveSpeed;
    public bool Shoot;
    public int isjump;
    public Health myhealth;
    private float nowrushcd;
    private bool Isrun;
    private bool Isrush;
    public bool Moving;
    private bool jumpkey;
    private float input_horizontal;

    /// <summary>
    /// input_horizontal eases toward the raw axis at 6 units per second, so going from 0 to full
    /// input takes about 0.17 s. RunSpeedAdd grows by 4 per second, up to 10 after 2.5 s, but only
    /// while h &gt; 0; any other input resets it to 0. Stop follows the raw axis, so Move stops
    /// translating as soon as h is 0, even while input_horizontal is still easing.
    /// </summary>
    private void MyUpdate()
    {
        var h = MyPlayerInput.Daifu.Horizontal.ReadValue<Vector2>().x;
        input_horizontal = Mathf.MoveTowards(input_horizontal, h, Time.deltaTime * 6f);
        input_horizontal = Mathf.Clamp(input_horizontal, -1, 1);
        // With no input Input_Direction follows the facing direction.
        Input_Direction = h == 0 ? FaceDirection : (int)Mathf.Sign(h);
        Stop = h == 0;
        if (h > 0)
        {
            RunSpeedAdd = Mathf.Clamp(RunSpeedAdd + Time.deltaTime * 4, 0, 10);
        }
        else
        {
            RunSpeedAdd = 0;
        }

        Myanimator.SetFloat("RunSpeedAdd", RunSpeedAdd);
        if (CanControl)
        {
            Move();
            AutoFace();
            JudgeIsFall();
            AdjustBodyDirection();
            // Each ray starts 0.1 above and 0.2 outside one edge probe and casts 0.5 down on layer
            // 3; either hit counts as ground. True is written every grounded frame, but the setter
            // only resets state while JudgeState holds Sky_Fall.
            RaycastHit2D Hit_left_bottom = MyTools.CreateOffsetRaycast2D(transform.position,
                new Vector2(LeftPosOffset - 0.2f, 0.1f), Vector2.down, 0.5f, 1 << 3);

            RaycastHit2D Hit_right_bottom = MyTools.CreateOffsetRaycast2D(transform.position,
                new Vector2(RightPosOffset + 0.2f, 0.1f), Vector2.down, 0.5f, 1 << 3);


            if (Hit_left_bottom || Hit_right_bottom)
            {
                IsGround = true;
            }
            else if (IsGround)
            {
                IsGround = false;
            }


            prevelocity.Insert(0, Myrigidbody2d.velocity.y);
            if (prevelocity.Count > 100)
            {
                prevelocity.RemoveAt(100);
            }

            IsGrounds.Insert(0, IsGround);
            if (IsGrounds.Count > 100)
            {
                IsGrounds.RemoveAt(100);
            }

            if (nowrushcd > 0)
            {
                nowrushcd -= Time.deltaTime;
            }

            // Keeps the player from going below GameCenter's Ground_min by snapping y back up.
            if (mTransform.position.y < GameCenter.instance.Ground_min)
            {
                mTransform.position =
                    new Vector3(mTransform.position.x, GameCenter.instance.Ground_min, mTransform.position.z);
            }
        }
    }

    public void RushCDOVER()
    {
        nowrushcd = 0;
    }


    [NonSerialized] public Vector3 AimMousePos;

    /// <summary>
    /// 鼠标朝向角度
    /// </summary>
    private float MouseAngle = 90;


    //计算得到当前鼠标坐标

    private float Android_Swap_Hight = 0;

    private Vector2 beforeRotateDirection = Vector2.up;


    private Vector2 Main_hand_Delta = Vector2.zero;

    private Vector2 Hand_Delta_0;
    private Vector2 Start_point_0;
    private Vector2 Hand_Delta_1;
    private Vector2 Start_point_1;
    private Vector2 Hand_Delta_2;
    private Vector2 Start_point_2;
    private Vector2 Hand_Swap_Direction;
    private List<Vector2> Deltapos = new List<Vector2>();

    /// <summary>
    /// The aim point is offset from BodyBone by MouseDirection * (810 - |height|) horizontally and
    /// by height vertically. For example, height 300 with MouseDirection -1 gives (-510, 300).
    /// Height is clamped to ±800, so the horizontal part stays at least 10.
    /// </summary>
    private void GetMousePostionAndDirection()
    {
        AimMousePos = BodyBone.position + MouseDirection * Vector3.right *
            (810 - MyTools.GetAbs(Android_Swap_Hight)) +
                      Vector3.up * Android_Swap_Hight;
    }


    /// <summary>
    /// The vector points from the aim point toward the body and becomes BodyBone.up; a zero vector
    /// falls back to the previous one. MouseAngle is the unsigned angle (0 to 180) between that
    /// vector and the facing direction, and AutoFace reads it the next frame.
    /// </summary>
    private void AdjustBodyDirection()
    {
        Vector2 nowdirection = (BodyBone.position - AimMousePos).normalized;
        if (nowdirection == Vector2.zero)
        {
            nowdirection = beforeRotateDirection;
        }

        BodyBone.up = nowdirection;

        MouseAngle = Vector2.Angle(Vector2.right * FaceDirection, nowdirection);
        beforeRotateDirection = nowdirection;
    }

    public float Get_input_horizontal()
    {
        return input_horizontal;
    }

    /// <summary>
    /// Wall rays start 3 units up at each edge probe, reach 1 unit, and use layers 3 and 14. Input
    /// pointing into a wall is zeroed, which also restarts the easing from 0. Speed is NowMoveSpeed
    /// + RunSpeedAdd, so 6 + 10 gives 16 units per second at full input.
    /// </summary>
    public void Move()
    {
        RaycastHit2D leftraycast = MyTools.CreateOffsetRaycast2D(transform.position,
            new Vector2(LeftPosOffset, 3), Vector2.left, 1f, 1 << 3 | 1 << 14);
        RaycastHit2D rightraycast = MyTools.CreateOffsetRaycast2D(transform.position,
            new Vector2(RightPosOffset, 3), Vector2.right, 1f, 1 << 3 | 1 << 14);
        if (leftraycast || rightraycast)
        {
            if (leftraycast && input_horizontal < 0)
            {
                input_horizontal = 0;
            }

            if (rightraycast && input_horizontal > 0)
            {
                input_horizontal = 0;
            }
        }


        if (!Stop)
        {
            transform.Translate(input_horizontal * Time.deltaTime * (NowMoveSpeed + RunSpeedAdd), 0,
                0);
        }

        Moving = !Stop && input_horizontal != 0;
        Myanimator.SetFloat("Move", input_horizontal);
    }

    /// <summary>
    /// Names without the footstep substring play at once. Footstep sounds play only while
    /// input_horizontal is non-zero, and the sound name is swapped when FootTag contains the other
    /// surface tag.
    /// </summary>
    public void PlayAudio_Daifu(string AudioName)
    {
        var isFootstep = AudioName.Contains("踩草地");
        if (!isFootstep)
        {
            MasterAudio.PlaySound3DAtVector3(AudioName, transform.position);
            return;
        }

        if (isFootstep && input_horizontal != 0)
        {
            var sound = "踩草地";
            if (FootTag.Contains("瓦片"))
            {
                sound = "踩房顶";
            }

            MasterAudio.PlaySound3DAtVector3(sound, transform.position);
        }
    }


    public void MeleeBeginAttack()
    {
        HandGun.PhysicsAttackBegin();
    }

    public void MeleePrepare()
    {
        HandGun.ShowPrepareLight();
    }

    public void AddMeleePower()
    {
        HandGun.MeleeValue += Time.deltaTime;
    }

    public void SetMeleeZero()
    {
        HandGun.MeleeValue = 0;
    }


    /// <summary>
    /// A run starts when Rush is held while neither rushing nor running. It also restarts when the
    /// input direction no longer matches runDirection, because BeginRun records runDirection again
    /// from FaceDirection.
    /// </summary>
    private void HoldPress_Input()
    {
        if ((!Isrush && !Isrun && MyPlayerInput.Daifu.Rush.ReadValue<float>() == 1) ||
            (Isrun && Input_Direction != runDirection))
        {
            BeginRun();
        }

        // While Fire is held and the gun is not reloading, the shoot state on layer 1 is replayed
        // every frame, with AttackCD passed to the animator.
        if (HandGun.Reloading == false)
            if (MyPlayerInput.Daifu.Fire.ReadValue<float>() == 1)
            {
                Myanimator.SetFloat("AttackCD", AttackCD);
                Myanimator.Play("ShotGun_Shoot", 1);
            }

        // Touch slots 0, 1 and 2 each read their own Swap_N and StartPos_N actions.
        Hand_Delta_0 = MyPlayerInput.Daifu.Swap_0.ReadValue<Vector2>();
        Start_point_0 = MyPlayerInput.Daifu.StartPos_0.ReadValue<Vector2>();
        Hand_Delta_1 = MyPlayerInput.Daifu.Swap_1.ReadValue<Vector2>();
        Start_point_1 = MyPlayerInput.Daifu.StartPos_1.ReadValue<Vector2>();
        Hand_Delta_2 = MyPlayerInput.Daifu.Swap_2.ReadValue<Vector2>();
        Start_point_2 = MyPlayerInput.Daifu.StartPos_2.ReadValue<Vector2>();
        Hand_Swap_Direction = Vector2.zero;
        // Only touches that start at screen x above 1200 count as aiming swipes. When several
        // qualify, the highest slot sets Hand_Swap_Direction.
        if (Start_point_0.x > 1200)
        {
            Hand_Swap_Direction = Hand_Delta_0;
            Deltapos.Add(Hand_Delta_0);
        }

        if (Start_point_1.x > 1200)
        {
            Hand_Swap_Direction = Hand_Delta_1;
            Deltapos.Add(Hand_Delta_1);
        }

        if (Start_point_2.x > 1200)
        {
            Hand_Swap_Direction = Hand_Delta_2;
            Deltapos.Add(Hand_Delta_2);
        }

        // MouseDirection takes the sign of the swipe's x when the swipe is mostly horizontal,
        // meaning |x| above 80 and |y| below 50. For example, (-120, 20) sets it to -1.
        foreach (var d in Deltapos)
        {
            if (MyTools.GetAbs(Hand_Swap_Direction.x) > 80 && MyTools.GetAbs(Hand_Swap_Direction.y) < 50)
            {
                MouseDirection = (int)Mathf.Sign(Hand_Swap_Direction.x);
            }
        }

        // Each frame adds twice the swipe's y, clamped to ±800. For example, y = 30 adds 60 per
        // frame.
        Android_Swap_Hight = Mathf.Clamp(Android_Swap_Hight + Hand_Swap_Direction.y * 2, -800, 800);

        Deltapos.Clear();
    }

    private void Click_Input()
    {
        // Rush works only when the cooldown has run out and the player is not in a jump. Input
        // opposite the facing direction plays the backward variant; otherwise the forward one
        // plays. Both start the RushCD cooldown.
        MyPlayerInput.Daifu.Rush.started += delegate(InputAction.CallbackContext a)
        {
            if (nowrushcd <= 0 && isjump <= 0)
            {
                if (FaceDirection != Input_Direction)
                {
                    RushBack();
                    MasterAudio.PlaySound3DAtVector3("瞬移", transform.position);
                    nowrushcd = RushCD;
                }
                else
                {
                    Rush();
                    MasterAudio.PlaySound3DAtVector3("瞬移", transform.position);
                    nowrushcd = RushCD;
                }
            }
        };

        MyPlayerInput.Daifu.Rush.canceled += delegate(InputAction.CallbackContext a)
        {
            // A run stops when Rush is released outside a rush, or whenever the direction has
            // changed.
            if ((!Isrush && Isrun) || (Isrun && Input_Direction != runDirection))
            {
                StopRun();
            }
        };
        MyPlayerInput.Daifu.Jump.started += delegate(InputAction.CallbackContext a)
        {
            if (isjump < MaxJumpCount)
            {
                jumpkey = true;
                Jump();
            }
        };
        // JudgeState becomes Sky_Fall even if jump is released on the ground, so the next grounded
        // frame runs the landing reset in the IsGround setter.
        MyPlayerInput.Daifu.Jump.canceled += delegate(InputAction.CallbackContext a)
        {
            if (isjump > 0)
            {
                if (SkyShootForceTimes <= 0)
                {
                    CancelJump();
                }
            }

            JudgeState = "Sky_Fall";
        };

        MyPlayerInput.Daifu.Reload.started += delegate(InputAction.CallbackContext a)
        {
            Myanimator.Play("Reload");
            HandGun.PlayAnimation("Reload");
        };
        MyPlayerInput.Daifu.Melee.started += delegate(InputAction.CallbackContext a)
        {
            Myanimator.Play("WaveGunPre", 1);
        };
        // A charge above 0.425 sets the damage multiplier to min(MeleeValue * 2.4, 3) + MeleeValue
        // * RunSpeedAdd * 0.1. For example, MeleeValue 1 and RunSpeedAdd 5 give 2.4 + 0.5 = 2.9. A
        // shorter charge replaces WaveGun with WaveGun2.
        MyPlayerInput.Daifu.Melee.canceled += delegate(InputAction.CallbackContext a)
        {
            Myanimator.Play("WaveGun", 1);
            if (HandGun.MeleeValue > 0.425f)
            {
                Myanimator.Play("WaveGun", 1);
                HandGun.SetMeleeDamageMutiple(Mathf.Clamp(HandGun.MeleeValue * 2.4f, 0, 3) +
                                              HandGun.MeleeValue * RunSpeedAdd * 0.1f);
                Myanimator.SetFloat("WaveGunSpeed", 1);
            }
            else
            {
                Myanimator.Play("WaveGun2", 1);
            }
        };
    }

    public void SetCantTurn(bool value)
    {
        CantTurn = value;
    }

    /// <summary>
    /// Sets the layer to 8 until RushOver restores 9, adds 6 run speed (capped at 10), and records
    /// FaceDirection for RushMove.
    /// </summary>
    private void Rush()
    {
        Isrush = true;
        Myanimator.Play($"Rush_{Rush_Id}");
        gameObject.layer = 8;
        RunSpeedAdd = Mathf.Clamp(RunSpeedAdd + 6, 0, 10);
        rushdirection = FaceDirection;
    }

    /// <summary>
    /// Same as Rush, but with the backward animation and no run-speed bonus. rushdirection is still
    /// set to FaceDirection.
    /// </summary>
    private void RushBack()
    {
        Isrush = true;
        Myanimator.Play($"RushBack_{Rush_Id}");
        gameObject.layer = 8;
        rushdirection = FaceDirection;
    }


    public void BeginRun()
    {
        Myanimator.SetBool("Run", true);
        Isrun = true;

        runDirection = FaceDirection;
    }

    public void StopRun()
    {
        RunSpeedAdd = 0;
        Myanimator.SetBool("Run", false);
        Isrun = false;
    }

    public int Rush_Id = 2;

    public void RushOver()
    {
        Isrush = false;
        gameObject.layer = 9;
    }

    /// <summary>
    /// Moves only while Moving is true, so a rush without directional input adds no translation
    /// here.
    /// </summary>
    public void RushMove(int Speed)
    {
        if (Moving)
            transform.Translate(rushdirection * Vector2.right * Speed * Time.deltaTime);
    }

    public void WaveGunOver()
    {
        HandGun.PhysicsAttackOver();
        HandGun.TrailFx.gameObject.SetActive(false);
    }

    /// <summary>
    /// The character turns toward MouseDirection only while MouseAngle is above 90 or below 60, by
    /// flipping the sign of localScale.x. Because Move runs before this in MyUpdate, the speed set
    /// here takes effect the next frame.
    /// </summary>
    public void AutoFace()
    {
        GetMousePostionAndDirection();
        NowMoveSpeed = Move_Speed;
        if (MouseDirection < 0)
        {
            if (MyTools.GetAbs(MouseAngle) > 90 || MyTools.GetAbs(MouseAngle) < 60)
            {
                FaceDirection = -1;
                transform.localScale = new Vector3(-Mathf.Abs(transform.localScale.x),
                    transform.localScale.y, transform.localScale.z);
            }
        }
        else if (MouseDirection > 0)
        {
            if (MyTools.GetAbs(MouseAngle) > 90 || MyTools.GetAbs(MouseAngle) < 60)
            {
                FaceDirection = 1;
                transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x),
                    transform.localScale.y, transform.localScale.z);
            }
        }

        // On the ground, input opposite MouseDirection sets Back and divides the speed by 1.5, so
        // 6 becomes 4. In the air Back is neither set nor cleared by this branch.
        if ((input_horizontal < 0 && MouseDirection > 0) || (input_horizontal > 0 && MouseDirection < 0))
        {
            if (isjump <= 0)
            {
                Myanimator.SetBool("Back", true);
                NowMoveSpeed = Move_Speed / 1.5f;
            }
        }

        if (Mathf.Sign(MouseDirection) == Mathf.Sign(input_horizontal) || input_horizontal == 0)
        {
            Myanimator.SetBool("Back", false);
        }

        GameCenter.instance.SetCamera(FaceDirection);
    }

    private Vector3 BeginBodyAttackPos;
    private List<GameObject> AttackedAimes = new List<GameObject>();

    public void BodyPhysicsAttackOver()
    {
        BeginBodyAttackPos = Vector2.zero;
    }

    /// <summary>
    /// Records the swing's start point and clears the hit list so each target is struck at most
    /// once per swing.
    /// </summary>
    public void BodyPhysicsAttackBegin()
    {
        BeginBodyAttackPos = BodyAttackPos.position;
        AttackedAimes.Clear();
    }

    #region 通过物理形状

    private Vector3 BeforePoint;
    private RaycastHit2D hitnow;

    /// <summary>
    /// Finds Health colliders within 1.1 of the attack point on layers 7 and 10. For each one, it
    /// casts 6 units from BodyBone toward that point on layer 7. A hit with Tools supplies the hit
    /// point, and becomes the target if its health is above 0. Damage is AdditiveMeleeDamage,
    /// directed from the swing start to the current point. The camera shakes once per call.
    /// </summary>
    public void BodyAttack()
    {
        Collider2D[] AimCol = Physics2D.OverlapCircleAll(BodyAttackPos.position, 1.1f,
            1 << 7 | 1 << 10);

        if (BeforePoint == Vector3.zero)
        {
            BeforePoint = BodyAttackPos.position;
        }

        bool Power_shake = false;

        foreach (var a in AimCol)
        {
            if (a.GetComponent<Health>() && AttackedAimes.Contains(a.gameObject) == false)
            {
                Collider2D target = a;
                var dire = (BodyAttackPos.position - BodyBone.position).normalized;
                hitnow = MyTools.CreateOffsetRaycast2D(BodyBone.position, Vector2.zero, dire, 6f,
                    1 << 7);
                Vector3 hitpos = BodyAttackPos.position;
                if (hitnow.collider?.GetComponent<Tools>() != null)
                {
                    hitpos = hitnow.point;
                    if (hitnow.collider.GetComponent<Health>().CurrentHealth > 0)
                    {
                        target = hitnow.collider;
                    }
                }

                // A prop already struck this swing is not struck again for a target behind it.
                if (AttackedAimes.Contains(target.gameObject))
                {
                    continue;
                }

                var hitdire = (BodyAttackPos.position - BeginBodyAttackPos).normalized;
                target.GetComponent<Health>()
                    .Dodelta(HandGun.AdditiveMeleeDamage, hitdire, hitpos, HitType.Melee);
                var fx = GameCenter.instance.GetObject(GameCenter.instance.AllPrefabs["FightActionFx"],
                    BodyAttackPos.position, Quaternion.identity);
                GameCenter.instance.PutObject(fx, 2);
                if (Power_shake == false)
                {
                    GameCenter.instance.CameraShake.Shake(0);
                    Power_shake = true;
                }

                AttackedAimes.Add(target.gameObject);
            }
        }

        BeforePoint = BodyAttackPos.position;
    }
    
    #endregion


    public void ShootBullet()
    {
        HandGun?.ShootBullet();
    }

    public void SetWalkSpeed(float speed)
    {
    }

    /// <summary>
    /// Adds 10% per point of RunSpeedAdd, so a multiplier of 1 at RunSpeedAdd 10 becomes 2.
    /// </summary>
    public void PhysicsAttack(float Damagemultiple = 1)
    {
        HandGun.PhysicsAttack(Damagemultiple + Damagemultiple * RunSpeedAdd * 0.1f);
    }


    /// <summary>
    /// Velocity is zeroed before the force so every jump, including one started while falling, gets
    /// the same lift. The animation restarts from time 0.
    /// </summary>
    public void Jump()
    {
        JudgeState = "Jump_Up";
        Myanimator.SetBool("Back", false);


        Myanimator.Play("Jump", 0, 0);
        Myrigidbody2d.velocity = Vector2.zero;
        isjump++;

        Myrigidbody2d.AddForce(JumpStrenth);
    }

    /// <summary>
    /// Counts as falling when none of the six latest vertical velocities is positive. With six or
    /// fewer samples it counts as falling by default. Walking off a ledge therefore reaches
    /// Sky_Fall once the latch allows it.
    /// </summary>
    public void JudgeIsFall()
    {
        bool isFalling = true;
        if (prevelocity.Count > 6)
        {
            for (int i = 0; i < 6; i++)
            {
                if (prevelocity[i] > 0)
                {
                    isFalling = false;
                    break;
                }
            }
        }

        if (isFalling && !IsGround && !FallSpeedSettoZero)
        {
            JudgeState = "Sky_Fall";
            FallSpeedSettoZero = true;
            CancelJump();
        }
    }

    /// <summary>
    /// Velocity is zeroed only while rising, so a fall keeps its speed. Zeroing also clears
    /// horizontal velocity.
    /// </summary>
    public void CancelJump()
    {
        Myanimator.Play("Jump_fall");
        jumpkey = false;
        if (Myrigidbody2d.velocity.y > 0)
        {
            Myrigidbody2d.velocity = Vector2.zero;
        }
    }

    /// <summary>
    /// Disposes the input actions so no further callbacks fire. It then shows DieUI through
    /// GameCenter's delayed call, and in infinite mode resets the saved sun total.
    /// </summary>
    public void PlayerOnDie()
    {
        MyPlayerInput.Dispose();
        CanControl = false;
        Stop = true;


        Myanimator.Play("Die");
        MasterAudio.PlaySound3DAtVector3("吃掉脑子", transform.position);

        StartCoroutine(GameCenter.instance.延迟执行(2, () => { GameCenter.instance.DieUI.SetActive(true); }));
        if (GameCenter.instance.Set_Infinit_Mode)
        {
            DataSave.DataSaveCenter.AllSun = 0;
        }
    }

    /// <summary>
    /// Pushes the body along the last hit direction with a force of 20 and refreshes the health
    /// display.
    /// </summary>
    public void GetAttack()
    {
        Myrigidbody2d.AddForce(myhealth.EndHitDirection * 20);

        GameCenter.instance?.ShowBrainsAmount(myhealth.CurrentHealth);
    }

    /// <summary>
    /// GamePass lets completion run only once, and the player is then frozen and made invulnerable.
    /// </summary>
    private void OnTriggerStay2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Exit") && !GameCenter.instance.GamePass)
        {
            GameCenter.instance.GameComplete();
            CanControl = false;
            myhealth.God = true;
            GameCenter.instance.GamePass = true;
        }
    }

    /// <summary>
    /// Draws markers at the head and at both edge probes used by the raycasts.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(HeadPos.position, 0.05f);

        Gizmos.DrawWireSphere(transform.position + (Vector3.right * RightPosOffset), .05f);
        Gizmos.DrawWireSphere(transform.position + (Vector3.right * LeftPosOffset), .05f);
    }
}
