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
        public readonly InputAction Horizontal = new InputAction(), Rush = new InputAction(), Fire = new InputAction(),
            Jump = new InputAction(), Reload = new InputAction(), Melee = new InputAction();

        // 触摸: the swipe delta and the start position of each touch slot
        public readonly InputAction Swap_0 = new InputAction(), Swap_1 = new InputAction(), Swap_2 = new InputAction(),
            StartPos_0 = new InputAction(), StartPos_1 = new InputAction(), StartPos_2 = new InputAction();

        public IEnumerable<InputAction> All() => GetType().GetFields().Select(f => (InputAction)f.GetValue(this));
    }
}
