using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem;

// 输入动作生成的类: the action map Daifu
public class PlayerInput : IDisposable
{
    public readonly DaifuActions Daifu = new DaifuActions();

    public void Enable()
    {
        foreach (var a in Daifu.All()) a.Enable();
    }

    // The actions stop.
    public void Dispose()
    {
        foreach (var a in Daifu.All()) a.Disable();
    }

    public class DaifuActions
    {
        public readonly InputAction Horizontal = new InputAction();
        public readonly InputAction Rush = new InputAction();
        public readonly InputAction Fire = new InputAction();
        public readonly InputAction Jump = new InputAction();
        public readonly InputAction Reload = new InputAction();
        public readonly InputAction Melee = new InputAction();
        public readonly InputAction Swap_0 = new InputAction();
        public readonly InputAction Swap_1 = new InputAction();
        public readonly InputAction Swap_2 = new InputAction();
        public readonly InputAction StartPos_0 = new InputAction();
        public readonly InputAction StartPos_1 = new InputAction();
        public readonly InputAction StartPos_2 = new InputAction();

        public IEnumerable<InputAction> All() => GetType().GetFields().Select(f => (InputAction)f.GetValue(this));
    }
}
